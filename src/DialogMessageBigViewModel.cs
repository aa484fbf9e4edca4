/*
 * A large message dialog. PassParams takes a title, content, an optional callback at index 2 and
 * an optional object[] of callback arguments at index 3, and stores them via InitMessage.
 * OnClickOK hands the stored callback and arguments back through SendMessageBack. Nearly every
 * lifecycle override and status property only logs through Logger.LogMe and defers to the base
 * class.
 */
using UnityEngine;
using System.Collections.Generic;

[BasicView]
public class DialogMessageBigViewModel : DialogContext
{
	public static readonly string ANIM_SHOW = "Show";
	public static readonly string ANIM_HIDE = "Hide";

	/// <summary>
	/// Not used by any of the code in this class.
	/// </summary>
	public RectTransform MainPanel;
	/// <summary>
	/// Set only through InitMessage; OnClickOK returns it unchanged along with CallbackParams.
	/// </summary>
	BaseContext.Callback CallbackMethod;
	object[] CallbackParams;

	public DialogMessageBigViewModel ()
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
		Logger.LogMe ("OnClickOK");
		SendMessageBack (CallbackMethod, CallbackParams);
	}

	public override void PassParams(params object[] args)
	{
		Logger.LogMe(string.Empty);
		base.PassParams (args);

		// Status is forced to HIDE on every parameter pass, after the base class has processed the
		// arguments.
		Status = ContextStatus.HIDE;

		try {
			object[] parameter = null;
			// Index 3 is optional but must be an object[] when present. Index 2 must be a Callback
			// when present.
			if(args.Length > 3){
				parameter = (object[]) args[3];
			}
			// Fewer than two arguments throw IndexOutOfRangeException, and a wrong type throws
			// InvalidCastException. Neither is a UnityException, so the catch below does not take
			// them.
			this.InitMessage( (string) args[0], 
                              (string) args[1], 
                              args.Length > 2 ? (Callback) args[2] : null,
                              parameter);
		} catch (UnityException ex) {
			Logger.Log (ex, string.Empty, string.Empty);
		}
	}
	/// <summary>
	/// Can also be called directly; the callback and its arguments default to null.
	/// </summary>
	public void InitMessage (string title, string content, Callback callback = null, object[] callbackParams = null)
	{
		Title = title;
		Content = content;
		CallbackMethod = callback;
		CallbackParams = callbackParams;
	}

	public override void BeforeShow()
	{
		Logger.LogMe (string.Empty);
		base.BeforeShow ();
	}

	public override void AfterShow()
	{
		Logger.LogMe (string.Empty);
		base.AfterShow ();
	}

	public override void BeforeHide()
	{
		Logger.LogMe (string.Empty);
		base.BeforeHide ();
	}

	public override void AfterHide()
	{
		Logger.LogMe (string.Empty);
		base.AfterHide();
	}

	public override void BeforeUnLoad()
	{
		Logger.LogMe (string.Empty);
		base.BeforeUnLoad ();
	}

	public override void AfterUnload()
	{
		Logger.LogMe (string.Empty);
		base.AfterUnload ();
	}

	public override bool IsCache {
		get {
			Logger.LogMe (string.Empty);
			return base.IsCache;
		}
	}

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
		Logger.LogMe (string.Empty);
		return base.HideModules ();
	}
}
