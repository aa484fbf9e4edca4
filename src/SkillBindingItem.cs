/*
 * Binds a skill jewel icon controller to a UI cell. Assigning DataInstance stores the controller,
 * links this cell back to it, then fills the icon, labels, overlays, frame, rarity badge and
 * effects from the controller's data. The icon sprite loads asynchronously through TextureManager,
 * and the first loaded image fades in from transparent. A pointer press starts a timer that Update
 * advances each frame. Holding for LIMIT_TIME seconds fires onHold once with the controller, and
 * releasing resets it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillBindingItem : MonoBehaviour, IBinding, IPointerDownHandler, IPointerUpHandler
{
    #region Members

    private AppData.SkillJewelIconController iconController;

    public SkillBoxViewModel skillbox;

    public SkillBackgroundEffect skillBg;

    /// <summary>
    /// Shown in tapLabel only when the controller's IsShowTap flag is set.
    /// </summary>
    private const string TAP_TEXT = "タップ";

    public Image skillIcon;

    public Image skillFrame;

    public Image skillRarity;

    public Image skillScope;

    public Image skillEffect;

    public Image skillEffectStatic;

    public TextMeshProUGUI numberStarLabel;

    public TextMeshProUGUI indexLabel;

    public TextMeshProUGUI bottomStatus;

    public TextMeshProUGUI tapLabel;

    public GameObject blackGO;

    public GameObject favouriteGO;

    public GameObject rarityGO;

    public GameObject newSignalGO;

    public GameObject selectBgGO;

    public Sprite frameNone;

    public Sprite frameTree;

    public Sprite frameFire;

    public Sprite frameWater;

    public Sprite frameLight;

    public Sprite frameDark;

    public Sprite frameSliver;

    public Sprite frameGold;

    public Sprite frameRainbow;

    public Sprite UnitAll;

    public Sprite UnitSingle;

    public Sprite RareEff;

    public Sprite SuperRareEff;

    private bool pressDown;
    private float timePressDown;
    /// <summary>
    /// Hold threshold in seconds, summed from Time.deltaTime; at 60 frames per second, about 30
    /// frames of continuous press reach 0.5.
    /// </summary>
    private float LIMIT_TIME = 0.5f;
    /// <summary>
    /// Invoked with the bound controller after a press lasts LIMIT_TIME; serializable so listeners
    /// can be wired in the inspector.
    /// </summary>
    [SerializeField] public OnHold onHold;

    [Serializable]
    public class OnHold : UnityEngine.Events.UnityEvent<AppData.SkillJewelIconController> { }
    
    #endregion // Members

    /// <summary>
    /// True until the first sprite arrives, so only the first load hides and fades the image; later
    /// loads swap sprites with no fade.
    /// </summary>
    private bool isFirstTime;
    #region IBinding
    public System.Object DataInstance
    {
        get { return iconController; }
        set
        {
            // Null unbinds. The controller's item link is cleared while iconController keeps its
            // reference, and the UI is left as it was.
            if (value == null)
            {
                iconController.item = null;
                return;
            }
            // Any non-null value must be a SkillJewelIconController, or the cast throws.
            this.iconController = (AppData.SkillJewelIconController)value;
            iconController.item = this;
            InitContent();
        }
    }
    #endregion IBinding

    public void OnPointerDown(PointerEventData eventData)
    {
        pressDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressDown = false;
        timePressDown = 0f;
    }

    void Update()
    {
        if (pressDown)
        {
            timePressDown += Time.deltaTime;
            // Firing resets the timer and clears pressDown, so one hold fires once until the
            // pointer is pressed again.
            if (timePressDown >= LIMIT_TIME && onHold != null )
            {
                timePressDown = 0f;
                onHold.Invoke(this.iconController);
                pressDown = false;
            }
        }
    }

    void Awake()
    {
        isFirstTime = true;
    }

    private void InitContent()
    {
        //LOAD IMAGE
        SkillIconThumb = iconController.UserSkillJewel.Image;

        //INIT MID STATUS
        UpdateMidStatus();
        //INIT NUMBER STAR
        NumberStar = iconController.NumStart;
        //INIT NEW
        ShowNew = iconController.IsNew;
        //INIT FAVORITE
        ShowFavorite = iconController.IsFavorite;
        //INIT BLACK
        ShowBlack = iconController.IsBlack;
        //Init SKill name
        SkillName = iconController.SkillName;
        //INIT FRAME , RATE
        OnCheckFrameAttribute();
    }

    private void OnCheckFrameAttribute()
    {
        //FRAME
        switch (iconController.UserSkillJewel.AttributeType)
        {
            case AttributeTypeEnum.DARK:
                skillFrame.sprite = frameDark;
                break;
            case AttributeTypeEnum.FIRE:
                skillFrame.sprite = frameFire;
                break;
            case AttributeTypeEnum.LIGHT:
                skillFrame.sprite = frameLight;
                break;
            case AttributeTypeEnum.ALMIGHTY:
                skillFrame.sprite = frameNone;
                break;
            case AttributeTypeEnum.TREE:
                skillFrame.sprite = frameTree;
                break;
            case AttributeTypeEnum.WATER:
                skillFrame.sprite = frameWater;
                break;
            default:
                break;
        }

        //RATE
        int rareType = (int)iconController.UserSkillJewel.RarityType;
        // Rarity mapping: 0 to 2 hide the badge by clearing its color, 3 shows silver, 4 and 5
        // show gold, 6 and above show rainbow.
        if (rareType < 3)
        {
            skillRarity.color = Color.clear;
        }
        else
        {
            skillRarity.color = Color.white;
            if (rareType == 3)
            {
                skillRarity.sprite = frameSliver;
            }
            else if (rareType >= 4 && rareType <= 5)
            {
                skillRarity.sprite = frameGold;
            }
            else
            {
                skillRarity.sprite = frameRainbow;
            }
        }
        //SCOPE EFFECT
        if (rareType > 4)
        {
            skillEffectStatic.gameObject.SetActive(true);
            if (rareType == 6)
            {
                skillEffect.sprite = SuperRareEff;
                skillEffectStatic.sprite = SuperRareEff;
            }
            else
            {
                skillEffect.sprite = RareEff;
                skillEffectStatic.sprite = RareEff;
            }
            skillBg.OnCallTween();
        }
        else
        {
            skillEffectStatic.gameObject.SetActive(false);
        }
        // SCOPE TYPE
        if (iconController.UserSkillJewel.SkillScope == AnimationTypeEnum.AOE)
        {
            skillScope.sprite = UnitAll;
        }
        else if (iconController.UserSkillJewel.SkillScope == AnimationTypeEnum.UNIT)
        {
            skillScope.sprite = UnitSingle;
        }
    }

    private void LoadImage(Image img, string imageId)
    {
        // The image is made transparent only before the first load, so the fade in OnSpriteLoaded
        // starts from alpha 0.
        if (isFirstTime)
        {
            Color c = img.color;
            c.a = 0f;
            img.color = c;
        }
        // The callback may run later; OnSpriteLoaded ignores a null image or sprite.
        TextureManager.Instance.LoadResourceToSprite(imageId, sprite =>
        {
            OnSpriteLoaded(img, sprite);
        });
    }

    public void OnSpriteLoaded(Image img, Sprite sprite)
    {
        if (img != null && sprite != null)
        {
            if (isFirstTime)
            {
                // Cleared on the first successful load, so rebinding this cell later skips the
                // fade.
                isFirstTime = false;
                LeanTween.alpha(img.GetComponent<RectTransform>(), 1f, GameDefine.TRANSITION_TIME);
            }
            img.sprite = sprite;
        }

    }

    public void OnClickSkill()
    {
        skillbox.OnClickSkillBox(this.iconController);
    }

    /// <summary>
    /// Same handler as OnClickSkill, so a click and this hold path give the same result.
    /// </summary>
    public void OnHolderSkill()
    {
        skillbox.OnClickSkillBox(this.iconController);
    }

    public string SkillIconThumb
    {
        set { LoadImage(this.skillIcon, value); }
    }

    public string NumberStar
    {
        set { this.numberStarLabel.text = value; }
    }

    public string Index
    {
        set { this.indexLabel.text = value; }
    }

    public bool ShowTap
    {
        // The value is ignored; the mid status is recomputed from the controller's flags.
        set { UpdateMidStatus(); }
    }

    public bool ShowName
    {
        // The value is ignored; the bottom text is recomputed from IsShowName.
        set { UpdateBottomStatus(); }
    }

    public bool ShowNew
    {
        set { setActiveGO(this.newSignalGO, value); }
    }

    public bool ShowRarity
    {
        set { setActiveGO(this.rarityGO, value); }
    }

    public bool ShowIndex
    {
        set
        {
            // True enables the select background at once. UpdateMidStatus then turns it off when
            // neither IsShowTap nor IsShowIndex is set.
            if (value) { selectBgGO.SetActive(value); }
            UpdateMidStatus();
        }
    }

    public bool ShowFavorite
    {
        set { setActiveGO(this.favouriteGO, value); }
    }

    public bool ShowBlack
    {
        set { setActiveGO(this.blackGO, value); }
    }

    public void UpdateBottomStatus()
    {
        bottomStatus.text = iconController.IsShowName ? iconController.SkillName : string.Empty;
    }

    public string SkillName
    {
        // Writes the text directly, regardless of IsShowName. InitContent uses this setter, so the
        // name shows until UpdateBottomStatus runs.
        set { bottomStatus.text = value; }
    }

    public void UpdateMidStatus()
    {
        // Cleared first so the tap text stays only when IsShowTap holds. Tap wins over index, and
        // the tap branch leaves selectBgGO untouched.
        tapLabel.text = string.Empty;
        if (iconController.IsShowTap)
        {
            Index = string.Empty;
            tapLabel.text = TAP_TEXT;
        }
        else if (iconController.IsShowIndex)
        {
            setActiveGO(selectBgGO, true);
            Index = iconController.Index.ToString();
        }
        else
        {
            setActiveGO(selectBgGO, false);
            Index = string.Empty;
        }
    }

    private void setActiveGO(GameObject go, bool isActive)
    {
        // Skips SetActive when the state already matches, so no redundant enable or disable
        // callbacks run; null objects are ignored.
        if (go != null && go.activeSelf != isActive)
        {
            go.SetActive(isActive);
        }
    }
}
