/*
 * Shows two formatted lines telling the player that a special-shop offer can still be bought later
 * from the home screen within a remaining time. Yes reports Ok, while Cancel reports Cancel and
 * then opens the gacha special shop dialog.
 */
using UnityEngine;

public class DialogConfirmGachaSpecialShopViewModel : DialogContext
{
	private string _content;
	private string _name;
	/// <summary>
	/// Rich-text colour markup wraps the remaining-time placeholder.
	/// </summary>
	private const string formatTime = "<#FFE200FF>{0}以内</color>であれば";
    private const string formatName = "ホームの「{0}」から\nいつでも購入できます。";

	public string Content
	{
		get{ return this._content;}
		set{ 
			this._content = value;
			this.NotifyProperty("Content",value);
		}
	}

	public string Name
	{
		get{ return this._name;}
		set{ 
			this._name = value;
			this.NotifyProperty("Name",value);
		}
	}

	/// <summary>
    /// Passes the parameters.
    /// args[0]: remaining time
    /// args[1]: shop name
    /// </summary>
    /// <param name="args">Arguments.</param>
    public override void PassParams (params object[] args)
    {
        base.PassParams (args);

        if (args != null && args.Length > 0) {
			// The as-string casts turn a non-string argument into null, which string.Format
			// renders as an empty slot.
			this.Content = string.Format (formatTime, (args[0] as string));
			this.Name = string.Format (formatName, (args[1] as string));
			}
    }

    public void OnClickYes()
    {
		DialogCallBack((int)GameDefine.ButtonCallback.Ok);
    }

    public void OnClickCancel()
    {
		DialogCallBack((int)GameDefine.ButtonCallback.Cancel);
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_SPECIAL_SHOP,null,null);
    }
}
