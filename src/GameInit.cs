/*
 * Debug OnGUI panel with one button per quality level name that switches to that level, plus
 * buttons that reload scene 0 and step the quality level down or up.
 */
using UnityEngine;

public class GameInit : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnGUI()
    {
        var names = QualitySettings.names;

        GUILayout.BeginVertical();

        for (int i = 0; i < names.Length; i++)
        {
            if (GUILayout.Button(names[i]))
            {
                // The index i matches the order of QualitySettings.names; true also applies the
                // changes Unity treats as expensive.
                QualitySettings.SetQualityLevel(i, true);
            }
        }
        if (GUILayout.Button("Reload"))
        {
            // Reloads the scene at build index 0.
            Application.LoadLevel(0);
        }
        if (GUILayout.Button("Decreas"))
        {
            QualitySettings.DecreaseLevel(true);
        }
        if (GUILayout.Button("Increase"))
        {
            QualitySettings.IncreaseLevel(true);
        }
        GUILayout.EndVertical();

    }
}
