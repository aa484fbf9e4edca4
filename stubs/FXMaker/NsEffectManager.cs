// Stand-in for the FXMaker / NcEffect runtime (NsEffectManager, global namespace): stops (SetReplayEffect) or restarts
// (RunReplayEffect) every effect component under an effect GameObject, inactive ones included.
using UnityEngine;

public class NsEffectManager : MonoBehaviour
{
    public static void SetReplayEffect(GameObject instanceObj)
    {
        if (instanceObj == null)
        {
            return;
        }
        foreach (NcEffectBehaviour effect in instanceObj.GetComponentsInChildren<NcEffectBehaviour>(true))
        {
            effect.PrepareReplay();
        }
    }

    public static void RunReplayEffect(GameObject instanceObj, bool bClearOldParticle)
    {
        if (instanceObj == null)
        {
            return;
        }
        foreach (NcEffectBehaviour effect in instanceObj.GetComponentsInChildren<NcEffectBehaviour>(true))
        {
            effect.Replay(bClearOldParticle);
        }
    }
}
