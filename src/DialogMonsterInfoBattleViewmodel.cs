/*
 * A battle overlay showing one monster's HP, status effects, active skills, two held items, and
 * special and passive skill text. It is hidden by disabling its canvas and raycaster and moving it
 * to (3000, 3000). ShowMonsterInfo clears the lists, refills every bound property from the given
 * CharacterControl, moves the panel back to the origin and enables it. When an InfoBattle is
 * passed, the turn view is updated and a long arrow is shown, sized by the number of living
 * characters.
 */
using UnityEngine;
using UnityEngine.UI;
using AppData;
using Battle;


public class DialogMonsterInfoBattleViewmodel : ModuleContext
{
    /// <summary>
    /// Its width is recomputed on every show from the count of living characters.
    /// </summary>
    public GameObject LongArrow;
    public Slider HpBar;
    public RectTransform MonsterPanel;
    /// <summary>
    /// Set to true only when the InfoBattle passed in lists more than one character.
    /// </summary>
    [SerializeField]
    private bool _isShowLongArrow;
    [SerializeField]
    private MasterMonsterItem _masterItem;
    //アイテムの説明文を表示するかどうか
    [SerializeField]
    private bool _isShowItemIcon;
    /// <summary>
    /// The second item has no description field; only its icon, title and visibility are kept.
    /// </summary>
    private string _itemIcon2;
    private string _itemTitle2;
    private bool _isShowItem2;
    private string _specialSkillName;
    private string _specialSkillDescription;
    private string _specialSkillTurnCondition;
    private string _passiveSkillName;
    private string _passiveSkillDescription;

    // 変更してはだめだ => モンスター自体ではなくモンスターのUIであるからだ
    //変数名はmasterMonsterではないので
    //_masterMonsterはCharacterControl.Characterのこと
    //curMonsterはCharacterControl
    [SerializeField]
    private Character _masterMonster = new Character();
    // text
    [SerializeField]
    string _hpText = string.Empty;

    /// <summary>
    /// Replaced on every ShowMonsterInfo call; the rest of the panel is read from it.
    /// </summary>
    [HideInInspector] public CharacterControl curCharacter;
    public InfoBattle infoTeam;
    // battle monster info
    [SerializeField]
    private string _itemName = string.Empty;
    [SerializeField]
    private string _itemIcon = string.Empty;
    [SerializeField]
    private string _itemDes = string.Empty;
    /// <summary>
    /// Observable collections, so bound views update as ShowMonsterInfo clears and refills them on
    /// every show.
    /// </summary>
    public Foundation.Databinding.Model.ObservableCollection<AppData.MasterStateEffect> listEffectSkillTolerance = new Foundation.Databinding.Model.ObservableCollection<MasterStateEffect>();
    public Foundation.Databinding.Model.ObservableCollection<AppData.MasterSkill> listActiveSkill = new Foundation.Databinding.Model.ObservableCollection<MasterSkill>();

    /// <summary>
    /// Toggled together with raycaster, so the hidden panel neither draws nor takes clicks.
    /// </summary>
    public Canvas canvas;
    /// <summary>
    /// Given the InfoBattle before the arrow is sized.
    /// </summary>
    public ModuleTurnViewModel TurnViewModel;
    public GraphicRaycaster raycaster;
    

    public DialogMonsterInfoBattleViewmodel()
    {
    }

    // Properties
    public Character masterMonster
    {
        get{ return _masterMonster; }
        set
        {
            _masterMonster = value;
            NotifyProperty("masterMonster", value);
        }
    }

    public bool IsShowLongArrow
    {
        get { return _isShowLongArrow; }
        set
        {
            _isShowLongArrow = value;
            NotifyProperty("IsShowLongArrow", value);
        }
    }

    public string HpText
    {
        get 
        {
            return _hpText;
        }
        set
        {
            _hpText = value;
            NotifyProperty("HpText", value);
        }
    }
    public MasterMonsterItem masterItem
    {
        get { return _masterItem; }
        set 
        {
            _masterItem = value;
            NotifyProperty("masterItem", value);
        }
    }

    public string ItemName
    {
        get { return _itemName; }
        set 
        {
            _itemName = value;
            NotifyProperty("ItemName", value);
        }
    }

    public string ItemIcon
    {
        get { return _itemIcon; }
        set 
        {
            _itemIcon = value;
            NotifyProperty("ItemIcon", value);
        }
    }

    public string ItemDes
    {
        get { return _itemDes; }
        set 
        {
            _itemDes = value;
            NotifyProperty("ItemDes", value);
        }
    }

    public bool IsShowItemIcon
    {
        get { return _isShowItemIcon; }
        set 
        {
            _isShowItemIcon = value;
            NotifyProperty("IsShowItemIcon", value);
        }
    }

    // LIFE CYCLE
    void Start()
    {
        // hide current canvas
        EnableCanvas(false);
    }

    public void ShowMonsterInfo(CharacterControl newMonster,InfoBattle info)
    {
        // Clear data before add
        listActiveSkill.Clear();
        listEffectSkillTolerance.Clear();

        curCharacter = newMonster;

        if (info != null)
        {
            TurnViewModel.CheckTurn(info);
            // The count test here includes fallen characters, but the width below counts only
            // those with HP above 0.
            if (info.infoChars.Count > 1 )
            {
                IsShowLongArrow = true;
                int countmonster = 0;
                foreach (InfoCharacter infoCha in info.infoChars)
                {
                    if (infoCha.charCtr.CurrentHP > 0)
                    {
                        countmonster++;
                    }
                }
                // Each living character beyond the first adds 90 to a base width of 20. For
                // example, three characters with two alive give a width of 110 and a height of 35.
                LongArrow.GetComponent<RectTransform>().sizeDelta = new Vector2(20 + (countmonster - 1) * 90, 35);

            }
            else 
            {
                IsShowLongArrow = false;
            }
        }   else
            {
                IsShowLongArrow = false;
            }
        // Update character ref
        masterMonster = curCharacter.character;

        // Rich text that enlarges the current HP, for example "<size=30>450</size>/1200".
        HpText = string.Format("<size=30>{0}</size>/{1}", curCharacter.CurrentHP , curCharacter.MaxHP);

        // The cast makes the division floating-point: 450 / 1200 gives 0.375 for the slider.
        HpBar.value = (float) curCharacter.CurrentHP/ curCharacter.MaxHP;

        // StatusList must be non-null; the count check only skips an empty loop.
        if (masterMonster.StatusList.Count > 0)
        {
            foreach (State state in this.masterMonster.StatusList)
            {
                listEffectSkillTolerance.Add(state.masterStateEffect);
            }
        }

        foreach (Skill skill in curCharacter.character.activeSkills)
        {
            
              listActiveSkill.Add(skill.masterSkill);
        }

        // Adjus panel position programatically
        if (listActiveSkill.Count >= 7)
        {
            // Seven or more skills raise the panel to y 568 instead of 472, which is 96 units
            // higher.
            MonsterPanel.localPosition = new Vector2(0, 568);
        }
        else
        {
            MonsterPanel.localPosition = new Vector2(0, 472);
        }
        // Battle Item 1 
        masterItem = curCharacter.character.monsterItem;
        // With no item, the icon is hidden and the name and description are cleared, but ItemIcon
        // keeps its previous value.
        if (masterItem != null)
        {
            IsShowItemIcon = true;
            ItemName = masterItem.Title;
            ItemDes = masterItem.Description;
            ItemIcon = masterItem.IconId;
        }
        else
        {
            IsShowItemIcon = false;
            ItemName = string.Empty;
            ItemDes = string.Empty;
        }
        // Battle Item 2 
        MasterMonsterItem masterItem2 = curCharacter.character.monsterItem2;
        // Unlike the first item, a missing second item also clears its icon.
        if (masterItem2 != null)
        {
            IsShowItem2 = true;
            ItemTitle2 = masterItem2.Title;
            ItemIcon2 = masterItem2.IconId;
        }
        else
        {
            IsShowItem2 = false;
            ItemTitle2 = string.Empty;
            ItemIcon2 = string.Empty;
        }

        // Battle Special Skill
        if (curCharacter.character != null && curCharacter.character.userMonster != null)
        {
            // These come from the user monster. Characters without one get empty strings in the
            // else branch below.
            SpecialSkillName = curCharacter.character.userMonster.SpecialSkillName;
            SpecialSkillDescription = curCharacter.character.userMonster.SpecialSkillDescription;
            // The turn condition is prefixed with a TextMeshPro inline sprite tag.
            SpecialSkillTurnCondition = "<sprite=8>" + curCharacter.character.userMonster.SpecialSkill.SpecialSkillTurnCondition.ToString();
            PassiveSkillName = curCharacter.character.userMonster.PassiveSkillName;
            PassiveSkillDescription = curCharacter.character.userMonster.PassiveSkillDescription;
        }
        else
        {
            SpecialSkillName = string.Empty;
            SpecialSkillDescription = string.Empty;
            SpecialSkillTurnCondition = string.Empty;
            PassiveSkillName = string.Empty;
            PassiveSkillDescription = string.Empty;
        }

        // show current canvas
        transform.localPosition = Vector3.zero;
        // The position is reset first, undoing the off-screen offset from HideThisDialog before
        // the canvas turns on.
        EnableCanvas(true);
    }

    // hide this when not in action
    public void HideThisDialog()
    {
        // Moved off-screen as well as disabled, and ShowMonsterInfo reverses both steps.
        transform.localPosition = new Vector2(3000, 3000);
        EnableCanvas(false);
    }

    // Change canvas status
    void EnableCanvas(bool enable)
    {
        canvas.enabled = enable;
        raycaster.enabled = enable;
    }

    /// <summary>
    /// This and the second-item and skill properties below are written only by ShowMonsterInfo,
    /// each notifying under its own name.
    /// </summary>
    public string ItemIcon2
    {
        get { return _itemIcon2; }
        set { _itemIcon2 = value; NotifyProperty("ItemIcon2", _itemIcon2); }
    }

    public string ItemTitle2
    {
        get { return _itemTitle2; }
        set { _itemTitle2 = value; NotifyProperty("ItemTitle2", _itemTitle2); }
    }

    public bool IsShowItem2
    {
        get { return _isShowItem2; }
        set { _isShowItem2 = value; NotifyProperty("IsShowItem2",_isShowItem2); }
    }

    /// <summary>
    /// Cleared to empty strings whenever the shown character has no user monster.
    /// </summary>
    public string SpecialSkillName
    {
        get { return _specialSkillName; }
        set { _specialSkillName = value; NotifyProperty("SpecialSkillName", _specialSkillName); }
    }

    public string SpecialSkillDescription
    {
        get { return _specialSkillDescription; }
        set { _specialSkillDescription = value; NotifyProperty("SpecialSkillDescription", _specialSkillDescription); }
    }

    public string SpecialSkillTurnCondition
    {
        get { return _specialSkillTurnCondition; }
        set { _specialSkillTurnCondition = value; NotifyProperty("SpecialSkillTurnCondition", _specialSkillTurnCondition); }
    }

    public string PassiveSkillName
    {
        get { return _passiveSkillName; }
        set { _passiveSkillName = value; NotifyProperty("PassiveSkillName", _passiveSkillName); }
    }

    public string PassiveSkillDescription
    {
        get { return _passiveSkillDescription; }
        set { _passiveSkillDescription = value; NotifyProperty("PassiveSkillDescription", _passiveSkillDescription); }
    }
}
