/*
 * A message dialog with a header line above the title and content. PassParams expects header,
 * title and content as strings, plus an optional callback at index 3. OnClickOK returns that
 * callback through SendMessageBack. The callback's argument array is always null when set through
 * PassParams; only a direct InitMessage call can supply one.
 */
using UnityEngine;
using System.Collections.Generic;

[BasicView]
public class DialogMessageNewType : DialogContext
{
	public static readonly string ANIM_SHOW = "Show";
	public static readonly string ANIM_HIDE = "Hide";

	/// <summary>
	/// Set only in InitMessage and sent back unchanged by OnClickOK.
	/// </summary>
	Callback OKCallbackMethod;
	object[] OKCallbackParams;

	public DialogMessageNewType ()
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

	/// <summary>
	/// Bound under the name "Hearder", so view bindings must use that exact spelling.
	/// </summary>
	[Show]
	public string Hearder {
		get { 
			return this.GetValueAsString ("Hearder"); 
		}
		set { 
			this.SetValueAndNotify ("Hearder", value); 
		}
	}

	public void OnClickOK ()
	{
		SendMessageBack (OKCallbackMethod, OKCallbackParams);
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams (args);
		Status = ContextStatus.HIDE;

		try {
			// Never filled, so parameters passed this way always carry null callback arguments.
			object[] okCallbackParams = null;

			// Unlike the other message dialogs, the callback sits at index 3 because the header
			// takes index 0. Fewer than three arguments throw before InitMessage.
			this.InitMessage ((string)args [0], (string) args [1], (string)args [2],
				args.Length > 3 ? (Callback)args [3] : null,okCallbackParams
			);
		} catch (UnityException ex) {
			Logger.Log (ex, string.Empty, string.Empty);
		}
	}
	public void InitMessage (string header,string title, string content, Callback okCallbackMethod, object[] okCallbackParams = null)
	{
		Hearder = header;
		Title = title;
		Content = content;
		OKCallbackMethod = okCallbackMethod;
		OKCallbackParams = okCallbackParams;
	}

	//override life circle

	public override void BeforeShow()
	{
		base.BeforeShow ();
	}

	public override void AfterShow()
	{
		base.AfterShow ();
	}

	public override void BeforeHide()
	{
		base.BeforeHide ();
	}

	public override void AfterHide()
	{
		base.AfterHide ();
	}

	public override void BeforeUnLoad()
	{
		base.BeforeUnLoad ();
	}

	public override void AfterUnload()
	{
		base.AfterUnload ();
	}

	public override bool IsCache {
		get {
			return base.IsCache;
		}
	}

	/// <summary>
	/// The only lifecycle member here that logs.
	/// </summary>
	public override bool IsReadyHide {
		get {
			Logger.LogMe (string.Empty);
			return base.IsReadyHide;
		}
	}

	public override bool IsReadyShow {
		get {
			return base.IsReadyShow;
		}
	}

	public override List<ContextEnum> HideModules()
	{
		return base.HideModules ();
	}
}
