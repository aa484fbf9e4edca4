/*
 * Lets any MonoBehaviour queue actions that run when its GameObject is destroyed. The extension
 * adds at most one MonoEventHandler per GameObject and reuses it after that.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[DisallowMultipleComponent]
public class MonoEventHandler : MonoBehaviour
{
  // Listeners

  Queue<Action> onDestroyQueue = new Queue<Action>();

  // Callback
  
  private void OnDestroy()
  {
    // Runs the actions in the order they were queued and skips null entries.
    while (onDestroyQueue.Count > 0)
    {
      var listener = onDestroyQueue.Dequeue();
      if (listener != null)
      {
        listener();
      }
    }
  }
  
  // Public Interfaces
  
  public void QueueOnDestroy(Action action)
  {
    onDestroyQueue.Enqueue(action);
  }
}

public static class MonoEventHandlerExt
{
  public static void QueueOnDestroy(this MonoBehaviour mono, Action action)
  {
    var handle = GetHandler(mono);
    handle.QueueOnDestroy(action);
  }

  static MonoEventHandler GetHandler(MonoBehaviour mono)
  {
    // Reuses an existing handler. Adding a second one would be refused because of
    // DisallowMultipleComponent.
    MonoEventHandler handler = mono.GetComponent<MonoEventHandler>();
    if (handler == null)
    {
      handler = mono.gameObject.AddComponent<MonoEventHandler>();
    }

    return handler;
  }
}
