/*
 * Fills two tutorial labels, hiding each whose string is null or empty.
 */
using Battle;
using TMPro;
using UnityEngine;

public class TutorialText : MonoBehaviour
{
    public TextMeshProUGUI text1;
    public TextMeshProUGUI text2;

    public void Init(string text1, string text2)
    {
        this.text1.text = text1;
        this.text2.text = text2;
        // Visibility is reset on every call, so a reused label reappears once it is given text.
        if (string.IsNullOrEmpty(text1))
            this.text1.gameObject.ActiveObject(false);
        else
            this.text1.gameObject.ActiveObject(true);
        if (string.IsNullOrEmpty(text2))
            this.text2.gameObject.ActiveObject(false);
        else
            this.text2.gameObject.ActiveObject(true);
    }
}
