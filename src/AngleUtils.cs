using UnityEngine;

public class AngleUtils {

	/// <summary>
	/// The C# % keeps the dividend's sign, so the difference is wrapped with Mathf.Repeat to stay
	/// within -180 to 180. For example, -300 gives Repeat(-120, 360) - 180 = 60.
	/// </summary>
	public static float Delta(float from, float to)
    {
        to = AngleOf(to);
        from = AngleOf(from);
        float delta = to - from;
        delta = Mathf.Repeat(delta + 180f, 360f) - 180f;
        return delta;
    }

    public static float AngleOf(float angle)
    {
        angle %= 360f;
        return angle;
    }

    /// <summary>
    /// Shortest signed turn from from to to, changed to the long way round when its sign is
    /// opposite to dir. For example, 10 to 350 with dir 1 gives -20, which becomes 340.
    /// </summary>
    public static float AngleOfFromTo(float from, float to, float dir)
    {
        float angle = Mathf.DeltaAngle(from, to);
        if(angle * dir < 0)
        {
            angle = Inverse(angle);
        }
       
        return angle;
    }

    /// <summary>
    /// Swaps to the same end angle reached the other way round; 0 maps to 360.
    /// </summary>
    public static float Inverse(float angle)
    {
        if(angle > 0)
        {
            return angle - 360f;
        }else
        {
            return angle + 360f;
        }
    }
}
