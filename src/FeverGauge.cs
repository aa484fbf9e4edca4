/*
 * Find returns the first list entry whose percent is at or above the value given; if none is, it
 * returns a new gauge with percent and scale 1.
 */
using System.Collections.Generic;

[System.Serializable]
public class FeverGauge
{
    public string name;
    public float percent;
    public float scale;

    public static FeverGauge Find(List<FeverGauge> feverGauges, float percent)
    {
        foreach (var item in feverGauges)
        {
            if (percent <= item.percent)
            {
                return item;
            }
        }
        return new FeverGauge() { percent = 1, scale = 1};
    }
}
