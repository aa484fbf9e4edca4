/*
 * Unity UI handlers that read the object bound to a GameObject's BindingContext and open the
 * monster detail scene, the hidden details scene or the material detail dialog through
 * SceneManager. SelectMonster, ShowMonsterArea and ShowMonsterSceneEvolution first return without
 * acting when VersionControl.IsApplyPushMissionV2 is set and MissionService reports
 * MISSION_VER2_12 as not unlocked. The two service fields are filled when the component is created
 * and are shared by the handlers that build display monsters or touch the collection.
 */
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding.View;
using AppData;
using BriteLix;

public class MonsterIcon : MonoBehaviour
{
    /// <summary>
    /// Used by SelectMonsterData and ShowMonsterArea to build a displayable UserMonster from a
    /// master monster id.
    /// </summary>
    MonsterService monsterService = SF.Get<MonsterService>();
    /// <summary>
    /// Read by ShowMonsterFriendDetail and ShowMonsterSceneEvolution, and written only by
    /// ShowMonsterFriendDetail.
    /// </summary>
    UserMonsterCollectionService collectionService = SF.Get<UserMonsterCollectionService>();

    public MonsterIcon ()
    {
    }

    public void TestHold(MonsterIconController monster)
    {
        Debug.Log("hold :" + monster);
    }

    /// <summary>
    /// Reads the BindingContext on this component's own GameObject, not a passed holder; the direct
    /// cast means the bound instance must be a MonsterIconController, and any other type throws.
    /// </summary>
    public void OpenMonsterDetails()
    {
        BindingContext b = GetComponent<BindingContext>();
        if (b != null)
        {
            MonsterIconController monster = (MonsterIconController)b.DataInstance;
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, monster.UserMonster);
        }

    }

    public void OpenMonsterDetails(MonsterIconController monster)
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, monster.UserMonster);
    }

    public void SelectMonster(GameObject DataHolder)
    {
        if (VersionControl.IsApplyPushMissionV2 && !SF.Get<MissionService>().CheckUnlockState(GameDefine.MISSION_VER2_12))
        {
            return;
        }
        BindingContext context = DataHolder.GetComponent<BindingContext>();
        if(context != null)
        {
            // The `as` cast passes null on to the scene when the bound instance is not a
            // UserMonster.
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, context.DataInstance as UserMonster);
        }
    }

    public void ShowMonsterDetailsZ220(GameObject DataHolder)
    {
        BindingContext context = DataHolder.GetComponent<BindingContext>();
        if(context != null)
        {
            // Same lookup as ShowMonsterDetailsZ210, but opens the detail view in MATERIAL mode
            // instead of OTHER.
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, context.DataInstance as UserMonster, MonsterDetailView.DetailType.MATERIAL);
        }
    }

    public void ShowMonsterDetailsZ210(GameObject DataHolder)
    {
        BindingContext context = DataHolder.GetComponent<BindingContext>();
        if(context != null)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, context.DataInstance as UserMonster, MonsterDetailView.DetailType.OTHER);
        }
    }

    /// <summary>
    /// When data.IsOK is set, opens the real material monster in MATERIAL mode; otherwise it shows
    /// a fresh monster built from the master id with the data's over-limit level copied onto it, in
    /// the hidden details scene with status Apart.
    /// </summary>
    public void SelectMonsterData(GameObject DataMonsterMaterial)
    {
        BindingContext context = DataMonsterMaterial.GetComponent<BindingContext>();
        if (context != null)
        {
            DataMonsterMaterial data = context.DataInstance as DataMonsterMaterial;
            UserMonster mons = new UserMonster();
            int overLimitLevel = data.OverLimitLevel ;
            mons = monsterService.NewMonsterToShowDetail(data.MasterMonsterId);
            // The int is narrowed to ushort, so only the low 16 bits survive; for example 70000
            // becomes 4464.
            mons.OverLimitLevel = (ushort)overLimitLevel;
            // If Condition Enough
            if(data.IsOK)
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, data.UserMonsterMaterial, MonsterDetailView.DetailType.MATERIAL);
            }else
            {
                // Else show monster 
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_HIDDEN_DETAILS, mons, MonsterHiddenDetailsController.HiddenDetailsStatus.Apart.ToString(),true);
            }
        }
    }

    public void ShowMonsterArea(GameObject DataMonsterMaterial)
    {
        if (VersionControl.IsApplyPushMissionV2 && !SF.Get<MissionService>().CheckUnlockState(GameDefine.MISSION_VER2_12))
        {
            return;
        }
        BindingContext context = DataMonsterMaterial.GetComponent<BindingContext>();
        if (context != null)
        {
            DataMonsterMaterial data = context.DataInstance as DataMonsterMaterial;
            if (data != null)
            {
                UserMonster mons = new UserMonster();
                mons = monsterService.NewMonsterToShowDetail(data.MasterMonsterId);
                // The dialog receives the master monster of the built instance, not the user
                // monster itself.
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MATERIAL_DETAIL, null, true, mons.MasterMonster, true);
            }
        }
    }

    public void ShowMonsterFriendDetail(GameObject DataHolder)
    {
        BindingContext context = DataHolder.GetComponent<BindingContext>();
        if (context != null)
        {
            UserMonster mons = context.DataInstance as UserMonster;
            if (mons == null)
                return;
            // Saves the friend's monster into the collection with the value 2 only when it is not
            // already there, so reopening the same monster does not save it again.
            if(!collectionService.IsUserMonsterExistCollection(mons.MonsterId))
            {
                collectionService.Save(mons.MonsterId, 2);
            }
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, mons, MonsterDetailView.DetailType.OTHER);
        }
    }

    public void ShowMonsterSceneEvolution(GameObject DataHolder)
    {
        if (VersionControl.IsApplyPushMissionV2 && !SF.Get<MissionService>().CheckUnlockState(GameDefine.MISSION_VER2_12))
        {
            return;
        }
        BindingContext context = DataHolder.GetComponent<BindingContext>();
        if (context != null)
        {
            UserMonster mons = context.DataInstance as UserMonster;
            // Opens the detail view only for monsters already in the collection; otherwise the tap
            // does nothing.
            if (collectionService.IsUserMonsterExistCollection(mons.MonsterId))
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, mons, MonsterDetailView.DetailType.OTHER);
            }
        }
    }
}
