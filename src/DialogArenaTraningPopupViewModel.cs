/*
 * Runs a scripted arena training dialog that reveals a list of tips one character at a time, each
 * beside a monster image placed according to the tip's monster type. PassParams reads the tip
 * lists and display modes and resets per-show state. AfterShow, or AfterShow2, starts
 * StartShowTip, which runs PrepareShowTip's positioning and intro animation and then ShowTip's
 * typewriter coroutine. OnTapScreen moves through each tip's texts and then through the tips. When
 * Tips is used up, it either moves into the Tips2 sequence with a blinking image popup, plays a
 * closing effect, or fires DialogCallBack(0). The isSkip and isShowImageTrainsition flags gate
 * taps and every delayed callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DialogArenaTraningPopupViewModel : DialogContext
{
	/// <summary>
	/// Sequence currently being shown; OnTapScreen walks it by IndexOf, and it is replaced by Tips2
	/// once the image transition starts.
	/// </summary>
	public List<TipData> Tips;
    // data when complete Tips
    public List<TipData> Tips2;

    /// <summary>
    /// Tip and text index on screen; OnTapScreen reads both to pick the next text or the next tip.
    /// </summary>
    public TipData CurrentTip;
    public int CurrentIndex;

    public GameObject Popup;

    public GameObject MonsterImage;
    public GameObject bgImage;

    public Text textPro;

    public GameObject bgBlack;
	/// <summary>
	/// Layout anchors whose position, size and scale setUpPos copies: Pos1 for centre-type tips,
	/// Pos2 for all other types.
	/// </summary>
	public GameObject PopupPos1;
	public GameObject PopupPos2;
    public GameObject MonsterImagePos1;
    public GameObject MonsterImagePos2;
    public GameObject arrow;

    public GameObject ImagePopupType2;
    public GameObject ImagePopupType2Icon;
    public CanvasGroup ImagePopupType2Canvas;

    private bool _isAnimating = false;
    public GameObject effectGiay;
	public GameObject effectSao;

	public AttachSound SoundNextStory;
	/// <summary>
	/// Set only by onClickSkip; once true, taps are ignored and each pending Run.After callback
	/// does nothing.
	/// </summary>
	private bool isSkip;

    private bool _showSkip = false;
    /// <summary>
    /// When true, PassParams lays out the first tip immediately; BeforeHide sets it back to true.
    /// </summary>
    public bool isFirstSetupPos = true;

    public event EndTipHandler EndTip;

    public bool ShowSkip
    {
        get
        {
            return this._showSkip;
        }
        set
        {
            this._showSkip = value;
            NotifyProperty("ShowSkip", value);
        }
    }

    /// <summary>
    /// Setting true hides the continue arrow, but setting false does not show it again; UpdateText
    /// shows it explicitly when a multi-text tip is waiting for a tap.
    /// </summary>
    public bool IsAnimating
    {
        get
        {
            return this._isAnimating;
        }
        set
        {
            this._isAnimating = value;
            if(value) 
            {
                this.arrow.SetActive(!value);
            }
            this.NotifyProperty("IsAnimating", value);
        }
    }

    private string _monsterImageId;
    public string MonsterImageId
    {
        get
        {
            return this._monsterImageId;
        }
        set
        {
            this._monsterImageId = value;
            NotifyProperty("MonsterImageId", value);
        }
    }

    /// <summary>
    /// Loads the sprite for iconTrainingTips2 with its pivot centred; the callback skips assignment
    /// if the sprite or the Image is missing.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();

        TextureManager.Instance.LoadResourceToSprite("8337", (Sprite s) =>
        {
            if (s != null && this.iconTrainingTips2 != null)
            {
                this.iconTrainingTips2.sprite = s;
            }
        }, false, new Vector2(0.5f, 0.5f), new Vector4());   
    }

    #region Context Display

    /// <summary>
    /// Zoom-in mode fades the dialog's CanvasGroup from 0 to 1 and scales the object from zero to
    /// one, both over 0.2s; other modes use the base transition.
    /// </summary>
    protected override IEnumerator ShowTransition()
    {
        if (isShowByZoomIn)
        {
            float transitionTime = 0.2f;
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                canvasGroup.alpha = 0;
                LeanTween.alphaCanvas(canvasGroup, 1.0f, transitionTime);
            }

            // Blocks input on the header while the dialog zooms in.
            if (SceneManager.Instance.HeaderViewModel != null)
            {
                SceneManager.Instance.HeaderViewModel.BlockScreen = true;
            }
                
            Canvas mainCanvas = GetComponent<Canvas>();
            if (mainCanvas != null)
            {

                RectTransform uiMainPopupTranform = (RectTransform)gameObject.transform;
                uiMainPopupTranform.localScale = Vector3.zero;

                // In zoom-in mode PassParams leaves ShowSkip false, so the skip control appears
                // only after the scale tween finishes.
                LeanTween.scale(gameObject, Vector3.one, transitionTime).setOnComplete(() =>
                    {
                        ShowSkip = true;
                });
                yield return transitionTime;
            }
        }
        else
        {
            yield return base.ShowTransition();
        }
    }

	public override void BeforeShow()
	{
		base.BeforeShow();

        // Cleared so text from an earlier run is not seen before typing begins.
        textPro.text = string.Empty;

        // The blink loop is started by name so BeforeHide can stop it by the same string; it runs
        // only when PassParams received a Tips2 list.
        if (isShowImage)
        {
            StartCoroutine("AlphaBlinkAction");
        }
	}

    private GameObject tipTraining;
    private GameObject tipTraining2;

	public override void AfterShow()
	{
		base.AfterShow();

        // In the type-2 mode, a drop-down prefab is loaded once, reused on later shows, parented
        // under this dialog and drawn above it at sorting order 51.
        if (isShowByZozo)
        {
            if (tipTraining2 == null)
            {
                tipTraining2 = Instantiate(Resources.Load("DialogContexts/DialogArenaTrainingMoveDown", typeof(GameObject))) as GameObject;
            }

            if (this.gameObject != null && tipTraining2 != null)
            {
                tipTraining2.transform.SetParent(this.gameObject.transform, false);
                tipTraining2.SetActive(true);
                tipTraining2.GetComponent<Canvas>().sortingOrder = 51;
            }
        }

        // Requires Tips to be non-empty; the first tip is laid out without the monster-move
        // animation.
        StartCoroutine(StartShowTip(Tips[0]));    
	}

    /// <summary>
    /// Same start as AfterShow but with the animated monster move, and without the drop-down
    /// prefab.
    /// </summary>
    public void AfterShow2()
    {
        base.AfterShow();
        StartCoroutine(StartShowTip(Tips[0], true));    
    }

	/// <summary>
	/// Intro modes chosen in PassParams; PrepareShowTip runs each once and then clears its flag, so
	/// later tips skip the intro delays.
	/// </summary>
	private bool isShowByZoomIn;
	private bool isShowByZozo;

	private bool isShowImage;
    /// <summary>
    /// True while the end-of-sequence transition or closing effect is running; OnTapScreen ignores
    /// taps while it is set.
    /// </summary>
    private bool isShowImageTrainsition;

    private bool isShowEffectEnd;

    /// <summary>
    /// Set when args[3] is 2: popup and monster stay hidden until PrepareShowTip reveals them after
    /// a 1s delay.
    /// </summary>
    private bool waiToshowTips;

    /// <summary>
    /// Arguments: [0] the tip list; [1] intro type (1 zoom-in, 2 drop-down); [2] optional Tips2 and
    /// [3] image popup type, both read only when at least four arguments are passed; a fifth
    /// enables the closing effect; a sixth turns on the two particle objects. Null or empty args
    /// changes nothing.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        if(args != null && args.Length > 0)
        {
            // Every call resets all per-show state, so flags, alphas and lists from an earlier
            // PassParams do not carry over.
            MonsterImageId = GameDefine.ARENA_TRANING_MONSTER; 
            Tips = (List<TipData>)args[0];

            isShowByZoomIn = false;
            isShowByZozo = false;
            isShowImage = false;
            isShowImageTrainsition = false;
            this.ImagePopupType2.SetActive(false);
            this.ImagePopupType2Icon.SetActive(false);
            this.waiToshowTips = false;
            isShowEffectEnd = false;
            // Normal blink speed; OnTapScreen may raise it to 2.
            speedFade = 1;

            this.MonsterImage.GetComponent<CanvasGroup>().alpha = 1f;
            this.Popup.GetComponent<CanvasGroup>().alpha = 1f;

            Tips2 = null;

            IsAnimating = false;
            arrow.SetActive(false);
            isSkip = false;
            // Pushes alpha 0 through the bound property and the image popup canvas, so the blink
            // starts hidden.
            this.UpdateAlphaBlink(0f);

            if(tipTraining != null)
            {
                // Hides the closing-effect instance left by an earlier run.
                tipTraining.SetActive(false);
            }

            if (args.Length > 1)
            {
                // Any other value leaves both intro flags false, giving the plain layout.
                int type = (int)args[1];
                if (type == 1)
                    isShowByZoomIn = true;
                if (type == 2)
                    isShowByZozo = true;
            }

            if(args.Length > 3)
            {
                {
                    // A null third argument keeps Tips2 null and isShowImage false, so the run
                    // ends after Tips.
                    if (args[2] != null)
                    {
                        Tips2 = (List<TipData>)args[2];
                        isShowImage = true;
                    }

                    int type = (int)args[3];
                    if (type == 2)
                    {
                        this.ImagePopupType2.SetActive(true);
                        this.ImagePopupType2Icon.SetActive(true);
                        this.waiToshowTips = true;
                    }
                }
            }

            if(args.Length > 4)
            {
                // Only the argument count matters here; the value of args[4] is never read.
                isShowEffectEnd = true;
            }

			if (args.Length > 5 && effectGiay != null)
			{
				effectGiay.SetActive(true);
				effectSao.SetActive(true);
			}

            // Zoom-in mode hides the dim background and the popup so PrepareShowTip can fade the
            // popup in later; the delayed and drop-down modes also hide the monster.
            bgBlack.SetActive(!isShowByZoomIn);
            Popup.SetActive(!isShowByZoomIn);
            if(waiToshowTips || isShowByZozo)
            {
                Popup.SetActive(false);
                MonsterImage.SetActive(false);
            }
            ShowSkip = !isShowByZoomIn;

            if (isFirstSetupPos)
            {
                // Accesses Tips[0], so an empty list fails here as well as in AfterShow.
                setUpPos(Tips[0]);
            }
        }
    }

    /// <summary>
    /// Copies local position, size and scale from the chosen anchor objects onto the popup and
    /// monster image, and clears the text so the old line does not show in the new spot.
    /// </summary>
    public void setUpPos(TipData tip)
    {
        textPro.text = string.Empty;

        Vector3 newPosition = this.Popup.transform.position;
        newPosition.x = newPosition.x + 1f;

        if (tip.MonsterType == MONSTER_TYPE.MONSTER_TYPE_CENTER)
        {
            Popup.gameObject.transform.localPosition = this.PopupPos1.transform.localPosition;
            MonsterImage.gameObject.transform.localPosition = this.MonsterImagePos1.transform.localPosition;
            Popup.gameObject.GetComponent<RectTransform>().sizeDelta = this.PopupPos1.GetComponent<RectTransform>().sizeDelta;
            MonsterImage.gameObject.GetComponent<RectTransform>().sizeDelta = this.MonsterImagePos1.GetComponent<RectTransform>().sizeDelta;
            MonsterImage.gameObject.transform.localScale = this.MonsterImagePos1.gameObject.transform.localScale;
            // Centre tips keep the background unmirrored.
            bgImage.gameObject.transform.localScale = new Vector3(1,1,1);
        }
        else
        {
            Popup.gameObject.transform.localPosition = this.PopupPos2.transform.localPosition;
            MonsterImage.gameObject.transform.localPosition = this.MonsterImagePos2.transform.localPosition;
            Popup.gameObject.GetComponent<RectTransform>().sizeDelta = this.PopupPos2.GetComponent<RectTransform>().sizeDelta;
            MonsterImage.gameObject.GetComponent<RectTransform>().sizeDelta = this.MonsterImagePos2.GetComponent<RectTransform>().sizeDelta;
            MonsterImage.gameObject.transform.localScale = this.MonsterImagePos2.gameObject.transform.localScale;
            // An x scale of -1 mirrors the background horizontally for non-centre monsters.
            bgImage.gameObject.transform.localScale = new Vector3(-1,1,1);
        }
    }

    /// <summary>
    /// Gets the popup ready before any text is typed. Without animation it snaps to the layout,
    /// waits 0.3s and then plays any pending one-time intro. With animation it tweens the monster
    /// to the new anchor and fades the popup in. A final 0.2s pause follows in both cases; for
    /// example, a plain tip with no intro waits 0.3 + 0.2 = 0.5s.
    /// </summary>
    private IEnumerator PrepareShowTip(TipData tip, bool needAnim = false)
    {
        textPro.text = string.Empty;

        Vector3 newPosition = this.Popup.transform.position;
		newPosition.x = newPosition.x + 1f;

        float timeFade = 0.3f;
        if (!needAnim)
        {
            this.setUpPos(tip);

            yield return new WaitForSeconds(timeFade);

			// Zoom-in intro: 0.3s + 0.7s, then a 0.3s fade of the popup; the flag is then cleared.
			if (isShowByZoomIn)
			{
				yield return new WaitForSeconds(0.7f);
				CanvasGroup PopupCanvasGroup = Popup.GetComponent<CanvasGroup>();
				if (PopupCanvasGroup != null)
				{
					Popup.SetActive(true);
					PopupCanvasGroup.alpha = 0;
					LeanTween.alphaCanvas(PopupCanvasGroup, 1f, timeFade);
				}

				yield return new WaitForSeconds(timeFade);
				isShowByZoomIn = false;
			}

            // Delayed intro: 1s with both hidden, then both shown at once.
            if(waiToshowTips)
            {
                yield return new WaitForSeconds(1f);
                Popup.SetActive(true);
                MonsterImage.SetActive(true);
                waiToshowTips = false;
                yield return new WaitForSeconds(timeFade);
            }

            // Drop-down intro: after 0.583s the monster pops from half to full scale in 0.2s, then
            // 1.3s later the popup fades in over 0.3s.
            if(isShowByZozo)
            {
                yield return new WaitForSeconds(0.583f);
                MonsterImage.SetActive(true);
                MonsterImage.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
                LeanTween.scale(MonsterImage, new Vector3(1,1,1), 0.2f);
                yield return new WaitForSeconds(1.3f);
                Popup.SetActive(true);
				CanvasGroup PopupCanvasGroup = Popup.GetComponent<CanvasGroup>();
                if (PopupCanvasGroup != null)
                {
                    PopupCanvasGroup.alpha = 0;
                    LeanTween.alphaCanvas(PopupCanvasGroup, 1f, 0.3f);
                    yield return new WaitForSeconds(0.3f);
                }
                isShowByZozo = false;

                yield return new WaitForSeconds(timeFade);
            }
        }
        else
        {
            // The popup is hidden during the move; the completion callback shows it, applies
            // setUpPos to snap sizes and the mirror, and fades it from 0 to 1.
            Popup.SetActive(false);
            LeanTween.moveLocal(MonsterImage, tip.MonsterType == MONSTER_TYPE.MONSTER_TYPE_CENTER ? this.MonsterImagePos1.transform.localPosition : this.MonsterImagePos2.transform.localPosition, timeFade);
            LeanTween.scale(MonsterImage, tip.MonsterType == MONSTER_TYPE.MONSTER_TYPE_CENTER ? this.MonsterImagePos1.transform.localScale : this.MonsterImagePos2.transform.localScale, timeFade).setOnComplete(() => {
                Popup.SetActive(true);
                this.setUpPos(tip);
                CanvasGroup PopupCanvasGroup = Popup.GetComponent<CanvasGroup>();
                if (PopupCanvasGroup != null)
                {
                    PopupCanvasGroup.alpha = 0;
                    LeanTween.alphaCanvas(PopupCanvasGroup, 1f, timeFade);
                }
            });
            // Covers the 0.3s move plus the 0.3s fade started in the completion callback.
            yield return new WaitForSeconds(timeFade * 2);
        }

        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Marks animating first so OnTapScreen ignores taps during the layout, then types the tip's
    /// first text.
    /// </summary>
    private IEnumerator StartShowTip(TipData tip, bool needAnim = false)
    {
        IsAnimating = true;
        yield return PrepareShowTip(tip, needAnim);
        ShowTip(tip, 0);
    }

    /// <summary>
    /// Records the position OnTapScreen advances from, sets text offset, alignment, size and
    /// spacing for the monster type, and keeps a handle to the typing coroutine.
    /// </summary>
    private void ShowTip(TipData tip, int index)
    {
        CurrentTip = tip;
        CurrentIndex = index;

        string txt = tip.ListText[index];
        // fix offset text
        if (tip.MonsterType == MONSTER_TYPE.MONSTER_TYPE_CENTER)
        {
            // Centre tips use centred 27pt text with no top inset; other tips use top-left 24pt
            // text inset 21 units from the top.
            textPro.rectTransform.offsetMax = new Vector2(textPro.rectTransform.offsetMax.x, 0);
            textPro.alignment = TextAnchor.MiddleCenter;
            textPro.fontSize = 27;
            textPro.lineSpacing = 1.5f;

        }
        else
        {
            textPro.rectTransform.offsetMax = new Vector2(textPro.rectTransform.offsetMax.x, -21);
            textPro.alignment = TextAnchor.UpperLeft;
            textPro.fontSize = 24;
            textPro.lineSpacing = 1.27f;
        }
        _updateTextCoroutine = StartCoroutine(UpdateText(txt));
    }

    private Coroutine _updateTextCoroutine;

    public AttachPrefab effect;

    /// <summary>
    /// Typewriter effect. The text is split on the colour tags, and segments 2 and 4 in 1-based
    /// order are treated as the highlighted parts. Each step shows the typed prefix plus the rest
    /// of the text inside a tag with zero alpha, so the full string is laid out from the first
    /// frame. Example: "A&lt;color=#FF0000FF&gt;BC&lt;/color&gt;D" splits into "A", "BC", "D";
    /// typing "B" gives
    /// "A&lt;color=#FF0000FF&gt;B&lt;/color&gt;&lt;color=#ff005900&gt;CD&lt;/color&gt;".
    /// </summary>
    private IEnumerator UpdateText(string txt)
    {
        string[] stringSeparators = new string[] { "<color=#FF0000FF>", "</color>", "<color=#ff0059FF>" };
        string[] result = txt.Split(stringSeparators, StringSplitOptions.None);

        string textShow = string.Empty;

        IsAnimating = true;

        int index = 0;
        for (int i = 0; i < result.Length; i++)
        {
            var segment = result[i];
            index++;
            // Only the second and fourth segments are wrapped in colour, so at most two highlights
            // per text are supported.
            if (index == 2 || index == 4)
            {
                string lastColor = "<color=#FF0000FF>";
                // If the pink tag appears anywhere in the text, every highlighted segment uses
                // pink.
                if (txt.Contains("<color=#ff0059FF>"))
                {
                    lastColor = "<color=#ff0059FF>";
                }

                textShow += lastColor;
                textPro.text = textShow;
            }
            List<string> listChar = new List<string>();
            SplitString(segment, 1, listChar);

            string textShowCurrent = string.Empty;

            for (int j = 0; j < listChar.Count; j++)
            {
                string oneChar = listChar[j];
                textShowCurrent += oneChar;

                // This tag's alpha byte is 00, so the untyped remainder stays invisible but still
                // takes up space.
                string textShowLast = "<color=#ff005900>";

                for (int a = j + 1; a < listChar.Count; a++)
                {
                    textShowLast += listChar[a];
                }

                for (int a = i + 1; a < result.Length; a++)
                {
                    textShowLast += result[a];
                }

                textShowLast += "</color>";

                string strEnd = string.Empty;

                if (index == 2 || index == 4)
                {
                    strEnd = "</color>";
                }

                textPro.text = textShow + textShowCurrent + strEnd + textShowLast;

                // Spaces are added without a delay; every other character, including an empty
                // segment, waits 0.02s.
                if (!oneChar.Equals(" "))
                {
                    yield return new WaitForSeconds(0.02f);
                }
            }

            // The finished segment joins the fixed prefix, closed again if it was highlighted.
            textShow += segment;
            if (index == 2 || index == 4)
            {
                textShow += "</color>";
            }
        }

        // A tip with a single text moves on by itself after 1.5s; a tip with several texts shows
        // the arrow and waits for a tap.
        if (this.CurrentTip.ListText.Count == 1)
        {
            // for auto next
            yield return new WaitForSeconds(1.5f);
            IsAnimating = false;
            this.OnTapScreen();
        }
        else
        {
            IsAnimating = false;
            arrow.SetActive(!IsAnimating);
        }
    }

	/// <summary>
	/// Plays the click unless the flag is true; OnTapScreen passes true for single-text tips, so
	/// their automatic advance is silent.
	/// </summary>
	public void playSound(bool isSkip)
	{
		if (!isSkip)
		{
			SoundManager._Instance.PlayClick();
		}
	}

    /// <summary>
    /// Advances to the next text, then to the next tip; after the last tip it starts the Tips2
    /// phase, the closing effect, or closes with callback 0. Taps are ignored during transitions,
    /// after skip, and while text is typing.
    /// </summary>
    public void OnTapScreen()
    {
        if (isShowImageTrainsition || isSkip)
        {
            return;
        }

        if (this.IsAnimating)
        {
            return;
        }
           
        TipData tip = this.CurrentTip;
        var isEndText = false;
        if (this.CurrentTip.ListText.Count == 1)
        {
            isEndText = true;
        }

        int index = 0;
        if (this.CurrentTip != null)
        {
            index = this.CurrentIndex + 1;
            // Past the last text, the next tip is found by the current tip's position in Tips; if
            // it was the last, tip becomes null and the ending runs.
            if (index >= this.CurrentTip.ListText.Count)
            {
                int curIndex = this.Tips.IndexOf(this.CurrentTip);
                int indexNext = curIndex + 1;
                if (indexNext < this.Tips.Count)
                {
                    tip = Tips[indexNext];
                    index = 0;
                }
                else
                {
                    tip = null;
                }
            }
        }
        playSound(isEndText);
        if (tip != null)
        {
            // A new tip gets the monster-move animation only when its monster type differs from
            // the current one; otherwise it is laid out in place.
            if (tip != this.CurrentTip)
            {
                StartCoroutine(StartShowTip(tip,tip.MonsterType != this.CurrentTip.MonsterType));
            }
            else
            {
                // Same tip: just types its next text.
                this.ShowTip(tip, index);
            }
        }
        else
        {
            if (isShowImage)
            {
                isShowImageTrainsition = true;
                // The image popup is already visible only when args[3] was 2, which picks the fast
                // path.
                bool needTrasition = ImagePopupType2.activeSelf;
                this.Popup.SetActive(false);
                this.MonsterImage.SetActive(needTrasition);
                this.ImagePopupType2.SetActive(true);
                // Doubles the blink speed on the fast path: each cycle drops from 1.75s to 0.875s.
                this.speedFade = needTrasition ? 2 : 1;

                if (needTrasition)
                {
                    // Fast path: switches to Tips2 and animates to its first tip at once; the
                    // Run.After below only clears the flags after 1s.
                    this.Tips = Tips2;
                    StartCoroutine(StartShowTip(Tips[0], needTrasition));
                }
                else
                {
                    this.MonsterImage.SetActive(true);
                }

                // Slow path: the blinking image stays on screen for 3s before Tips2 starts with a
                // plain layout.
                Run.After(needTrasition ? 1f : 3f, () =>
                {
                    // A skip during the wait cancels the rest, leaving isShowImageTrainsition set
                    // so later taps stay ignored.
                    if (!isSkip)
                    {
                        isShowImageTrainsition = false;
                        isShowImage = false;

                        if(!needTrasition)
                        {
                            this.Tips = Tips2;
                            Popup.SetActive(true);
                            MonsterImage.SetActive(true);
                            StartCoroutine(StartShowTip(Tips[0],needTrasition));
                        }
                    }
                });
            }
            else
            {
                // Closing effect: the popup fades out over 0.3s, after 1s the effect prefab
                // appears and the monster and popup fade out, and after another 1s callback 0
                // fires.
                if (isShowEffectEnd)
                {
                    isShowImageTrainsition = true;

                    CanvasGroup g = Popup.GetComponent<CanvasGroup>();

                    if (g != null)
                    {
                        g.alpha = 1;
                        LeanTween.alphaCanvas(g, 0f, 0.3f);
                    }

                    Run.After(1f, () =>
                        {
                            if (!isSkip)
                            {
                                if (tipTraining == null)
                                {
                                    // Loaded once and reused; PassParams and BeforeHide hide it
                                    // between runs.
                                    tipTraining = Instantiate(Resources.Load("DialogContexts/DialogArenaTrainingXYZ", typeof(GameObject))) as GameObject;
                                }

                                if (this.gameObject != null && tipTraining != null)
                                {
                                    tipTraining.transform.SetParent(this.gameObject.transform, false);
                                    tipTraining.SetActive(true);
                                    tipTraining.GetComponent<Canvas>().sortingOrder = 51;

                                    LeanTween.alphaCanvas(MonsterImage.GetComponent<CanvasGroup>(), 0f, 0.5f);
                                    LeanTween.alphaCanvas(Popup.GetComponent<CanvasGroup>(), 0f, 0.5f);
                                    ImagePopupType2.SetActive(false);

                                    arrow.SetActive(false);
                                }

                                Run.After(1f, () =>
                                {
                                    if (!isSkip)
                                    {
                                        DialogCallBack(0);
                                    }
                                });
                            }
                        });
                }
                else
                {
                    // No Tips2 and no closing effect: closes as soon as the last text is passed.
                    DialogCallBack(0);
                }
            }
        }
    }

    /// <summary>
    /// Sets isSkip first, so taps and pending delayed steps stop, then uses callback 1 when more
    /// than one custom callback is registered, otherwise 0.
    /// </summary>
    public void onClickSkip()
    {
		isSkip = true;
        if (CustomCallbacks != null && CustomCallbacks.Count > 1)
            DialogCallBack(1);
        else
            DialogCallBack(0);
    }

    /// <summary>
    /// Appends content to outPut in pieces of chunkSize characters; a null or empty string adds one
    /// entry so the caller's loop still runs once. With the chunk size of 1 used here, "ab" yields
    /// "a", "b".
    /// </summary>
    private void SplitString(string content, int chunkSize, List<string> outPut)
    {
        if (string.IsNullOrEmpty(content))
        {
            outPut.Add(content);
            return;
        }
        for (int i = 0; i < content.Length; i += chunkSize)
        {
            int length = i + chunkSize;
            outPut.Add(content.Substring(i, length > content.Length ? length - content.Length : chunkSize));
        }
    }

    /// <summary>
    /// Stops the blink loop, zeroes the bound alpha, re-enables first-tip layout and hides effect
    /// objects and prefab instances, which are kept for the next show.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        this.StopCoroutine("AlphaBlinkAction");
        AlphaBlink = 0;
        isFirstSetupPos = true;
		if (effectGiay != null)
		{
			effectGiay.SetActive(false);
			effectSao.SetActive(false);
		}

        if(tipTraining2 != null)
            tipTraining2.SetActive(false);

        if (tipTraining != null)
        {
            tipTraining.SetActive(false);
        }
    }

    #endregion

    #region Ards Mission

    public Image iconTrainingTips2;

    #endregion

    #region Image Blink

    /// <summary>
    /// Fades in over 0.25s, waits 1.25s in total (about 1s fully visible), fades out over 0.25s,
    /// waits 0.5s, then starts itself again by name; every time is divided by speedFade. It runs
    /// until stopped by name in BeforeHide.
    /// </summary>
    private IEnumerator AlphaBlinkAction()
    {
        LeanTween.value(this.gameObject, 0f, 1f, 0.25f / speedFade).setOnUpdate(this.UpdateAlphaBlink);
        yield return new WaitForSeconds(1.25f / speedFade);
        LeanTween.value(this.gameObject, 1f, 0f, 0.25f / speedFade).setOnUpdate(this.UpdateAlphaBlink);
        yield return new WaitForSeconds(0.5f / speedFade);
        StartCoroutine("AlphaBlinkAction");
    }

    /// <summary>
    /// Divisor for all blink timings: 1 normally, 2 for the fast image transition.
    /// </summary>
    private float speedFade = 1f;

    private float _alphaBlink = 0f;
    public float AlphaBlink
    {
        get
        {
            return _alphaBlink;
        }
        set
        {
            _alphaBlink = value;
            NotifyProperty("AlphaBlink", _alphaBlink);
        }
    }

    /// <summary>
    /// Tween callback: updates the bound property and also drives the image popup's CanvasGroup
    /// alpha when one is assigned.
    /// </summary>
    private void UpdateAlphaBlink(float val)
    {
        this.AlphaBlink = val;

        if(ImagePopupType2Canvas != null)
            this.ImagePopupType2Canvas.alpha = this.AlphaBlink;
    }

    #endregion
}
