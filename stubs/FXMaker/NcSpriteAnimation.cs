// Stand-in for the FXMaker / NcEffect runtime (NcSpriteAnimation, global namespace): a sprite-sheet animation showing
// m_nFrameCount frames from m_nStartFrame; m_nSelectFrame is the frame shown. The numbers are kept, nothing is drawn.
using UnityEngine;

public class NcSpriteAnimation : NcEffectBehaviour
{
    public int m_nStartFrame;
    public int m_nFrameCount;
    public int m_nSelectFrame;
}
