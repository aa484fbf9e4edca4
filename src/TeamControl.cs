/*
 * Binds a team's monsters to three detail slots and their over-limit controllers, then publishes
 * the team for binding. UpdateData replaces a slot's monster only when IsMonsterChanged reports a
 * difference, or always in arena mode, where each monster also gets the team's arena limit factor.
 * Each over-limit controller is filled from its slot's monster, or reset when the slot is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamControl : ModuleContext
{
    private AppData.UserTeam _userTeam;

    public MonsterDetailInfor[] monsterDetail = new MonsterDetailInfor[3];

    public MonsterOverLimitController[] overLimitControllers = new MonsterOverLimitController[3];

    public AppData.UserTeam userTeam
    {
        get { return _userTeam; }
        set
        {
            _userTeam = value;
            NotifyProperty("userTeam", value);
        }
    }

    public void UpdateData(AppData.UserTeam _userTeam, bool isArena = false)
    {
        // A null team changes nothing at all. A null or empty monster list skips every slot but
        // still publishes the team.
        if (_userTeam != null)
        {
            // Slots beyond the end of the list are bound to no monster.
            if (_userTeam.UserMonsterList != null && _userTeam.UserMonsterList.Count > 0)
                for (int i=0; i < monsterDetail.Length; i++)
                {
                    AppData.UserMonster slotMonster = i < _userTeam.UserMonsterList.Count ? _userTeam.UserMonsterList[i] : null;
                    // Arena mode rebinds every slot regardless of changes, so the limit factor is
                    // applied again on each call.
                    if(isArena || IsMonsterChanged(monsterDetail[i].UserMonster, slotMonster))
                    {
                        if(isArena && slotMonster != null)
                        {
                            AppData.UserMonster monster = slotMonster;
                            monster.ArenaLimitFactor = _userTeam.LimitDameArena;
                            monsterDetail[i].UserMonster = monster;
                        }
                        else
                            monsterDetail[i].UserMonster = slotMonster;
                    }
                    // Every monsterDetail entry must be non-null, but null over-limit controller
                    // entries are skipped.
                    if (overLimitControllers[i] != null)
                    {
                        if (monsterDetail[i].UserMonster != null)
                        {
                            overLimitControllers[i].InitContentOverLimit(monsterDetail[i].UserMonster, true, false);
                        }
                        else
                        {
                            overLimitControllers[i].ResetText();
                        }
                    }

                }

            userTeam = _userTeam;
        }
    
    }

    /// <summary>
    /// A null on either side counts as a change, so an empty slot is rebound on every call.
    /// Otherwise the item id, id, HP, ATK, DEF and SPEED are compared, and any difference counts as
    /// a change.
    /// </summary>
    private bool IsMonsterChanged(AppData.UserMonster monster1, AppData.UserMonster monster2)
    {
        if (monster1 == null || monster2 == null)
        {
            return true;
        }

        if (monster1.ItemId != monster2.ItemId)
        {
            return true;
        }

        if (monster1.Id != monster2.Id ||
            monster1.HP != monster2.HP ||
            monster1.ATK != monster2.ATK ||
            monster1.DEF != monster2.DEF ||
            monster1.SPEED != monster2.SPEED)
        {
            return true;
        }
        return false;
    }
}
