/*
 * Builds the same 24-piece ring as the coop gauge and hides the piece for each filled slot. It
 * also pulses the alpha of colorObj's material in a loop that runs as long as the coroutine lives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GaugeFade : MonoBehaviour
{
    private int m_size = 24;
    public GameObject[] m_fillObj = null;
    public GameObject clonePower;
    public GameObject colorObj;
    public GameObject patternObj;

    [ContextMenu("INIT")]
    public void Init()
    {
        foreach (var go in m_fillObj)
        {
            if(go != null) DestroyImmediate(go);
        }
        m_fillObj = new GameObject[m_size];
        for (int i =0; i < m_size; ++i)
        {
            m_fillObj[i] = Instantiate(clonePower);
            m_fillObj[i].transform.SetParent(transform, false); // worldPositionStays = false vs localPositionStays
            m_fillObj[i].transform.localRotation = Quaternion.Euler(0, 0, -15 * i);
            m_fillObj[i].SetActive(true);
        }

        StartCoroutine (FadeColor ());
    }

    IEnumerator FadeColor()
    {
        float angle = 0;
        //sin angle per second
        const float angleSpeed = 2 * Mathf.PI;

        // Reading material gives this renderer its own material instance, so the pulse leaves
        // other objects that share the asset unchanged.
        var material = colorObj.GetComponent<MeshRenderer>().material;
        const string colorName = "_TintColor";

        while (true)
        {
            Color color = material.GetColor(colorName);

            // The angle grows by 2π per second. Alpha rises from 0 to 1 and back in the first half
            // second, then stays clamped at 0 for the second half.
            color.a = Mathf.Sin(angle); 
            if (color.a < 0f) color.a = 0f;
            material.SetColor(colorName, color);

            angle += angleSpeed * Time.deltaTime;
            yield return null;
        }
    }

    public void OnUpdate(bool[] coopFilled)
    {
        if (coopFilled.Length < m_size)
        {
            Logger.Log("CoopPowerCircle Error");
            return;
        }
        for (int i = 0; i < m_size; ++i)
        {
            m_fillObj[i].SetActive(!coopFilled[i]);
        }
    }
}
