/*
 * Runs a looping three-slot tip carousel. Three TipViewModel slots sit on the left, center and
 * right panels and are reparented after each slide, so the center always shows the current tip and
 * the sides show its wrap-around neighbours. BeforeLoad records the side panels' x positions as
 * slide targets, then loads download-page tips from TipsService or falls back to tips deserialized
 * from bundled JSON. currentTip is 1-based and drives both the dot indicators and the MasterTip
 * each slot shows. Auto-advance calls MoveLeft every 7 seconds, and each completed slide restarts
 * that timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Foundation.Databinding;
using System.Collections.Generic;
using AppData;
using Foundation.Databinding.Components;
using Foundation.Databinding.Model;

public class LoopScrollViewTip : ModuleContext
{
    private bool _isShowArrow;
    private TipViewModel tipViewModelTemp;
    private int currentTip;
    public RectTransform leftPanel;
    public RectTransform centerPanel;
    public RectTransform rightPanel;
    public RectTransform scroll;
    public ScrollRect scrollRect;
    public CanvasGroup canvasGroup;
    public GameObject dotObj;
    public Transform rootDot;
    public Sprite dotDefault;
    public Sprite dotHight;
    public List<Image> listDot = new List<Image>();
    public List<TipViewModel> listTipViewModel = new List<TipViewModel>();
    public List<MasterTip> listMasterTip = new List<MasterTip>();
    public ImageLinkBinder[] ImageLinks;
    public bool IsShowFullImage;
    /// <summary>
    /// True while the repeating MoveLeft invoke is scheduled.
    /// </summary>
    private bool autoMove;
    /// <summary>
    /// Becomes true only when IsShowFullImage is set; after that UpdateDataTip no longer refreshes
    /// the slots.
    /// </summary>
    private bool IsInit;

    public bool isAfterTutorial;
    public float left;
    public float right;

    public bool IsShowArrow
    {
        get
        {
            return _isShowArrow;
        }

        set
        {
            _isShowArrow = value;
            NotifyProperty("IsShowArrow", value);
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();

        // These are read before the tutorial early return, so the slide targets are set even when
        // isAfterTutorial is true.
        left = leftPanel.anchoredPosition.x;
        right = rightPanel.anchoredPosition.x;
        if (isAfterTutorial)
        {
            return;
        }

        // Load errors are logged and swallowed, which leaves the carousel without tips.
        try {
            List<MasterTip> listTip = SF.Get<TipsService>().GetListTip(TipTypeEnum.DOWNLOAD_PAGE, true);
            if (listTip != null && listTip.Count > 0) {
                Init(listTip);
            } else {
                InitLocal();
            }
        } catch (Exception e) {
            Logger.Log(e.ToString());
        }
    }

    void OnDisable() {
        // When no tips are loaded, it clears the streaming texture cache for each bundled tip's
        // ImageId instead.
        if(listMasterTip != null && listMasterTip.Count > 0) {
            for(int i = 0; i < listMasterTip.Count; i++) {
                TextureManager.Instance.ClearCacheById(listMasterTip[i].ImageId);
            }
        } else {
            foreach (string json in TutorialDefine.TipsData) {
                MasterTip masterTip = new MasterTip();
                masterTip.Deserialize(json);
                if (masterTip != null) {
                    StreamingTextureManager.Instance.ClearCacheById(masterTip.ImageId);
                }
            }
        }
    }

    public void Init(List<MasterTip> list) {
        // A null or empty list returns before any state is touched.
        if (list == null || (list != null && list.Count == 0)) { return; }
        currentTip = 1;
        listMasterTip = list;
        // With a single tip only the center slot is filled, no dots are created, auto-advance
        // stops and the arrows are hidden.
        if (listMasterTip != null && listMasterTip.Count == 1) {
            UpdateDataTip();
            StopAutoMove();
            IsShowArrow = false;
            return;
        }

        // Dots from an earlier Init are destroyed, so calling Init again does not stack up
        // indicators.
        if (listDot != null && listDot.Count > 0) {
            foreach (Image item in listDot) {
                GameUtil.DestroyObj(item.gameObject);
            }

            listDot.Clear();
        }

        for (int i = 0; i < listMasterTip.Count; i++) {
            GameObject tempDot = Instantiate(dotObj, Vector3.zero, transform.rotation);
            tempDot.transform.SetParent(rootDot, false);
            listDot.Add(tempDot.GetComponent<Image>());
        }

        CheckDot();
        AutoMove();
        UpdateDataTip();
        IsShowArrow = true;
        // Fades the carousel in once the slots are filled.
        AlphaTip();
    }

    private void InitLocal() {
        List<MasterTip> list = new List<MasterTip>();
        foreach (string json in TutorialDefine.TipsData) {
            MasterTip masterTip = new MasterTip();
            masterTip.Deserialize(json);
            list.Add(masterTip);

        }
        // Every ImageLinkBinder is flagged IsLocal before the bundled tips are shown.
        foreach(var link in ImageLinks) {
            link.IsLocal = true ;
        }

        // Init sets this back to false if only one bundled tip exists.
        IsShowArrow = true;
        Init(list);
    }

    public void UpdateDataTip() {
        if (!IsInit) {
            if (IsShowFullImage) {
                IsInit = true;
            }
            // Slot 1 is the center; the neighbours wrap around the list, e.g. with 4 tips,
            // currentTip 1 gives prev 4 and next 2, and currentTip 4 gives prev 3 and next 1.
            listTipViewModel[1].UpdateData(listMasterTip[currentTip - 1]);
            if (listMasterTip.Count == 1) {
                return;
            }
            int prevTip = currentTip - 1;
            int nextTip = currentTip + 1;
            if (prevTip == 0) {
                prevTip = listMasterTip.Count;
            }

            if (nextTip > listMasterTip.Count) {
                nextTip = 1;
            }

            listTipViewModel[0].UpdateData(listMasterTip[prevTip - 1]);
            listTipViewModel[2].UpdateData(listMasterTip[nextTip - 1]);
        }
    }

    public void MoveScroll() {
        // A drag of more than 10 units either way completes a slide; a positive x means the
        // content was pulled right, so the previous tip is shown. Smaller drags snap back to 0
        // over 0.25 s.
        if (scroll.anchoredPosition.x > 10) {
            MoveRight();
        } else if (scroll.anchoredPosition.x < -10) {
            MoveLeft();
        } else {
            LeanTween.moveLocalX(scroll.gameObject, 0, 0.25f);
        }
    }

    public void MoveLeft() {
        // Slides the content to the left panel's position, then ChangeLeft rotates the slots.
        LeanTween.moveLocalX(scroll.gameObject, left, 0.25f).setOnComplete(ChangeLeft);
    }

    public void MoveRight() {
        LeanTween.moveLocalX(scroll.gameObject, right, 0.25f).setOnComplete(ChangeRight);
    }

    private void ChangeLeft() {
        try {
            // Left goes to the right panel, center to the left, and right becomes the center. The
            // list is then rotated so its index order again matches left, center and right, and
            // the scroll is recentered.
            listTipViewModel[0].transform.SetParent(rightPanel.transform, false);
            listTipViewModel[1].transform.SetParent(leftPanel.transform, false);
            listTipViewModel[2].transform.SetParent(centerPanel.transform, false);
            tipViewModelTemp = listTipViewModel[0];
            listTipViewModel.RemoveAt(0);
            listTipViewModel.Add(tipViewModelTemp);
            scrollRect.horizontalNormalizedPosition = 0.5f;
            listDot[currentTip - 1].sprite = dotDefault;
            // Advances with wrap, e.g. with 3 tips, currentTip 3 becomes 1.
            currentTip++;
            if (currentTip > listMasterTip.Count) {
                currentTip = 1;
            }

            listDot[currentTip - 1].sprite = dotHight;
            UpdateDataTip();
            // Restarting the timer gives a full 7 seconds before the next automatic slide,
            // including after a manual one.
            if (autoMove) {
                StopAutoMove();
                AutoMove();
            }
        } catch (Exception e) {
            Logger.Log(e.ToString());
        }
    }

    private void ChangeRight() {
        try {
            // Mirrors ChangeLeft: right goes to the left panel, and the last list entry is moved
            // to the front.
            listTipViewModel[0].transform.SetParent(centerPanel.transform, false);
            listTipViewModel[1].transform.SetParent(rightPanel.transform, false);
            listTipViewModel[2].transform.SetParent(leftPanel.transform, false);
            tipViewModelTemp = listTipViewModel[2];
            listTipViewModel.RemoveAt(2);
            listTipViewModel.Insert(0, tipViewModelTemp);
            scrollRect.horizontalNormalizedPosition = 0.5f;
            listDot[currentTip - 1].sprite = dotDefault;
            // Steps back with wrap, e.g. currentTip 1 becomes the tip count.
            currentTip--;
            if (currentTip == 0) {
                currentTip = listMasterTip.Count;
            }

            listDot[currentTip - 1].sprite = dotHight;
            UpdateDataTip();
            if (autoMove) {
                StopAutoMove();
                AutoMove();
            }
        } catch (Exception e) {
            Logger.Log(e.ToString());
        }
    }

    public void AutoMove() {
        if (autoMove) { return; }

        // Scheduling happens only while the GameObject itself is active; otherwise the flag stays
        // false so a later call can try again.
        if (gameObject.activeSelf) {
            autoMove = true;
            InvokeRepeating("MoveLeft", 7, 7);
        }
    }

    public void StopAutoMove() {
        if (!autoMove) {
            return;
        }

        if (gameObject.activeSelf) {
            autoMove = false;
            CancelInvoke("MoveLeft");
        }
    }

    public void CheckDot() {
        try {
            for (int i = 0; i < listDot.Count; i++) {
                // Dot i is 0-based and currentTip is 1-based, so dot i is highlighted when i + 1
                // equals currentTip.
                if (i + 1 == currentTip) {
                    listDot[i].sprite = dotHight;
                } else {
                    listDot[i].sprite = dotDefault;
                }
            }
        } catch (Exception e) {
            Logger.Log(e.ToString());
        }
    }

    public void AlphaTip() {
        if (canvasGroup != null) {
            // Tweens a value from 0 to 1 over 0.25 s and feeds it to UpdateAlpha each frame.
            LeanTween.value(gameObject, 0, 1, 0.25f).setOnUpdate(UpdateAlpha);
        }
    }

    public void UpdateAlpha(float val) {
        if (canvasGroup != null) {
            canvasGroup.alpha = val;
        }
    }

    protected override void OnDestroy() {
        dotDefault = null;
        dotHight = null;
        for(int i = 0; i < listDot.Count; i++) {
            listDot[i] = null;
        }
        base.OnDestroy();
    }
}
