/*
 * One page of the score carousel. It shows either the final-result panel or the per-wave panel
 * depending on isFinal, and fills only the visible one.
 */
using UnityEngine;

public class ItemGSB : MonoBehaviour
{
    public BattleEndResult FinalPoint;
    public WavePoint WavePoint;
    public void UpdateData(DataGSB DataGSB)
    {
        FinalPoint.gameObject.SetActive(DataGSB.isFinal);
        WavePoint.gameObject.SetActive(!DataGSB.isFinal);
        if (DataGSB.isFinal)
        {
            FinalPoint.UpdateData(DataGSB);
        }
        else
        {
            WavePoint.UpdateData(DataGSB);
        }
    }
}
