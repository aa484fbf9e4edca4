/*
 * Draws a ring of 24 pieces cloned from clonePower, each turned 15 degrees further clockwise so
 * the ring closes a full circle. A true filled flag hides the piece for that slot. OnFade builds a
 * second ring of mask pieces under goCoopGaugeFade and raises this object's renderers by one
 * sorting order. It then pulses the fade materials' alpha every frame, and OffFade removes the
 * masks again. ResetGauges sweeps powerReset backwards around the ring and shows each piece again
 * in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Battle;
using UnityEngine;

[BasicView()]
public class CoopPowerCircle : BetterBehaviour {
    private const int Size = 24;

    /// <summary>
    /// Holds the original sorting order of each renderer, so a renderer already present is not
    /// raised again. OffFade never clears it, so renderers raised once stay raised on later OnFade
    /// calls.
    /// </summary>
    private Dictionary<MeshRenderer,int> cacheSortOder = new Dictionary<MeshRenderer, int>();

    public GameObject[] m_fillObj = (GameObject[])null;

    public GameObject clonePower;

    public AttachPrefab goCoopGauge;

    public AttachPrefab goCoopActive;

    public GameObject powerReset;

    public List<GameObject> lstMask;

    public AttachPrefab goCoopGaugeFade;

    public List<bool> fadeList;

    static Action<KeyValuePair<Material,Color>> hlm;

    /// <summary>
    /// Maps each fade material to its _TintColor as first read, so the per-frame pulse always
    /// scales that stored alpha, never the last value it wrote.
    /// </summary>
    private Dictionary<Material, Color> cacheMaterials = new Dictionary<Material, Color>();
    [ContextMenu("GEN")]
    public void Gen()
    {
        foreach (var go in m_fillObj)
        {
            if (go != null) DestroyImmediate(go);
        }
        m_fillObj = new GameObject[Size];
        for (int i = 0; i < Size; ++i)
        {
            m_fillObj[i] = Instantiate(clonePower);
            m_fillObj[i].transform.SetParent(transform, false); // worldPositionStays = false vs localPositionStays
            // Slot i sits at -15*i degrees: slot 0 at 0 and slot 23 at -345, so the 24 slots span
            // 360 degrees.
            m_fillObj[i].transform.localRotation = Quaternion.Euler(0, 0, -15 * i);
            m_fillObj[i].SetActive(true);
        }

        powerReset = Instantiate(clonePower);
        powerReset.transform.SetParent(transform, false);
        powerReset.SetActive(false);
    }

    public void GenMask(List<GameObject> lst, Transform parrentTransform)
    {
        for (int i = 0; i < Size; ++i)
        {
            var clone = Instantiate(clonePower);
            clone.transform.SetParent(parrentTransform, false); // worldPositionStays = false vs localPositionStays
            clone.transform.localRotation = Quaternion.Euler(0, 0, -15 * i);
            clone.SetActive(true);
            lst.Add(clone);
        }
    }

    public void OnFade(List<bool> fills)
    {
        goCoopGaugeFade.gameObject.SetActive(true);

        // The mask ring is built only while lstMask holds fewer than Size pieces. A repeated
        // OnFade after a full build only refills and pulses.
        if (lstMask.Count < Size)
        {
            GetComponentsInChildren<MeshRenderer>(true).ToList().ForEach(m =>
            {
                if(cacheSortOder.ContainsKey(m))
                {
                    return;
                }
                cacheSortOder.Add(m, m.sortingOrder);
                m.sortingOrder = m.sortingOrder + 1;
            });
            goCoopGaugeFade.OnCreateGo = go =>
              {
                  go.ToList().ForEach(e => {
                      e.GetComponentsInChildren<MeshRenderer>(true).ToList().ForEach(m =>
                          {
                              if (!cacheMaterials.ContainsKey(m.material))
                              {
                                  cacheMaterials.Add(m.material , m.material.GetColor("_TintColor"));
                              }
                          });
                  });
              };
            goCoopGaugeFade.EnableImmediately();
            GenMask(lstMask, goCoopGaugeFade.transform);
        }

        Fill(lstMask, fills);

        RunUtils.AddTo(Run.EachFrame(() =>
        {
            cacheMaterials.ToList().ForEach(m =>
            {
                var color = m.Value;
                // Alpha ramps from 0 up to the stored alpha over each second, using the fractional
                // part of Time.time, then drops back to 0. At Time.time 12.25 it is a quarter of
                // the stored alpha.
                color.a = Mathf.Lerp(0, color.a, Time.time - (int)Time.time);
                m.Key.SetColor("_TintColor", color);
            });
        }));
    }

    public void Fill(List<GameObject> objects, List<bool> fills)
    {
        objects.ToList().ForEach(o =>
        {
            // A true flag hides the piece. IndexOf returns the first match, so a piece listed
            // twice takes the flag of its first position. fills needs at least as many entries as
            // objects.
            GameObjectUltis.SetActiveIfNot(o, !fills[objects.IndexOf(o)]);
        });
    }
    [Show]
    public void OffFade()
    {
        foreach (var go in lstMask)
        {
            if (go != null) Destroy(go);
        }
        lstMask.Clear();
        cacheMaterials.Clear();
        goCoopGaugeFade.gameObject.SetActive(false);
    }
    [Show]
    public void OnFade()
    {
        OnFade(fadeList);
    }

    public void OnUpdate(bool[] coopFilled)
    {
        if (coopFilled.Length < Size)
        {
            Debug.LogErrorFormat("CoopPowerCircle Error");
        }
        for (int i = 0; i < Size; ++i)
        {
            m_fillObj[i].SetActive(!coopFilled[i]);
        }
    }

    [ContextMenu("ResetGauges")]
    public float ResetGauges()
    {
        float startTime = 0;
        float timeLength = 0.1f;
        // Walks from slot 23 down to 0 with start times 0, 0.1, ... 2.3. The loop leaves startTime
        // at 2.4, and the extra 0.1 makes 2.5. That is when powerReset hides, and it is the value
        // returned for the caller to wait on.
        for (int i = Size - 1; i >= 0; --i)
        {
            ResetGague(startTime, timeLength, i);
            startTime += timeLength;
        }

        startTime += 0.1f;
        if (powerReset != null)
        {
            powerReset.SetActive(true);
            Run.After(startTime, ()=> { powerReset.SetActive(false); });
        }
        return startTime;
    }

    public void ResetGague(float delay, float time, int i)
    {
        RunUtils.AddTo(Run.After(delay, () =>
        {
            RunUtils.AddTo(Run.Lerp(time,
                l =>
                {
                    // Turns powerReset from -15*(i+1) to -15*i degrees as l goes from 0 to 1; for
                    // i = 23 that is -360 to -345. On the step where l equals 1, the slot's piece
                    // is shown again.
                    powerReset.transform.localRotation = Quaternion.Euler(0, 0,  -15 * (i + 1 - l));
                    if (l == 1)
                    {
                        m_fillObj[i].SetActive(true);
                    }
                }));
        }));
    }

    public void Fill(int index, bool fill)
    {
        m_fillObj[index].SetActive(!fill);
    }
}
