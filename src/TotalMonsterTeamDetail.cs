/*
 * Finds a user team by id and writes the sums of its monsters' HP, ATK, DEF and SPEED into four
 * text fields. The totals are accumulated as long values. If no team is found, all four fields
 * show zero.
 */
using UnityEngine;
using UnityEngine.UI;
using AppData;

public class TotalMonsterTeamDetail : BriteLix.Singleton<TotalMonsterTeamDetail>
{
    public  Text HP, ATK,DEF, SPD;
    public void CurrentTeamDetail(int id)
    {
        AppData.UserTeam userTeam= CRUDFactory.GetCRUDByModel<UserTeam>().FindById(id.ToString());
        long totalHP = 0, totalATK=0,totalDEF=0, totalSPD=0;

        if(userTeam != null)
        {
            // A team that is found must have a non-null monster list; an empty list gives zeros.
            for (int i=0;i< userTeam.UserMonsterList.Count; i++)
            {
                totalHP += userTeam.UserMonsterList[i].HP;
                totalATK += userTeam.UserMonsterList[i].ATK;
                totalDEF += userTeam.UserMonsterList[i].DEF;
                totalSPD += userTeam.UserMonsterList[i].SPEED;
            }
        }
            HP.text = totalHP.ToString();
            ATK.text = totalATK.ToString();
            DEF.text = totalDEF.ToString();
            SPD.text = totalSPD.ToString();

    }
}
