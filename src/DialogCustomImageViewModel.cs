/*
 * View model for a dialog that shows one image identifier, published through the bound Image
 * property, and reports result code 0 when OK is pressed.
 */
using Foundation;
using UnityEngine;
using UnityEngine.UI;
public class DialogCustomImageViewModel : DialogContext
{
	private string _image;

	public string Image
	{
		get
		{
			return this._image;
		}
		set
		{
			this._image = value;
			this.NotifyProperty("Image", this._image);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		// Only the first argument is read; it is converted with ToString, so a null first element
		// throws.
		if (args != null && args.Length > 0)
		{
			this.Image = args[0].ToString();
		}
	}

	public void OnClickOK()
	{
		this.DialogCallBack(0, new object[0]);
	}
}
