/*
 * Drives the gacha screen's background carousel and the row of gacha choices. Init rebuilds one
 * ChoiceGachaModel row per MasterGacha over several frames by cloning a template row.
 * InitGachaBaner then copies the chosen gacha's priority backgrounds into listPriority and starts
 * auto-rotation. The carousel keeps three GachaBackGroundViewModel slots in listGachaInfo, ordered
 * left, center, right, while the 1-based CurrentItem points at the centered entry. MoveLeft and
 * MoveRight tween the scroll; their completion handlers reparent and rotate the slots so index 1
 * is again the center. Auto-rotation is an InvokeRepeating of AutoMoveAction, and button
 * visibility is animated with LeanTween from the current entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Foundation.Databinding.Components;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bindable properties below raise NotifyProperty from the ModuleContext base so bound views update
/// whenever the value is assigned.
/// </summary>
public class LoopScrollViewGacha : ModuleContext
{
    /// <summary>
    /// Captures an 11-character run of letters, digits, underscore or hyphen that follows one of
    /// the listed link markers; GetVideoId reads it to decide between native video playback and a
    /// web view.
    /// </summary>
    private const string YOUTUBELINKREGEX =
        @"(?:.+?)?(?:\/v\/|watch\/|\?v=|\&v=|youtu\.be\/|\/v=|^youtu\.be\/)([a-zA-Z0-9_-]{11})+";

    /// <summary>
    /// Seconds between automatic moves; InitGachaBaner resets it to 6.25, and SetAutoMove changes
    /// it only when more than one entry exists.
    /// </summary>
    public float timeAutoMove = 6.25f;
    public float page;
    /// <summary>
    /// Rest x positions of the side panels, captured in Start; MoveLeft tweens the scroll to left
    /// and MoveRight and HideGachaInfoAction tween it to right.
    /// </summary>
    public float left;
    public float right;
    /// <summary>
    /// 1-based index of the centered entry in listPriority, so every read subtracts 1; moves wrap
    /// it between 1 and listPriority.Count.
    /// </summary>
    public int CurrentItem;
    public ScrollRect choiceGachaScrolRect;
    public RectTransform scroll;
    /// <summary>
    /// Drag handler for the carousel; the isMove setter disables it during a tween and several
    /// methods enable it only when more than one entry exists.
    /// </summary>
    public ScrollRectThreshold scrollRect;

    public CanvasGroup canvasGroup;
    public RectTransform leftPanel;
    public RectTransform centerPanel;
    public RectTransform rightPanel;
    public GameObject ButtonPlayVideo;

    /// <summary>
    /// Parent for cloned choice rows; gachaChoiceObject is both the first row and the template the
    /// clones are copied from.
    /// </summary>
    public Transform rootChoiceObject;
    public GameObject gachaChoiceObject;
    public GameObject ButtonBannerDetail;
    public GameObject ButtonCharacterDetail;
    public GameObject ButtonLinkSpecialShop;
    public GameObject GuaranteeGacha;
    private bool _isGuaranteeGacha;
    private string _guaranteeGachaProgress;
    public SceneGachaViewModel sceneGacha;
    public ScrollScrectSnapGacha scrollScrectSnapGacha;

    public Dictionary<string, string> clearCacheSkeleton = new Dictionary<string, string>();
    public Dictionary<string, string> clearCacheBanner = new Dictionary<string, string>();
    /// <summary>
    /// Must hold three slots in left, center, right order, because indices 0, 1 and 2 are used
    /// directly and rotated after each move.
    /// </summary>
    public List<GachaBackGroundViewModel> listGachaInfo;
    /// <summary>
    /// Element 0 is always the template's own ChoiceGachaModel; later elements are clones, so row i
    /// matches the gacha list index i.
    /// </summary>
    public List<ChoiceGachaModel> listChoiceGacha = new List<ChoiceGachaModel>();
    /// <summary>
    /// Working copy of the selected gacha's PriorityList, filtered during the tutorial;
    /// CurrentItem, GetLeftItem and GetRightItem index into it.
    /// </summary>
    public List<AppData.MasterGachaBackground.PriorityGachaBackground> listPriority =
        new List<AppData.MasterGachaBackground.PriorityGachaBackground>();

    /// <summary>
    /// Holds the slot taken out of listGachaInfo while ChangeLeft or ChangeRight rotates the list.
    /// </summary>
    private GachaBackGroundViewModel temp;
    /// <summary>
    /// Records that rotation should be running; StartTempAutoMove resumes only while this is set,
    /// and StopTempAutoMove leaves it untouched.
    /// </summary>
    private bool autoMove;
    private bool _isMove;
    private bool _isShowArrow;
    private bool _isHaveMoreOneGacha;
    private bool _isBanner;
    private bool _isShowSpecialShop;
    /// <summary>
    /// Blocks further arrow clicks until Delay clears it half a second after a move completes.
    /// </summary>
    private bool isClickMove;
    /// <summary>
    /// Last scroll tween, kept so a new move or snap-back can cancel it before starting another.
    /// </summary>
    private LTDescr ltMonsterGacha;


    public bool IsGuaranteeGacha
    {
        get { return _isGuaranteeGacha; }
        set
        {
            _isGuaranteeGacha = value;
            NotifyProperty("IsGuaranteeGacha", _isGuaranteeGacha);
        }
    }

    public string GuaranteeGachaProgress
    {
        get { return _guaranteeGachaProgress; }
        set { 
            _guaranteeGachaProgress = value;
            NotifyProperty("GuaranteeGachaProgress", _guaranteeGachaProgress);
        }
    }

    /// <summary>
    /// Setting this true turns off the drag handler, so the user cannot drag while a move tween is
    /// running.
    /// </summary>
    private bool isMove
    {
        get { return _isMove; }
        set
        {
            _isMove = value;
            scrollRect.enabled = !value;
        }
    }

    public bool IsShowArrow
    {
        get { return _isShowArrow; }
        set
        {
            _isShowArrow = value;
            NotifyProperty("IsShowArrow", value);
        }
    }

    /// <summary>
    /// Besides the binding, AutoMoveAction reads this to decide whether rotation continues.
    /// </summary>
    public bool IsHaveMoreOneGacha
    {
        get { return _isHaveMoreOneGacha; }
        set
        {
            _isHaveMoreOneGacha = value;

            NotifyProperty("IsHaveMoreOneGacha", value);
        }
    }

    public bool IsBanner
    {
        get { return _isBanner; }
        set
        {
            _isBanner = value;

            NotifyProperty("IsBanner", value);
        }
    }

    public bool IsShowSpecialShop
    {
        get { return _isShowSpecialShop; }
        set
        {
            _isShowSpecialShop = value;

            NotifyProperty("IsShowSpecialShop", value);
        }
    }

    /// <summary>
    /// Captures the panels' rest positions as tween targets and starts with the first entry
    /// centered.
    /// </summary>
    private void Start()
    {
        isMove = false;
        CurrentItem = 1;
        left = leftPanel.anchoredPosition.x;
        right = rightPanel.anchoredPosition.x;
    }

    /// <summary>
    ///     Hàm khởi tạo dữ liệu cho các gacha choice
    /// </summary>
    /// <param name="lGacha"></param>
    public void Init(List<AppData.MasterGacha> lGacha)
    {
        // Clears the click lock so arrows work after a re-init even if a Delay call was pending.
        isClickMove = false;

        if (lGacha != null && gameObject != null)
        {
            // Started by name so BeforeHide can stop it with StopCoroutine("InitData").
            StartCoroutine("InitData", lGacha);
        }
    }

    /// <summary>
    /// Rebuilds the choice rows across several frames, then sets up snap scrolling by row count and
    /// finally calls sceneGacha.CheckDefault.
    /// </summary>
    private IEnumerator InitData(List<AppData.MasterGacha> lGacha)
    {
        if (choiceGachaScrolRect != null)
        {
            choiceGachaScrolRect.enabled = false;
        }

        if (rootChoiceObject != null)
        {
            rootChoiceObject.gameObject.SetActive(true);
        }

        // Outside the tutorial the first entry whose Id is "99999" is removed; the caller's list
        // itself is modified, not a copy.
        if (!TutorialService.IsTutorial())
        {
            for (int i = 0; i < lGacha.Count; i++)
            {
                if (lGacha[i].Id == "99999")
                {
                    lGacha.RemoveAt(i);
                    break;
                }
            }
        }

        if (lGacha != null && lGacha.Count > 0)
        {
            bool tutorial = TutorialService.IsTutorial();

            sceneGacha.frame.SetParent(transform, false);
            if (listChoiceGacha != null && listChoiceGacha.Count > 0)
            {
                // Starts at 1 because element 0 is the template, which is kept; each clone is
                // hidden for a frame and then destroyed.
                for (int i = 1; i < listChoiceGacha.Count; i++)
                {
                    if (listChoiceGacha[i] != null)
                    {
                        listChoiceGacha[i].gameObject.SetActive(false);
                        yield return null;
                        DestroyImmediate(listChoiceGacha[i].gameObject, true);
                        yield return null;
                    }
                }
                listChoiceGacha.Clear();
            }

            // The template goes back in as element 0 so that listChoiceGacha[i] lines up with
            // lGacha[i] in the loop below.
            listChoiceGacha.Add(gachaChoiceObject.GetComponent<ChoiceGachaModel>());
            if (tutorial)
            {
                HardCodeImageLocal(lGacha[0], gachaChoiceObject);
            }
            listChoiceGacha[0].UpdateData(lGacha[0]);
            yield return null;
            // With the template inactive, each Instantiate copy starts inactive and is activated
            // explicitly; the template is turned back on after the loop.
            gachaChoiceObject.SetActive(false);
            for (int i = 1; i < lGacha.Count; i++)
            {
                // worldPositionStays false on the next SetParent makes the clone take its local
                // layout from rootChoiceObject rather than keep the zero world position.
                GameObject go = Instantiate(gachaChoiceObject, Vector3.zero, transform.rotation);

                go.SetActive(true);
                go.transform.SetParent(rootChoiceObject, false);

                listChoiceGacha.Add(go.GetComponent<ChoiceGachaModel>());
                if (tutorial)
                {
                    HardCodeImageLocal(lGacha[i], go);
                }
                listChoiceGacha[i].UpdateData(lGacha[i]);
                // One clone per frame spreads the creation cost across frames.
                yield return null;
            }

            gachaChoiceObject.SetActive(true);
        }

        yield return null;

        // Counted on lGacha after any removal, so arrows appear from five gachas upward.
        IsShowArrow = lGacha.Count >= 5;

        // With more than four rows snap scrolling is turned on and every row except the first two
        // and the last becomes a snap target; for example seven rows add rows 2, 3, 4 and 5.
        if (listChoiceGacha != null && listChoiceGacha.Count > 4)
        {
            scrollScrectSnapGacha.enabled = true;
            choiceGachaScrolRect.enabled = true;

            if (scrollScrectSnapGacha != null)
            {
                // isStart stays false while the target list is refilled and is set back to true
                // once it is complete.
                scrollScrectSnapGacha.isStart = false;
                scrollScrectSnapGacha.btn.Clear();
            }
            for (int i = 0; i < listChoiceGacha.Count; i++)
            {
                if (i == 0 || i == 1 || i == listChoiceGacha.Count - 1)
                {
                    continue;
                }
                scrollScrectSnapGacha.btn.Add(listChoiceGacha[i].GetComponent<RectTransform>());
            }
            if (scrollScrectSnapGacha != null)
            {
                scrollScrectSnapGacha.isStart = true;
            }
        }
        else
        {
            // Four rows or fewer fit without scrolling; InitGachaBaner instead shifts
            // rootChoiceObject sideways to lay them out.
            choiceGachaScrolRect.enabled = false;
            scrollScrectSnapGacha.enabled = false;
        }

        yield return null;
        // Runs one frame after all rows are in place, so it sees the finished list.
        sceneGacha.CheckDefault();
    }

    /// <summary>
    /// During the tutorial, rows whose ImageOffId is "1" or "2" mark their first child
    /// ImageLinkBinder as local; other rows are left as they are.
    /// </summary>
    private void HardCodeImageLocal(AppData.MasterGacha gacha, GameObject go)
    {
        if (gacha.ImageOffId == "1" || gacha.ImageOffId == "2")
        {
            ImageLinkBinder image =
                go.GetComponentInChildren<ImageLinkBinder>();
            if (image != null)
            {
                image.IsLocal = true;
            }
        }
    }

    /// <summary>
    ///     Hàm xử lý click vào gacha choiec
    /// </summary>
    /// <param name="masterGacha"></param>
    public void InitGachaBaner(AppData.MasterGacha masterGacha)
    {
        // Null or RARE_MEDAL selections leave the carousel and buttons exactly as they were.
        if (masterGacha == null || masterGacha.GachaType == GachaTypeEnum.RARE_MEDAL)
        {
            return;
        }
        
        // Only RARE_MONSTER_GACHA can be a guarantee gacha; every other type clears the flag.
        if (masterGacha.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA)
        {
            IsGuaranteeGacha = masterGacha.IsGachaGuarantee;
        }
        else
        {
            IsGuaranteeGacha = false;
        }

        if (IsGuaranteeGacha)
        {
            // Both values default to 0, so the progress text is still formatted when the config or
            // the user record is missing.
            int GUARANTEE_POINT_CONDITION = 0;
            int GUARANTEE_POINT_USER = 0;
            AppData.CommonResource config =  SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>();
            if (config != null)
            {
                GUARANTEE_POINT_CONDITION = config.GachaGuaranteePointCondition;
            }

            AppData.UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            if (userInfo != null)
            {
                if (masterGacha.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA)
                {
                    GUARANTEE_POINT_USER = (int) userInfo.GachaMonsterGuaranteePoint;
                }
                else
                {
                    GUARANTEE_POINT_USER = (int) userInfo.GachaSkillGuaranteePoint;
                }
            }

            // The user's points fill the first placeholder and the required points the second;
            // with 30 and 100 the format receives {0}=30 and {1}=100.
            GuaranteeGachaProgress = String.Format(GameDefine.GUARANTEE_GACHA_PROGRESS, GUARANTEE_POINT_USER, GUARANTEE_POINT_CONDITION);
        }

        // Rotation is stopped here and restarted only in the PriorityList branch, so a gacha
        // without priorities leaves it stopped.
        timeAutoMove = 6.25f;
        StopAutoMove();

        if (masterGacha.MasterGachaBackground == null)
        {
            // A gacha without a background hides the carousel and its side controls.
            scroll.gameObject.SetActive(false);
            IsHaveMoreOneGacha = false;
        }
        else if (masterGacha.MasterGachaBackground.PriorityList != null)
        {
            scroll.gameObject.SetActive(true);
            // A new selection always starts at its first entry.
            CurrentItem = 1;
            listPriority.Clear();
            // Copied so that tutorial filtering never changes the master data's own list.
            listPriority = new List<AppData.MasterGachaBackground.PriorityGachaBackground>(masterGacha.MasterGachaBackground
                .PriorityList);

            try
            {
                // In the tutorial, entries whose non-empty OriginalMonsterId is not among the
                // tutorial monsters are dropped; entries with an empty id stay. With tutorial
                // monsters A and B, entries for A, C and an empty id keep A and the empty one.
                if (TutorialService.IsTutorial())
                {
                    List<AppData.MasterGachaBackground.PriorityGachaBackground> removeList =
                        new List<AppData.MasterGachaBackground.PriorityGachaBackground>();
                    List<AppData.MasterGachaBox.Monster> lMonster = SF.Get<GachaService>().GetTutorialMonster();
                    if (lMonster != null && lMonster.Count > 0)
                    {
                        for (int i = 0; i < listPriority.Count; i++)
                        {
                            string originalId = listPriority[i].OriginalMonsterId;
                            if (!string.IsNullOrEmpty(originalId))
                            {
                                bool add = true;
                                for (int j = 0; j < lMonster.Count; j++)
                                {
                                    if (lMonster[j].Id == originalId)
                                    {
                                        add = false;
                                        break;
                                    }
                                }
                                if (add)
                                {
                                    removeList.Add(listPriority[i]);
                                }
                            }
                        }

                        // Removals are collected first and applied afterwards so the index loop
                        // above is not disturbed.
                        if (removeList != null && removeList.Count > 0)
                        {
                            for (int i = 0; i < removeList.Count; i++)
                            {
                                listPriority.Remove(removeList[i]);
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception is logged and swallowed; the list keeps whatever removals were
                // already applied.
                Logger.Log("Bug check monster sexy Gacha");
            }

            // The drag handler and the side arrows are turned off when fewer than two items remain.
            // With zero items UpdateData and the buttons are also skipped.
            IsHaveMoreOneGacha = scrollRect.enabled = listPriority.Count > 1;

            if (listPriority.Count > 0)
            {
                UpdateData();
                CheckShowButton();
            }

            // Runs even with zero or one entry; the first AutoMoveAction tick then sees
            // IsHaveMoreOneGacha false and stops rotation.
            AutoMove();
        }

        if (listChoiceGacha != null && listChoiceGacha.Count <= 4)
        {
            // Shifts the rows 80 units right per missing row out of four: three rows give x = 80
            // and one row gives x = 240.
            rootChoiceObject.localPosition = new Vector3(80 * (4 - listChoiceGacha.Count), 0, 0);
        }
    }

    /// <summary>
    /// Fills only the center slot, with isClick false, then starts its monster animation.
    /// </summary>
    private void UpdateData()
    {
        if (listPriority != null && listPriority.Count > 0)
        {
            listGachaInfo[1].UpdateData(listPriority[CurrentItem - 1], false);
            listGachaInfo[1].MoveMonster();
        }
    }

    /// <summary>
    /// Returns false when the centered entry is a recommend entry whose master or original monster
    /// uses this animation id, so ClearCacheCurrent does not release a skeleton that is on screen;
    /// listPriority must be non-empty.
    /// </summary>
    public bool ValidateMonsterInPreference(string animationID)
    {
        if (listPriority[CurrentItem - 1].LoopType == GameDefine.GACHA_RECOMMEND)
        {
            if (listPriority[CurrentItem - 1].MasterMonster != null &&
                listPriority[CurrentItem - 1].MasterMonster.AnimationId.Equals(animationID))
            {
                return false;
            }

            if (listPriority[CurrentItem - 1].OriginalMonster != null &&
                listPriority[CurrentItem - 1].OriginalMonster.AnimationId.Equals(animationID))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns false when the centered entry is a banner entry showing this banner id, so its
    /// texture is kept in the cache.
    /// </summary>
    public bool ValidateBannerInPreference(string BannerID)
    {
        if (listPriority[CurrentItem - 1].LoopType == GameDefine.GACHA_BANNER &&
            !String.IsNullOrEmpty(listPriority[CurrentItem - 1].BannerId) && listPriority[CurrentItem - 1].BannerId.Equals(BannerID))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Decides the outcome of a drag by a 10-unit threshold: released at x = 25 the scroll moves
    /// right, at x = -25 it moves left, and between -10 and 10 it snaps back to 0 in 0.1 s.
    /// </summary>
    public void MoveScroll()
    {
        if (scroll.anchoredPosition.x > 10)
        {
            MoveRight();
        }
        else
        if (scroll.anchoredPosition.x < -10)
        {
            MoveLeft();
        }
        else
        {
            if (ltMonsterGacha != null && LeanTween.isTweening(ltMonsterGacha.uniqueId))
            {
                LeanTween.cancel(ltMonsterGacha.uniqueId);
            }
            
            ltMonsterGacha = LeanTween.moveLocalX(scroll.gameObject, 0f, 0.1f);
        }
    }

    public void OnPointerUp()
    {
        
    }

    private float alphaTemp = 0;

    /// <summary>
    /// Fades the carousel by drag position. At 0.6 alpha is 1 - 0.6 - 0.25 = 0.15, at 0.4 it is 0.4
    /// - 0.25 = 0.15, at 0.1 it is 0.15 / 0.25 = 0.6, at 0.9 also 0.6, and at 0.5 every test fails
    /// so alpha is 1.
    /// </summary>
    public void UpdateAlpha()
    {
        alphaTemp = 0;
        if (scrollRect.horizontalNormalizedPosition > 0.51f && scrollRect.horizontalNormalizedPosition < 0.75f)
        {
            alphaTemp = (1 - scrollRect.horizontalNormalizedPosition - 0.25f);
            UpdateAlphaForObject(alphaTemp);
        }
        else
        {
            if (scrollRect.horizontalNormalizedPosition < 0.49f && scrollRect.horizontalNormalizedPosition > 0.25f)
            {
                alphaTemp = scrollRect.horizontalNormalizedPosition - 0.25f;
                UpdateAlphaForObject(alphaTemp);
            }
            else
            {
                if (scrollRect.horizontalNormalizedPosition < 0.25 && scrollRect.horizontalNormalizedPosition > 0)
                {
                        alphaTemp = -(scrollRect.horizontalNormalizedPosition - 0.25f) / 0.25f;
                        UpdateAlphaForObject(alphaTemp);
                }
                else
                {
                    if (scrollRect.horizontalNormalizedPosition > 0.75f)
                    {
                        alphaTemp = (scrollRect.horizontalNormalizedPosition - 0.75f) / 0.25f;
                        UpdateAlphaForObject(alphaTemp);
                    }
                    else
                    {
                        UpdateAlphaForObject(1);
                    }
                }
            }
        }
        // Rotation pauses while the primary pointer is held and resumes after release if autoMove
        // is still set.
        if (!Input.GetMouseButton(0))
        {
            StartTempAutoMove();
        }
        else
        {
            StopTempAutoMove();
        }
    }

    /// <summary>
    /// Applies one alpha to the canvas group and to the skeleton of every slot.
    /// </summary>
    public void UpdateAlphaForObject(float val)
    {
        canvasGroup.alpha = val;

        for (int i = 0; i < listGachaInfo.Count; i++)
        {
            listGachaInfo[i].AlphaSkeleton(val);
        }
    }

    /// <summary>
    /// Fades only slot 0, which after any completed move is the slot under leftPanel.
    /// </summary>
    public void UpdateAlphaMonsterRight(float val)
    {
        listGachaInfo[0].AlphaSkeleton(val);
    }

    /// <summary>
    /// Cancels the pending invoke but keeps autoMove set, so StartTempAutoMove can resume it.
    /// </summary>
    public void StopTempAutoMove()
    {
        CancelInvoke("AutoMoveAction");
    }

    void StartTempAutoMove()
    {
        // The IsInvoking check keeps repeated calls from stacking invokes; a resume waits a full
        // interval before the first move.
        if (autoMove && !IsInvoking("AutoMoveAction"))
        {
            InvokeRepeating("AutoMoveAction", timeAutoMove, timeAutoMove);
        }

    }

    /// <summary>
    ///     Chuyển hướng sang trái
    /// </summary>
    public void MoveLeft(bool isClick = true)
    {
        // Ignored while a move is running. Loads the right neighbor into slot 2, tweens the scroll
        // to left over 0.5 s and advances CurrentItem with wrap: with three entries CurrentItem 3
        // becomes 4 and wraps to 1.
        if (!isMove)
        {
            isMove = true;
            listGachaInfo[2].UpdateData(listPriority[GetRightItem() - 1], isClick);
            listGachaInfo[1].DeleteEffect();

            if (ltMonsterGacha != null && LeanTween.isTweening(ltMonsterGacha.uniqueId))
            {
                LeanTween.cancel(ltMonsterGacha.uniqueId);
            }

            ltMonsterGacha = LeanTween.moveLocalX(scroll.gameObject, left, .5f).setOnComplete(ChangeLeft)
                .setEase(LeanTweenType.easeOutCubic);
            // Hides the buttons for the duration of the move; it still reads the outgoing entry
            // because CurrentItem has not changed yet.
            AnimationButton(false);
            CurrentItem++;

            if (CurrentItem > listPriority.Count)
            {
                CurrentItem = 1;
            }
            // Buttons return after 0.35 s, before ChangeLeft rotates the slots at 0.5 s, so
            // CheckShowButtonLeft measures the incoming slot 2.
            Invoke("CheckShowButtonLeft", .35f);
        }
    }

    /// <summary>
    ///     Công chuyển hướng sang trái
    /// </summary>
    private void ChangeLeft()
    {
        // Runs when the left tween ends: the old center moves to leftPanel, the incoming slot to
        // centerPanel and the old left slot to rightPanel; rotating the list then restores left,
        // center, right order.
        listGachaInfo[1].HideCharacter();
        listGachaInfo[1].ClearShadowAndImage();
        listGachaInfo[0].transform.SetParent(rightPanel.transform, false);
        listGachaInfo[1].transform.SetParent(leftPanel.transform, false);
        listGachaInfo[2].transform.SetParent(centerPanel.transform, false);

        temp = listGachaInfo[0];
        listGachaInfo.RemoveAt(0);
        listGachaInfo.Add(temp);
        // Recentering the normalized position returns the content to the middle for the next drag.
        scrollRect.horizontalNormalizedPosition = .5f;
        listGachaInfo[1].MoveMonster();

        // The click lock is released half a second after the move completes.
        Invoke("Delay", .5f);
        isMove = false;

        // Restarting makes the next automatic move happen a full interval after this one.
        if (autoMove)
        {
            StopAutoMove();
            AutoMove();
        }
    }

    /// <summary>
    ///     Chuyển hướng sang phải
    /// </summary>
    public void MoveRight()
    {
        // Mirror of MoveLeft. Slot 0 is refreshed only while leftPanel is active, and CurrentItem
        // moves back with wrap: with four entries 1 becomes 0 and wraps to 4.
        if (!isMove)
        {
            isMove = true;
            if (leftPanel.gameObject.activeSelf)
            {
                listGachaInfo[0].UpdateData(listPriority[GetLeftItem() - 1], true);
            }
            listGachaInfo[1].DeleteEffect();

            if (ltMonsterGacha != null && LeanTween.isTweening(ltMonsterGacha.uniqueId))
            {
                LeanTween.cancel(ltMonsterGacha.uniqueId);
            }

            ltMonsterGacha = LeanTween.moveLocalX(scroll.gameObject, right, .5f).setOnComplete(ChangeRight)
                .setEase(LeanTweenType.easeOutCubic);
            AnimationButton(false);
            CurrentItem--;
            if (CurrentItem < 1)
            {
                CurrentItem = listPriority.Count;
            }

            Invoke("CheckShowButtonRight", .35f);

        }
    }

    /// <summary>
    ///     Đổi chiều sang phải xong thì sẽ trả cái cũ về vị trí cũ
    /// </summary>
    private void ChangeRight()
    {
        // Runs when the right tween ends: the incoming slot 0 goes to centerPanel, the old center
        // to rightPanel and the old right slot to leftPanel, then the last slot is moved to the
        // front.
        listGachaInfo[1].HideCharacter();
        listGachaInfo[1].ClearShadowAndImage();
        listGachaInfo[0].transform.SetParent(centerPanel.transform, false);
        listGachaInfo[1].transform.SetParent(rightPanel.transform, false);
        listGachaInfo[2].transform.SetParent(leftPanel.transform, false);

        temp = listGachaInfo[2];
        listGachaInfo.RemoveAt(2);
        listGachaInfo.Insert(0, temp);

        scrollRect.horizontalNormalizedPosition = .5f;
        listGachaInfo[1].MoveMonster();

        Invoke("Delay", .5f);
        isMove = false;

        if (autoMove)
        {
            StopAutoMove();
            AutoMove();
        }
    }

    /// <summary>
    ///     Hàm xử lý auto chuyển sang trái
    /// </summary>
    public void AutoMove()
    {
        // Only starts when not already running, so repeated calls never stack invokes.
        if (!autoMove)
        {
            autoMove = true;
            InvokeRepeating("AutoMoveAction", timeAutoMove, timeAutoMove);
        }
    }

    public void StopAutoMove()
    {
        if (autoMove)
        {
            autoMove = false;
            CancelInvoke("AutoMoveAction");
        }
    }

    private void AutoMoveAction()
    {
        // Each tick moves left with isClick false; with fewer than two entries, or with the object
        // inactive, rotation stops for good until AutoMove is called again.
        if (autoMove && IsHaveMoreOneGacha && gameObject.activeSelf)
        {
            MoveLeft(false);
        }
        else
        {
            StopAutoMove();
        }
    }

    /// <summary>
    ///     Hiệu ứng button hiện button video và detail
    /// </summary>
    /// <param name="isShowVideo"></param>
    /// <param name="isShowDetail"></param>
    /// <param name="gachaBG"></param>
    public void AnimationButton(bool isShowVideo = false, bool isShowDetail = false,
        GachaBackGroundViewModel gachaBG = null)
    {
        // IsBanner changes only for entries that show details; other entries keep the previous
        // value. Every access here needs a non-empty listPriority.
        if (listPriority[CurrentItem - 1] != null && listPriority[CurrentItem - 1].IsShowDetail)
        {
            if (listPriority[CurrentItem - 1].LoopType == GameDefine.GACHA_BANNER)
            {
                IsBanner = true;
            }
            else if (listPriority[CurrentItem - 1].LoopType == GameDefine.GACHA_RECOMMEND)
            {
                IsBanner = false;
            }
        }

        if (listPriority[CurrentItem - 1] != null && listPriority[CurrentItem - 1].IsShowButtonSpecialShop)
        {
            IsShowSpecialShop = true;
        }
        else
        {
            IsShowSpecialShop = false;
        }

        // The video button appears only when asked and the entry has a non-empty URL; its height
        // comes from the given slot, or from the center slot when none is passed.
        if (isShowVideo && listPriority[CurrentItem - 1].URL != string.Empty)
        {
            if (gachaBG != null)
            {
                float videoHight = gachaBG.GetHightButtonVideo();
                ButtonPlayVideo.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-255, videoHight, 0);
            }
            else
            {
                float videoHight = listGachaInfo[1].GetHightButtonVideo();
                ButtonPlayVideo.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-255, videoHight, 0);
            }
            LeanTween.scale(ButtonPlayVideo, Vector3.one, .2f);
            LeanTween.alpha(ButtonPlayVideo.GetComponent<RectTransform>(), 1, .2f);
        }
        else
        {
            LeanTween.scale(ButtonPlayVideo, Vector3.one * .5f, .25f);
            LeanTween.alpha(ButtonPlayVideo.GetComponent<RectTransform>(), 0, .25f);
        }

        if (isShowDetail && listPriority[CurrentItem - 1].IsShowDetail)
        {
            // A button already at full size is first snapped to half size and made transparent, so
            // the grow and fade-in replays every time it is shown.
            if (ButtonBannerDetail.transform.localScale == Vector3.one)
            {
                LeanTween.alpha(ButtonBannerDetail.GetComponent<RectTransform>(), 0, 0);
                ButtonBannerDetail.transform.localScale = Vector3.one * .5f;
            }
            LeanTween.scale(ButtonBannerDetail, Vector3.one, .2f);
            LeanTween.alpha(ButtonBannerDetail.GetComponent<RectTransform>(), 1, .2f);
            if (ButtonCharacterDetail.transform.localScale == Vector3.one)
            {
                LeanTween.alpha(ButtonCharacterDetail.GetComponent<RectTransform>(), 0, 0);
                ButtonCharacterDetail.transform.localScale = Vector3.one * .5f;
            }
            LeanTween.scale(ButtonCharacterDetail, Vector3.one, .2f);
            LeanTween.alpha(ButtonCharacterDetail.GetComponent<RectTransform>(), 1, .2f);

        }
        else
        {
            // Skipping buttons already at zero scale avoids restarting the hide tween; at the end
            // ScaleGachaDetail zeroes both buttons.
            if (ButtonBannerDetail.transform.localScale != Vector3.zero)
            {
                LeanTween.scale(ButtonBannerDetail, Vector3.one * .5f, .25f).setOnComplete(ScaleGachaDetail);
                LeanTween.alpha(ButtonBannerDetail.GetComponent<RectTransform>(), 0, .25f);
            }

            if (ButtonCharacterDetail.transform.localScale != Vector3.zero)
            {
                LeanTween.scale(ButtonCharacterDetail, Vector3.one * .5f, .25f).setOnComplete(ScaleGachaDetail);
                LeanTween.alpha(ButtonCharacterDetail.GetComponent<RectTransform>(), 0, .25f);
            }
        }


        if (isShowDetail && listPriority[CurrentItem - 1] != null && listPriority[CurrentItem - 1].IsShowButtonSpecialShop)
        {
            // Shown only when details are requested and the current entry enables the special shop
            // button.
            if (ButtonLinkSpecialShop.transform.localScale == Vector3.one)
            {
                LeanTween.alpha(ButtonLinkSpecialShop.GetComponent<RectTransform>(), 0, 0);
                ButtonLinkSpecialShop.transform.localScale = Vector3.one * .5f;
            }
            LeanTween.scale(ButtonLinkSpecialShop, Vector3.one, .2f);
            LeanTween.alpha(ButtonLinkSpecialShop.GetComponent<RectTransform>(), 1, .2f);

        }
        else if (ButtonLinkSpecialShop.transform.localScale != Vector3.zero)
        {
            // ScaleButtonLinkSpecialShop zeroes the button only if it is still at 0.4 or below
            // when the tween ends, so a show that already raised it is not undone.
            LeanTween.scale(ButtonLinkSpecialShop, Vector3.one * .35f, .25f).setOnComplete(ScaleButtonLinkSpecialShop);
            LeanTween.alpha(ButtonLinkSpecialShop.GetComponent<RectTransform>(), 0, .25f);
        }


        // The guarantee badge appears only for banner entries of a guarantee gacha, and only when
        // details are requested.
        if (isShowDetail && IsGuaranteeGacha && listPriority[CurrentItem - 1] != null && listPriority[CurrentItem - 1].LoopType == GameDefine.GACHA_BANNER)
        {
            if (GuaranteeGacha.transform.localScale == Vector3.one)
            {
                GuaranteeGacha.transform.localScale = Vector3.one * .5f;
            }
            LeanTween.scale(GuaranteeGacha, Vector3.one, .2f);
        }
        else if (GuaranteeGacha.transform.localScale != Vector3.zero)
        {
            LeanTween.scale(GuaranteeGacha, Vector3.one * .35f, .25f).setOnComplete(ScaleGuaranteeGacha);
        }
    }

    /// <summary>
    /// Zeroes both detail buttons; it is the completion callback of either hide tween.
    /// </summary>
    public void ScaleGachaDetail()
    {
        ButtonBannerDetail.transform.localScale = Vector3.zero;
        ButtonCharacterDetail.transform.localScale = Vector3.zero;
    }

    public void ScaleButtonLinkSpecialShop()
    {
        if (ButtonLinkSpecialShop.transform.localScale.x <= .4f)
        {
            ButtonLinkSpecialShop.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Zeroes the shop button without the size check that ScaleButtonLinkSpecialShop makes.
    /// </summary>
    public void ScaleButtonLinkSpecialShopToZero()
    {
        ButtonLinkSpecialShop.transform.localScale = Vector3.zero;
    }

    public void ScaleGuaranteeGacha()
    {
        GuaranteeGacha.transform.localScale = Vector3.zero;
    }

    /// <summary>
    ///     Xóa hình hiện tại
    /// </summary>
    public void ClearAllShadowAndImage()
    {
        // Hides the character and clears the shadow and image in all slots.
        for (int i = 0; i < listGachaInfo.Count; i++)
        {
            listGachaInfo[i].HideCharacter();
            listGachaInfo[i].ClearShadowAndImage();
        }
    }

    private void CheckShowButton()
    {
        AnimationButton(true, true);
    }

    /// <summary>
    /// Passes slot 2, the slot about to become the center, because this runs before ChangeLeft
    /// rotates the list.
    /// </summary>
    private void CheckShowButtonLeft()
    {
        AnimationButton(true, true, listGachaInfo[2]);
    }

    /// <summary>
    /// Passes slot 0, the slot about to become the center, because this runs before ChangeRight
    /// rotates the list.
    /// </summary>
    private void CheckShowButtonRight()
    {
        AnimationButton(true, true, listGachaInfo[0]);
    }

    /// <summary>
    ///     Hiển thị video
    /// </summary>
    public void OpenVideo()
    {
        // Checks CurrentItem against the list bounds before reading the entry; with an
        // out-of-range index nothing happens.
        int position = CurrentItem - 1;
        AppData.MasterGachaBackground.PriorityGachaBackground priority = null;
        if (listPriority != null && listPriority.Count > position && position >= 0)
        {
            priority = listPriority[position];
        }

        if (priority != null && priority.URL.Trim() != string.Empty)
        {
            string link = priority.URL;
            string videoid = GetVideoId(link);
            // When no id can be extracted the link opens in a full-screen web view with an error
            // callback on SceneManager's object; otherwise the video plays natively, reports
            // DidFinishPlayVideo to sceneGacha's object and rotation stops.
            if (videoid == null || videoid == string.Empty)
            {
                WebViewAndroid mWebViewAndroid = new WebViewAndroid();
                mWebViewAndroid.SetCallbackError(SceneManager.Instance.gameObject.name, "ShowWebViewLoadError");
                mWebViewAndroid.SetFullscreen(true);
                mWebViewAndroid.LoadURL(link);
                mWebViewAndroid.SetVisibility(true);
            }
            else
            {
                bool isLowDevice = DeviceHelper.IsDeviceMemoryOK();

                NativeHelper.PlayYoutubeVideo(sceneGacha.gameObject.name, "DidFinishPlayVideo", videoid, isLowDevice);
                DidStartPlayVideo();
            }
        }
    }

    /// <summary>
    /// HÀm xử lý khi bắt đầu play video
    /// </summary>
    public void DidStartPlayVideo()
    {
        // Stops rotation while the video plays.
        Logger.Log("Call DidStartPlayVideo");
        StopAutoMove();
    }

    private string GetVideoId(string input)
    {
        var regx = new Regex(YOUTUBELINKREGEX);
        var matchs = regx.Matches(input);

        foreach (Match match in matchs)
        {
            foreach (Group group in match.Groups.Cast<Group>().Where(
                groupdata => !groupdata.ToString().StartsWith("http://") &&
                !groupdata.ToString().StartsWith("https://") &&
                !groupdata.ToString().StartsWith("youtu") &&
                !groupdata.ToString().StartsWith("www.")))
            {
                return group.ToString();
            }
        }

        return string.Empty;
    }

    /// <summary>
    ///     Hiển thị thông tin background hiện tại
    /// </summary>
    public void OnClickDetailBackGround()
    {
        // Opens either the monster dialog or a web page for the centered entry, depending on the
        // entry's flags, and logs the click both through ActionWriter and through the LANBETO
        // event log; any exception is logged and swallowed.
        try
        {
            int position = CurrentItem - 1;
            AppData.MasterGachaBackground.PriorityGachaBackground priority = null;
            if (listPriority != null && listPriority.Count > position && position >= 0)
            {
                priority = listPriority[position];
            }

            if (priority != null && priority.IsShowDetail)
            {
                // The monster dialog takes precedence; it stops rotation, and OnBackGacha restarts
                // it when the dialog closes.
                if (priority.IsShowMonsterInfo && priority.MasterMonster != null)
                {
                    StopAutoMove();
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_MAX_PARAM,
                        DialogContext.CreateCallBacks(new BaseContext.Callback(OnBackGacha)), priority.MasterMonster.Id);
                    //New Log
                    var actionLog = new CountUserClickAction(CountUserClickAction.ClickTargetTypeEnum.BACKGROUND_GACHA,
                        sceneGacha.gachaInfoViewModel.MasterGacha.GachaBackgroundId, priority.MasterMonster.Id);
                    // Uses the background id of sceneGacha.gachaInfoViewModel's gacha together
                    // with the monster id.
                    ActionWriter.InitWithAction(actionLog).Write();

                    var newLog = new GarveTec.LANBETOLogBuilder();
                    newLog.SetName("COUNT_USER_CLICK")
                        .Append("click_target_type", actionLog.ClickTargetType)
                        .Append("target_value", actionLog.TargetValue)
                        .Append("raw_value", actionLog.RawValue);
                    GarveTec.LANBETOLog.LogEvent(newLog);
                }
                else
                    if (priority.PageId != string.Empty && !priority.PageId.Equals("0"))
                    {
                        StopAutoMove();
                        string pageId = priority.PageId;
                        // For pageId 12 this builds "{SERVER_URL}/web/page?id=12&{WebParam()}";
                        // BackToGame restarts rotation when the view closes.
                        string webViewHelpUrl = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, pageId,
                            SettingHelper.WebParam());
                        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW,
                            DialogContext.CreateCallBacks(
                                new BaseContext.Callback(BackToGame)),
                            HelpViewModel.WebStaticType.Gacha, webViewHelpUrl,
                            pageId);

                        //New Log
                        var bgID = string.Empty;
                        // Falls back to an empty background id when no choice is selected.
                        if (sceneGacha.choice != null && sceneGacha.choice.MasterGacha != null)
                        {
                            bgID = sceneGacha.choice.MasterGacha.GachaBackgroundId;
                        }

                        var actionLog = new CountUserClickAction(CountUserClickAction.ClickTargetTypeEnum.BACKGROUND_GACHA,
                            bgID, string.Empty);
                        ActionWriter.InitWithAction(actionLog).Write();

                        var newLog = new GarveTec.LANBETOLogBuilder();
                        newLog.SetName("COUNT_USER_CLICK")
                            .Append("click_target_type", actionLog.ClickTargetType)
                            .Append("target_value", actionLog.TargetValue)
                            .Append("raw_value", actionLog.RawValue);
                        GarveTec.LANBETOLog.LogEvent(newLog);
                        
                    }
            }
        }
        catch
        {
            Debug.LogError("Check null fix exception");
        }
        
    }

    /// <summary>
    /// Dialog callbacks resume rotation when the user returns.
    /// </summary>
    public void OnBackGacha(params object[] args)
    {
        AutoMove();
    }

    public void BackToGame(params object[] args)
    {
        AutoMove();
    }

    /// <summary>
    ///     Hàm xử lý chuyển đến gacha choice khách chỉ định
    /// </summary>
    /// <param name="index"></param>
    public void MoveToGacha(int index)
    {
        // Indices up to 3 all snap to target 0; higher indices are offset by 3, so index 5 moves
        // to target 2.
        if (index > 3)
        {
            index = index - 3;
            scrollScrectSnapGacha.MoveToButton(index);
        }
        else
        {
            scrollScrectSnapGacha.MoveToButton(0);
        }
    }

    public void ShowGachaInfo()
    {
        // Slides the carousel back to center over 0.35 s, then shows leftPanel, refills slot 0
        // with the left neighbor, and enables dragging and arrows only when the entry count is not
        // 1.
        LeanTween.moveLocalX(scroll.gameObject, 0f, .35f).setOnComplete(() =>
        {
            leftPanel.gameObject.SetActive(true);
            int position = GetLeftItem() - 1;
            if (listPriority != null && listPriority.Count > position && listGachaInfo != null &&
                listGachaInfo.Count > 0)
            {
                if (leftPanel.gameObject.activeSelf)
                {
                    listGachaInfo[0].UpdateData(listPriority[position], true);
                }

                bool isEnable = listPriority.Count != 1;
                scrollRect.enabled = isEnable;
                IsHaveMoreOneGacha = isEnable;
            }
            else
            {
                // With no valid entry to show on the left, dragging and arrows stay off.
                const bool isEnable = false;
                scrollRect.enabled = isEnable;
                IsHaveMoreOneGacha = isEnable;
            }
        });
    }

    public void HideGachaInfo(System.Action callBack = null)
    {
        // Started by name, like InitData; the optional callback runs after the slide-out.
        StartCoroutine("HideGachaInfoAction", callBack);
    }

    private IEnumerator HideGachaInfoAction(System.Action callBack = null)
    {
        // Stops rotation and hides leftPanel a frame before sliding to the right position;
        // rotation is not restarted here.
        StopAutoMove(); 
        leftPanel.gameObject.SetActive(false);
        yield return null;
        LeanTween.moveLocalX(scroll.gameObject, right, .35f).setOnComplete(() =>
        {
            if (callBack != null)
            {
                callBack.Invoke();
            }
        });
    }

    /// <summary>
    ///     Vẽ monster bên trái
    /// </summary>
    public void UpdateLeft()
    {
        // Turns dragging and arrows on whenever the count is not 1, and fills slot 0 with the left
        // neighbor only in that case.
        IsHaveMoreOneGacha = scrollRect.enabled = listPriority.Count != 1;
        if (IsHaveMoreOneGacha)
        {
            listGachaInfo[0].UpdateData(listPriority[GetLeftItem() - 1], true);
        }
    }

    /// <summary>
    ///     Xóa hiệu ứng hiện hai bên khi swipe
    /// </summary>
    public void ClearEffectChangeMonster()
    {
        // Needs all three slots to be present.
        listGachaInfo[0].DeleteEffect();
        listGachaInfo[1].DeleteEffect();
        listGachaInfo[2].DeleteEffect();
    }
    
    public void ClearCurrentCache()
    {
        StartCoroutine("ClearCurrentCacheAction");

    }

    private IEnumerator ClearCurrentCacheAction()
    {
        // Releases cached assets of every entry except the center and its two neighbors, and only
        // when more than one entry exists. With five entries and CurrentItem 2, indices 1, 0 and 2
        // are kept and 3 and 4 are cleared.
        if (listPriority != null && listPriority.Count > 1)
        {
            for (int i = 0; i < listPriority.Count; i++)
            {
                if (i != CurrentItem - 1 && i != GetLeftItem() - 1 && i != GetRightItem() - 1)
                {
                    // Each clearing runs as its own coroutine, with an extra frame after each one
                    // started.
                    StartCoroutine(ClearCacheCurrent(i));
                    yield return null;
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// Banner entries release their texture unless the center shows the same banner; recommend
    /// entries release the original and master monster skeletons unless the center uses the same
    /// animation id.
    /// </summary>
    private IEnumerator ClearCacheCurrent(int index)
    {
        if (listPriority != null)
        {
            if (listPriority.Count > index && listPriority[index].LoopType == GameDefine.GACHA_BANNER)
            {
                if (ValidateBannerInPreference(listPriority[index].BannerId))
                {
                    TextureGachaManager.Instance.ClearCacheById(listPriority[index].BannerId);
                    yield return null;
                }
            }
            else if (listPriority.Count > index && listPriority[index].LoopType == GameDefine.GACHA_RECOMMEND)
            {
                
                if (listPriority.Count > index && listPriority[index].OriginalMonster != null &&
                    ValidateMonsterInPreference(listPriority[index].OriginalMonster.AnimationId))
                {
                    AssetBundleManager.Instance.clearSkeletonGacha(listPriority[index].OriginalMonster.AnimationId);
                    yield return null;
                }

                if (listPriority.Count > index && listPriority[index].MasterMonster != null &&
                    ValidateMonsterInPreference(listPriority[index].MasterMonster.AnimationId))
                {
                    AssetBundleManager.Instance.clearSkeletonGacha(listPriority[index].MasterMonster.AnimationId);
                    yield return null;
                }
            }
        }
        yield return null;
    }

    #region Move scroll

    public void OnClickMoveRight()
    {
        // Arrow clicks are ignored until Delay clears the lock half a second after a move
        // completes.
        if (!isClickMove)
        {
            isClickMove = true;
            MoveRight();
        }
    }

    public void OnClickMoveLeft()
    {
        if (!isClickMove)
        {
            isClickMove = true;
            MoveLeft();
        }
    }

    #endregion

    private void Delay()
    {
        isClickMove = false;
    }

    /// <summary>
    /// 1-based left neighbor with wrap: CurrentItem 1 with four entries gives 4, and with an empty
    /// list it gives 1.
    /// </summary>
    public int GetLeftItem()
    {
        int positionleft = CurrentItem - 1;
        if (positionleft == 0)
        {
            positionleft = listPriority.Count == 0 ? 1 : listPriority.Count;
        }

        return positionleft;
    }

    public int GetRightItem()
    {
        // 1-based right neighbor with wrap: CurrentItem 4 of four gives 1, and an empty list also
        // gives 1.
        int rightItem = CurrentItem + 1;
        if (rightItem > listPriority.Count)
        {
            rightItem = 1;
        }

        return rightItem;
    }

    public void SetAutoMove(float time)
    {
        // Changes the interval only when more than one entry exists; the restart makes the new
        // interval take effect immediately.
        if (listPriority.Count > 1)
        {
            timeAutoMove = time;
            StopAutoMove();
            AutoMove();
        }
    }

    private bool ValidateMonsterOriganlSameTwoBanner(int pos1, int pos2)
    {
        // True only when neither entry is a banner and both share the same original monster id.
        if (listPriority[pos1].LoopType == GameDefine.GACHA_BANNER || listPriority[pos2].LoopType == GameDefine.GACHA_BANNER)
        {
            return false;
        }

        if (listPriority[pos1].OriginalMonster.Id == listPriority[pos2].OriginalMonster.Id)
        {
            return true;
        }

        return false;
    }

    public void BackToDefaultPosition()
    {
        // Puts the scroll back at the origin without a tween.
        scroll.transform.localPosition = Vector3.zero;
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        // Stopping by name works only because Init started the coroutine by name.
        StopCoroutine("InitData");
    }

    public void CheckFreeGacha()
    {
        // Asks every row whose gacha is FREE_GACHA to refresh its free-gacha state.
        if (listChoiceGacha != null && listChoiceGacha.Count > 0)
        {
            for (int i = 0; i < listChoiceGacha.Count; i++)
            {
                if (listChoiceGacha[i].MasterGacha != null && listChoiceGacha[i].MasterGacha.GachaType == GachaTypeEnum.FREE_GACHA)
                {
                    listChoiceGacha[i].CheckGachaFree();
                }
            }
        }
    }
}
