// Stand-in for EnhancedScroller's list type (EnhancedUI.SmallList<T>), written from its caller (FlyChatScroll):
// a growable list with Add, Clear, Count and an indexer.
using System;

namespace EnhancedUI
{
    /// <summary>
    /// Keeps items in an array that starts at eight slots and doubles when full; reading or writing
    /// past Count throws.
    /// </summary>
    public class SmallList<T>
    {
        private T[] data = new T[8];
        private int count;

        public int Count
        {
            get { return count; }
        }

        public T this[int i]
        {
            get
            {
                if (i < 0 || i >= count)
                {
                    throw new ArgumentOutOfRangeException("i");
                }
                return data[i];
            }
            set
            {
                if (i < 0 || i >= count)
                {
                    throw new ArgumentOutOfRangeException("i");
                }
                data[i] = value;
            }
        }

        public void Add(T item)
        {
            if (count == data.Length)
            {
                Array.Resize(ref data, data.Length * 2);
            }
            data[count++] = item;
        }

        public void Clear()
        {
            Array.Clear(data, 0, count);
            count = 0;
        }
    }
}
