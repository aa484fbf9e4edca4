using System.Collections.Generic;

/// <summary>
/// The room events of MultiManager fan out to every Listener attached here (Listener.Listen).
/// </summary>
public class Dispatcher
{
    public List<Listener> listeners = new List<Listener>();
}
