/// <summary>
/// Web view control contract: a named Init and a Term, layout and visibility, loading URLs, static
/// content or blank pages, JavaScript evaluation, dialogs, and an error callback given by game
/// object and method names.
/// </summary>
public interface IWebView
{
	void Init( string name );
	void Term();
	void SetMargins( int left, int top, int width, int height );
	void SetVisibility( bool state );
	bool GetVisibilityStatus();
	void SetFullscreen( bool fullScreen = true );
	void LoadURL( string url );
	void LoadStaticContent( string content );
	void LoadBlankPage();
	void EvaluateJS( string js );
	void ShowDialog( string title, string message );
	void CloseWebView();
	void SetCallbackError( string gameObject, string method );
}
