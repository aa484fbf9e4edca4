/// <summary>
/// One monster shown in the ticket monster list: its thumbnail, whether its area is open (false
/// when the area has expired), the area it drops in and the master monster id.
/// </summary>
public class MonsterEventTicketDrop
{
    public MonsterEventTicketDrop(string thumbnailImageId, bool isAvailable, string areaId, string monsterId)
    {
        ThumbnailImageId = thumbnailImageId;
        IsEventRunning = isAvailable;
        AreaId = areaId;
        MonsterId = monsterId;
    }

    public string ThumbnailImageId { get; private set; }

    public bool IsEventRunning { get; set; }

    public string AreaId { get; private set; }

    public string MonsterId { get; private set; }
}
