/*
 * Shows guild members in a three-slot looping carousel, with each slot drawing the member's
 * monster as a Spine skeleton loaded from asset bundles. LoopScrollGuildMember holds the member
 * list and the slot views. Init finds the controls once. On each scroll the base class moves
 * itemLeftPos, itemIndex and itemRightPos, and UpdateDataItem pushes the members at those 1-based
 * positions into slots 0, 1 and 2. ItemGuildMember.UpdateData reloads a skeleton only when the
 * animation changes. After a refill, cached skeletons that no slot shows are freed, and
 * ClearAllCache empties every slot and the whole cache.
 */
using System.Collections.Generic;
using UnityEngine;
using AppData;

public class ItemGuildMember : ModuleContext
{
    public MeshRenderer characterMeshRenderer;
    public SkeletonAnimation characterSkeletonAnimation;
    public ImageMeshControl ImageMeshControl;

    /// <summary>
    /// Animation id last requested for this slot, or empty when none; UpdateData compares against
    /// it to skip reloading the same skeleton.
    /// </summary>
    private string animationId = "";
    private UserGuildMember _userGuildMember;

    public UserGuildMember UserGuildMember
    {
        get
        {
            return _userGuildMember;
        }

        set
        {
            _userGuildMember = value;
            NotifyProperty("UserGuildMember", _userGuildMember);
        }
    }

    /// <summary>
    /// use when update monster data
    /// </summary>
    /// <param name="userGuildMember"></param>
    public void UpdateData(UserGuildMember userGuildMember)
    {
        // Null only clears the bound member; the skeleton asset and animationId stay, so callers
        // that also want the monster hidden must disable the renderer themselves.
        if (userGuildMember == null)
        {
            UserGuildMember = userGuildMember;
            return;
        }

        // Reloads only when the slot was empty, the member has no MasterMonster or the animation
        // differs, so reassigning a member with the same monster keeps the loaded skeleton and
        // only rebinds the data.
        if (UserGuildMember == null || (
            userGuildMember != null &&
            (userGuildMember.UserInfo.FriendMonster.MasterMonster == null ||
            userGuildMember.UserInfo.FriendMonster.MasterMonster.AnimationId != animationId)
            ))
        {
            // The renderer stays hidden until the asynchronous load succeeds, so the previous
            // monster is not drawn next to the new member's data.
            characterMeshRenderer.enabled = false;
            UserGuildMember = userGuildMember;
            ImageMeshControl.CurrentMonster = userGuildMember.UserInfo.FriendMonster;
            // With no MasterMonster the slot stays hidden and animationId is reset, so the next
            // member always triggers a load.
            if (userGuildMember.UserInfo.FriendMonster.MasterMonster == null)
            {
                animationId = "";
                return;
            }
            animationId = userGuildMember.UserInfo.FriendMonster.MasterMonster.AnimationId;
            AssetBundleManager.Instance.LoadSkeletonGacha(animationId, (skeletonAsset) =>
            {
                // Errors in the load callback are logged and swallowed; if one occurs before the
                // renderer is enabled, the slot simply stays hidden.
                try
                {
                    // A destroyed component or a failed load returning null leaves the slot
                    // hidden.
                    if (characterSkeletonAnimation != null && skeletonAsset != null)
                    {
                        characterSkeletonAnimation.skeletonDataAsset = skeletonAsset;
                        characterSkeletonAnimation.Reset();
                        characterSkeletonAnimation.customShaderName = "Cylefen/SkeletonGacha";
                        characterMeshRenderer.enabled = true;

                        Spine.Slot slot = characterSkeletonAnimation.Skeleton.FindSlot("customshadow");
                        if (null != slot)//一部のmonsterにはそのslotを含むアタッチメントがないため、非表示にしておく。
                        {
                            slot.Attachment = null;
                        }
                    }
                }
                catch(System.Exception ex)
                {
                    Logger.LogMe(ex.Message);
                }
            }, false);
        }
        else if (userGuildMember.UserInfo.FriendMonster.MasterMonster != null)
        {
            UserGuildMember = userGuildMember;
            ImageMeshControl.CurrentMonster = userGuildMember.UserInfo.FriendMonster;
        }
    }
}

public class LoopScrollGuildMember : LoopScroll
{
    /// <summary>
    /// Expected to hold three slots in left, centre, right order; the Change*ItemControl calls
    /// reorder it by reference as the carousel turns.
    /// </summary>
    public List<ItemGuildMember> listItemGuildMember = new List<ItemGuildMember>();
    public List<UserGuildMember> listUserGuildMember = new List<UserGuildMember>();

    /// <summary>
    /// Ensures control lookup and slot collection run only on the first Init.
    /// </summary>
    private bool init = false;
    public void Init(List<UserGuildMember> list)
    {
        // Positions are 1-based; UpdateDataItem subtracts 1 when indexing the member list.
        this.itemIndex = 1;

        if (init == false)
        {
            init = true;
            GetAllControl();
            GetListItemControl(ref listItemGuildMember);
        }

        // On a null or empty list only single-item mode is set; listUserGuildMember keeps its
        // previous contents.
        if (list != null && list.Count > 0)
        {
            listUserGuildMember = list;
            // One member switches to single-item mode; with 5 members UpdateIndex receives 5.
            HaveOneItem(listUserGuildMember.Count == 1);
            UpdateIndex(listUserGuildMember.Count);
            ResetAutoMove();
        }
        else
        {
            HaveOneItem(true);
        }
    }

    public override void ChangeLeftProcess()
    {
        base.ChangeLeftProcess();
        // The base call moves the indices, the slot list is rotated to match, then neighbour
        // positions are refreshed against the member count.
        ChangeLeftItemControl(ref listItemGuildMember);
        UpdateIndex(listUserGuildMember.Count);
    }

    public override void ChangeRightProcess()
    {
        base.ChangeRightProcess();
        ChangeRightItemControl(ref listItemGuildMember);
        UpdateIndex(listUserGuildMember.Count);
    }

    public override void UpdateDataItem()
    {
        base.UpdateDataItem();
        if (listUserGuildMember != null && listUserGuildMember.Count > 1)
        {
            // For example, itemIndex 3 reads listUserGuildMember[2] into the centre slot.
            listItemGuildMember[0].UpdateData(listUserGuildMember[this.itemLeftPos - 1]);
            listItemGuildMember[1].UpdateData(listUserGuildMember[this.itemIndex - 1]);
            listItemGuildMember[2].UpdateData(listUserGuildMember[this.itemRightPos - 1]);

            // Runs after all three slots are rebound, so CheckIsShow sees the new members and only
            // animations now off screen are freed.
            ClearCurrentCache();
        }
        else if (listUserGuildMember != null && listUserGuildMember.Count == 1)//リストにひとつしかアイテムがない時
        {
            // With a single member only the centre slot is refreshed; slots 0 and 2 keep whatever
            // they held.
            listItemGuildMember[1].UpdateData(listUserGuildMember[this.itemIndex - 1]);
        }
    }

    public void ClearCurrentCache()
    {
        if(listUserGuildMember != null && listUserGuildMember.Count > 0)
        {
            for (int i = 0; i < listUserGuildMember.Count; i++)
            {
                if (listUserGuildMember[i].UserInfo.FriendMonster.MasterMonster == null)
                {
                    continue;
                }
                var animId = listUserGuildMember[i].UserInfo.FriendMonster.MasterMonster.AnimationId;
                // CheckIsShow returns true when no slot displays this animation, meaning its cache
                // can be released; members sharing an id cause repeated clear calls.
                if(CheckIsShow(animId))
                {
                    AssetBundleManager.Instance.clearSkeletonGacha(animId);
                }
            }
        }
    }

    private bool CheckIsShow(string id)
    {
        // With no slots every id counts as unused and freeable.
        bool isShow = true;
        if(listItemGuildMember != null && listItemGuildMember.Count > 0)
        {
            for(int i = 0; i < listItemGuildMember.Count; i++)
            {
                if(listItemGuildMember[i].UserGuildMember != null && 
                    listItemGuildMember[i].UserGuildMember.UserInfo.FriendMonster.MasterMonster != null &&
                    listItemGuildMember[i].UserGuildMember.UserInfo.FriendMonster.MasterMonster.AnimationId == id)
                {
                    isShow = false;
                    break;
                }
            }
        }
        return isShow;
    }

    public void ClearAllCache()
    {
        if (listItemGuildMember != null && listItemGuildMember.Count > 0)
        {
            for (int i = 0; i < listItemGuildMember.Count; i++)
            {
                // Hidden here because UpdateData(null) clears only the bound data.
                listItemGuildMember[i].characterMeshRenderer.enabled = false;
                listItemGuildMember[i].UpdateData(null);
            }
        }
        //clear all
        AssetBundleManager.Instance.clearSkeletonGacha();
    }
}
