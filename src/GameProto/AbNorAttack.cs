using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace GameProto
{
    /// <summary>
    /// The abnormal-state part of an attack (AttackInfo field AbNorAtk). The client reads none of
    /// its fields, so the message body is kept as it came and written back unchanged.
    /// </summary>
    public class AbNorAttack
    {
        public byte[] Body { get; set; }

        public static AbNorAttack DeserializeLengthDelimited(Stream stream)
        {
            return DeserializeLengthDelimited(stream, new AbNorAttack());
        }

        /// <summary>
        /// Reads the length prefix and that many bytes of body.
        /// </summary>
        public static AbNorAttack DeserializeLengthDelimited(Stream stream, AbNorAttack instance)
        {
            instance.Body = ProtocolParser.ReadBytes(stream);
            return instance;
        }

        /// <summary>
        /// Writes the body (without its length; the caller prefixes it).
        /// </summary>
        public static void Serialize(Stream stream, AbNorAttack instance)
        {
            if (instance.Body != null)
            {
                stream.Write(instance.Body, 0, instance.Body.Length);
            }
        }
    }
}
