/*
 * Fills the passive-skill panel with each variant's passive skill title and description at the
 * given awake level, showing Light and hiding Black on the side the caller flagged as changed.
 */
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding;
using AppData;
using TMPro;

public class PassiveSkillAwakeResult : ModuleContext
{
    public TextMeshProUGUI EvoPassiveSkillName;
    public TextMeshProUGUI EvoPassiveDescription;

    public TextMeshProUGUI FusPassiveSkillName;
    public TextMeshProUGUI FusPassiveDescription;

    public GameObject BlackEvo;
    public GameObject BlackFus;

    public GameObject LightEvo;
    public GameObject LightFus;

    /// <summary>
    /// Both sides are filled even when unchanged, so they can be compared side by side;
    /// GetPassiveSkill must return a skill for each variant.
    /// </summary>
    public void UpdateData(AppData.UserMonster Evo, AppData.UserMonster Fus, int currentAwake, bool evoChange, bool fusChange)
    {
        //update Evo:
        MasterPassiveSkill PS = Evo.GetPassiveSkill(currentAwake);
        BlackEvo.SetActive(!evoChange);
        EvoPassiveSkillName.text = PS.Title;
        EvoPassiveDescription.text = PS.Description;

        PS = Fus.GetPassiveSkill(currentAwake);
        BlackFus.SetActive(!fusChange);
        FusPassiveSkillName.text = PS.Title;
        FusPassiveDescription.text = PS.Description;


        LightEvo.SetActive(evoChange);
        LightFus.SetActive(fusChange);

    }
}
