// Stand-in for the FXMaker / NcEffect runtime (NcEffectBehaviour, global namespace): the base of the effect components.
// IsSafe tells whether effects may be created now (always: nothing is loading). NsEffectManager calls PrepareReplay
// and Replay on every effect component under an effect object to stop it or start it again.
using UnityEngine;

public class NcEffectBehaviour : MonoBehaviour
{
    public static bool IsSafe()
    {
        return true;
    }

    /// <summary>Puts the effect back to its not-yet-played state (NsEffectManager.SetReplayEffect).</summary>
    public virtual void PrepareReplay()
    {
    }

    /// <summary>Starts the effect again from its beginning (NsEffectManager.RunReplayEffect).</summary>
    public virtual void Replay(bool clearOldParticle)
    {
    }
}
