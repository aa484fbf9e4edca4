// Stand-in for the Unity engine (UnityEngine.WWWForm): builds a form body: url-encoded when it holds only fields,
// multipart/form-data when it holds binary data; headers carries the matching Content-Type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;

namespace UnityEngine
{
    /// <summary>
    /// Fields are kept in four parallel lists indexed together. The first AddBinaryData call
    /// switches the whole form to multipart, so data and headers must be read after all fields are
    /// added.
    /// </summary>
    public class WWWForm
    {
        readonly List<string> m_Names = new List<string>();
        readonly List<byte[]> m_Values = new List<byte[]>();
        readonly List<string> m_FileNames = new List<string>();
        readonly List<string> m_Types = new List<string>();
        readonly string m_Boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);
        bool m_Multipart;

        public WWWForm() { }

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
        /// <summary>
        /// The part's charset label is always utf-8, even when e is another encoding, unlike Unity,
        /// which labels it with e's web name.
        /// </summary>
        public void AddField(string fieldName, string value, Encoding e)
        {
            m_Names.Add(fieldName); m_Values.Add(e.GetBytes(value ?? "")); m_FileNames.Add(null); m_Types.Add("text/plain; charset=\"utf-8\"");
        }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Multipart = true;
            m_Names.Add(fieldName); m_Values.Add(contents ?? new byte[0]);
            m_FileNames.Add(fileName ?? (fieldName + ".dat")); m_Types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                if (!m_Multipart)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < m_Names.Count; i++)
                    {
                        if (i > 0) sb.Append('&');
                        sb.Append(HttpUtility.UrlEncode(m_Names[i])).Append('=').Append(HttpUtility.UrlEncode(m_Values[i]));
                    }
                    return Encoding.ASCII.GetBytes(sb.ToString());
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    for (int i = 0; i < m_Names.Count; i++)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("--").Append(m_Boundary).Append("\r\n");
                        sb.Append("Content-Type: ").Append(m_Types[i]).Append("\r\n");
                        sb.Append("Content-disposition: form-data; name=\"").Append(m_Names[i]).Append('"');
                        if (m_FileNames[i] != null) sb.Append("; filename=\"").Append(m_FileNames[i]).Append('"');
                        sb.Append("\r\n\r\n");
                        byte[] head = Encoding.UTF8.GetBytes(sb.ToString());
                        ms.Write(head, 0, head.Length);
                        ms.Write(m_Values[i], 0, m_Values[i].Length);
                        ms.Write(new byte[] { 13, 10 }, 0, 2);
                    }
                    byte[] end = Encoding.ASCII.GetBytes("--" + m_Boundary + "--\r\n");
                    ms.Write(end, 0, end.Length);
                    return ms.ToArray();
                }
            }
        }
    }
}
