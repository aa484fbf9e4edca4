/*
 * Test component whose public methods drive UI checks: copying an input field's text into a
 * TextMeshPro label, making that label larger and red, and stopping a named material tween.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TestFunction : MonoBehaviour
{
    public GameObject MissilePrefab;
    public GameObject MissibleHolder;
    public GameObject Tartget;
    public Transform startPos;

    public TextMeshProUGUI txt;
    public InputField input;

    public float drivespeed = 10.0f;
    public float damping = 5.0f;
    public float retargetRadius = 20.0f;
    public int amountToSplit = 5;
    public bool autoDestroy = true;
    public float timeAutoDestroy = 4f;
    public bool splitMissile = true;
    void Start()
    {

    }

    void Update()
    {

    }


    public void OnChangeFontSize()
    {
        txt.fontSize = 50;
        var red = Color.red;
        // A single-color VertexGradient paints all four corners red.
        txt.colorGradient = new VertexGradient(red);
    }
    public void OnApplyText()
    {
        txt.text = input.text;
    }

    /// <summary>
    /// Reachable from the inspector context menu; it only stops the "BgEffectSkillIcon" tween and
    /// logs an error-level message.
    /// </summary>
    [ContextMenu("OnSpawnMissile")]
    public void OnSpawnMissile()
    {
        TweenMaterialManager.Instance.StopTweenByName("BgEffectSkillIcon");
        Debug.LogError("turn off");
    }
}
