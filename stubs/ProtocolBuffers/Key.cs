// Stand-in for the SilentOrbit ProtocolBuffers runtime (SilentOrbit.ProtocolBuffers.Key): a decoded field key,
// as returned by ProtocolParser.ReadKey and handed back to ProtocolParser.SkipKey by the generated readers in src.
namespace SilentOrbit.ProtocolBuffers
{
    public class Key
    {
        public Key(uint field, Wire wireType)
        {
            Field = field;
            WireType = wireType;
        }

        /// <summary>The field number (the key's value shifted right by three).</summary>
        public uint Field { get; set; }

        /// <summary>The wire type (the key's low three bits).</summary>
        public Wire WireType { get; set; }

        public override string ToString()
        {
            return "[Key: " + Field + ", " + WireType + "]";
        }
    }
}
