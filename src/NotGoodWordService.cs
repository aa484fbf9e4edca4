/*
 * Sends message text to the not-good-word check API and passes the server's verdict to a
 * caller-supplied boolean callback. Check wires OnCompleteCheck as the completion step.
 */
using System;
using System.Collections.Generic;

public static class NotGoodWordService
{
  public static void CheckNotGoodWord(string messageContent, Action<bool> callBackFunction, Action<Dictionary<string, object>, Action<bool>> onComplete)
  {
    APICheckNotGoodWord aPICheckNotGoodWord = new APICheckNotGoodWord();
    aPICheckNotGoodWord.OnComplete = delegate (Dictionary<string, object> body)
    {
      onComplete(body, callBackFunction);
    };
    // The error handler is empty, so on a failed request neither onComplete nor callBackFunction
    // runs and the caller gets no answer.
    aPICheckNotGoodWord.OnErrorGUI = delegate (APIBase<Dictionary<string, object>> apiRef, string reason)
    {
    };
    Dictionary<string, object> dictionary = new Dictionary<string, object>
    {
      { "message_content", messageContent }
    };
    Dictionary<string, object> requestBody = dictionary;
    aPICheckNotGoodWord.Body = requestBody;
    aPICheckNotGoodWord.Request();
  }

  public static void Check(string messageContent, Action<bool> callBackFunction)
  {
    CheckNotGoodWord(messageContent, callBackFunction, OnCompleteCheck);
  }

  public static void OnCompleteCheck(Dictionary<string, object> body, Action<bool> callBackFunction)
  {
    Logger.Log(MiniJSON.Json.Serialize(body));
    // Reads the not_good_word flag from the response body and hands it straight to the caller's
    // callback.
    bool isNotGoodWord = JsonParser.GetBool(body, "not_good_word");
    callBackFunction(isNotGoodWord);
  }
}
