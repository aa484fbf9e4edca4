// Stand-in for the FXMaker / NcEffect runtime (NcAttachPrefab, global namespace): creates an instance of m_AttachPrefab
// under its own transform once it is enabled (on its next Update, or at once with UpdateImmediately), records it in
// m_CreateGameObjects and calls OnCreateAttachGameObject. Clearing m_CreateGameObjects lets it create again.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NcAttachPrefab : NcEffectBehaviour
{
    public GameObject m_AttachPrefab;
    [NonSerialized]
    public GameObject[] m_CreateGameObjects;

    protected virtual void Update()
    {
        if (m_CreateGameObjects == null)
        {
            CreateAttachGameObject();
        }
    }

    /// <summary>Creates the instance now instead of on the next Update.</summary>
    public void UpdateImmediately()
    {
        CreateAttachGameObject();
    }

    public GameObject[] GetInstanceObjects()
    {
        List<GameObject> list = new List<GameObject>();
        if (m_CreateGameObjects != null)
        {
            foreach (GameObject go in m_CreateGameObjects)
            {
                if (go != null)
                {
                    list.Add(go);
                }
            }
        }
        return list.ToArray();
    }

    public GameObject GetInstanceObject()
    {
        GameObject[] objects = GetInstanceObjects();
        return objects.Length > 0 ? objects[0] : null;
    }

    private void CreateAttachGameObject()
    {
        if (m_AttachPrefab == null)
        {
            m_CreateGameObjects = new GameObject[0];
            return;
        }
        GameObject instance = Instantiate(m_AttachPrefab, transform, false);
        instance.SetActive(true);
        m_CreateGameObjects = new[] { instance };
        OnCreateAttachGameObject();
    }

    /// <summary>Called after the instance was created.</summary>
    protected virtual void OnCreateAttachGameObject()
    {
    }

    /// <summary>A replay lets the component create its instance again.</summary>
    public override void Replay(bool clearOldParticle)
    {
        if (clearOldParticle && m_CreateGameObjects != null)
        {
            foreach (GameObject go in m_CreateGameObjects)
            {
                if (go != null)
                {
                    Destroy(go);
                }
            }
            m_CreateGameObjects = null;
        }
    }

    protected virtual void OnDestroy()
    {
    }
}
