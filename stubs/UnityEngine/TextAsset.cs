// Stand-in for the Unity engine (UnityEngine.TextAsset): the text and bytes of a file under Resources.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        string m_Text;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; m_Bytes = Encoding.UTF8.GetBytes(m_Text); }
        internal TextAsset(string name, byte[] bytes) { m_Name = name; m_Bytes = bytes ?? new byte[0]; }

        public string text
        {
            get
            {
                if (m_Text == null)
                {
                    int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                    m_Text = Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
                }
                return m_Text;
            }
        }
        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }
        public long dataSize { get { return m_Bytes.Length; } }
        public override string ToString() { return text; }
    }
}
