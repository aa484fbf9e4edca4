// Stand-in for the SilentOrbit ProtocolBuffers runtime: the pool behind ProtocolParser.Stack, from which the
// generated writers in src borrow a scratch MemoryStream (Pop), empty it themselves (SetLength(0)), write a
// nested message into it to learn its length, and give it back (Push). Safe to use from several threads.
using System.Collections.Generic;
using System.IO;

namespace SilentOrbit.ProtocolBuffers
{
    public class MemoryStreamStack
    {
        private const int MaxPooled = 64;
        private readonly Stack<MemoryStream> pool = new Stack<MemoryStream>();
        private readonly object gate = new object();

        /// <summary>Returns a pooled stream, or a new one when the pool is empty.</summary>
        public MemoryStream Pop()
        {
            lock (gate)
            {
                if (pool.Count > 0)
                {
                    return pool.Pop();
                }
            }
            return new MemoryStream();
        }

        /// <summary>Gives a stream back to the pool; null and closed streams are ignored.</summary>
        public void Push(MemoryStream stream)
        {
            if (stream == null || !stream.CanWrite)
            {
                return;
            }
            lock (gate)
            {
                if (pool.Count < MaxPooled && !pool.Contains(stream))
                {
                    pool.Push(stream);
                }
            }
        }
    }
}
