/*
 * Handles one unlock event. UnlockFeature records an UnlockAction for the monster, sets the
 * MONSTER_5_RARITY_EVOLUTION preference, unlocks stages and then rechecks the available missions.
 * Init fetches the three services, and the constructor calls it.
 */
using System.Linq;
public class UnlockService
{
    UserPreferenceService userPreferenceService;
    StageService stageService;
    MissionService missionService;
    public UnlockService ()
    {
        Init();
    }
    public void Init(){
        userPreferenceService = SF.Get<UserPreferenceService>();
        stageService = SF.Get<StageService>();
        missionService = SF.Get<MissionService>();
    }
    public void UnlockFeature(string monsterId){
        ActionWriter.InitWithAction(new UnlockAction(UnlockAction.UnlockActionEnum.MONSTER_5_RARITY_EVOLUTION, monsterId)).Write();
        userPreferenceService.SetBool("MONSTER_5_RARITY_EVOLUTION", true);
        stageService.UnLockStage();
        // Mission rechecks run through ThreadUtil.Run, so they may finish after UnlockFeature
        // returns.
        ThreadUtil.Run(() =>
        {
            var missionCodes = missionService.GetAvailableMission(false, PageType.PAGE_2).Select(m => m.Id).ToList();
            foreach (var missionCode in missionCodes)
            {
                missionService.ReCheckMission(missionCode);
            }
        });
    }
}
