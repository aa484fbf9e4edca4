/*
 * Holds battle UI values set in the inspector: fever gauge tiers, timings for the first-battle
 * effect name display, player index and colour lists, and default dialog texts.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UIParam
{
    public List<FeverGauge> feverGauges;

    //show effect name first battle
    public float timeShow = 1.50f;
    public float faceInTime = 0.10f;
    public float stayTime = 1.40f;
    public float faceOutTime = 0.10f;

    public List<int> playerIdxs;
    public List<Color> playerColors;

    public float badStateTime = 2;

    public float timeChangeScreen = 2.5f;
    public string ContinueTitle = "ContinueTitle ?";
    public string ContinueContent = "ContinueContent ?";
    public string CancleTitle = "CancleTitle ?";
    public string NotEnoughDiamonds = "not enough diamonds ";
}
