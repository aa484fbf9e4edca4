/*
 * Binds one cheat monster type to a list item and forwards clicks on it to the owning cheat
 * dialog.
 */
using UnityEngine;

public class CheatItemMonster : ModuleContext, IBinding {

	public DialogCheatMonsterViewModel.CheatMonsterTypeEnum DataEnum;
	public DialogCheatMonsterViewModel CheatDialog;

	public object DataInstance {
		get {
			return DataEnum;
		}
		set {
			DataEnum = (DialogCheatMonsterViewModel.CheatMonsterTypeEnum)value;
			// Notifies under "DataEnum", the field name, not "DataInstance".
			NotifyProperty("DataEnum", DataEnum);
		}
	}

	void Start () {
	}

	public void ItemClick()
	{
		CheatDialog.ItemClick(DataEnum);
	}

	void Update () {
	
	}
}
