/*
 * Shows a bad-status explanation popup. Show copies the first inspector entry matching the status
 * into the UI, stores the callback, pauses battle time and blocks monster-panel clicks; OnClickOk
 * runs the callback, destroys the popup and undoes both.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using System;

public class TutorialBadStatusDialog : MonoBehaviour {
    public TextMeshProUGUI title;
    public TextMeshProUGUI desc;
    public Image textImg;
    public Image iconImg;

    Action callback;

    [Serializable]
    public class DialogData {
        public StatusTypeEnum statusType;
        public string title;
        public Sprite textImg;
        public Sprite iconImg;
        public string desc;
    }

    public List<DialogData> dataList;

    public GameObject objPopup;

    public void Show(StatusTypeEnum statusType, bool showRoulette, Action callback)
    {
        // The popup sits higher, at 360, when the roulette is shown, and at 115 otherwise. If no
        // entry matches, the prefab's texts and sprites stay as they are.
        objPopup.transform.localPosition = new Vector3(0, (showRoulette)?360:115, 0);
        foreach (DialogData data in dataList)
        {
            if (data.statusType == statusType)
            {
                title.text = data.title;
                textImg.sprite = data.textImg;
                iconImg.sprite = data.iconImg;
                iconImg.SetNativeSize();
                desc.text = data.desc;
                break;
            }
        }
        this.callback = callback;
        Ref.Battle().PauseTimeScale(true);
        Ref.Battle().battleUI.monsterPanel.EnableClick(false);
    }

    /// <summary>
    /// The callback runs before the popup is destroyed and the battle resumes.
    /// </summary>
    public void OnClickOk()
    {
        if (callback != null)
        {
            callback();
        }
        Battle.Utils.TryDestroy(gameObject);
        Ref.Battle().PauseTimeScale(false);
        Ref.Battle().battleUI.monsterPanel.EnableClick(true);
        SoundManager._Instance.PlayClick();
    }
	
}
