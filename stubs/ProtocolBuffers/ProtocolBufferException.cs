// Stand-in for the SilentOrbit ProtocolBuffers runtime (SilentOrbit.ProtocolBuffers.ProtocolBufferException):
// thrown by the generated readers in src, and by ProtocolParser, when a stream is not valid protobuf.
using System;

namespace SilentOrbit.ProtocolBuffers
{
    public class ProtocolBufferException : Exception
    {
        public ProtocolBufferException(string message)
            : base(message)
        {
        }
    }
}
