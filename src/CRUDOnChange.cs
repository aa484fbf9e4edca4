/// <summary>
/// Generic callback that takes one T argument, named after, and returns nothing.
/// </summary>
public delegate void CRUDOnChange<T>(T after);
