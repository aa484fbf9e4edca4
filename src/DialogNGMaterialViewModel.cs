/*
 * Shows a dialog about exchanging a user's material into another master material. PassParams takes
 * the user material from the first argument, looks up the exchange target and a second master
 * record, and formats the intro text from their titles and counts. Each property setter raises
 * NotifyProperty so bound views refresh. The OK button closes the dialog with result 1.
 */
using UnityEngine;
using AppData;

public class DialogNGMaterialViewModel : DialogContext
{
	private MaterialService materialService = SF.Get<MaterialService>();

	[SerializeField]
	private UserMaterial _userMaterial = new UserMaterial();

	/// <summary>
	/// 変換したい欠片
	/// </summary>
	[SerializeField]
	private MasterMaterial _exchangeMaterial = new MasterMaterial();

	[SerializeField]
	private string _introText = string.Empty;


	[SerializeField]
	private string _newMaterial = string.Empty;

	public UserMaterial userMaterial 
	{
		get { return _userMaterial; }
		set 
		{
			_userMaterial = value;
			NotifyProperty ("userMaterial", value);
		}
	}

	public MasterMaterial ExchangeMaterial
	{
		get { return _exchangeMaterial; }
		set 
		{
			_exchangeMaterial = value;
			NotifyProperty ("ExchangeMaterial", value);
		}
	}

	public string IntroText 
	{
		get { return _introText; }
		set 
		{
			_introText = value;
			NotifyProperty ("IntroText", value);
		}
	}

	public string NewMaterial 
	{
		get { return _newMaterial; }
		set 
		{
			_newMaterial = value;
			NotifyProperty ("NewMaterial", value);
		}
	}

	public DialogNGMaterialViewModel ()
	{

	}

	override public void PassParams(params object[] args)
	{
		base.PassParams (args);

		// Expects args[0] to be a UserMaterial; every line below reads from it.
		userMaterial = args [0] as UserMaterial;
		this.ExchangeMaterial = materialService.FindMasterMaterial (userMaterial.MasterMaterial.ExchangeObj.Id);

		// This second lookup uses the user material's own Id, and its ExchangeObj.Number is what
		// the text shows as the required amount.
		var masterMaterial = materialService.FindMasterMaterial (userMaterial.Id);

		// Shortfall is the required exchange amount minus the owned quantity, e.g. 10 required and
		// 7 owned gives 3; it goes negative if more are owned than required.
		int count = userMaterial.MasterMaterial.ExchangeObj.Number - userMaterial.Quantity;

		// Format arguments in order: material title, shortfall, title again, required amount,
		// target title, and the literal "1".
		IntroText = string.Format(GameDefine.MATERIAL_VALIDATE_STRING, userMaterial.Title, count,
														userMaterial.Title, masterMaterial.ExchangeObj.Number,
												ExchangeMaterial.Title, "1");

	}

	public void OnClickBtnOk()
	{
		this.DialogCallBack (1);
	}
}
