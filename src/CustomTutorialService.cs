/*
 * Hands out master custom tutorial definitions only until the player finishes them. The user
 * preference bool keyed by the tutorial type's name marks a type as done. FinishCustomTutorialStep
 * sets that bool, after which GetCustomTutorial returns null for the type. CheckStageArea compares
 * a stage with the one GameDefine maps to an area.
 */
using System.Linq;
using BriteLix;
using AppData;

public class CustomTutorialService : DomainService<MasterCustomTutorial>, IService {
    /// <summary>
    /// Assigned in Init; it is null before that, and every preference method here dereferences it.
    /// </summary>
    UserPreferenceService userPreferenceService = null; 
    public void Init() {
        crud = CRUDFactory.GetCRUDByModel<MasterCustomTutorial>();
        userPreferenceService = SF.Get<UserPreferenceService>();
    }

    public MasterCustomTutorial GetCustomTutorial(CustomTutorialType tutorialType)
    {
        if (IsFirtTime(tutorialType))
        {
            // Returns the first master record of this type, or null when none exists.
            return crud.GetListAll().Where(o => o.TutorialType == tutorialType).FirstOrDefault();
        }
        return null;
    }

    public bool CheckStageArea(string areaID, string stageID)
    {
        string stageIDReal;
        // An area id missing from the table always gives false.
        if (!GameDefine.CUSTOM_TURORIAL_AREA.TryGetValue(areaID, out stageIDReal))
        {
            return false;
        }
        return stageID == stageIDReal;
    }

    private bool IsFirtTime(CustomTutorialType tutorialType)
    {
        if (!userPreferenceService.GetBool(tutorialType.ToString(), false))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void FinishCustomTutorialStep(CustomTutorialType tutorialType)
    {
        userPreferenceService.SetBool(tutorialType.ToString(), true);
    }
}
