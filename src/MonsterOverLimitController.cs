/*
 * Shows a monster's over-limit level as text plus a tier badge. Both Check methods apply the same
 * rules, one reading the level from a UserMonster and one taking it directly. Levels above 98 get
 * no text, levels of zero or less are shown only when isShowZero is set, and isShowPlus adds a
 * leading "+". GetOverLimit picks the badge sprite and decides whether the badge is visible.
 */
using UnityEngine;
using AppData;
using UnityEngine.UI;
using TMPro;
public class MonsterOverLimitController : ModuleContext
{
    public TextMeshProUGUI topStatus;
    public Image ImageOverLimit;
    public GameObject limitGO;
    public Sprite BronzeSprite;
    public Sprite SilverSprite;
    public Sprite GoldSprite;
    public Sprite RainbowSprite;

    public MonsterOverLimitController()
    {

    }

    public void InitContentOverLimit(UserMonster userMonster, bool isShowPlus = true, bool isShowZero = false)
    {
        // A null monster leaves the current text and badge unchanged.
        if (userMonster == null)
        {
            return;
        }
        CheckMonsterOverLimit(userMonster, isShowPlus, isShowZero);
    }

    public void ResetText()
    {
        // Clears the text and hides the badge without touching the sprite.
        topStatus.text = string.Empty;
        ActiveGO(limitGO, false);
    }

    public void CheckMonsterOverLimit(UserMonster userMonster, bool isShowPlus,bool isShowZero)
    {
        //Not show if 99
        if (userMonster.OverLimitLevel > 98)
        {
            topStatus.text = string.Empty;
        }
        else
        {
            // Only the RGB part is replaced, keeping the text's current alpha.
            topStatus.color = new Color(1.0f, 0.8f, 0.3f, topStatus.color.a);

            if (userMonster.OverLimitLevel <= 0)
            {
                //Show 0 or not
                if (isShowZero)
                {
                    if (!isShowPlus)
                        topStatus.text = "0";
                    else
                        topStatus.text = "+0";
                }
                else
                {
                    topStatus.text = string.Empty;
                }
            }
            else
            {
                // For example, level 45 with isShowPlus gives "+45", and without it gives "45".
                if (!isShowPlus)
                    topStatus.text = userMonster.OverLimitLevel.ToString();
                else
                    topStatus.text = "+" + userMonster.OverLimitLevel.ToString();
            }
        }
        // The badge is evaluated for every level, so 99 shows no text but still shows the rainbow
        // badge.
        ActiveGO(limitGO, GetOverLimit(userMonster.OverLimitLevel));
    }

    /// <summary>
    /// Same rules as CheckMonsterOverLimit for a raw level. For example, 5 with isShowPlus gives
    /// "+5" and a hidden badge, while 0 with isShowZero false gives empty text.
    /// </summary>
    public void CheckMonsterOverLimitByInt(int overLimitLevel, bool isShowPlus, bool isShowZero)
    {
        //Not show if 99
        if (overLimitLevel > 98)
        {
            topStatus.text = string.Empty;
        }
        else
        {
            topStatus.color = new Color(1.0f, 0.8f, 0.3f, topStatus.color.a);

            if (overLimitLevel <= 0)
            {
                //Show 0 or not
                if (isShowZero)
                {
                    if (!isShowPlus)
                        topStatus.text = "0";
                    else
                        topStatus.text = "+0";
                }
                else
                {
                    topStatus.text = string.Empty;
                }
            }
            else
            {
                if (!isShowPlus)
                    topStatus.text = overLimitLevel.ToString();
                else
                    topStatus.text = "+" + overLimitLevel.ToString();
            }
        }
        ActiveGO(limitGO, GetOverLimit(overLimitLevel));
    }

    void ActiveGO(GameObject go, bool isActive)
    {
        // Skips SetActive when the state already matches.
        if (go.activeSelf != isActive)
        {
            go.SetActive(isActive);
        }
    }

    /// <summary>
    /// Besides returning visibility, this assigns the sprite: 10 to 29 is bronze, 30 to 59 silver,
    /// 60 to 98 gold, and 99 and up rainbow. Below 10 it returns false and leaves the sprite as it
    /// was.
    /// </summary>
    bool GetOverLimit(int num)
    {
        if (num >= 10 && num < 30)
        {
            ImageOverLimit.sprite = BronzeSprite;
            return true;
        }
        else if (num >= 30 && num < 60)
        {
            ImageOverLimit.sprite = SilverSprite;
            return true;
        }
        else if (num >= 60 && num < 99)
        {
            ImageOverLimit.sprite = GoldSprite;
            return true;
        }
        else if (num >= 99)
        {
            ImageOverLimit.sprite = RainbowSprite;
            return true;
        }
        return false;
    }
}
