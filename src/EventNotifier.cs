using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-payload-class singleton hub. Listeners are grouped by event type string, then keyed by
/// listener id.
/// </summary>
public class EventNotifier<TClass> where TClass: class
{
  static EventNotifier<TClass> inst;
  public static EventNotifier<TClass> Inst
  {
    get
    {
      // Lazy creation with no locking, so only safe to first touch from one thread.
      if (EventNotifier<TClass>.inst == null)
      {
        EventNotifier<TClass>.inst = new EventNotifier<TClass>();
      }
      return EventNotifier<TClass>.inst;
    }
  }

  public class Listener
  {
    /// <summary>
    /// Shared across every closed generic EventNotifier&lt;TClass&gt;, since it is static in the
    /// nested class; ids start at 1 and never repeat within a run.
    /// </summary>
    static long counter = 1;

    public Listener()
    {
      this.Id = counter;
      counter++;
    }

    public string EventType { get; set; }
    public long Id { get; set; }
    public bool IsOnce { get; set; }
  }

  public class Listener<T> : Listener
  {
    public Listener() { }
    public Action<T> Callback { get; set; }
  }

  private Dictionary<string, Dictionary<long, Listener>> dict = new Dictionary<string, Dictionary<long, Listener>>();
  public EventNotifier() { }

  // Listen

  // 根据事件类型数据添加相应监听。
  public Listener Listen(string eventType, Action callback)
  {
    // Wraps the parameterless callback as Listener<object>, so Notify(eventType) with its object
    // payload can reach it.
    return Listen<object>(eventType, (obj) =>
    {
      if (callback != null) callback();
    });
  }

  public Listener Listen<T>(string eventType, Action<T> callback)
  {
    var listener = new Listener<T>();
    listener.EventType = eventType;
    listener.Callback = callback;

    TryAddListener(eventType, listener);

    return listener;
  }

  // 只有一个函数可以监听. 避免函数被重复监听.
  public Listener SingleListen(string eventType, Action callback)
  {
    // Drops every listener of this event type, including ones added with Listen or ListenOnce,
    // before adding the new one.
    this.Delete(eventType);
    return this.Listen(eventType, callback);
  }

  public Listener SingleListen<T>(string eventType, Action<T> callback)
  {
    this.Delete(eventType);
    return this.Listen<T>(eventType, callback);
  }

  public void ListenOnce(string eventType, Action callback)
  {
    ListenOnce<object>(eventType, (obj) =>
    {
      if (callback != null) callback();
    });
  }

  public void ListenOnce<T>(string eventType, Action<T> callback)
  {
    var listener = new Listener<T>();
    listener.EventType = eventType;
    listener.IsOnce = true;
    listener.Callback = callback;

    TryAddListener(eventType, listener);
  }

  void TryAddListener(string eventType, Listener listener)
  {
    if (dict.ContainsKey(eventType))
    {
      var map = dict[eventType];
      var id = listener.Id;
      if (map.ContainsKey(id))
      {
        // Ids are unique, so this branch only runs if the same Listener instance is added twice.
        map[id] = listener;
      } else
      {
        map.Add(id, listener);
      }
    } else
    {
      var newMap = new Dictionary<long, Listener>();
      newMap.Add(listener.Id, listener);

      dict.Add(eventType, newMap);
    }
  }

  // Delete
  public void Delete(Listener listener)
  {
    if (listener != null)
    {
      var eventType = listener.EventType;
      if (dict.ContainsKey(eventType))
      {
        var map = dict[eventType];
        var id = listener.Id;

        if (map.ContainsKey(id))
        {
          map.Remove(id);

          if (map.Count == 0)
          {
            // Removing the empty bucket keeps HasEvent false once the last listener is gone.
            dict.Remove(eventType);
          }
        }
      }
    }
  }

  // 根据事件类型来删除监听.
  public void Delete(string eventType)
  {
    if (dict.ContainsKey(eventType))
    {
      dict.Remove(eventType);
    }
  }

  // Misc
  // 查询事件类型是否已经存在.
  public bool HasEvent(string eventType)
  {
    return dict.ContainsKey(eventType);
  }

  // 清除所有监听.
  public void ClearAll()
  {
    dict.Clear();
  }

  /// <summary>
  /// Only reaches listeners registered as Listener&lt;object&gt;, i.e. parameterless ones or
  /// Listen&lt;object&gt;.
  /// </summary>
  public bool Notify(string eventType)
  {
    return Notify<object>(eventType, null);
  }

  public bool Notify<T>(string eventType, T data)
  {
    var rt = false;

    if (dict.ContainsKey(eventType))
    {
      var removeIds = new List<long>();
      var map = dict[eventType];
      foreach (var kv in new List<KeyValuePair<long, Listener>>(map))
      {
        var listener = kv.Value;
        // A Listener<object> (a parameterless listener, or Listen<object>) takes a payload of any T.
        // Any other listener registered with a different T than this Notify call throws
        // InvalidCastException. Example: Listen<int>("x", ...) then Notify<string>("x", "a").
        var callback = listener is Listener<T> typed
          ? typed.Callback
          : d => ((Listener<object>)listener).Callback?.Invoke(d);

        if (callback != null)
        {
          // A callback that adds or deletes listeners of this same event type changes the map,
          // so the loop runs over a copy taken beforehand.
          callback(data);
        }

        if (listener.IsOnce)
        {
          removeIds.Add(listener.Id);
        }

        rt = true;
      }// end- foreach

      // Once listeners are removed after the loop, because the map cannot be changed while it is
      // enumerated.
      foreach (var removeId in removeIds)
      {
        if (map.ContainsKey(removeId))
        {
          map.Remove(removeId);
        }
      }

      // The whole bucket may already have been deleted or replaced by a callback; only the
      // bucket still registered for this type is removed.
      if (map.Count == 0 && dict.ContainsKey(eventType) && dict[eventType] == map)
      {
        dict.Remove(eventType);
      }
    }

    // True when at least one listener existed for the type, even if its callback was null.
    return rt;
  }
}
