/*
 * Holds one skill jewel for an item view, along with a star collection that InitItem rebuilds with
 * one entry per rarity level.
 */
using AppData;
using Foundation.Databinding.Model;
using UnityEngine;

[BasicView]
public class ModuleSkillJewelItem : ModuleContext
{
    public SkillJewelIconController controller;
    public UserSkillJewel userSkill;
    public ObservableCollection<int> GetStars = new ObservableCollection<int>();

    public override void BeforeLoad()
    {
        base.BeforeLoad();
    }
    public override void BeforeShow()
    {
        base.BeforeShow();
    }
    
    public void InitItem(UserSkillJewel skill)
    {
        GetStars.Clear();
        // The rarity cast to int gives the star count, so a rarity of 3 adds three entries.
        for (int i = 0; i < (int)skill.RarityType; i++)
        {
            GetStars.Add(1);
        }
        userSkill = skill;
        Debug.Log("test init item");
    }
}
