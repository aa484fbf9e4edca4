/*
 * Serializable record of one wheel motion. Factories fill only the fields their RunType uses: To
 * sets target, direction and duration, From sets angle and duration, and Run sets only the type.
 * from and timer stay at their defaults.
 */
using System;
using UnityEngine;

[Serializable]
public class RouletteRun
{
    public RunType type;
    public float to;
    public float dir;
    public float from;
    public float angle;
    public float duration;
    public float timer;

    /// <summary>
    /// NONE is the default value of a new instance.
    /// </summary>
    public enum RunType
    {
        NONE,
        RUN,
        FROM,
        TO
    }

    /// <summary>
    /// dir is kept as given.
    /// </summary>
    public static RouletteRun To(float _to, float _dir, float _dur)
    {
        return new RouletteRun()
        {
            type = RunType.TO,
            to = _to,
            dir = _dir,
            duration = _dur,
        };
    }

    public static RouletteRun From(float _angle, float _dur)
    {
        return new RouletteRun()
        {
            type = RunType.FROM,
            angle = _angle,
            duration = _dur,
        };
    }

    public static RouletteRun Run()
    {
        return new RouletteRun()
        {
            type = RunType.RUN,
        };
    }
}
