/*
 * Switches a monster panel between its detail view and its skill view, each with its own label.
 * OnStatusChange flips to the other view, and ReadSkill and SetDefault each set all four objects
 * so the panel never shows a mix of both views.
 */
using Foundation.Databinding.View;
using UnityEngine;

public class ChangeStatusMonster : ModuleContext
{
    public enum StatusDetail
    {
        Norman,
        Skill
    };

    public GameObject monsterDetail;
    public GameObject monsterSkill;
    public GameObject label1;
    public GameObject label2;
    public StatusDetail statusDetail = StatusDetail.Norman;
    public bool isHaveMonster = true;

    public void OnStatusChange()
    {
        // With no monster loaded the tap changes nothing, and the current view stays.
        if (isHaveMonster)
        {
            switch (statusDetail)
            {
                case StatusDetail.Norman:
                    ReadSkill();
                    break;
                case StatusDetail.Skill:
                    SetDefault();
                    break;
                default:
                    break;
            }
        }
    }


    public void ReadSkill()
    {
        statusDetail = StatusDetail.Skill;
        label2.SetActive(true);
        label1.SetActive(false);
        monsterSkill.SetActive(true);
        monsterDetail.SetActive(false);
    }

    public void SetDefault()
    {
        statusDetail = StatusDetail.Norman;
        label2.SetActive(false);
        label1.SetActive(true);
        monsterSkill.SetActive(false);
        monsterDetail.SetActive(true);
    }
}
