/*
 * Sets text on a TextMeshPro and/or TextMeshProUGUI, cut to maxText characters, and bends the
 * TextMeshPro text along an arc of the given radius. CurverTMP rebuilds the mesh, moves each
 * visible character's quad onto the arc and writes the vertices back.
 */
using UnityEngine;
using System.Linq;
using TMPro;

public class TextWarp : MonoBehaviour
{	
	public TextMeshPro m_TextMeshPro;
	public TextMeshProUGUI m_TextMeshProUGUI;
	
	public float radius = 90;

	public int maxText = 100;
	
	public string Value
	{
		get
		{
			if (m_TextMeshPro)
			{
				return m_TextMeshPro.text;
			}
			
			if (m_TextMeshProUGUI)
			{
				return m_TextMeshProUGUI.text;
			}
			
			return string.Empty;
		}
		
		set
		{
			SetText(value);
		}
	}

	/// <summary>
	/// Unlike SetText, skips the mesh rebuild when the TextMeshPro text is unchanged; the UGUI text
	/// is always assigned.
	/// </summary>
	public void SetTextOnlyUpdate(string text, bool limit = true, bool isMiss = false)
	{
		if (limit && !string.IsNullOrEmpty(text) && text.Length > this.maxText)
			text = text.Substring(0, maxText);
		
		if (m_TextMeshPro != null)
		{
			if (m_TextMeshPro.text != text)
			{
				m_TextMeshPro.text = text;
				
				CurverTMP();
			}
		}
		
		if (m_TextMeshProUGUI != null)
		{
			m_TextMeshProUGUI.text = text;
		}
	}
	
	public void SetText(string text, bool limit = true, bool isMiss = false)
	{
		if (limit && !string.IsNullOrEmpty(text) && text.Length > this.maxText)
			text = text.Substring(0, maxText);
		
		if (m_TextMeshPro != null)
		{
			m_TextMeshPro.text = text;
			
			CurverTMP();
		}
		
		if (m_TextMeshProUGUI != null)
		{
			m_TextMeshProUGUI.text = text;
		}
	}

	void Start()
	{
		// Assigning Value to itself runs SetText, which applies the length limit and bends the
		// text already present.
		Value = Value;
	}

	[ContextMenu("CurverTMP")]
    public void CurverTMP() {
        m_TextMeshPro.havePropertiesChanged = true;
        // DontRender lets ForceMeshUpdate build the geometry without showing it flat, so the bent
        // vertices written below are what appears.
        m_TextMeshPro.renderMode = TextRenderFlags.DontRender;
        m_TextMeshPro.ForceMeshUpdate();

        var textInfo = m_TextMeshPro.textInfo;
        var characterCount = textInfo.characterCount;
        if (characterCount == 0)
            return;
        var meshinfo = textInfo.meshInfo[0];
        var vertices = meshinfo.vertices;
        for (var i = 0; i < characterCount; i++)
        {
            if (!textInfo.characterInfo[i].isVisible)
                continue;
            var index = textInfo.characterInfo[i].vertexIndex;

            // The offset is the quad's horizontal centre and its baseline. Subtracting it puts
            // that point at the origin, so the character turns about it.
            Vector3 offset = new Vector2((vertices[index].x + vertices[index + 2].x) / 2,
                textInfo.characterInfo[i].baseLine);
            vertices[index] += -offset;
            vertices[index + 1] += -offset;
            vertices[index + 2] += -offset;
            vertices[index + 3] += -offset;
            // The centre x becomes an arc angle in radians. With radius 90, a character centred at
            // x=45 gives 0.5 rad, moves to about (43.2, 79.0) and tilts −28.6°, while a centred
            // character sits at (0, 90).
            var arcAngle = offset.x / radius;
            var x = Mathf.Cos(arcAngle) * radius;
            var y = Mathf.Sin(arcAngle) * radius;
            var angle = -Mathf.Atan(y / x) * Mathf.Rad2Deg;
            var matrix = Matrix4x4.TRS(new Vector3(y, x, 0), Quaternion.Euler(0, 0, angle), Vector3.one);
            vertices[index] = matrix.MultiplyPoint3x4(vertices[index]);
            vertices[index + 1] = matrix.MultiplyPoint3x4(vertices[index + 1]);
            vertices[index + 2] = matrix.MultiplyPoint3x4(vertices[index + 2]);
            vertices[index + 3] = matrix.MultiplyPoint3x4(vertices[index + 3]);
            // Adds back half the baseline height, so separate lines keep part of their vertical
            // spacing.
            vertices[index] += Vector3.up * offset.y * 0.5f;
            vertices[index + 1] += Vector3.up * offset.y * 0.5f;
            vertices[index + 2] += Vector3.up * offset.y * 0.5f;
            vertices[index + 3] += Vector3.up * offset.y * 0.5f;
        }

        m_TextMeshPro.mesh.MarkDynamic();
        m_TextMeshPro.mesh.vertices = vertices;
        m_TextMeshPro.mesh.uv = meshinfo.uvs0;
        m_TextMeshPro.mesh.uv2 = meshinfo.uvs2;
        m_TextMeshPro.mesh.SetColors(meshinfo.colors32.ToList());
        m_TextMeshPro.mesh.RecalculateBounds();
    }
}
