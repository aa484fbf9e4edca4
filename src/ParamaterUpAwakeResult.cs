/*
 * Fills the stat-change panel that compares the evo and fusion variants across one awake step.
 * Each MonsterAwakeInfor receives the stat at currentAwake - 1 and at currentAwake. BlockEvo and
 * BlockFus each use eight entries, two per stat in HP, ATK, DEF and SPEED order. A pair is shown
 * only where that stat differs between the two levels. Black and Light mark each side from the
 * flags the caller computed.
 */
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding;

public class ParamaterUpAwakeResult : ModuleContext
{
    public MonsterAwakeInfor hpEvo;
    public MonsterAwakeInfor atkEvo;
    public MonsterAwakeInfor defEvo;
    public MonsterAwakeInfor spdEvo;

    public MonsterAwakeInfor hpFus;
    public MonsterAwakeInfor atkFus;
    public MonsterAwakeInfor defFus;
    public MonsterAwakeInfor spdFus;

    public GameObject BlackEvo;
    public GameObject BlackFus;

    public GameObject LightEvo;
    public GameObject LightFus;

    public GameObject[] BlockEvo;
    public GameObject[] BlockFus;

    /// <summary>
    /// E.g. with currentAwake 2 and HP 1000 at level 1 and 1100 at level 2, the HP row shows 1000,
    /// 1100 and "(+100)", and both HP blocks become active. Each block array needs at least eight
    /// entries, or indexing throws.
    /// </summary>
    public void UpdateData(AppData.UserMonster Evo, AppData.UserMonster Fus, int currentAwake, bool evoChange, bool fusChange)
    {
        // Update Evo:
        hpEvo.UpdateData(Evo.GetHP(currentAwake - 1), Evo.GetHP(currentAwake));
        atkEvo.UpdateData(Evo.GetATK(currentAwake - 1), Evo.GetATK(currentAwake));
        defEvo.UpdateData(Evo.GetDEF(currentAwake - 1), Evo.GetDEF(currentAwake));
        spdEvo.UpdateData(Evo.GetSPEED(currentAwake - 1), Evo.GetSPEED(currentAwake));
        BlockEvo[0].SetActive(!(Evo.GetHP(currentAwake - 1) == Evo.GetHP(currentAwake)));
        BlockEvo[1].SetActive(!(Evo.GetHP(currentAwake - 1) == Evo.GetHP(currentAwake)));
        BlockEvo[2].SetActive(!(Evo.GetATK(currentAwake - 1) == Evo.GetATK(currentAwake)));
        BlockEvo[3].SetActive(!(Evo.GetATK(currentAwake - 1) == Evo.GetATK(currentAwake)));
        BlockEvo[4].SetActive(!(Evo.GetDEF(currentAwake - 1) == Evo.GetDEF(currentAwake)));
        BlockEvo[5].SetActive(!(Evo.GetDEF(currentAwake - 1) == Evo.GetDEF(currentAwake)));
        BlockEvo[6].SetActive(!(Evo.GetSPEED(currentAwake - 1) == Evo.GetSPEED(currentAwake)));
        BlockEvo[7].SetActive(!(Evo.GetSPEED(currentAwake - 1) == Evo.GetSPEED(currentAwake)));
        // Exactly one of Black and Light is active per side: Light when the caller flagged a
        // change for this variant.
        BlackEvo.SetActive(!evoChange);
        LightEvo.SetActive(evoChange);

        // Update Fus:
        hpFus.UpdateData(Fus.GetHP(currentAwake - 1), Fus.GetHP(currentAwake));
        atkFus.UpdateData(Fus.GetATK(currentAwake - 1), Fus.GetATK(currentAwake));
        defFus.UpdateData(Fus.GetDEF(currentAwake - 1), Fus.GetDEF(currentAwake));
        spdFus.UpdateData(Fus.GetSPEED(currentAwake - 1), Fus.GetSPEED(currentAwake));
        BlockFus[0].SetActive(!(Fus.GetHP(currentAwake - 1) == Fus.GetHP(currentAwake)));
        BlockFus[1].SetActive(!(Fus.GetHP(currentAwake - 1) == Fus.GetHP(currentAwake)));
        BlockFus[2].SetActive(!(Fus.GetATK(currentAwake - 1) == Fus.GetATK(currentAwake)));
        BlockFus[3].SetActive(!(Fus.GetATK(currentAwake - 1) == Fus.GetATK(currentAwake)));
        BlockFus[4].SetActive(!(Fus.GetDEF(currentAwake - 1) == Fus.GetDEF(currentAwake)));
        BlockFus[5].SetActive(!(Fus.GetDEF(currentAwake - 1) == Fus.GetDEF(currentAwake)));
        BlockFus[6].SetActive(!(Fus.GetSPEED(currentAwake - 1) == Fus.GetSPEED(currentAwake)));
        BlockFus[7].SetActive(!(Fus.GetSPEED(currentAwake - 1) == Fus.GetSPEED(currentAwake)));
        BlackFus.SetActive(!fusChange);
        LightFus.SetActive(fusChange);

    }
}
