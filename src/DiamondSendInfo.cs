/// <summary>
/// Holds two counters, bought and free diamonds, both starting at zero.
/// </summary>
public class DiamondSendInfo
{
    public long DiamondBought { get; set; }
    public long DiamondFree { get; set; }

    public DiamondSendInfo()
    {
        DiamondBought = 0;
        DiamondFree = 0;
    }
}
