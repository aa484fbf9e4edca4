/*
 * Keeps a gacha result module in sync with monster updates. On each UserMonster change, it
 * replaces the bound UserMonsterNew with a fresh one only when the changed monster's Id matches
 * the one currently displayed.
 */
using UnityEngine;
using Foundation.Databinding;
using Foundation.Databinding.View;
using AppData;
public class MonsterGachaResultViewModel : ModuleContext
{
	public BindingContext DataSource;
	public MonsterGachaResultViewModel ()
	{
	}
	public override void BeforeLoad ()
	{
		base.BeforeLoad ();
		RegisterListener (new CRUDOnChange<UserMonster> (OnUserMonsterChange));
	}
	public void OnUserMonsterChange(UserMonster UserMonster){
		UserMonsterNew UserMonsterNew = null;
		if (DataSource != null && DataSource.DataInstance != null) {
			UserMonsterNew = (UserMonsterNew)DataSource.DataInstance;
		}
		if (this != null && UserMonster != null && UserMonsterNew != null && UserMonsterNew.userMonster != null && UserMonster.Id == UserMonsterNew.userMonster.Id){
			DataSource.DataInstance = new UserMonsterNew(UserMonster, UserMonster.IsNew);
		}
	}
}
