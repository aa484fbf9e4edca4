/*
 * Shows one score as text followed by a "Pt" suffix drawn at the sizePoint text size.
 */
using TMPro;
using UnityEngine;

public class BattleScoreView : MonoBehaviour
{
    public TextMeshProUGUI Point;
    public float sizePoint;
   

    public void UpdateData(float point)
    {
        Point.text = point +"<size="+sizePoint+">"+ "Pt";
        

    }
}
