// Stand-in for the FXMaker / NcEffect runtime (NcParticleSystem, global namespace): the component that drives a
// particle effect; src only finds and removes it. Nothing is emitted.
using UnityEngine;

public class NcParticleSystem : NcEffectBehaviour
{
}
