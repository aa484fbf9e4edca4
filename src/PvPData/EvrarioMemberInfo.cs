/*
 * Describes one room member slot. One constructor fills it from a player record and a position.
 * The other builds an empty slot for a given slot number, with IsEmpty set and no Id.
 */
namespace PvPData
{
    public class EvrarioMemberInfo
    {
        public EvrarioMemberInfo(Gameprotobuf.PlayerDto player, int pos)
        {
            Id = player.Id;
            Name = player.Name;
            // The icon comes from the first monster in the list that MultiManager returns for this
            // player.
            IconId = MultiManager.GetUserMonsterList(player)[0].ThumbnailImageId;
            Position = pos;
            IsEmpty = false;
        }

        public EvrarioMemberInfo(int slot)
        {
            Id = null;
            // The name is a single space, not an empty string, so a bound label still has text.
            Name = " ";
            IconId = null;
            Position = slot;
            IsEmpty = true;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public string IconId { get; private set; }

        public int Position { get; private set; }

        public bool IsEmpty { get; private set; }
    }
}
