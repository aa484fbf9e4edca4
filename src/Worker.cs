/*
 * Runs an action on a background thread and tracks its progress in a volatile state field that
 * other threads poll. Do sets up a worker, hands RunWork and RunDone to ThreadUtil.ForceRun, and
 * registers the worker with WorkerHelper on the main thread. RunWork either repeats the action
 * every repeatTime milliseconds, skipping it while waiting is set, or waits for Waiting(true) and
 * runs it once. RequestStop ends either loop.
 */
using UnityEngine;
using System;
using System.Threading;
using Battle;

[System.Serializable]
public class Worker
{
    public enum StateEnum
    {
        None,
        Ready,
        Doing,
        Wait,
        Done
    }

    volatile bool _shouldStop;
    volatile bool _waiting;
    volatile StateEnum _state;
    Action _work;
    Action _complete;
    bool _isRepeat;
    int _delay;// thread为了防止GFX线程-fps,必须sleep
    int _repeatTime;

    public void RunWork()
    {
        _state = StateEnum.Ready;
        if (_delay > 0)
        {
            Thread.Sleep(_delay);
        }

        _state = StateEnum.Doing;
        if (!_shouldStop)
        {
            if (_isRepeat)
            {
                while (!_shouldStop)
                {
                    if (_waiting)
                    {
                        _state = StateEnum.Wait;
                    }
                    else
                    {
                        _state = StateEnum.Doing;
                        _work.Exec();
                    }

                    // The sleep also happens while waiting, so a paused worker checks again every
                    // repeatTime; a repeatTime of 0 only yields the thread.
                    Thread.Sleep(_repeatTime);
                }
            }
            else
            {
                // In one-shot mode the flag works the other way: the action runs only after
                // Waiting(true), checked every 500 ms, unless a stop comes first.
                while (!_waiting && !_shouldStop)
                {
                    _state = StateEnum.Wait;
                    Thread.Sleep(500);
                }
                if (!_shouldStop)
                {
                    _work.Exec();
                }
            }
        }
        _state = StateEnum.Done;
    }

    public void Work()
    {
        _work.Exec();
    }

    public void RunDone()
    {
        _complete.Exec();
    }

    public void RequestStop()
    {
        this._shouldStop = true;
    }

    public void Waiting(bool waiting)
    {
        this._waiting = waiting;
    }


    public StateEnum State
    {
        get
        {
            return this._state;
        }
    }

    public static Worker Do(Action work, Action complete, int delay, bool isRepeat, int repeatTime)
    {
        var worker = new Worker();
        worker._work = work;
        worker._complete = complete;
        worker._isRepeat = isRepeat;
        worker._delay = delay;
        worker._repeatTime = repeatTime;

        worker._state = StateEnum.Ready;
        ThreadUtil.ForceRun(worker.RunWork, worker.RunDone);
        ThreadUtil.ForceRunMainThread(() =>
        {
            MonoBehaviourSingleton<WorkerHelper>.Instance.Add(worker);
        });
        return worker;
    }
}
