// Stand-in for the FXMaker / NcEffect runtime (NcDuplicator, global namespace): makes up to m_nDuplicateCount copies of
// its GameObject beside it, one every m_fDuplicateTime seconds (0 copies: none). The copies do not duplicate again.
using UnityEngine;

public class NcDuplicator : NcEffectBehaviour
{
    public int m_nDuplicateCount;
    public float m_fDuplicateTime = 0.1f;

    private int _made;
    private float _elapsed;

    private void Update()
    {
        if (_made >= m_nDuplicateCount)
        {
            return;
        }
        _elapsed += Time.deltaTime;
        if (_elapsed < m_fDuplicateTime)
        {
            return;
        }
        _elapsed = 0f;
        _made++;
        GameObject copy = Instantiate(gameObject, transform.parent, false);
        NcDuplicator duplicator = copy.GetComponent<NcDuplicator>();
        if (duplicator != null)
        {
            duplicator.m_nDuplicateCount = 0;
        }
    }

    public override void Replay(bool clearOldParticle)
    {
        _made = 0;
        _elapsed = 0f;
    }
}
