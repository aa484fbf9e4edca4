/*
 * Shows one killer reward icon on the single-player reward screen. Each icon adds itself to
 * mainController.KillerRewardList, waits for StartAnimKillerReward, and takes the next index from
 * the shared CurRewardKiller counter. The icons appear one after another: each waits 0.1 seconds
 * plus one second per index, then plays the SHOW animation and a sound and fills in its sprite and
 * amount. ForceShowReward skips the delay, and the icon with the last index marks the killer
 * reward animation done.
 */
#pragma warning disable 414
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;

public class KillerRewardIcon : ModuleContext
{
    public SceneQuestRewardViewModel mainController;
    public Image img;
    public Image curReward;
    private float timeShowAnim;
    public bool isDoneAnim = false;
    private CommonObj.Reward reward;
    private int CurIndex;
    StageService stageService = SF.Get<StageService>();
    UserSkillJewelService userSkillService = SF.Get<UserSkillJewelService>();

    private string _numText = string.Empty;
    public string NumText
    {
        get
        {
            return _numText;
        }
        set
        {
            _numText = value;
            NotifyProperty("NumText", value);
        }
    }

    private void Start()
    {
        // The controller holds this list of icons, which is separate from killerRewardList, the
        // list of rewards.
        mainController.KillerRewardList.Add(this);
        StartCoroutine(WaitForAnim());
    }

    private IEnumerator WaitForAnim()
    {
        while (!mainController.StartAnimKillerReward)
        {
            yield return null;
        }
        CurIndex = mainController.CurRewardKiller;
        mainController.CurRewardKiller++;

        if (CurIndex < mainController.killerRewardList.Count)
        {
            reward = mainController.killerRewardList[CurIndex];
            // The delay grows with the index: index 0 waits 0.1 s, index 2 waits 2.1 s.
            timeShowAnim = 0.1f + 1f * (CurIndex);
            StartCoroutine(CheckRewardIcon(img, timeShowAnim));
        }
    }

    /// <summary>
    /// Starts the reveal with no delay; if the icon has already been revealed, the isDoneAnim check
    /// makes this do nothing.
    /// </summary>
    public void ForceShowReward()
    {
        StartCoroutine(CheckRewardIcon(img, 0));
    }

    private IEnumerator CheckRewardIcon(Image Target, float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);

        if (!isDoneAnim)
        {
            if (mainController.StartAnimKillerReward)
            {
                // isDoneAnim is set before the 0.5 second wait, so a second reveal started during
                // the animation skips it.
                isDoneAnim = true;
                this.img.gameObject.GetComponent<Animator>().SetTrigger("SHOW");
                mainController.PlaySFX59();
                yield return new WaitForSeconds(0.5f);
            }
            // If StartAnimKillerReward is still false, for example on a forced reveal, the
            // animation and sound are skipped and only the content is filled in.
            CheckRewardIcon(Target);

            if (reward != null && reward.RewardType == RewardTypeEnum.GOLD)
            {
                if (reward.Num > 1)
                {
                    NumText = reward.Num.ToString();
                }
            }
        }
    }

    public void CheckRewardIcon(Image Target)
    {
        // With 4 killer rewards, the icon with index 3 sets isDoneKillerRewardAnim and
        // ShowNoteTab.
        if(CurIndex == mainController.result.KillerReward.Count - 1)
        {
            mainController.isDoneKillerRewardAnim = true;
            mainController.ShowNoteTab = true;
        }

        this.isDoneAnim = true;
        // The reward is read again from result.KillerReward using the same index that was used for
        // killerRewardList.
        reward = mainController.result.KillerReward[CurIndex];
        if (reward.RewardType == RewardTypeEnum.GOLD)
        {
            // Slots 0, 1 and 9 of ListRewardSprite are preloaded sprites for gold, diamond and
            // ticket; all other types load their image asynchronously.
            curReward.sprite = mainController.ListRewardSprite[0];
        }
        else if (reward.RewardType == RewardTypeEnum.DIAMOND)
        {
            curReward.sprite = mainController.ListRewardSprite[1];
        }
        else if (reward.RewardType == RewardTypeEnum.TICKET)
        {
            curReward.sprite = mainController.ListRewardSprite[9];
        }
        else
        {
            string imagePath = stageService.GetRewardImageId(reward, true);
            TextureManager.Instance.LoadResourceToSprite(imagePath, (Sprite sprite) =>
            {
                OnSpriteLoaded(curReward, sprite);
            });

            if (reward.RewardType == RewardTypeEnum.JEWEL)
            {
                // A jewel reward binds its master data to the first BindingContext under Target,
                // inactive ones included, and then turns that object on.
                Target.GetComponentsInChildren<Foundation.Databinding.View.BindingContext>(true)[0].DataInstance = userSkillService.FindMasterJewel(reward.JewelId);
                Target.GetComponentsInChildren<Foundation.Databinding.View.BindingContext>(true)[0].gameObject.SetActive(true);
            }
        }
    }

    public void OnSpriteLoaded(Image Target, Sprite sprite)
    {
        // The tint is saved before it is forced to white, so the tween runs from the transparent
        // version of the old tint to the old tint.
        Color c = Target.color;
        Target.color = Color.white;
        if (Target != null)
        {
            Target.sprite = sprite;
            LeanTween.value(gameObject, new Color(c.r, c.g, c.b, 0), c, 0.01f);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        img = null;
        curReward = null;
    }
}
