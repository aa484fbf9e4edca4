// Stand-in for the SilentOrbit ProtocolBuffers runtime (SilentOrbit.ProtocolBuffers.Wire), used by the generated
// message classes in src (Gameprotobuf, GameProto, BattleProto, Guildprotobuf, RentalHelperProto): the protobuf
// wire types, the low three bits of a field key.
namespace SilentOrbit.ProtocolBuffers
{
    public enum Wire
    {
        Varint = 0,
        Fixed64 = 1,
        LengthDelimited = 2,
        Start = 3,
        End = 4,
        Fixed32 = 5,
    }
}
