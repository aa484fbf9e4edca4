namespace MyUILib
{
    /// <summary>
    /// The sending side of the UI library's event pair (see Listener). The game only names it in using
    /// aliases (RebirthInfoViewModel: UD2); no member of it is used.
    /// </summary>
    public class Distributor
    {
    }
}
