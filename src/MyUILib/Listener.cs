namespace MyUILib
{
    /// <summary>
    /// The receiving side of the UI library's event pair (see Distributor). The game only names it in
    /// using aliases (RebirthInfoViewModel: UL2); no member of it is used.
    /// </summary>
    public class Listener
    {
    }
}
