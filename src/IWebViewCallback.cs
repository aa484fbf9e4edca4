/*
 * Three lowercase callbacks, each receiving the URL whose load started, finished or failed.
 */
using UnityEngine;

public interface IWebViewCallback
{
	void onLoadStart( string url );
	void onLoadFinish( string url );
	void onLoadFail( string url );
}
