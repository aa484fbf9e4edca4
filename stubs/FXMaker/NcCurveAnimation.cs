// Stand-in for the FXMaker / NcEffect runtime (NcCurveAnimation, global namespace): a list of named curves (NcInfoCurve)
// that animate the object over m_fDurationTime; GetCurveInfo finds one by name so its value scale can be changed. The
// curves' values are kept, nothing is animated.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NcCurveAnimation : NcEffectBehaviour
{
    [Serializable]
    public class NcInfoCurve
    {
        public string m_CurveName = "";
        public float m_fValueScale = 1f;
    }

    public List<NcInfoCurve> m_CurveInfoList = new List<NcInfoCurve>();
    public float m_fDurationTime = 1f;

    public NcInfoCurve GetCurveInfo(string curveName)
    {
        if (m_CurveInfoList == null)
        {
            return null;
        }
        return m_CurveInfoList.Find(c => c != null && c.m_CurveName == curveName);
    }
}
