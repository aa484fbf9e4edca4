/*
 * Shows a not-enough-gold dialog with a title and content taken from its parameters. A single
 * argument is shown as content with an empty title. Buttons switch to the friend gacha scene or
 * the material quest pool, or close the dialog with result 0.
 */
using Foundation.Databinding.Model;
using UnityEngine;

public class DialogNotEnoughGoldViewModel : DialogContext
{
	private string _title = string.Empty;
	private string _content = string.Empty;


	public DialogNotEnoughGoldViewModel ()
	{
		
	}

	public string Title
	{

		get { return _title; }
		set 
		{
			_title = value;
			NotifyProperty ("Title", value);
		}
	}

	public string Content
	{

		get { return _content; }
		set 
		{
			_content = value;
			NotifyProperty ("Content", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams (args);
		// The first argument becomes the title and the second the content, each converted with
		// ToString.
		if (args != null && args.Length >= 1)
		{
			Title = args[0].ToString();

			if (args.Length >= 2)
			{
				Content = args [1].ToString ();
			}
		}
		//titleにだけ代入された場合はtitleとcontentの入れ替え
		if( !string.IsNullOrEmpty( Title ) && string.IsNullOrEmpty( Content ))
		{
			Content = Title;
			Title = string.Empty;
		}
	}



	public void OnFriendGachaClick()
	{
		// Opens the gacha scene with the friend gacha link as the parameter.
		SceneManager.Instance.SwitchState (ContextEnum.SCENE_GACHA, GameDefine.GACHA_FRIEND_LINK);
	}

	public void OnMaterialQuestClick()
	{
		SceneManager.Instance.SwitchState (ContextEnum.SCENE_MATERIAL_QUEST_POOL, null);
	}

	public void OnCancelClick()
	{
		DialogCallBack (0);
	}
}
