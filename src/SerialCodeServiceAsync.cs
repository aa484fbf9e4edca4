/*
 * Sends a serial code to the server through one of two API request objects and routes the success
 * and error callbacks back to caller-supplied handlers. The final result callback, callBackFunct,
 * is passed to those handlers unchanged, so the handlers decide whether and when it runs.
 * GetSerialCode posts the code under the "code" key on an APISerialCode. GetCode posts it under
 * "serial_code_for_other_app_id" on an APISerialCodeForOtherApp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SerialCodeServiceAsync
{
    public static void GetSerialCode (string code, Action<Dictionary<string, object>, System.Action<SerialCodeService.SerialCodeResult>> onComplete, Action<APIBase<Dictionary<string, object>>, string, System.Action<SerialCodeService.SerialCodeResult>> onErrorGUI, Action<SerialCodeService.SerialCodeResult> callBackFunct)
    {
        APISerialCode apiSerialCode = new APISerialCode ();
        // Adapts the request's one-argument completion signature to the handler's two-argument
        // form by capturing callBackFunct in the closure.
        apiSerialCode.OnComplete = (Dictionary<string, object> body) => {
            onComplete (body, callBackFunct);
        };
        apiSerialCode.OnErrorGUI = (APIBase<Dictionary<string, object>> apiRef, string reason) => {
            onErrorGUI (apiRef, reason, callBackFunct);
        };
        // Both handlers and the body are assigned before Request below, so the request is complete
        // when it is sent.
        apiSerialCode.Body = new Dictionary<string, object> () { { "code", code } };
        apiSerialCode.Request ();
    }

    public static void GetCode (string code, Action<Dictionary<string, object>, System.Action<SerialCodeForOtherAppService.SerialCodeForOtherAppResult>> onComplete, Action<APIBase<Dictionary<string, object>>, string, System.Action<SerialCodeForOtherAppService.SerialCodeForOtherAppResult>> onErrorGUI, Action<SerialCodeForOtherAppService.SerialCodeForOtherAppResult> callBackFunct)
    {
        APISerialCodeForOtherApp apiSerialCode = new APISerialCodeForOtherApp ();
        apiSerialCode.OnComplete = (Dictionary<string, object> body) => {
            onComplete (body, callBackFunct);
        };
        apiSerialCode.OnErrorGUI = (APIBase<Dictionary<string, object>> apiRef, string reason) => {
            onErrorGUI (apiRef, reason, callBackFunct);
        };
        apiSerialCode.Body = new Dictionary<string, object> () { { "serial_code_for_other_app_id", code } };
        apiSerialCode.Request ();
    }


}
