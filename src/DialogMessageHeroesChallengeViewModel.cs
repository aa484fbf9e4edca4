
/// <summary>
/// Message dialog with a title and a body. PassParams accepts exactly two arguments and stores
/// their ToString() text in Title and Content, and any other count leaves both unchanged. OnClickOK
/// reports 0 through DialogCallBack.
/// </summary>
public class DialogMessageHeroesChallengeViewModel : DialogContext
{
	private string _title;
	private string _content;

	public DialogMessageHeroesChallengeViewModel() { }

	public string Title {
		get { return _title; }
		set {
			_title = value;
			NotifyProperty("Title", _title);
		}
	}

	public string Content {
		get { return _content; }
		set {
			_content = value;
			NotifyProperty("Content", _content);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams (args);

		if (args != null && args.Length == 2) {
			Title = args [0].ToString ();
			Content = args [1].ToString ();
		}
	}

	public void OnClickOK()
	{
		DialogCallBack (0);
	}
}
