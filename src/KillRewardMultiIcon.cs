/*
 * Shows one killer reward icon on the multiplayer reward screen, placed after the party member
 * slots. Each icon waits until mainController sets StartAnimKillerReward, then takes the next
 * number from the shared CurRewardKiller counter. After a fixed 1.6 second delay it plays the SHOW
 * animation and a sound effect, then fills in the reward sprite and amount. The icon whose index
 * matches the last killer reward marks the whole multiplayer animation done.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class KillRewardMultiIcon : ModuleContext
{
    public SceneQuestRewardViewModel mainController;
    public Image img;
    public Image curReward;
    private float timeShowAnim;
    public bool isDoneAnim;
    private CommonObj.Reward reward;
    public int CurIndex;
    /// <summary>
    /// Both services are fetched when the component is created, not in Awake or Start.
    /// </summary>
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
        StartCoroutine(WaitForAnim());
    }

    private IEnumerator WaitForAnim()
    {
        while (!mainController.StartAnimKillerReward)
        {
            yield return null;
        }
        // Indices start after the party slots: with 3 party members and the counter at 0, CurIndex
        // is 3 and the icon shows killerRewardList[0]. Icons beyond the list length get an index
        // but show nothing.
        CurIndex = mainController.partyMembers.Count + mainController.CurRewardKiller;
        mainController.CurRewardKiller++;

        if (CurIndex < mainController.partyMembers.Count + mainController.killerRewardList.Count)
        {
            reward = mainController.killerRewardList[CurIndex - mainController.partyMembers.Count];
            timeShowAnim = 1.6f;
            StartCoroutine(CheckRewardIcon(img, timeShowAnim));
        }
    }

    private IEnumerator CheckRewardIcon(Image Target, float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);

        // isDoneAnim is set only inside the synchronous CheckRewardIcon, after the 0.5 second
        // wait, so the animation runs once per icon.
        if (!isDoneAnim)
        {
            this.img.gameObject.GetComponent<Animator>().SetTrigger("SHOW");
            mainController.PlaySFX59();
            yield return new WaitForSeconds(0.5f);
            CheckRewardIcon(Target);

            // Gold shows a number only when more than one unit is given.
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
        // With 3 party members and 4 killer rewards, the icon with CurIndex 6 sets isDoneAnimMulti
        // and ShowNoteTab.
        if (CurIndex == mainController.partyMembers.Count +  mainController.result.KillerReward.Count - 1)
        {
            mainController.isDoneAnimMulti = true;
            mainController.ShowNoteTab = true;
        }

        this.isDoneAnim = true;
        // The reward is read again from result.KillerReward, replacing the entry taken from
        // killerRewardList.
        reward = mainController.result.KillerReward[CurIndex - mainController.partyMembers.Count];
        if (reward.RewardType == RewardTypeEnum.GOLD)
        {
            // Gold, diamond and ticket use preloaded sprites at fixed slots 0, 1 and 9 of
            // ListRewardSprite; all other types load their image asynchronously.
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
