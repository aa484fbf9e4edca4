/*
 * Fills three tutorial labels with the given strings in order, leaving their visibility unchanged
 * even for empty strings.
 */
using Battle;
using TMPro;
using UnityEngine;

public class TutorialText3 : MonoBehaviour
{
    public TextMeshProUGUI text1;
    public TextMeshProUGUI text2;
    public TextMeshProUGUI text3;

    public void Init(string text1, string text2, string text3)
    {
        this.text1.text = text1;
        this.text2.text = text2;
        this.text3.text = text3;
    }
}
