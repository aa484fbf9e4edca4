// Stand-in for the FXMaker / NcEffect runtime (NcAutoDestruct, global namespace): destroys its GameObject
// m_fLifeTime seconds after it was enabled (0: never). Disabling it stops the countdown.
using UnityEngine;

public class NcAutoDestruct : NcEffectBehaviour
{
    public float m_fLifeTime;

    private float _elapsed;

    private void OnEnable()
    {
        _elapsed = 0f;
    }

    private void Update()
    {
        if (m_fLifeTime <= 0f)
        {
            return;
        }
        _elapsed += Time.deltaTime;
        if (_elapsed >= m_fLifeTime)
        {
            Destroy(gameObject);
        }
    }

    public override void Replay(bool clearOldParticle)
    {
        _elapsed = 0f;
    }
}
