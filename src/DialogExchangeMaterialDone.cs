/*
 * Result dialog shown after a material exchange: it shows the exchange data of the material passed
 * in args[0], and Ok reports result 1.
 */
using UnityEngine;

public class DialogExchangeMaterialDone : DialogContext
{
	[SerializeField]
	private AppData.MasterMaterial.Exchange _nextMaterial;

	public AppData.MasterMaterial.Exchange NextMaterial
	{
		get
		{
			return this._nextMaterial;
		}
		set
		{
			this._nextMaterial = value;
			base.NotifyProperty<AppData.MasterMaterial.Exchange>("NextMaterial", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		AppData.UserMaterial userMaterial = args[0] as AppData.UserMaterial;
		// If args[0] is not a UserMaterial, the as-cast yields null and this line throws.
		this.NextMaterial = userMaterial.MasterMaterial.ExchangeObj;
	}

	public void OnClickBtnOk()
	{
		base.DialogCallBack(1, new object[0]);
	}
}
