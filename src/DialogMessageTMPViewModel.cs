/*
 * A simple title-and-content message whose OK button always answers DIALOG0 through
 * DialogCallBack, with no stored callback. The panel is 500 wide, and 250 tall when the content is
 * empty or 350 tall otherwise.
 */
using UnityEngine;

[BasicView]
public class DialogMessageTMPViewModel : DialogContext
{
	public static readonly string ANIM_SHOW = "Show";
	public static readonly string ANIM_HIDE = "Hide";

	public RectTransform MainPanel;
	BaseContext.Callback CallbackMethod;
	object[] CallbackParams;


	public DialogMessageTMPViewModel ()
	{
	}

	[Show]
	public string Title {
		get { 
			return this.GetValueAsString ("Title");
		}
		set { 
			this.SetValueAndNotify ("Title", value);
		}
	}

	[Show]
	public string Content {
		get { 
			return this.GetValueAsString ("Content");
		}
		set { 
			this.SetValueAndNotify ("Content", value);
		}
	}

	public void OnClickOK ()
	{
		DialogCallBack ((int)DialogMessageEnum.DIALOG0);
	}

	public override void PassParams (params object[] args)
	{
		base.PassParams (args);
		Status = ContextStatus.HIDE;
		// Both arguments are required and must be non-null, because ToString is called on each.
		Title =  args [0].ToString ();
		Content = args [1].ToString ();

		if (MainPanel != null) {
			// Content is read back through the bound property just set, so a null argument would
			// already have thrown above.
			if(string.IsNullOrEmpty(Content)) {
				MainPanel.sizeDelta = new Vector2(500,250);
			}
			else {
				MainPanel.sizeDelta = new Vector2(500,350);
			}
		}
	}

}
