// Stand-in for Loom, the main-thread dispatcher script (global namespace), written from its callers in src:
// Loom.Initialize() makes the one Loom object (a MonoBehaviour on a GameObject kept across scene loads),
// Loom.Current is it (the game starts and stops coroutines on it), Loom.QueueOnMainThread(action) queues work that
// Loom's Update runs on the main thread in the next frame of the engine loop, and Loom.RunAsync(action, onComplete)
// (or, with a delay, once that much game time has passed) runs work on a thread-pool thread (then queues onComplete, when given, for the main thread). Background work is
// registered with the engine stand-in's loop, so a frame waits a little for it as it does for web requests.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class Loom : MonoBehaviour
{
    private static readonly object QueueLock = new object();
    private static readonly List<Action> Queued = new List<Action>();
    private static readonly List<KeyValuePair<float, Action>> Delayed = new List<KeyValuePair<float, Action>>();
    private static Loom current;

    /// <summary>The Loom object (made by Initialize when there is none yet).</summary>
    public static Loom Current
    {
        get
        {
            Initialize();
            return current;
        }
    }

    /// <summary>Makes the Loom object if there is none (or it was destroyed). Call it from the main thread.</summary>
    public static void Initialize()
    {
        if (current != null)
        {
            return;
        }
        GameObject holder = new GameObject("Loom");
        DontDestroyOnLoad(holder);
        current = holder.AddComponent<Loom>();
    }

    /// <summary>Queues an action for the main thread; it runs in Loom's Update. Safe from any thread.</summary>
    public static void QueueOnMainThread(Action action)
    {
        if (action == null)
        {
            return;
        }
        lock (QueueLock)
        {
            Queued.Add(action);
        }
    }

    /// <summary>Queues an action for the main thread to run once delay seconds of game time have passed.</summary>
    public static void QueueOnMainThread(Action action, float delay)
    {
        if (delay <= 0f)
        {
            QueueOnMainThread(action);
            return;
        }
        if (action == null)
        {
            return;
        }
        lock (QueueLock)
        {
            Delayed.Add(new KeyValuePair<float, Action>(delay, action));
        }
    }

    /// <summary>Runs an action on a worker thread; onComplete (may be null) is then queued for the main thread.</summary>
    public static void RunAsync(Action action, Action onComplete = null)
    {
        if (action == null)
        {
            return;
        }
        Task work = Task.Run(() =>
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            if (onComplete != null)
            {
                QueueOnMainThread(onComplete);
            }
        });
        EngineLoop.RegisterPending(work);
    }

    private void Awake()
    {
        if (current == null)
        {
            current = this;
        }
    }

    private void OnDestroy()
    {
        if (current == this)
        {
            current = null;
        }
    }

    // Runs what was queued before this frame. An action that throws stops the run; the ones after it stay queued for
    // the next frame, and the exception goes to the engine loop, which logs it.
    private void Update()
    {
        if (current != this)
        {
            return;
        }
        Action[] actions;
        lock (QueueLock)
        {
            for (int i = Delayed.Count - 1; i >= 0; i--)
            {
                float left = Delayed[i].Key - Time.deltaTime;
                if (left > 0f)
                {
                    Delayed[i] = new KeyValuePair<float, Action>(left, Delayed[i].Value);
                    continue;
                }
                Queued.Add(Delayed[i].Value);
                Delayed.RemoveAt(i);
            }
            if (Queued.Count == 0)
            {
                return;
            }
            actions = Queued.ToArray();
            Queued.Clear();
        }
        for (int i = 0; i < actions.Length; i++)
        {
            try
            {
                actions[i]();
            }
            catch
            {
                lock (QueueLock)
                {
                    Queued.InsertRange(0, new ArraySegment<Action>(actions, i + 1, actions.Length - i - 1));
                }
                throw;
            }
        }
    }
}
