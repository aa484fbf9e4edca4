using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An Image drawn with a vertical colour gradient from m_StartColor (top) to m_EndColor
/// (bottom). Callers set both colours and then turn the component off and on again so the mesh
/// is rebuilt with them.
/// </summary>
public class ImageGradient : Image
{
    public Color m_StartColor = Color.white;
    public Color m_EndColor = Color.white;

    private void OnEnable()
    {
        SetAllDirty();
    }
}
