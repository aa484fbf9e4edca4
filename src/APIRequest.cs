/*
 * Provides the MonoBehaviour that carries one API call. It holds the timeout and protocol, shares
 * the last status code and protocol through statics, and destroys its own GameObject once flagged.
 * The base transport coroutines throw until a subclass overrides them. HTTPRequest implements them
 * with Unity's WWW: each polls until the request is done or TimeOut seconds pass. It then calls
 * the success callback with text or bytes, or the error callback with an Error read from the
 * STATUS response header.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

public class APIRequest : MonoBehaviour {
	
	/// <summary>
	/// A value of 0 or less means the getter fills in the default on its first read.
	/// </summary>
	public float _timeOut;
	
	public enum API_PROTOCOL_TYPE {
		HTTP,
		WEBSOCKET
	}

	/// <summary>
	/// Getter example: if nothing positive was ever set, the first read loads APITimeout() and
	/// caches it. Setting 0 afterwards changes nothing.
	/// </summary>
	public float TimeOut
	{
		get
		{
			if (_timeOut <= 0.0f)
			{
				_timeOut = AppData.GameSetting.APITimeout();
			}
			
			return _timeOut;
		}
		
		set
		{
			if (value > 0f)
			{
				_timeOut = value;
			}
		}
	}
	
	/// <summary>
	/// Each transport method throws unless a subclass that supports it overrides it.
	/// </summary>
	public virtual IEnumerator WWWPOSTFile(string url, string fileName, byte[] fileData, Dictionary<string, object> paramaters, Dictionary<string, string> headers, Action<string> successCallback, Action<Error, string> errorCallback)
	{
		throw new System.Exception("WWWPOSTFile is not support!");
	}

	public API_PROTOCOL_TYPE APIProtocol{ get; set;}

	/// <summary>
	/// Shared by every request. APIBase.StatusCode writes both values, and HTTPRequest.WWWPOST
	/// writes the code on transport errors.
	/// </summary>
	public static int LastStatusCode;
	public static API_PROTOCOL_TYPE LastProtocol;
	
	public virtual IEnumerator WWWPOST(string url, string param, Dictionary<string, string> headers, Action<string> successCallback, Action<Error, string> errorCallback)
	{
		throw new System.Exception("WWWPOST is not support!");
	}
	
	public virtual IEnumerator WWWPOSTDownload(string url, string param, Dictionary<string, string> headers, Action<byte[]> successCallback, Action<Error, string> errorCallback)
	{
		throw new System.Exception("WWWPOSTDownload is not support!");
	}

	public virtual IEnumerator WWWGET(string url, Action<string> successCallback, Action<Error, string> errorCallback)
	{
		throw new System.Exception("WWWGET is not support!");
	}

	private bool _destroyFlag;
	
	void Awake()
	{
		// Keeps the carrier object across scene loads while its coroutines run.
		DontDestroyOnLoad (gameObject);
	}

	public void DestroyWhenDone()
	{
		// Destruction is deferred to Update instead of happening inside the callback that ends the
		// call.
		_destroyFlag = true;
	}

	void Update()
	{
		if (_destroyFlag)
		{
			// Destroying the GameObject also stops any coroutine still running on it.
			Destroy (gameObject);
		}
	}
}

//
// HTTP Request
//
public class HTTPRequest : APIRequest {

	/// <summary>
	/// Finds the first three consecutive digits. For "HTTP/1.1 404 Not Found" it yields "404",
	/// because "1.1" has no run of three digits.
	/// </summary>
	public static readonly Regex StatusCodeRegex = new Regex(@"[0-9]{3}");

	public static Error ErrorCode(WWW www)
	{
		var headers = www.responseHeaders;

		// The do/while(false) acts as a block to break out of. A missing header, an unparsable
		// code or a code that Error does not define all end in Error.CONNECTION.
		do {
			if (headers == null) break;
			if (!headers.ContainsKey("STATUS")) break;

			int code;
			var status = StatusCodeRegex.Match(headers["STATUS"]).Value;
			if (!int.TryParse(status, out code)) break;
			if (!Enum.IsDefined(typeof(Error), code)) break;

			return (Error)code;
		} while (false);

		return Error.CONNECTION;
	}
	
	public override IEnumerator WWWPOSTFile(string url, string fileName, byte[] fileData, Dictionary<string, object> paramaters, Dictionary<string, string> headers, Action<string> successCallback, Action<Error, string> errorCallback)
	{
		Logger.LogMe ("WWWPOSTFile URL" + url);
		
		Logger.LogAPI (url, headers, fileName);

		var form = new WWWForm ();
		// The file goes in the "userdb" field. Each parameter is sent as ToString text, so a null
		// value would throw.
		form.AddBinaryData ("userdb", fileData);
		if (paramaters != null) {
			foreach (var param in paramaters) {
				form.AddField (param.Key, param.Value.ToString ());
			}
		}

		var formHeader = form.headers;
		
		// When both sources set the same key, such as the content type, the form's own header is
		// kept.
		foreach (var header in headers)
		{
			if (!formHeader.ContainsKey(header.Key))
				formHeader.Add(header.Key, header.Value);
		}

		var www = new WWW (url, form.data, formHeader);
		var time = Time.time;
		
		// Uses its own polling loop instead of WaitForDone, with the same TimeOut rule.
		while (!www.isDone) {

			if (Time.time - time > TimeOut) 
			{
				errorCallback(Error.TIME_OUT, "Time out exception");
				if (www != null && www.isDone)
				{
					www.Dispose ();
					www = null;
				}
				yield break;
			}
			
			yield return null;
		}

		if (!string.IsNullOrEmpty(www.error))
		{
			errorCallback(ErrorCode(www), www.text);
		}
		else
		{
			Logger.LogAPIRespone(url, www.text);
			
			if (successCallback != null) {
				successCallback (www.text);
			}
		}
		
		if (www != null && www.isDone)
		{
			www.Dispose ();
			www = null;
		}
	}
	
	public override IEnumerator WWWPOST(string url, string param, Dictionary<string, string> headers, Action<string> successCallback, Action<Error, string> errorCallback)
	{
		Logger.LogMe ("WWWPOST URL" + url);
		
		Logger.LogAPI (url, headers, param);
		
		// Encoded as ASCII, which fits the Base64 text that is sent when encryption is on.
		byte[] rawData = Encoding.ASCII.GetBytes(param.ToCharArray());
		var www = new WWW (url, rawData, headers);

		// The completion lambda runs only if WaitForDone sees the request finish within TimeOut.
		yield return StartCoroutine(WaitForDone(www, () => 
		{
			if (!string.IsNullOrEmpty(www.error))
			{
				var error = ErrorCode(www);
				// Records the status before the callback so IsUseGuildSW sees it even if the
				// caller never sets StatusCode.
				APIRequest.LastStatusCode = (int)error;
				errorCallback(error, www.text);
			}
			else
			{
				Logger.LogAPIRespone(url, www.text);
				
				if (successCallback != null) {
					successCallback (www.text);
				}
			}
		}, errorCallback));
		
		if (www != null && www.isDone)
		{
			www.Dispose ();
			www = null;
		}
	}
	
	public override IEnumerator WWWPOSTDownload(string url, string param, Dictionary<string, string> headers, Action<byte[]> successCallback, Action<Error, string> errorCallback)
	{
		Logger.LogMe ("WWWPOST URL" + url);
		
		byte[] rawData = null;
		// A null param sends no body data at all.
		if (param != null) {
			rawData = Encoding.ASCII.GetBytes (param.ToCharArray ());
		}
		
		var www = new WWW (url, rawData, headers);

		yield return StartCoroutine(WaitForDone(www, () => 
		{
			if (!string.IsNullOrEmpty(www.error))
			{
				errorCallback(ErrorCode(www), www.text);
			}
			else
			{
				if (successCallback != null)
				{
					// Delivers the raw bytes with no text decoding.
					successCallback(www.bytes);
				}
			}
		}, errorCallback));
		
		if (www != null && www.isDone)
		{
			www.Dispose ();
			www = null;
		}
	}

	public override IEnumerator WWWGET(string url, Action<string> successCallback, Action<Error, string> errorCallback)
	{
		// Logged with empty headers because a GET sends none.
		Logger.LogAPI (url, new Dictionary<string, string>(), string.Empty);

		var www = new WWW (url);
		yield return StartCoroutine(WaitForDone(www, () => 
		{
			if (!string.IsNullOrEmpty(www.error))
			{
				Logger.LogAPIError(url, www.text);
				
				// Errors here are logged, then mapped by ErrorCode.
				errorCallback(ErrorCode(www), www.text);
			}
			else
			{
				Logger.LogAPIRespone(url, www.text);
				
				if (successCallback != null) {
					successCallback (www.text);
				}
			}
		}, errorCallback));
		
		if (www != null && www.isDone)
		{
			www.Dispose ();
		}
	}
	
	/// <summary>
	/// Time.time follows the game clock. With TimeOut 10, once more than 10 seconds pass, TIME_OUT
	/// is reported and completedCallback never runs.
	/// </summary>
	private IEnumerator WaitForDone(WWW www, Action completedCallback, Action<Error, string> errorCallback)
	{
		var time = Time.time;
		while (!www.isDone) {
			
			if (Time.time - time > TimeOut) {
				errorCallback(Error.TIME_OUT, "Time out exception");
				yield break;
			}
			yield return null;
		}
		
		// Reached only when the request finished in time, so success and timeout errors are never
		// both reported.
		completedCallback();
		yield return null;
		
	}
}
