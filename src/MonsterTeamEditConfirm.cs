using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding;

public class MonsterTeamEditConfirm : SceneContext {

    private TeamService teamService = SF.Get<TeamService>();

    /// <summary>
    /// Array detail info, 0: monster current, others: monster new
    /// </summary>
    public MonsterDetailInfor[] arrMonsterInfo = new MonsterDetailInfor[2];

    /// <summary>
    /// Monster current
    /// </summary>
    private AppData.UserMonster currentMonster;

    /// <summary>
    /// Monster before replacing
    /// </summary>
    private AppData.UserMonster selectMonster;

    /// <summary>
    /// Position of monster
    /// </summary>
    private int positionMonster;

    /// <summary>
    /// Pass data
    /// </summary>
    public override void PassParams(params object[] args) {
        base.PassParams(args);

        // Only a call with exactly three arguments is read: current monster, replacing monster,
        // then slot position as an int; any other shape leaves the previous values unchanged.
        if (args != null && args.Length == 3) {
            currentMonster = (AppData.UserMonster) args[0];
            selectMonster = (AppData.UserMonster) args[1];
            positionMonster = (int) args[2];

            // Slot 0 shows the current monster and slot 1 the replacement; both entries must be
            // assigned in the inspector before params arrive.
            if (arrMonsterInfo != null && arrMonsterInfo.Length == 2) {
                arrMonsterInfo[0].UserMonster = currentMonster;
                arrMonsterInfo[1].UserMonster = selectMonster;
            }
        }
    }

    /// <summary>
    /// Active footer
    /// </summary>
    protected override FooterButtonType ActiveFooterButton {
        get { return FooterButtonType.MONSTER; }
    }

    /// <summary>
    /// Confirm
    /// </summary>
    public void OnClickOK() {
        // edit monster
        teamService.EditTeam(teamService.GetCurrentTeam().GetId(), selectMonster.GetId(), positionMonster);

        // goto team edit scene
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EDIT_TEAM_MONSTER);
    }
}
