/*
 * Shows an update-app message with a title, content and detail-button text, all stored through
 * SetValueAndNotify. PassParams unpacks the arguments into InitMessage, which moves the content
 * into the title when the title is empty and sizes the panel. The OK and Detail clicks call
 * CustomCallbacks by button index.
 */
using UnityEngine;
using System.Collections.Generic;

[BasicView]
public class DialogUpdateAppViewModel : DialogContext
{
	public static readonly string ANIM_SHOW = "Show";
	public static readonly string ANIM_HIDE = "Hide";

	[ShowAttribute]
	public string Title{ 
		get {
			return GetValueAsString ("Title");
		}
		set{ 
			SetValueAndNotify ("Title", value);
		}
	}

	[ShowAttribute]
	public string Content{ 
		get {
			return GetValueAsString ("Content");
		}
		set{ 
			SetValueAndNotify ("Content", value);
		}
	}

	[ShowAttribute]
	public string DetailButton{ 
		get {
			return GetValueAsString ("DetailButton");
		}
		set{ 
			SetValueAndNotify ("DetailButton", value);
		}
	}

	public RectTransform MainPanel;
	public GameObject contentGO;
	#region BINDING ACTION

	public void OnClickDetail()
	{
		// The Detail callback runs only when the list holds an entry at that index.
		if (CustomCallbacks.Count > (int)DialogButtonTypeEnum.Detail)
		{
			CustomCallbacks[(int)DialogButtonTypeEnum.Detail](this);
		}
	}

	public void OnClickOK()
	{
		CustomCallbacks[(int)DialogButtonTypeEnum.OK](this);

	}

	public void OnHideDialog()
	{
		DialogCallBack((int)DialogButtonTypeEnum.OK, null);
	}

	#endregion
	public override void PassParams (params object[] args)
	{
		base.PassParams (args);
		// The status is set to HIDE after the base class has taken the arguments.
		Status = ContextStatus.HIDE;
		try
		{
			object [] params_arg = null;
			if (args.Length > 4)
			{
				params_arg = (object[])args [4];
			}
			InitMessage(
				(string)args [0],
				(string)args [1],
				(string)args [2],
				args.Length > 3 ? (Callback)args [3] : null,
				params_arg);
		}
		catch (UnityException ex)
		{
			Logger.Log (ex);
		}
	}

	public void InitMessage(string title, string content, string detailButton, Callback callback = null, object [] callbackParams = null)
	{
		Title = title;
		Content = content;
		DetailButton =detailButton;
		// An empty title takes the content: title "" with content "Update" becomes title "Update"
		// with empty content.
		if ((Title == null || Title == string.Empty) && Content != null)
		{
			Title = Content;
			Content = string.Empty;
		}
		if (MainPanel != null) {
			// The panel is 500 by 300 without content and 500 by 350 with it.
			if (string.IsNullOrEmpty (Content)) {
				MainPanel.sizeDelta = new Vector2 (500, 300);
			} else {
				MainPanel.sizeDelta = new Vector2 (500, 350);
			}
		}
		if (contentGO != null) {
			// Turning contentGO off and on again makes its components run their disable and enable
			// handling again.
			contentGO.SetActive (false);
			contentGO.SetActive (true);
		}
	}

	public override List<ContextEnum> HideModules ()
	{
		return base.HideModules ();
	}

}
