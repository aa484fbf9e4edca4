/*
 * Plays an arena opening story and then switches to the training tutorial scene. There are three
 * lines: two fixed ones and one formatted with the player's nickname. Each line fades in and out
 * on a CanvasGroup. openningStep records the current phase, canTouch locks input while fades run,
 * and countTime drives auto-advance from Update. currentStoryIndex counts the lines shown: it
 * equals listStory.Count after the last line and Count + 1 once the scene is about to switch. A
 * tap finishes a fade, cuts the wait short, or reveals or answers the tap-to-continue prompt, and
 * skip jumps straight to the end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DialogArenaOpeningViewModel : SceneContext
{
    #region Property
    bool _isShowTapToContinues;
    public bool IsShowTapToContinues
    {
        get
        {
            return this._isShowTapToContinues;
        }
        set
        {
            this._isShowTapToContinues = value;
            NotifyProperty("IsShowTapToContinues", value);
        }
    }

    bool _isShowSkip = true;
    public bool IsShowSkip
    {
        get
        {
            return this._isShowSkip;
        }
        set
        {
            this._isShowSkip = value;
            NotifyProperty("IsShowSkip", value);
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }
    #endregion

    #region BasicMethod

    /// <summary>
    /// Các Module cần hide, trước khi Context Show
    /// </summary>
    public override List<ContextEnum> HideModules()
    {
        return new List<ContextEnum> { ContextEnum.MODULE_HEADER, ContextEnum.MODULE_FOOTER };
    }

    public override bool IsCache
    {
        get
        {
            return false;
        }
    }

    public Text text;
    public CanvasGroup CanvasGroup;

    [Show]
    int currentStoryIndex;

    public List<string> listStory = new List<string>();

    public bool canTouch = true;
    float countTime;
    float timeFade = 1f;

    OpenningStep openningStep;

    Run RunShowSkip;

    /// <summary>
    /// The whole scene fades in over 1.5 times the transition time. The loop waits until
    /// ShowTransitionCallBack sets isTransitionCompleted, and OnSkipBtnClick can also set it early.
    /// </summary>
    protected override IEnumerator ShowTransition()
    {
        canvasGroup.alpha = 0;
        isTransitionCompleted = false;
        Logger.Log("ShowTransition LeanTween begin");
        LeanTween.value(this.gameObject, 0, 1, GameDefine.TRANSITION_TIME * 1.5f).setOnUpdate(UpdateAlpha)
            .setOnComplete(ShowTransitionCallBack);
        Logger.Log("ShowTransition LeanTween end");

        while (!isTransitionCompleted)
        {
            yield return null;
        }
        Logger.Log("ShowTransition end");
    }

    protected override IEnumerator HideTransition()
    {
        isTransitionCompleted = false;
        // The hide transition reuses the same completion callback to end its wait loop.
        LeanTween.value(this.gameObject, 1, 0, GameDefine.TRANSITION_TIME).setOnUpdate(UpdateAlpha)
            .setOnComplete(ShowTransitionCallBack);

        while (!isTransitionCompleted)
        {
            yield return null;
        }
    }

    /// <summary>
    /// BeforeShow resets all story state here, because IsCache is false and the flow must start
    /// fresh each time.
    /// </summary>
    override public void BeforeShow()
    {
        base.BeforeShow();
        IsShowTapToContinues = false;
        IsShowSkip = true;
        listStory.Clear();

        listStory.Add(GameDefine.ARENA_TRANING_M20_1);
        listStory.Add(GameDefine.ARENA_TRANING_M20_2);

        AppData.UserInfo userInfo = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne();
        // The third line puts the nickname into the format string. It needs a stored UserInfo
        // record.
        listStory.Add(string.Format(GameDefine.ARENA_TRANING_M20_3, userInfo.Nickname));

        canTouch = true;

        currentStoryIndex = 0;
        text.text = string.Empty;
        SoundManager._Instance.PlayBgmGachiTrainingOpening();
        openningStep = OpenningStep.OPENING_STEP_TRANSITION_SHOW;
    }

    override public void AfterShow()
    {
        base.AfterShow();
        // The first line starts only after the scene's show transition has finished.
        nextStory();
    }

    override public void BeforeHide()
    {
        base.BeforeHide();
        canTouch = false;
    }

    override public void AfterHide()
    {
        base.AfterHide();
        canTouch = false;
    }

    /// <summary>
    /// countTime grows only while input is unlocked. A shown line fades out after 5 seconds. When
    /// the index equals Count, meaning the last line is shown, nothing happens here, so the last
    /// line waits for a tap or skip.
    /// </summary>
    public void Update()
    {
        if (canTouch)
        {
            countTime += Time.deltaTime;
            if (currentStoryIndex < listStory.Count)
            {
                if (countTime >= 5)
                {
                    fadeOutText();
                }
            }
            else
            {
                // Once the index is Count + 1, the switch to the tutorial happens after timeFade,
                // 1 second, has passed.
                if (currentStoryIndex == listStory.Count + 1)
                {
                    if (countTime >= timeFade)
                    {
                        canTouch = false;
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHI_TRANING_TUTORIAL_A);
                    }
                }
            }
        }
    }

    /// <summary>
    /// This cancels tweens on the scene object. If the show transition was still running, it forces
    /// full alpha and a completed state. Setting the index to Count makes the fade-out's nextStory
    /// step to Count + 1, which ends the story.
    /// </summary>
    public void OnSkipBtnClick()
    {
        LeanTween.cancel(gameObject);
        if (openningStep == OpenningStep.OPENING_STEP_TRANSITION_SHOW && !isTransitionCompleted)
        {
            canvasGroup.alpha = 1;
            isTransitionCompleted = true;
        }
        currentStoryIndex = listStory.Count;
        IsShowSkip = false;
        IsShowTapToContinues = false;
        fadeOutText();
    }

    /// <summary>
    /// Input is locked for the 1-second fade. Its callback unlocks input before calling nextStory,
    /// because nextStory returns early while canTouch is false.
    /// </summary>
    public void fadeOutText()
    {
        canTouch = false;
        countTime = 0;
        openningStep = OpenningStep.OPENING_STEP_FADE_OUT;
        LeanTween.alphaCanvas(CanvasGroup, 0, timeFade).setOnComplete((object obj) => {
            canTouch = true;
            nextStory();
        });
    }

    /// <summary>
    /// countTime is reset so each line gets a fresh 5-second display time.
    /// </summary>
    public void finishFadeIn()
    {
        canTouch = true;
        countTime = 0;
        openningStep = OpenningStep.OPENING_STEP_SHOW;

        // After the last line, unless skipped, the step becomes TRANSITION_HIDE and the tap prompt
        // appears after 5 seconds. The checks inside the callback stop it from acting on a scene
        // that was skipped, destroyed or hidden.
        if (currentStoryIndex == listStory.Count && IsShowSkip)
        {
            openningStep = OpenningStep.OPENING_STEP_TRANSITION_HIDE;
            RunShowSkip = Run.After(5, () =>
            {
                if (IsShowSkip && this != null && this.gameObject != null && Status == BaseContext.ContextStatus.SHOW)
                {
                    IsShowTapToContinues = true;
                }
            });
        }
    }

    /// <summary>
    /// With three lines, the calls show indexes 0, 1 and 2 in turn. The fourth call, with the index
    /// at 3, moves it to 4 so that Update can switch scenes. Only the first line waits an extra
    /// second before it fades in.
    /// </summary>
    public void nextStory()
    {
        if (canTouch == false)
        {
            return;
        }
        if (currentStoryIndex < listStory.Count)
        {
            canTouch = false;
            openningStep = OpenningStep.OPENING_STEP_FADE_IN;
            text.text = listStory[currentStoryIndex];
            currentStoryIndex += 1;
            CanvasGroup.alpha = 0;
            LeanTween.alphaCanvas(CanvasGroup, 1, timeFade).setOnComplete((object obj) =>
            {
                finishFadeIn();
            }).setDelay(currentStoryIndex == 1 ? 1 : 0);
        }
        else if (currentStoryIndex == listStory.Count)
        {
            currentStoryIndex = listStory.Count + 1;
        }
    }

    public void OnClickContinues()
    {
        SoundManager._Instance.PlayClick();
        // When the prompt is showing after the last line, a tap acts like skip.
        if (IsShowTapToContinues && currentStoryIndex == listStory.Count)
        {
            OnSkipBtnClick();
        }
        else
        {
            switch (openningStep)
            {
                case OpenningStep.OPENING_STEP_TRANSITION_SHOW:

                    break;
                // A tap before the 5-second timer fires cancels the timer and shows the prompt at
                // once.
                case OpenningStep.OPENING_STEP_TRANSITION_HIDE:
                    if (RunShowSkip != null)
                    {
                        RunShowSkip.Abort();
                        if (IsShowSkip && this != null && this.gameObject != null && Status == BaseContext.ContextStatus.SHOW)
                        {
                            IsShowTapToContinues = true;
                        }
                    }

                    break;
                // A tap during a fade-in cancels the tween, shows the text fully and finishes as
                // if the fade had ended.
                case OpenningStep.OPENING_STEP_FADE_IN:
                    LeanTween.cancel(CanvasGroup.gameObject);
                    CanvasGroup.alpha = 1;
                    finishFadeIn();
                    break;
                case OpenningStep.OPENING_STEP_SHOW:
                    // Setting 10 pushes countTime past the 5-second limit, so the next Update
                    // starts the fade-out.
                    countTime = 10f;
                    break;
                case OpenningStep.OPENING_STEP_FADE_OUT:
                    break;
                default:
                    break;
            }
        }
    }
    #endregion
}
