/*
 * Fills the quest condition dialog for one stage: the allowed attributes, rarities, classes and
 * monsters, plus a title saying whether the limits are for one or two players. PassParams resets
 * every flag and text, reads the stage from args[0] and an optional single-play flag from args[1],
 * then asks StageService for the stage's condition and area. It then calls CheckCurState, which
 * turns the condition into icon toggles, wrapped rarity and class strings and the MonsterList.
 * Each IsShow flag is set by whether its part has entries.
 */
using AppData;
using UnityEngine;
using TMPro;

public class DialogQuestConditionViewModel : DialogContext
{
    private StageService stageService = SF.Get<StageService>();

    public TextMeshProUGUI RarityText;
    public TextMeshProUGUI ClassText;
    public System.Collections.Generic.List<GameObject> ListAttribute = new System.Collections.Generic.List<GameObject>();
    public Foundation.Databinding.Model.ObservableCollection<MasterMonster> MonsterList = new Foundation.Databinding.Model.ObservableCollection<MasterMonster>();

    public MasterStage CurStage;
    public MasterStageCondition StageCondition;
    /// <summary>
    /// Maximum units per rarity line, counting each star sprite and each slash as one.
    /// </summary>
    private const int RARITY_TEXT_LENGTH = 12;
    /// <summary>
    /// Maximum characters per class line before the next name wraps.
    /// </summary>
    private const int CLASS_TEXT_LENGTH = 15;

    [SerializeField] private bool _isShowAttribute;
    [SerializeField] private bool _isShowRarity;
    [SerializeField] private bool _isShowClass;
    [SerializeField] private bool _isShowMonsterList;
    [SerializeField] private string _mainTitle = string.Empty;

    /// <summary>
    /// False only when the caller passes false in args[1]; it affects only the title.
    /// </summary>
    private bool isSingle = true;
    public bool IsShowAttribute
    {
        get
        {
            return _isShowAttribute;
        }
        set
        {
            _isShowAttribute = value;
            NotifyProperty("IsShowAttribute", value);
        }
    }
    public bool IsShowRarity
    {
        get
        {
            return _isShowRarity;
        }
        set
        {
            _isShowRarity = value;
            NotifyProperty("IsShowRarity", value);
        }
    }
    public bool IsShowClass
    {
        get
        {
            return _isShowClass;
        }
        set
        {
            _isShowClass = value;
            NotifyProperty("IsShowClass", value);
        }
    }
    public bool IsShowMonsterList
    {
        get
        {
            return _isShowMonsterList;
        }
        set
        {
            _isShowMonsterList = value;
            NotifyProperty("IsShowMonsterList", value);
        }
    }
    public string MainTitle
    {
        get
        {
            return _mainTitle;
        }
        set
        {
            _mainTitle = value;
            NotifyProperty("MainTitle", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        isSingle = true;
        CurStage = null;
        StageCondition = null;
        IsShowAttribute = false;
        IsShowClass = false;
        IsShowMonsterList = false;
        IsShowRarity = false;
        // With no args the stage stays null, so no condition is loaded and CheckCurState shows
        // nothing.
        if (args != null && args.Length > 0)
        {
            CurStage = args[0] as MasterStage;
            if (args.Length > 1)
            {
                isSingle = (bool)args[1];
            }
        }
        if (CurStage != null) 
        {
            StageCondition = stageService.GetStageCondition(CurStage);
            MasterArea curArea = stageService.GetArea(CurStage.Id);
            if (curArea != null)
            {
                // Outside the room list and multi team selection scenes, the single title is used
                // only for an area that is not MULTI-limited and a single play; every other case
                // shows the two-player title.
                if (SceneManager.Instance.CurrentState.ContextEnum != ContextEnum.SCENE_ROOM_LIST && SceneManager.Instance.CurrentState.ContextEnum != ContextEnum.SCENE_SELECT_TEAM_MULTI)
                {
                    if (curArea.LimitType != LimitType.MULTI)
                    {
                        if (isSingle)
                        {
                            MainTitle = GameDefine.DIALOG_QUEST_CONDITION_SINGLE;
                        }
                        else
                        {
                            MainTitle = GameDefine.DIALOG_QUEST_CONDITION_TWO_PPL;
                        }
                    }
                    else
                    {
                        MainTitle = GameDefine.DIALOG_QUEST_CONDITION_TWO_PPL;
                    }
                }
                else
                {
                    MainTitle = GameDefine.DIALOG_QUEST_CONDITION_TWO_PPL;
                }
            }
            else
            {
                // A stage without an area falls back to the single title.
                MainTitle = GameDefine.DIALOG_QUEST_CONDITION_SINGLE;
            }
        }
        // The texts are cleared here because CheckCurState appends to them.
        RarityText.text = string.Empty;
        ClassText.text = string.Empty;
        MonsterList.Clear();
        CheckCurState();
    }

    public void CheckCurState()
    {
        if (StageCondition != null)
        {
            if (StageCondition.AttributeTypeList.Count >0)
            {
                // All icons are hidden first so only the listed attributes show.
                foreach (GameObject go in ListAttribute)
                {
                    go.SetActive(false);
                }
                foreach (AttributeTypeEnum l_attribute in StageCondition.AttributeTypeList)
                {
                    // Icons 0 to 3 are fire, water, tree and light, and any other attribute turns
                    // on icon 4, so ListAttribute needs at least five entries.
                    if (l_attribute == AttributeTypeEnum.FIRE)
                    {
                        ListAttribute[0].SetActive(true);
                    }
                    else if (l_attribute == AttributeTypeEnum.WATER)
                    {
                        ListAttribute[1].SetActive(true);
                    }
                    else if (l_attribute == AttributeTypeEnum.TREE)
                    {
                        ListAttribute[2].SetActive(true);
                    }
                    else if (l_attribute == AttributeTypeEnum.LIGHT)
                    {
                        ListAttribute[3].SetActive(true);
                    }
                    else
                    {
                        ListAttribute[4].SetActive(true);
                    }

                }
                IsShowAttribute = true;
            }
            else
            {
                IsShowAttribute = false;
            }
            int countRaritytype = StageCondition.RarityTypeList.Count;
            if (StageCondition.RarityTypeList.Count > 0)
            {

                int currentRarityTextLength = 0;

                // The loop runs over RarityTypeList.Count but reads RarityList, so RarityList must
                // have at least as many entries.
                for (int i = 0; i < countRaritytype; i++)
                {
                    // The rarity value, cast to int, is the number of star sprites drawn for it.
                    for (int j = 0; j < (int)StageCondition.RarityList[i]; j++)
                    {
                        RarityText.text += "<sprite=12>";
                        currentRarityTextLength++;
                    }
                    // Wraps before the next group when it would not fit in the remaining units.
                    // Example with rarities 5, 4, 4: after 5 stars 12-5-4 is 3, so a slash is
                    // added and the count is 6. After 4 more stars 12-10-4 is -2, so the line
                    // breaks and the count resets to 0.
                    if (i != countRaritytype - 1 && (RARITY_TEXT_LENGTH - currentRarityTextLength - (int)StageCondition.RarityList[i + 1]) <= 0)
                    {
                        RarityText.text += "\n";
                        currentRarityTextLength = 0;
                    }
                    else if (i != countRaritytype - 1)
                    {
                        RarityText.text += "<size=27>/</size>";
                        currentRarityTextLength++;
                    }
                }
                IsShowRarity = true;
            }
            else
            {
                IsShowRarity = false;
            }
            int classCount = StageCondition.ClassList.Count;
            if (classCount> 0)
            {
                // The names come from GetClassList by condition id, while the guard above counts
                // ClassList on the condition.
                var classList = stageService.GetClassList(StageCondition.Id);

                string currentClassText = string.Empty;
                for (int i = 0; i < classList.Count; i++)
                {
                    // Every name is followed by a slash, including names that end a line.
                    currentClassText = currentClassText + classList[i] + "/";
                    // Breaks the line when the next name would pass 15 characters. Example: after
                    // a 7-letter name and its slash (8 chars), a 4-letter name fits because 15-8-4
                    // is 3; after 13 characters, a 6-letter name gives -2 and wraps.
                    if (i != classList.Count - 1 && CLASS_TEXT_LENGTH - currentClassText.Length - classList[i+1].Length < 0)
                    {
                        ClassText.text += currentClassText + "\n";
                        currentClassText = string.Empty;
                    }
                    else if (i == classList.Count - 1)
                    {
                        ClassText.text += currentClassText;
                    }
                }
                // Drops the last character, which is the slash after the final name.
                ClassText.text = ClassText.text.Substring(0, ClassText.text.Length - 1);
                IsShowClass = true;
            }
            else
            {
                IsShowClass = false;
            }

            // Monsters come straight from the service for this condition, and IsShowMonsterList
            // follows whether any came back.
            foreach (MasterMonster mon in stageService.GetListMasterMonsterCondition(StageCondition.Id))
            {
                MonsterList.Add(mon);
            }
            if (MonsterList.Count > 0)
            {
                IsShowMonsterList = true;
            }
            else
            {
                IsShowMonsterList = false;
            }
        }
    }

    public void OnCloseDialog()
    {
        // Closing always reports Yes to the caller.
        DialogCallBack((int)DialogBase.ButtonHandle.Yes);
    }
}
