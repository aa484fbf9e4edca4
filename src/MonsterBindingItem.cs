/*
 * Drives one monster icon tile in a scrolling list, filling its images, labels and badges from an
 * AppData.MonsterIconController. Assigning DataInstance links the controller and the tile to each
 * other and runs InitContent, which loads sprites and then recomputes the top, middle and bottom
 * status lines from the controller's flags. Most IBinding setters ignore the value they are given
 * and re-read the controller instead, so the controller must be updated before the setter fires.
 * Pointer down and up events feed a per-frame timer that raises onHold after a long press. Clicks
 * and detail requests are passed to the owning MonsterBoxViewModel.
 */
using Foundation.Databinding;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class MonsterBindingItem : MonoBehaviour, IBinding, ISort, IPointerUpHandler, IPointerDownHandler
{
    public AppData.MonsterIconController iconController;
    public MonsterBoxViewModel monsterBox;

    public Image monsterIcon;
    public Image monsterItem;
    public Image monsterItem2;
    public Image ImageOverLimit;
    public Image limitGO;
    public Image goldGO;
    public Image expGO;
    public Sprite defaultMonsterItem;

    public TMPro.TextMeshProUGUI indexLabel;
    public TMPro.TextMeshProUGUI numberStarLabel;
    public TMPro.TextMeshProUGUI bottomStatus;
    public TMPro.TextMeshProUGUI topStatus;
    public TMPro.TextMeshProUGUI SameFamily;

    public GameObject blackGO;
    public GameObject inTeamGO;
    public GameObject favouriteGO;
    public GameObject maxLevelGO;
    public GameObject newSignalGO;
    public GameObject strengthenGO;
    public GameObject selectBgGO;
    public GameObject frameSelectGO;

    public Sprite BronzeSprite;
    public Sprite SilverSprite;
    public Sprite GoldSprite;
    public Sprite RainbowSprite;

    /// <summary>
    /// Set by OnPointerDown and cleared by OnPointerUp or when a hold fires; Update advances
    /// timePressDown only while this is true.
    /// </summary>
    bool pressDown;
    float timePressDown;
    [Serializable] public class OnHold : UnityEvent<AppData.MonsterIconController> { }
    [SerializeField] public OnHold onHold;

    private Sprite _originItem;

    public bool isInAwake;
    public TMPro.TextMeshProUGUI CurrentMaterialAwake;
    public List<GameObject> listAwakeLevel;

    /// <summary>
    /// Hold threshold in seconds, compared against the time accumulated from Time.deltaTime.
    /// </summary>
    float LIMIT_TIME = 0.5f;

    private const string RENTAL_TEXT = "レンタル中";

    public string SortKey
    {
        get { return iconController.SortKey; }
        set { iconController.SortKey = value; }
    }

    public object SortData
    {
        get { return iconController; }
    }

    public object DataInstance
    {
        get
        {
            return iconController;
        }
        // A null value only clears the current controller's back-reference to this tile and leaves
        // the visuals unchanged. Otherwise the link is made in both directions before InitContent
        // redraws the tile.
        set
        {
            if(value == null)
            {
                iconController.item = null;
                return;
            }

            iconController = (AppData.MonsterIconController)value;
            iconController.item = this;

            InitContent();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pressDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressDown = false;
        timePressDown = 0;
    }

    private void Update()
    {
        // A hold fires once per press: at 0.5 s the timer resets and pressDown is cleared, so
        // holding longer does not fire again until a new pointer down.
        if (pressDown)
        {
            timePressDown += Time.deltaTime;
            if (timePressDown >= LIMIT_TIME && onHold != null)
            {
                timePressDown = 0;

                onHold.Invoke(this.iconController);

                pressDown = false;
            }
        }
    }

    public void OpenMonsterDetails()
    {
        // Does nothing without an owning box or while the box has details locked.
        if (monsterBox == null || monsterBox.IsLockDetails)
            return;
            
        if (iconController != null) {
            // Stores the list's scroll position on the box before leaving the scene.
            monsterBox.CurPosListMonster = monsterBox.ListPool.transform.localPosition;

            // When the mission flag is on, an active mission of this type that is not DONE blocks
            // the scene switch.
            if (VersionControl.IsApplyPushMissionV2) {
                AppData.UserMission mission = SF.Get<MissionService>().GetUserMissionActive (GameDefine.MISSION_VER2_5);
                if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)
                {
                    return;
                }
            }

            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, iconController.UserMonster);
        }
    }

    void Awake()
    {
        // Makes the first main-thumbnail load on this tile fade in rather than appear at once.
        isFirstTime = true;
    }

    void InitContent()
    {
        if (iconController == null)
        {
            return;
        }

        // The controller and its UserMonster must be non-null here; the main thumbnail is
        // requested first.
        this.MonsterIconThumb = this.iconController.UserMonster.ThumbnailImageId;

        // The second item slot is hidden by a clear color when it is locked. When it is unlocked,
        // it shows the item icon, or the default sprite if there is no item.
        if (this.monsterItem2 != null)
        {
            if (this.iconController.UserMonster.IsUnlockSecondItem)
            {
                this.monsterItem2.color = Color.white;

                if (iconController.UserMonster.MasterMonsterItem2 != null)
                {
                    LoadImage(this.monsterItem2, this.iconController.UserMonster.MasterMonsterItem2.IconId, false);
                }
                else
                {
                    if (monsterItem2.sprite != defaultMonsterItem)
                    {
                        monsterItem2.sprite = defaultMonsterItem;
                    }
                }

            }
            else
            {
                this.monsterItem2.color = Color.clear;
            }
        }

        CheckAwakeLevelUI(iconController.UserMonster.Awake);

        // With no item thumbnail id, the default sprite is put back, because a reused tile may
        // still show a previous monster's item.
        if (!string.IsNullOrEmpty(this.iconController.MonsterItemThumb)) this.MonsterItemThumb = this.iconController.MonsterItemThumb;
        else
        {
            if (monsterItem.sprite != defaultMonsterItem)
            {
                monsterItem.sprite = defaultMonsterItem;
            }
        }

        // True only while the box is choosing material for a strengthen target, for a different
        // monster of the same family as that target.
        bool isSameFamily = monsterBox != null && monsterBox.CurStrengthenController != null && monsterBox.StrengthenSelecting
            && this.iconController.UserMonster.MasterMonster.FamiyId == monsterBox.CurStrengthenController.UserMonster.MasterMonster.FamiyId
            && this.iconController.UserMonster.Id != monsterBox.CurStrengthenController.UserMonster.Id;

        // This must be set before UpdateTopStatus, which leaves the top line alone whenever
        // IsShowSameFamily is true.
        if (isSameFamily)
        {
            this.iconController.IsShowSameFamily = true;
        }
        else
        {
            this.iconController.IsShowSameFamily = false;
        }

        NumberStar = this.iconController.NumStart;

        UpdateMidStatus();
        UpdateBottomStatus();
        UpdateTopStatus();

        // This runs after UpdateTopStatus, which may have set ShowNew from IsNew, so the new badge
        // stays hidden during strengthen selection.
        if (monsterBox != null && monsterBox.StrengthenSelecting)
        {
            this.ShowNew = false;
        }
        this.ShowInTeam = this.iconController.IsInTeam;
        this.ShowFavorite = this.iconController.IsFavorite;
        this.ShowStrengthen = this.iconController.IsStrengthen;
        this.ShowBlack = this.iconController.IsBlack;
        this.ShowFrameSelect = this.iconController.IsShowFrameSelect;

        this.SetMonsterType = this.iconController.MonsterType;

        // The IDLE trigger is only sent while the animator's object is active in the hierarchy.
        if (aniBlinkBottom.gameObject.activeInHierarchy)
        {
            aniBlinkBottom.SetTrigger("IDLE");
        }
        // In the awake material dialog, only the tile of the current material shows the marker
        // text; every other tile gets a single space.
        if (isInAwake && CurrentMaterialAwake != null)
        {
            if (iconController.UserMonster != null && DialogAwakeChangeMaterialViewModel.CurrentMaterial != null
                && iconController.UserMonster.Id == DialogAwakeChangeMaterialViewModel.CurrentMaterial.Id)
            {
                CurrentMaterialAwake.text = GameDefine.CURRENT_MATERIAL_AWAKE;
            }
            else
            {
                CurrentMaterialAwake.text = " ";
            }
        }
    }

    /// <summary>
    /// Awake sets this to true. It is cleared after the first successful main-thumbnail load.
    /// </summary>
    bool isFirstTime = false;

    private void LoadImage(Image img, string imageId, bool isMainThumb = true)
    {
        // Before the first main-thumbnail load, the image is made fully transparent so that
        // OnSpriteLoaded can fade it in.
        if (isFirstTime && isMainThumb)
        {
            Color current = img.color;
            current.a = 0;
            img.color = current;
        }
        // The sprite arrives through a callback, so the image and its color change only when
        // loading finishes.
        TextureManager.Instance.LoadResourceToSprite(imageId, (sprite) =>
        {
            OnSpriteLoaded(img, sprite, isMainThumb);
        });
    }

    public void OnSpriteLoaded(Image img, Sprite sprite, bool isMainThumb)
    {
        // A null image or sprite leaves the image as it was, including a transparent first
        // thumbnail.
        if (img != null && sprite != null)
        {
            if (isFirstTime && isMainThumb)
            {
                isFirstTime = false;
                // Tweens the alpha to 1 over GameDefine.TRANSITION_TIME. Later loads, and item
                // images, are set to opaque white at once.
                LeanTween.alpha(img.GetComponent<RectTransform>(), 1, GameDefine.TRANSITION_TIME);
            }
            else
            {
                img.color = Color.white;
            }

            img.sprite = sprite;

        }
    }

    public void OnClickMonster()
    {
        monsterBox.OnClickMonster(iconController);
    }

    public void OnHolderMonster()
    {
        monsterBox.OnClickMonster(iconController);
    }

    #region IBinding implementation
    public string MonsterIconThumb
    {
        set
        {
            // Empty ids and a missing image leave the current sprite in place.
            if (String.IsNullOrEmpty(value)) return;
            if (monsterIcon == null) return;
            LoadImage(this.monsterIcon, value);
        }
    }

    public string MonsterItemThumb
    {
        set
        {
            if (String.IsNullOrEmpty(value)) return;
            if (monsterItem == null) return;
            LoadImage(this.monsterItem, value, false);
        }
    }


    public string NumberStar
    {
        set
        {
            this.numberStarLabel.text = value;
        }
    }

    public string Index
    {
        set
        {
            this.indexLabel.text = value;
        }
    }

    /// <summary>
    /// The value is ignored; the bottom line is rebuilt from the controller's flags.
    /// </summary>
    public bool ShowDamageType
    {
        set
        {
            this.UpdateBottomStatus();
        }
    }

    public MonsterType SetMonsterType
    {
        set
        {
            // NORMAL and MATERIAL_FUSION hide both the gold and exp badges; EXP and GOLD show only
            // their own badge. Any other type leaves both badges as they are.
            switch (value)
            {
                case MonsterType.NORMAL:
                case MonsterType.MATERIAL_FUSION:
                    ActiveImage(goldGO, false);
                    ActiveImage(expGO, false);
                    break;
                case MonsterType.EXP:
                    ActiveImage(goldGO, false);
                    ActiveImage(expGO, true);
                    break;
                case MonsterType.GOLD:
                    ActiveImage(goldGO, true);
                    ActiveImage(expGO, false);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Hides an object by scaling it to zero rather than deactivating it, so it stays active in the
    /// hierarchy.
    /// </summary>
    private void ActiveGO(GameObject go, bool isActive)
    {
        if (isActive)
        {
            go.transform.localScale = Vector3.one;
        }
        else
        {
            go.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Shows or hides a text only by setting its alpha to 1 or 0 on a white color.
    /// </summary>
    private void ActiveText(TMPro.TextMeshProUGUI go, bool isActive)
    {
        if (isActive)
        {
            go.color = new Color(1, 1, 1, 1);
        }
        else
        {
            go.color = new Color(1, 1, 1, 0);
        }
    }

    private void ActiveImage(Image go, bool isActive)
    {
        // Outside a monster box, an image named "Limit" is never shown or hidden here, so it keeps
        // its current color.
        if (monsterBox == null && go.name == "Limit")
        {
            return;
        }
        if (isActive)
        {
            go.color = new Color(1, 1, 1, 1);
        }
        else
        {
            go.color = new Color(1, 1, 1, 0);
        }
    }

    /// <summary>
    /// The rental, duration, same-family and rebirth setters all ignore their value and rebuild the
    /// top line from the controller.
    /// </summary>
    public bool ShowRental
    {
        set
        {
            this.UpdateTopStatus();
        }
    }

    public bool ShowDuration
    {
        set
        {
            this.UpdateTopStatus();
        }
    }

    public bool ShowLevel
    {
        set
        {
            this.UpdateBottomStatus();
        }
    }

    public bool ShowInTeam
    {
        set
        {
            ActiveGO(this.inTeamGO, value);
        }
    }

    public bool ShowFrameSelect
    {
        set
        {
            ActiveGO(this.frameSelectGO, value);
        }
    }

    public bool ShowNew
    {
        set
        {
            ActiveGO(this.newSignalGO, value);
        }
    }

    public bool ShowClass
    {
        set
        {
            this.UpdateBottomStatus();
        }
    }

    public bool ShowInTeamEdit
    {
        set
        {
            this.UpdateMidStatus();
        }
    }

    public bool ShowStrengthen
    {
        set
        {
            ActiveGO(this.strengthenGO, value);
        }
    }

    public bool ShowSameFamily
    {
        set
        {
            this.UpdateTopStatus();
        }
    }

    public bool ShowRebirth
    {
        set
        {
            UpdateTopStatus();
        }
    }

    public void CheckRebirth()
    {
        // Rebirth counts of 99 and above show no number and rely on the rainbow badge. Lower
        // counts show "+N" in orange, so a count of 5 gives "+5".
        if (iconController.RebirthTime > 98)
        {
            this.topStatus.text = string.Empty;
        }
        else
        {
            this.topStatus.color = new Color(1.0f, 0.8f, 0.3f);
            this.topStatus.text = "+" + iconController.RebirthTime.ToString();
        }

        // Shows the limit badge when GetOverLimit finds a tier. With 5 there is no tier and the
        // badge is hidden; with 45 the badge is silver.
        ActiveImage(this.limitGO, GetOverLimit(iconController.RebirthTime));
    }

    public bool ShowIndex
    {
        set
        {
            ActiveGO(this.selectBgGO, value);
            this.UpdateMidStatus();
        }
    }

    public bool ShowFavorite
    {
        set
        {
            ActiveGO(this.favouriteGO, value);
        }
    }

    public bool ShowMonsterItem
    {
        set
        {
        }
    }

    public bool ShowBlack
    {
        set
        {
            ActiveGO(this.blackGO, value);
        }
    }

    /// <summary>
    /// Shows the first match in this order: damage, level, class, rarity, otherwise nothing. The
    /// final case clears the text but leaves the max-level badge as it was.
    /// </summary>
    public void UpdateBottomStatus()
    {
        if (iconController.IsShowDamageType)
        {
            ActiveGO(maxLevelGO, false);
            this.bottomStatus.text = iconController.Damage.ToString();
        }
        else if (iconController.IsShowLevel)
        {
            // At max level the badge replaces the text. Otherwise the text reads "Lv." plus the
            // controller's Level, for example "Lv.12".
            if (this.iconController.UserMonster.Level == this.iconController.UserMonster.MaxLevel)
            {
                ActiveGO(this.maxLevelGO, true);
                this.bottomStatus.text = string.Empty;
            }
            else
            {
                this.bottomStatus.text = string.Format("Lv.{0}", iconController.Level);
                ActiveGO(this.maxLevelGO, false);
            }
        }
        else if (iconController.IsShowClass)
        {
            ActiveGO(this.maxLevelGO, false);
            this.bottomStatus.text = iconController.ClassName;
        }
        else if (iconController.IsShowRarity)
        {
            this.bottomStatus.text = string.Empty;
            ActiveGO(this.maxLevelGO, false);
        }
        else
        {
            this.bottomStatus.text = string.Empty;
        }
    }

    public void UpdateTopStatus()
    {
        // While the same-family mark is shown, the top line is handled by UpdateBlinkForSameFamily
        // and nothing here changes.
        if (!iconController.IsShowSameFamily)
        {
            // Check to show new signal
            ShowNew = iconController.IsNew;

            // Check to show rent status
            if (iconController.IsShowRental)
            {
                topStatus.text = RENTAL_TEXT;
                // The text turns red for the RENTAL status type and is white for any other type;
                // the limit badge is hidden.
                topStatus.color = iconController.UserMonster.RentalStatusType == RentalStatusTypeEnum.RENTAL ? Color.red : Color.white;
                ActiveImage(limitGO, false);
            }
            else if (iconController.IsShowDuration)
            {
                topStatus.text = iconController.DurationString;
                topStatus.color = iconController.UserMonster.RentalStatusType == RentalStatusTypeEnum.RENTAL ? Color.red : Color.white;
                ActiveImage(limitGO, false);
            }
            else if (iconController.IsRebirth)
            {
                CheckRebirth();
            }
            else
            {
                ActiveImage(limitGO, false);
                this.topStatus.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// While IsShowSameFamily is true, blink is 2 when RebirthTime &gt; 0 and 1 otherwise.
    /// </summary>
    public void UpdateBlinkForSameFamily()
    {
        int blink = 0;
        if (iconController.IsShowSameFamily)
        {
            if (iconController.IsShowSameFamily)
                blink++;
            if (iconController.RebirthTime > 0)
                blink++;

            // With both marks, each call alternates on the same-family text's alpha. If it is
            // hidden, it is shown and the rebirth text is cleared; on the next call CheckRebirth
            // shows "+5" (for RebirthTime 5) and the same-family text is hidden again.
            if (blink == 2)
            {
                if (SameFamily.color.a == 0)
                {
                    ActiveText(SameFamily, true);
                    this.topStatus.text = string.Empty;
                    ActiveImage(limitGO, false);
                }
                else
                {
                    CheckRebirth();
                    ActiveText(SameFamily, false);
                }
            }
            else
            {
                // With a rebirth count of 0, each call keeps the same-family text shown and the
                // top line empty.
                if (iconController.IsShowSameFamily)
                {    //show same familly                  
                    ActiveText(SameFamily, true);
                    this.topStatus.text = string.Empty;
                    ActiveImage(limitGO, false);
                }
                else
                {
                    CheckRebirth(); //hide same familly 
                    ActiveText(SameFamily, false);
                }
            }
        }
    }

    /// <summary>
    /// Clears the new badge and the same-family text, then lets UpdateTopStatus redraw the top line
    /// from the controller.
    /// </summary>
    public void ResetStatus()
    {
        this.ShowNew = false;
        ActiveText(SameFamily, false);
        UpdateTopStatus();
    }

    public void UpdateMidStatus()
    {
        // Shows the first match in this order: selection index, team-edit status text, otherwise
        // the background is hidden and the label cleared.
        if (iconController.IsShowIndex)
        {
            ActiveGO(this.selectBgGO, true);
            this.Index = iconController.Index.ToString();
        }
        else if (iconController.IsInTeamEdit)
        {
            ActiveGO(this.selectBgGO, true);
            this.Index = iconController.InTeamEditStatus;
        }
        else
        {
            ActiveGO(this.selectBgGO, false);
            this.Index = string.Empty;
        }
    }

    /// <summary>
    /// These send the SHOW, HIDE and IDLE triggers to the bottom blink animator.
    /// </summary>
    public void OnFadeInBottom()
    {
        aniBlinkBottom.SetTrigger("SHOW");
    }

    public void OnFadeOutBottom()
    {
        aniBlinkBottom.SetTrigger("HIDE");
    }

    public void OnSetAnimIdle()
    {
        aniBlinkBottom.SetTrigger("IDLE");
    }
    #endregion

    public Animator aniBlinkBottom;

    /// <summary>
    /// Picks the limit badge sprite by rebirth count: 10 to 29 bronze, 30 to 59 silver, 60 to 98
    /// gold, 99 and up rainbow. Below 10 it returns false and leaves the sprite unchanged; for
    /// example, 60 gives gold and true.
    /// </summary>
    private bool GetOverLimit(int num)
    {
        if (10 <= num && num < 30)
        {
            ImageOverLimit.sprite = BronzeSprite;
            return true;
        }
        else if (30 <= num && num < 60)
        {
            ImageOverLimit.sprite = SilverSprite;
            return true;
        }
        else if (60 <= num && num < 99)
        {
            ImageOverLimit.sprite = GoldSprite;
            return true;
        }
        else if (99 <= num)
        {
            ImageOverLimit.sprite = RainbowSprite;
            return true;
        }
        return false;
    }

    public void CheckAwakeLevelUI(int currentAwake)
    {
        // Turns on the first currentAwake markers and turns off the rest. With 5 markers and
        // currentAwake 2, indexes 0 and 1 are on and 2 to 4 are off; a value of 0 or less turns
        // all of them off.
        if (listAwakeLevel != null && listAwakeLevel.Count > 0)
        {
            for (int i = 0; i < listAwakeLevel.Count; i++)
            {
                listAwakeLevel[i].SetActive(currentAwake > i);
            }
        }
    }
}
