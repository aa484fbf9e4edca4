/*
 * Makes a TextMeshPro text or UI Image blink by tweening its alpha. For those two types, Start
 * passes a blink routine to Run.Every with the arguments 0 and 1.75. Each run fades alpha from 1
 * to 0 over 0.25 s, then after 0.5 s fades it back to 1 over 0.25 s. Each tween step writes its
 * value into the component's color alpha and into currentAnpha. stopTint and OnDestroy abort the
 * scheduled runs; stopTint also cancels running tweens and restores full alpha.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class TweenColorComponent : MonoBehaviour {

    public ComponentType componentType;

    public enum ComponentType
    {
        NONE,
        TEXTMESH_PRO,
        IMAGE
    }
    public float actionTime = 0.2f;
    public float delayTime = 0.05f;

    private Color faceIn = new Color32 (0, 0, 0, 255);
    private Color faceOut = new Color32 (0, 0, 0, 255);

    public List<Color> listChoseColor = new List<Color>();
    private int currentColorIndex = 0;

    /// <summary>
    /// needRun is checked only in Start, so calling stopTint before Start keeps the blink from
    /// being scheduled.
    /// </summary>
    private bool needRun=true;

    private Run updateRun;
    private Run runAfter;
    // Use this for initialization
    void Start () {

        switch (componentType) {
        case ComponentType.TEXTMESH_PRO:
        case ComponentType.IMAGE:
            {
                if(needRun){
                    updateRun = Run.Every(0,1.75f,delegate() {
                        LeanTween.value(gameObject,1.0f,0.0f,0.25f).setOnUpdate(this.UpdateAlphaBlink); 
                        // runAfter holds only the latest delayed fade-in; each cycle overwrites
                        // it.
                        runAfter =Run.After(0.5f,delegate() {
                            LeanTween.value(gameObject,0.0f,1.0f,0.25f).setOnUpdate(this.UpdateAlphaBlink); 
                        });
                    });
                }
            }
            break;
        }
    }

    void OnDestroy()
    {
        // Both scheduled runs are aborted, so neither can tween this object after it is destroyed.
        needRun = false;
        if (updateRun != null)
        {
            updateRun.Abort();
        }

        if (runAfter != null)
        {
            runAfter.Abort();
        }
    }

    public float currentAnpha=0.0f;

    public void stopTint()
    {
        needRun = false;
        if (updateRun != null)
        {
            updateRun.Abort();
        }

        if (runAfter != null)
        {
            runAfter.Abort();
        }

        // Tweens are cancelled before alpha is set to 1, so a fade still running cannot override
        // that value afterwards.
        LeanTween.cancel(gameObject);
        UpdateAlphaBlink(1);
    }

    // Update is called once per frame
    public void Update () {

    }

    IEnumerator AlphaBlinkAction()
    {
        // Coroutine form of the same cycle: fade out, wait 0.5 s, fade in, wait 1.25 s, then
        // restart, for 1.75 s per loop.
        LeanTween.value(gameObject,1f,0f,0.25f).setOnUpdate(this.UpdateAlphaBlink); 
        yield return new WaitForSeconds(0.5f);
        LeanTween.value(gameObject,0f,1f,0.25f).setOnUpdate(this.UpdateAlphaBlink); 
        yield return new WaitForSeconds(1.25f);

        StartCoroutine ("AlphaBlinkAction");
    }

    private void UpdateAlphaBlink(float val)
    {
        switch (componentType) {
        case ComponentType.TEXTMESH_PRO:
            {
                // currentAnpha mirrors the last alpha written.
                currentAnpha = val;

                // The matching component must be on this object, or the color access fails on
                // every tween step.
                TextMeshProUGUI textMeshPro = gameObject.GetComponent<TextMeshProUGUI>();
                textMeshPro.color = new Color (textMeshPro.color.r, textMeshPro.color.g, textMeshPro.color.b, val);
            }
            break;
        case ComponentType.IMAGE:
            {
                currentAnpha = val;

                Image textMeshPro = gameObject.GetComponent<Image>();
                textMeshPro.color = new Color (textMeshPro.color.r, textMeshPro.color.g, textMeshPro.color.b, val);
            }
            break;
        }
    }
}
