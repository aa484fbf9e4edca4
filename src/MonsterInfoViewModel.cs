/*
 * Exposes the stats of one of the user's monsters for data binding; each property stores its value
 * under a string key and notifies listeners when set. Monsters builds a fresh list of the user
 * monsters with ids 1 to 3 on every read, so each indexed access repeats the service lookups.
 * BeforeShow fills the properties from the monster at index 1, rebuilds Stars from its rarity and
 * fills HighScores with the master record of each listed monster. AfterShow then overwrites the
 * stat properties from the monster chosen by the UITeamView on the same object.
 */
using AppData;
using Foundation.Databinding;
using Foundation.Databinding.Model;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[BasicView]
public class MonsterInfoViewModel : ModuleContext
{
    private Finder<UserMonster> userMonsterFinder;
    public ObservableCollection<MasterMonster> HighScores = new ObservableCollection<MasterMonster>();
    public List<string> Stars = new List<string>();


    [Show]
    public string Title
    {
        // Title is stored under the key "Name", not "Title", so anything reading the raw key must
        // use "Name".
        get { return GetValueAsString("Name"); }
        set { SetValueAndNotify("Name", value); }
    }

    [Show]
    public int Level
    {
        get { return GetValueAsInt("Level"); }
        set { SetValueAndNotify("Level", value); }
    }

    [Show]
    public int Rarity
    {
        get { return GetValueAsInt("Rarity"); }
        set { SetValueAndNotify("Rarity", value); }
    }

    [Show]
    public long ATK
    {
        get { return GetValueAsInt("ATK"); }
        set { SetValueAndNotify("ATK", value); }
    }

    [Show]
    public long DEF
    {
        get { return GetValueAsInt("DEF"); }
        set { SetValueAndNotify("DEF", value); }
    }

    [Show]
    public long HP
    {
        get { return GetValueAsInt("HP"); }
        set { SetValueAndNotify("HP", value); }
    }

    [Show]
    public long SPEED
    {
        get { return GetValueAsInt("SPEED"); }
        set { SetValueAndNotify("SPEED", value); }
    }

    [Show]
    public long Image
    {
        get { return GetValueAsLong("Image"); }
        set { SetValueAndNotify("Image", value); }
    }

    public ObservableCollection<AppData.UserMonster> Monsters
    {
        get
        {
            var ret = new ObservableCollection<AppData.UserMonster>();

            // Ids are built as strings, so i = 0 asks for "1" and i = 2 for "3"; whatever each
            // lookup returns is added, so the list always has three entries.
            for (int i = 0; i < 3; i++)
            {
                var item = SF.Get<MonsterService>().GetUserMonsterById((i + 1) + string.Empty);
                ret.Add(item);
            }

            return ret;
        }
    }

	public override void BeforeShow()
	{
		base.BeforeShow();
        var index = 1;

        // The title comes from the master record found by the monster's MonsterId as a string,
        // while level, rarity and stats come from the user monster itself.
        var master = CRUDFactory.GetCRUDByModel<AppData.MasterMonster>().FindById(Monsters[index].MonsterId + "");

        Title = master.Title;

		Level = Monsters[index].Level;

		Rarity = Monsters[index].Rarity;

		// Each shown stat is the sum of its rebirth and effort parts; for example, RebirthAtk 120
		// and EffortAtk 30 give ATK 150.
		ATK = Monsters[index].RebirthAtk + Monsters[index].EffortAtk;

		DEF = Monsters[index].RebirthDef + Monsters[index].EffortDef;

		HP = Monsters[index].RebirthHp + Monsters[index].EffortHp;

		SPEED = Monsters[index].RebirthSpeed + Monsters[index].EffortSpeed;

        // One empty entry per rarity point, e.g. Rarity 4 gives four star entries; the list is
        // cleared first, so each BeforeShow rebuilds it.
        Stars.Clear();
        for (int i = 0; i < Rarity; i++)
        {
            Stars.Add("");
        }

        // HighScores is cleared first, then gets one master record per entry of Monsters, in the
        // same order.
        HighScores.Clear();
        for (var i = 0; i < Monsters.Count; i++)
        {
            var masterMonster = CRUDFactory.GetCRUDByModel<AppData.MasterMonster>().FindById(Monsters[i].MonsterId + "");
            HighScores.Add(masterMonster);
        }

    }

    public override void AfterShow()
	{
		base.AfterShow();

		// A UITeamView must be on the same GameObject, and its monsterIndex must be 0 to 2 to
		// index the three-entry Monsters list. Only the scalar properties are refreshed here;
		// Stars keeps the count built in BeforeShow.
		var index = gameObject.GetComponent<UITeamView>().monsterIndex;

		var master = CRUDFactory.GetCRUDByModel<AppData.MasterMonster>().FindById(Monsters[index].MonsterId + "");

		Title = master.Title;



		Level = Monsters[index].Level;

		Rarity = Monsters[index].Rarity;

		ATK = Monsters[index].RebirthAtk + Monsters[index].EffortAtk;

		DEF = Monsters[index].RebirthDef + Monsters[index].EffortDef;

		HP = Monsters[index].RebirthHp + Monsters[index].EffortHp;

		SPEED = Monsters[index].RebirthSpeed + Monsters[index].EffortSpeed;
	}
}
