using UnityEngine;
using PvPData;

/// <summary>
/// The opponent's slot on the arena result screen. Besides the slot's own data, good-job and
/// add-friend buttons (PvPSlotController), it plays the die effect on each of the opponent's
/// monsters: one by one with the kill bonus they earned when the player lost (ShowDieEffectOpponent),
/// or all dead monsters at once otherwise (ShowDieEffect, called by name through Invoke).
/// </summary>
public class ArenaMemberResultView : PvPSlotController
{
    // One entry per monster of the slot, in the team's order (the order of the enemy character
    // list the kill bonuses are counted in).
    public Transform[] monsterFxRoots;
    public GameObject[] monsterDieCovers;
    public TMPro.TextMeshProUGUI[] killBonusTexts;

    /// <summary>
    /// Plays the die effect on monster index and shows the kill bonus it gave, when there is one.
    /// </summary>
    public void ShowDieEffectOpponent(int index, int point)
    {
        PlayMonsterDieEffect(index);
        if (killBonusTexts != null && index >= 0 && index < killBonusTexts.Length && killBonusTexts[index] != null)
        {
            killBonusTexts[index].text = point > 0 ? string.Format("+{0}", point) : string.Empty;
            killBonusTexts[index].gameObject.SetActive(point > 0);
        }
    }

    /// <summary>
    /// Plays the die effect on every monster the slot data marks as dead (MonsterStatus false).
    /// </summary>
    public void ShowDieEffect()
    {
        PvPSlot slot = CurSlotInfo;
        if (slot == null || slot.MonsterStatus == null)
        {
            return;
        }
        for (int i = 0; i < slot.MonsterStatus.Count; i++)
        {
            if (!slot.MonsterStatus[i])
            {
                PlayMonsterDieEffect(i);
            }
        }
    }

    /// <summary>
    /// Sets the add-friend button from the opponent's stored relation each time the screen shows:
    /// hidden for a bot or the player's own slot, disabled when already a friend or requested.
    /// </summary>
    public void OnResetAddFriend()
    {
        PvPSlot slot = CurSlotInfo;
        if (slot == null || string.IsNullOrEmpty(slot.Id))
        {
            IsFriendOrRequest = false;
            EnableAddFriend = false;
            return;
        }

        IsBot = slot.Id.Contains("NPC");
        var me = MultiManager._Instance != null ? MultiManager._Instance.Me : null;
        if (IsBot || (me != null && me.Id == slot.Id))
        {
            IsFriendOrRequest = false;
            EnableAddFriend = false;
            return;
        }

        var info = SF.Get<UserInfoCommonService>().FindById(slot.Id);
        bool requested = info != null && info.IsRequestOrFriend;
        IsFriendOrRequest = requested;
        EnableAddFriend = !requested;
    }

    void PlayMonsterDieEffect(int index)
    {
        if (monsterFxRoots != null && index >= 0 && index < monsterFxRoots.Length && monsterFxRoots[index] != null && dieFx != null)
        {
            var fx = Instantiate(dieFx);
            fx.transform.SetParent(monsterFxRoots[index], false);
            fx.SetActive(true);
        }
        if (monsterDieCovers != null && index >= 0 && index < monsterDieCovers.Length && monsterDieCovers[index] != null)
        {
            monsterDieCovers[index].SetActive(true);
        }
    }
}
