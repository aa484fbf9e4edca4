/*
 * Wraps each scheduled piece of work in a Run handle whose routine is started on Loom.Current.
 * Each factory creates the Run with a routine that reaches its own handle through a self delegate,
 * then starts it. The routine body runs only on its first step, after the assignment, so self
 * never returns null. Callers keep the handle to call Abort or to poll isDone. The global using
 * lets Run name this class across the project.
 */
global using Run = Unility.Run;

using System;
using System.Collections;
using UnityEngine;

namespace Unility
{
    /// <summary>
    /// A piece of work scheduled on the frame loop: after a delay, every interval, every frame, over a
    /// duration (Lerp, with t going 0..1) or at the end of the frame. The work runs as a coroutine on the
    /// Loom object, so it keeps running across scene loads until it is done or aborted.
    /// </summary>
    public class Run
    {
        /// <summary>
        /// Set by the routine when it finishes, including after an abort, and never reset.
        /// </summary>
        public bool isDone;
        /// <summary>
        /// Checked only between steps, so a wait already in progress runs out before the abort
        /// takes effect.
        /// </summary>
        public bool abort;

        private IEnumerator action;

        private Run(IEnumerator routine)
        {
            action = routine;
        }

        public static Run After(float delay, Action action)
        {
            Run run = null;
            run = new Run(AfterRoutine(delay, action, () => run));
            return run.Start();
        }

        public static Run Every(float initialDelay, float interval, Action action)
        {
            Run run = null;
            run = new Run(EveryRoutine(initialDelay, interval, action, () => run));
            return run.Start();
        }

        public static Run EachFrame(Action action)
        {
            Run run = null;
            run = new Run(EachFrameRoutine(action, () => run));
            return run.Start();
        }

        public static Run Lerp(float duration, Action<float> action)
        {
            Run run = null;
            run = new Run(LerpRoutine(duration, action, () => run));
            return run.Start();
        }

        public static Run EndOfFrame(Action action)
        {
            Run run = null;
            run = new Run(EndOfFrameRoutine(action, () => run));
            return run.Start();
        }

        public static Run Coroutine(IEnumerator routine)
        {
            Run run = null;
            run = new Run(CoroutineRoutine(routine, () => run));
            return run.Start();
        }

        /// <summary>Logs an error with its source; msg may be a text or an exception.</summary>
        public static void ShowMsgError(string title, object msg)
        {
            Debug.LogError(title + " " + msg);
        }

        public void Abort()
        {
            abort = true;
        }

        // Starts the routine on the Loom object; from a worker thread the start is posted to the main thread.
        private Run Start()
        {
            if (ThreadUtil.IsMainThread)
            {
                Loom.Current.StartCoroutine(action);
            }
            else
            {
                // In this case the handle is returned before the routine has started, but an Abort
                // made in the meantime is still honoured on its first step.
                Loom.QueueOnMainThread(() => Loom.Current.StartCoroutine(action));
            }
            return this;
        }

        private static IEnumerator AfterRoutine(float delay, Action action, Func<Run> self)
        {
            // With a zero or negative delay, the action runs on the first step, inside
            // StartCoroutine.
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            // An abort during the delay still waits out the delay and then skips the action.
            Run run = self();
            if (!run.abort && action != null)
            {
                action();
            }
            run.isDone = true;
        }

        private static IEnumerator EveryRoutine(float initialDelay, float interval, Action action, Func<Run> self)
        {
            Run run = self();
            if (initialDelay > 0f)
            {
                yield return new WaitForSeconds(initialDelay);
            }
            while (!run.abort)
            {
                if (action != null)
                {
                    action();
                }
                // Checked again after the action, so an action that aborts its own Run stops
                // before the next wait.
                if (run.abort)
                {
                    break;
                }
                // An interval of zero or less repeats the action once per frame.
                if (interval > 0f)
                {
                    yield return new WaitForSeconds(interval);
                }
                else
                {
                    yield return null;
                }
            }
            run.isDone = true;
        }

        private static IEnumerator EachFrameRoutine(Action action, Func<Run> self)
        {
            Run run = self();
            while (!run.abort)
            {
                if (action != null)
                {
                    action();
                }
                yield return null;
            }
            run.isDone = true;
        }

        private static IEnumerator LerpRoutine(float duration, Action<float> action, Func<Run> self)
        {
            Run run = self();
            float elapsed = 0f;
            // Example: a duration of 0.5 with 0.1 s frames calls the action with 0, 0.2, 0.4, 0.6
            // and 0.8, then with 1 after the loop. A duration of zero or less skips the loop and
            // calls only with 1.
            while (!run.abort && elapsed < duration)
            {
                if (action != null)
                {
                    action(Mathf.Clamp01(elapsed / duration));
                }
                yield return null;
                elapsed += Time.deltaTime;
            }
            if (!run.abort && action != null)
            {
                action(1f);
            }
            run.isDone = true;
        }

        private static IEnumerator EndOfFrameRoutine(Action action, Func<Run> self)
        {
            // The action runs after the frame has rendered, not in the frame's update step.
            yield return new WaitForEndOfFrame();
            Run run = self();
            if (!run.abort && action != null)
            {
                action();
            }
            run.isDone = true;
        }

        private static IEnumerator CoroutineRoutine(IEnumerator routine, Func<Run> self)
        {
            Run run = self();
            // Steps the inner routine by hand and yields each value it yields, so its waits still
            // apply while abort is checked between steps; a null routine finishes at once.
            while (!run.abort && routine != null)
            {
                if (!routine.MoveNext())
                {
                    break;
                }
                yield return routine.Current;
            }
            run.isDone = true;
        }
    }
}
