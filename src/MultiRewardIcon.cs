/*
 * Reveals one party member's reward on the multiplayer quest result screen. Start reads the
 * PartyMember bound to data, and WaitForStartAnim waits until mainController.StartAnimKillerReward
 * is set. It then registers this icon in listMultiReward and picks a delay, after which the
 * CheckRewardIcon coroutine plays the SHOW animation and sound and fills in the reward sprite and
 * count. isDoneAnim stops the reveal from running twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding.View;
using Foundation.Databinding.Model;
using Foundation;
using static CommonObj;
using Gameprotobuf;


public class MultiRewardIcon : ModuleContext
{
    public BindingContext data;
    public SceneQuestRewardViewModel mainController;
    public Image img;
    public Image curReward;
    /// <summary>
    /// Stays 0 unless the member is found in lstPlayer, in which case it is 1.1 seconds.
    /// </summary>
    private float timeShowAnim;
    public bool isDoneAnim;
    private MultiData.PartyMember partyMember;
    private Reward reward;
    private string _numText = string.Empty;

    private StageService stageService = SF.Get<StageService>();
    private UserSkillJewelService userSkillService = SF.Get<UserSkillJewelService>();

    public string NumText
    {
        get { return _numText; }
        set
        {
            _numText = value;
            NotifyProperty("NumText", value);
        }
    }

    void Start()
    {
        // Data that is not a PartyMember leaves the icon idle.
        partyMember = data.DataInstance as MultiData.PartyMember;
        if (partyMember == null)
        {
            return;
        }
        StartCoroutine(WaitForStartAnim());
    }

    IEnumerator WaitForStartAnim()
    {
        while (!mainController.StartAnimKillerReward)
        {
            yield return null;
        }
        mainController.listMultiReward.Add(this);

        for (int i = 0; i < mainController.lstPlayer.Count; i++)
        {
            if (partyMember.Id == mainController.lstPlayer[i].Id)
            {
                timeShowAnim = 1.1f;
                break;
            }
        }
        StartCoroutine(CheckRewardIcon(img, timeShowAnim));
    }

    /// <summary>
    /// After the delay plus 0.5 s the reward is filled in; the count shows only when Num exceeds 1,
    /// so a single item shows no number.
    /// </summary>
    IEnumerator CheckRewardIcon(Image Target, float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);
        if (!isDoneAnim)
        {
            img.gameObject.GetComponent<Animator>().SetTrigger("SHOW");
            mainController.PlaySFX59();
            yield return new WaitForSeconds(0.5f);
            CheckRewardIcon(Target);
            if (reward != null && reward.Num > 1)
            {
                NumText = reward.Num.ToString();
            }
        }
    }

    /// <summary>
    /// When no killer rewards remain and this member is the last one in lstPlayer, the multi
    /// animation is marked done and the note tab is shown. Gold, diamond and ticket use
    /// ListRewardSprite entries 0, 1 and 9; other rewards load their image asynchronously. Jewels
    /// also bind the master jewel to the first BindingContext under Target, including inactive
    /// ones.
    /// </summary>
    public void CheckRewardIcon(Image Target)
    {
        if (mainController.killerRewardList.Count == 0 && partyMember.Id == mainController.lstPlayer[mainController.lstPlayer.Count - 1].Id)
        {
            mainController.isDoneAnimMulti = true;
            mainController.ShowNoteTab = true;
        }
        isDoneAnim = true;
        reward = partyMember.Reward;
        if (reward.RewardType == RewardTypeEnum.GOLD)
        {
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
            string iconId = stageService.GetRewardImageId(reward, true);
            TextureManager.Instance.LoadResourceToSprite(iconId, sprite =>
            {
                OnSpriteLoaded(curReward, sprite);
            });
            if (reward.RewardType == RewardTypeEnum.JEWEL)
            {
                Target.GetComponentsInChildren<BindingContext>(true)[0].DataInstance = userSkillService.FindMasterJewel(reward.JewelId);
                Target.GetComponentsInChildren<BindingContext>(true)[0].gameObject.SetActive(true);
            }
        }
    }

    public void OnSpriteLoaded(Image Target, Sprite sprite)
    {
        if (Target != null)
        {
            Color color = Target.color;
            Target.color = Color.white;
            Target.sprite = sprite;
            LeanTween.value(gameObject, new Color(color.r, color.g, color.b, 0.0f), color, 0.01f);
        }
    }

    /// <summary>
    /// Drops the image references once the object is destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        img = null;
        curReward = null;
    }
}
