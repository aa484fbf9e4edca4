/*
 * Fills the special-skill panel for the evo and fusion variants at one awake level with name,
 * description and turn condition. The turn text is prefixed with a TextMeshPro inline sprite tag.
 * Light marks the variant the caller flagged as changed and Black covers the other.
 */
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding;
using AppData;
using TMPro;
public class SpecialSkillAwakeResult : ModuleContext
{
    public TextMeshProUGUI EvoSpecialSkillName;
    public TextMeshProUGUI EvoSpecialSkillDescription;
    public TextMeshProUGUI EvoSpecialSkillTurn;
    public TextMeshProUGUI FusSpecialSkillName;
    public TextMeshProUGUI FusSpecialSkillDescription;
    public TextMeshProUGUI FusSpecialSkillTurn;

    public GameObject BlackEvo;
    public GameObject BlackFus;

    public GameObject LightEvo;
    public GameObject LightFus;


    /// <summary>
    /// Skills are read at currentAwake only, so the panel shows the resulting skill rather than the
    /// earlier one; a null skill would throw on the first field read.
    /// </summary>
    public void UpdateData(AppData.UserMonster Evo, AppData.UserMonster Fus, int currentAwake, bool evoChange, bool fusChange)
    {
        //update Evo:
        MasterSkill PS = Evo.GetSpecialSkill(currentAwake);
        BlackEvo.SetActive(!evoChange);
        EvoSpecialSkillName.text = PS.Title;
        EvoSpecialSkillDescription.text = PS.Description;
        EvoSpecialSkillTurn.text = "<sprite=8>" + PS.SpecialSkillTurnCondition.ToString();

        //Update Fus:
        PS = Fus.GetSpecialSkill(currentAwake);
        BlackFus.SetActive(!fusChange);
        FusSpecialSkillName.text = PS.Title;
        FusSpecialSkillDescription.text = PS.Description;
        FusSpecialSkillTurn.text = "<sprite=8>" + PS.SpecialSkillTurnCondition.ToString();

       
        LightEvo.SetActive(evoChange);
        LightFus.SetActive(fusChange);
    }
}
