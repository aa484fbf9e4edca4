/*
 * Shows a warning message with an attribute image loaded from the common resource config, and
 * reports Yes as callback 0 and No as callback 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogAttributeWarningViewModel : DialogContext
{
	[SerializeField]
	private bool _loadDone;

	public Image attributeImage;

	[SerializeField]
	private string _messageDialog = string.Empty;

	public DialogAttributeWarningViewModel()
	{
	}

	public string MessageDialog
	{
		get
		{
			return this._messageDialog;
		}
		set
		{
			this._messageDialog = value;
			NotifyProperty("MessageDialog", value);
		}
	}

	public bool LoadDone
	{
		get
		{
			return this._loadDone;
		}
		set
		{
			this._loadDone = value;
			NotifyProperty("LoadDone", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);

		// Without an argument the message from an earlier call stays.
		if (args != null && args.Length > 0)
		{
			MessageDialog = args[0].ToString();
		}

		// Stays false until the sprite arrives, so bindings can wait for the image.
		this.LoadDone = false;

		AppData.CommonResource commonResource = SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>();
		// The image id comes from the master app settings' CommonResource config; the sprite is
		// delivered later through the callback.
		TextureManager.Instance.LoadResourceToSprite(commonResource.ImageAttributePopupAlert, delegate(Sprite sprite)
		{
			this.OnSpriteLoaded(this.attributeImage, sprite);
		}, true, default(Vector2), default(Vector4));
	}

	/// <summary>
	/// Resets the image colour to white, assigns the loaded sprite and marks loading finished.
	/// </summary>
	public void OnSpriteLoaded(Image Target, Sprite sprite)
	{
		var currentColor = Target.color;
		Target.color = Color.white;
		if (Target != null)
		{
			Target.sprite = sprite;
			LeanTween.value(this.gameObject, 0, currentColor.a, 0.01f);
			this.LoadDone = true;
		}
	}

	public void OnClickYes()
	{
		DialogCallBack(0);
	}

	public void OnClickNo()
	{
		DialogCallBack(1);
	}
}
