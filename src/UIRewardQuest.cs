/*
 * Configures one quest-reward entry. It picks an icon sprite from ListSpriteReward by reward type,
 * and by rarity for monsters and jewels. It then sets the label and the background colours from
 * the first-clear category, or from helper mode. InitData does all the work, and SetRewardType
 * writes the chosen sprite to both icon images.
 */
using Foundation.Databinding;
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;

public class UIRewardQuest : ModuleContext
{
    private bool _isDiamond = false;
    private bool _isFirstClear = false;
    private string _rewardText = string.Empty;
    public Image BackLayer;
    public Image BackLayer2;
    public ImageGradient BackLayer3;
    public ImageGradient BackLayer4;
    public Image IconReward;
    public Image IconRewardBlack;
    public Animator NewEffect;

    /// <summary>
    /// Looked up by position. Materials take index MaterialId - 1, and other types use fixed
    /// indices 12 to 20, so the list needs at least 21 sprites.
    /// </summary>
    public List<Sprite> ListSpriteReward = new List<Sprite>();
    public string RewardText
    {
        get
        {
            return _rewardText;
        }
        set
        {
            _rewardText = value;
            NotifyProperty("RewardText", value);
        }
    }
    public bool IsDiamond
    {
        get
        {
            return _isDiamond;
        }
        set
        {
            _isDiamond = value;
            NotifyProperty("IsDiamond", value);
        }
    }

    public bool IsFirstClear
    {
        get
        {
            return _isFirstClear;
        }
        set
        {
            _isFirstClear = value;
            NotifyProperty("IsFirstClear", value);
        }
    }

    /// <summary>
    /// A diamond reward only sets IsDiamond, and no sprite is assigned, so the icons keep whatever
    /// sprite they had.
    /// </summary>
    public void InitData(CommonObj.Reward reward, FirstClearRewardType type, bool isHelper = false)
    {
        if (reward.RewardType == RewardTypeEnum.DIAMOND)
        {
            IsDiamond = true;
        }
        else
        {
            IsDiamond = false;

            if (reward.RewardType == RewardTypeEnum.MATERIAL)
            {
                // MaterialId is parsed as an integer, so "3" selects index 2. A non-numeric id
                // throws FormatException, and an id beyond the list throws
                // ArgumentOutOfRangeException.
                SetRewardType(ListSpriteReward[(int.Parse(reward.MaterialId) - 1)]);
            }
            else if (reward.RewardType == RewardTypeEnum.GOLD)
            {
                SetRewardType(ListSpriteReward[14]);
            }
            else if (reward.RewardType == RewardTypeEnum.MONSTER)
            {
                // If the master monster is not found, no sprite is set.
                AppData.MasterMonster monster = SF.Get<MonsterService>().FindMasterMonsterById(reward.MonsterId);

                if(monster!=null)
                { 
                    // Rarity one or two uses index 17, three uses 16, and anything else uses 15.
                    if(monster.RarityType == RarityTypeEnum.ONE || monster.RarityType == RarityTypeEnum.TWO)
                    {
                        SetRewardType(ListSpriteReward[17]);
                    }
                    else if(monster.RarityType == RarityTypeEnum.THREE)
                    {
                        SetRewardType(ListSpriteReward[16]);
                    }
                    else
                    {
                        SetRewardType(ListSpriteReward[15]);
                    }
                }
            }
            else if (reward.RewardType == RewardTypeEnum.TICKET)
            {
                SetRewardType(ListSpriteReward[13]);
            }
            else if (reward.RewardType == RewardTypeEnum.JEWEL)
            {
                // Index 16 is set first as the icon for a jewel id that cannot be found; a found
                // jewel overwrites it by rarity.
                SetRewardType(ListSpriteReward[16]);

                AppData.MasterSkillJewel jewel = SF.Get<UserSkillJewelService>().FindMasterJewel(reward.JewelId);

                if (jewel!= null)
                {
                    if (jewel.RarityType == RarityTypeEnum.ONE || jewel.RarityType == RarityTypeEnum.TWO)
                    {
                        SetRewardType(ListSpriteReward[20]);
                    }
                    else if (jewel.RarityType == RarityTypeEnum.THREE)
                    {
                        SetRewardType(ListSpriteReward[19]);
                    }
                    else
                    {
                        SetRewardType(ListSpriteReward[18]);
                    }
                }
            }
            else if (reward.RewardType == RewardTypeEnum.FRIEND_POINT)
            {
                SetRewardType(ListSpriteReward[12]);
            }
        }

        // Helper rewards use their own text and a green gradient; all other rewards are styled by
        // the first-clear type.
        if (!isHelper)
        {
            IsFirstClear = false;
            // NONE is styled the same as FIRST_CLEAR. Both gradient layers get one solid colour,
            // because start and end are equal.
            if(type == FirstClearRewardType.FIRST_CLEAR || type == FirstClearRewardType.NONE)
            {
                IsFirstClear = true;
                RewardText = GameDefine.FIRST_CLEAR_REWARD;
                BackLayer3.m_StartColor = new Color32(132, 5, 5, 255);
                BackLayer3.m_EndColor = new Color32(132, 5, 5, 255);

                BackLayer4.m_StartColor = new Color32(132, 5, 5, 255);
                BackLayer4.m_EndColor = new Color32(132, 5, 5, 255);
            }
            else if(type == FirstClearRewardType.SINGLE)
            {
                // SINGLE and every other type recolour the plain Image layers, not the gradients,
                // and leave IsFirstClear false.
                RewardText = GameDefine.SINGLE_REWARD;
                BackLayer.color = new Color32(30,116,15,255);
                BackLayer2.color = new Color32(30, 116, 15, 255);
            }
            else
            {
                RewardText = GameDefine.NO_CONTINUE_REWARD;
                BackLayer.color = new Color32(11, 40, 128, 255);
                BackLayer2.color = new Color32(11, 40, 128, 255);
            }
        }
        else
        {
            // The helper gradient runs from a light green start colour to a darker green end
            // colour.
            IsFirstClear = true;
            RewardText = GameDefine.HELPER_POINT_REWARD_ANIM;

            BackLayer3.m_StartColor = new Color32(194, 242, 179, 255);
            BackLayer3.m_EndColor = new Color32(54, 213, 5, 255);

            BackLayer4.m_StartColor = new Color32(194, 242, 179, 255);
            BackLayer4.m_EndColor = new Color32(54, 213, 5, 255);
        }
    }
    /// <summary>
    /// Both icon images always show the same sprite.
    /// </summary>
    public void SetRewardType(Sprite _sprite)
    {
        IconReward.sprite = _sprite;
        IconRewardBlack.sprite = _sprite;
    }
}
