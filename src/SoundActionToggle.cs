/*
 * Plays a UI sound on click unless the object is muted or no sound manager exists. The back flag
 * wins over the footer flag. Otherwise a click sound plays only if an enabled Toggle sits on the
 * same object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SoundActionToggle : MonoBehaviour, IPointerClickHandler
{
    public bool isBack;
    public bool isFooter;
    [HideInInspector]
    public bool isMute;
    public void PlaySoundSFX(string id)
    {

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isMute)
        {
            return;
        }
        if (SoundManager._Instance == null)
        {
            return;
        }
        if (isBack)
        {
            SoundManager._Instance.PlayCancel();
        }
        else if (isFooter)
        {
            SoundManager._Instance.FooterClick();
        }
        else if (this != null)
        {
            Toggle toggle = gameObject.GetComponent<Toggle>();
            if (toggle != null && toggle.enabled)
            {
                SoundManager._Instance.PlayClick();
            }
        }
    }
}
