/*
 * Backs one monster's battle info panel. Setting UserMonster shows or hides the info and refreshes
 * or clears both over-limit controllers. Start subscribes to UserMonster messages so a newer copy
 * of the shown monster replaces it. MontserDetail opens the detail scene for the shown monster.
 */
using UnityEngine;
using AppData;

public class MonsterInfoBattle : BaseContext
{
    private UserMonster userMonster;
    public UserMonster UserMonster
    {
        get
        {
            return userMonster;
        }
        // Null hides the info and resets both controllers' text; the controllers are touched only
        // when both are assigned.
        set
        {
            userMonster = value;
            IsViewInfo = userMonster != null;

            if (monsterOverLimitControllerBlack != null && monsterOverLimitController != null)
            {
                if (IsViewInfo)
                {
                    monsterOverLimitController.InitContentOverLimit(userMonster, true);
                    monsterOverLimitControllerBlack.InitContentOverLimit(userMonster, true);
                }
                else
                {
                    monsterOverLimitController.ResetText();
                    monsterOverLimitControllerBlack.ResetText();
                }
            }
            NotifyProperty("UserMonster", value);
        }
    }

    public MonsterOverLimitController monsterOverLimitController;

    public MonsterOverLimitController monsterOverLimitControllerBlack;

    private string _overLimitTime;
    public string OverLimitTime
    {
        get { return _overLimitTime; }
        set
        {
            _overLimitTime = value;
            NotifyProperty("OverLimitTime", value);
        }
    }

    private bool _isMaxOverLimit;
    public bool IsMaxOverLimit
    {
        get { return _isMaxOverLimit; }
        set
        {
            this._isMaxOverLimit = value;
            NotifyProperty("IsMaxOverLimit", value);
        }
    }

    private bool _isViewInfo;
    public bool IsViewInfo
    {
        get { return _isViewInfo; }
        set
        {
            _isViewInfo = value;
            NotifyProperty("IsViewInfo", value);
        }
    }

    private bool _checkConditionStage;
    public bool CheckConditionStage
    {
        get { return _checkConditionStage; }
        set
        {
            _checkConditionStage = value;
            NotifyProperty("CheckConditionStage", value);
        }
    }

    /// <summary>
    /// Does nothing while no monster is shown.
    /// </summary>
    public void MontserDetail()
    {
        if (UserMonster != null)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, UserMonster);
        }
    }

    private void Start()
    {
        this.RegisterListener<UserMonster>(OnUserMonsterChanged);
    }

    /// <summary>
    /// Ignores messages for other monsters or when nothing is shown; assigning through the property
    /// reruns the over-limit refresh.
    /// </summary>
    void OnUserMonsterChanged(UserMonster userMonster)
    {
        if (this.UserMonster != null && this.UserMonster.Id == userMonster.Id)
        {
            this.UserMonster = userMonster;
        }
    }
}
