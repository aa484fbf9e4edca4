/*
 * Drives one slot widget in the PvP selection and result screens from a PvPSlot held in
 * dataBinder. Start shows the position label for the slot number and prepares good job and friend
 * buttons when the scene is the EvraRio result. If a scene controller is set, it then mirrors
 * monster selections, ready text, the empty cover and the good job count. Toggle changes flow back
 * through SelectMonster into CurSlotInfo.SelectedMonster and out to MultiManager. Good job votes
 * update the count locally before registering with the result scene's view model, and each
 * bindable property raises NotifyProperty after storing its value.
 */
using System;
using System.Collections.Generic;
using AppData;
using BattleProto;
using Gameprotobuf;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;
using PvPData;

public class PvPSlotController : ModuleContext, IBinding
{
    public SceneEvrarioSelectMonster controller;
    public GameObject[] PositionLabels;

    public Toggle[] monsters;
    public TMPro.TextMeshProUGUI[] selectedBadges;
    public GameObject[] objSelected;

    public BindingContext dataBinder;

    public GameObject dieFx;

    public GameObject dieCover;

    public Transform fxRoot;

    #region Bindings

    [SerializeField]
    string _status;
    [SerializeField]
    string _emptyInfo;
    [SerializeField]
    bool _showCover;
    [SerializeField]
    int _goodJob;
    [SerializeField]
    bool _showLoading;

    bool _isBot;
    /// <summary>
    /// Set while UpdateSelectedMonster writes toggle states, so SelectMonster ignores calls made
    /// during that sync.
    /// </summary>
    bool preventUpdate;
    bool _isFriend;
    bool _enableAddFriend;

    /// <summary>
    /// Data binding reads and writes the slot through this property, and a value that is not a
    /// PvPSlot throws on the cast.
    /// </summary>
    public object DataInstance
    {
        get { return CurSlotInfo; }
        set { CurSlotInfo = (PvPData.PvPSlot)value; }
    }

    [SerializeField]
    public PvPSlot CurSlotInfo
    {
        // The slot lives only in dataBinder, so dataBinder must be assigned before any access;
        // returns null if its instance is not a PvPSlot.
        get { return dataBinder.DataInstance as PvPSlot; }
        set
        {
            dataBinder.DataInstance = value;
            NotifyProperty("CurSlotInfo", value);
        }
    }

    public string Status
    {
        get { return _status; }
        set
        {
            _status = value;
            NotifyProperty("Status", _status);
        }
    }

    public string EmptyInfo
    {
        get { return _emptyInfo; }
        set
        {
            _emptyInfo = value;
            NotifyProperty("EmptyInfo", _emptyInfo);
        }
    }

    public bool ShowCover
    {
        get { return _showCover; }
        set
        {
            _showCover = value;
            NotifyProperty("ShowCover", _showCover);
        }
    }

    public int GoodjobNum
    {
        get { return _goodJob; }
        set
        {
            _goodJob = value;
            NotifyProperty("GoodjobNum", _goodJob);
        }
    }

    public bool ShowLoading
    {
        get { return _showLoading; }
        set
        {
            _showLoading = value;
            NotifyProperty("ShowLoading", _showLoading);
        }
    }

    public bool IsBot
    {
        get { return _isBot; }
        set
        {
            _isBot = value;
            NotifyProperty("IsBot", value);
        }
    }
    #endregion

    void Start()
    {
        // Show label (mine or enemy)

        if (PositionLabels.Length > 0)
        {
            // Label i is shown only for Slot i + 1; e.g. Slot 2 with three labels activates only
            // the second.
            for (var i = 0; i < PositionLabels.Length; i++)
            {
                // Enable mine
                if (CurSlotInfo.Slot == i + 1)
                {
                    PositionLabels[i].SetActive(true);
                }
                else
                {
                    PositionLabels[i].SetActive(false);
                }
            }
        }

        // Runs before the controller and slot null checks, so the result screen sets up its
        // buttons even with no controller assigned.
        if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_RESULT)
        {
            UpdateResult();
        }

        // Without a selection-scene controller the slot gets only its label and result setup;
        // everything below is skipped.
        if (controller == null)
        {
            return;
        }

        if (CurSlotInfo == null)
        {
            return;
        }

        UpdateSelectedMonster();
        UpdateStatus();
        UpdateEmptyInfo();

        // Ready flag

        if (CurSlotInfo.Id == MultiManager._Instance.Me.Id)
        {
            // Only the local player's slot copies its ready flag to the scene controller.
            controller.IsReady = CurSlotInfo.IsReady;
        }

        // Gooodjob

        if (string.IsNullOrEmpty(CurSlotInfo.Id) == false)
        {
            // The local player's count comes from cached user info. Ids containing NPC reuse the
            // count stored in the slot, which PvPSlot sets for bots. Other players are fetched
            // asynchronously with UpdateGoodjob as the callback.
            if (CurSlotInfo.Id == MultiManager._Instance.Me.Id)
            {
                GoodjobNum = userInfoCommon.FindById(CurSlotInfo.Id).GoodJob;
            }
            else if (CurSlotInfo.Id.Contains("NPC"))
            {
                GoodjobNum = CurSlotInfo.GoodjobNum;
            }
            else
            {
                MultiManager._Instance.GetGoodjob(CurSlotInfo.Id, UpdateGoodjob);
            }
        }
    }

    void ShowDieEffect()
    {
        // Spawns the death effect under fxRoot at a fixed scale and position and shows the cover;
        // does nothing for living players.
        if (CurSlotInfo.IsDie)
        {
            var fx = Instantiate(dieFx);
            fx.transform.SetParent(fxRoot);
            fx.transform.localScale = new Vector3(115f, 115f, 1f);
            fx.transform.localPosition = new Vector3(-248f, 3f, 0f);
            dieCover.SetActive(true);
        }
    }

    void UpdateStatus()
    {
        if (controller == null)
        {
            return;
        }

        // Ready slots show the GameDefine.PVP_IS_OK text; others show an empty status.
        if (CurSlotInfo.IsReady)
        {
            Status = GameDefine.PVP_IS_OK;
        }
        else
        {
            Status = string.Empty;
        }
    }

    void UpdateEmptyInfo()
    {
        if (controller == null)
        {
            return;
        }

        // A slot without an id is covered and its loading indicator hidden; a filled slot only
        // removes the cover.
        if (string.IsNullOrEmpty(CurSlotInfo.Id))
        {
            EmptyInfo = string.Empty;
            ShowCover = true;
            ShowLoading = false;
        }
        else
        {
            ShowCover = false;
        }
    }

    public void UpdateSelectedMonster()
    {
        if (controller == null)
        {
            return;
        }

        // 自分のチームでない場合表示しない
        var my = MultiManager._Instance.GetMyPlayerDto();
        // Selections are shown only for slots on the local player's team, and not at all when the
        // local record is missing.
        if (my == null || my.Team != CurSlotInfo.Team)
        {
            return;
        }

        var selectedCount = 0;

        for (var i = 0; i < CurSlotInfo.SelectedMonster.Count; i++)
        {
            // Setting Toggle.isOn raises the toggle's value-changed event, so the flag is held for
            // each write and cleared after it.
            preventUpdate = true;

            monsters[i].isOn = CurSlotInfo.SelectedMonster[i];
            objSelected[i].SetActive(monsters[i].isOn);

            // Badges are numbered in index order over selected toggles: {true, false, true} gives
            // badge 1 on toggle 0 and badge 2 on toggle 2. Unselected toggles keep their old badge
            // text while objSelected hides them.
            if (monsters[i].isOn)
            {
                selectedCount++;
                SetMonsterNum(i, selectedCount);
            }

            preventUpdate = false;
        }
    }

    public void SelectMonster(int index)
    {
        if (controller == null || preventUpdate)
        {
            return;
        }

        // The toggle has already changed when this runs, so isOn is the new state.
        var isSelect = monsters[index].isOn;

        // CurSlotInfo still holds the old state here, so the count excludes the new pick. With
        // limit 2, toggles 0 and 1 on and toggle 2 turned on, the count is 2. The loop from the
        // last index then clears toggle 1, leaving 0 and 2.
        if ((CurSlotInfo.GetSelectedNum() >= GetSelectableNum()) && isSelect)
        {
            // 選択数を超えていた場合、一番下の選択を取る
            for (var i = monsters.Length - 1; i >= 0; i--)
            {
                if (monsters[i].isOn && i != index)
                {
                    monsters[i].isOn = false;
                    CurSlotInfo.SelectedMonster[i] = false;
                    break;
                }
            }
        }

        // 選択結果反映
        CurSlotInfo.SelectedMonster[index] = isSelect;
        // The list sent to MultiManager is built from toggle states, not from SelectedMonster.
        var selected = new List<int>();
        for (var i = 0; i < monsters.Length; i++)
        {
            if (monsters[i].isOn)
            {
                selected.Add(i);
            }
        }

        MultiManager._Instance.UserSelectMonster(CurSlotInfo.Id, selected, false);
    }

    public void SetMonsterNum(int index, int num)
    {
        // GameDefine.EVRARIO_MONSTER_BADGE_NUM is the format string, with num as its only
        // argument.
        selectedBadges[index].text = string.Format(GameDefine.EVRARIO_MONSTER_BADGE_NUM, num);
    }

    public int GetSelectableNum()
    {
        // Returns 0 without a controller; otherwise the limit is asked of MultiManager for this
        // player id and team.
        if (controller == null)
        {
            return 0;
        }

        return MultiManager._Instance.GetSelectableNum(CurSlotInfo.Id, CurSlotInfo.Team);
    }

    #region add friend

    /// <summary>
    /// Both services are fetched from SF once, when the component instance is created.
    /// </summary>
    UserFriendService userFriendService = SF.Get<UserFriendService>();
    UserInfoCommonService userInfoCommon = SF.Get<UserInfoCommonService>();

    public bool IsFriendOrRequest
    {
        get { return _isFriend; }
        set
        {
            _isFriend = value;
            NotifyProperty("IsFriendOrRequest", _isFriend);
        }
    }

    public bool EnableAddFriend
    {
        get { return _enableAddFriend; }
        set
        {
            _enableAddFriend = value;
            NotifyProperty("EnableAddFriend", value);
        }
    }

    public void OnAddFriend()
    {
        var info = userInfoCommon.FindById(CurSlotInfo.Id);

        // Sends a request only when the user is unknown to the cache or not yet a friend.
        if (info == null || !info.IsFriend)
        {
            OnConfirmAddFriend(CurSlotInfo.Id);
        }
    }

    public void OnConfirmAddFriend(string id)
    {         
        userFriendService.Add(id, CallBackAdd);

        // Marks the request as made right away, before the server answers in CallBackAdd.
        IsFriendOrRequest = true;
    }

    public void CallBackAdd(UserFriendService.FriendResult result)
    {
        // Only success disables the add button. The full-friend-list error opens a dialog that
        // then switches to the friend list. Other errors show a dialog whose close handler
        // ShowResult does nothing, and the last branch shows the server's own error message.
        if (result.result == BusinessResult.SUCCESS)
        {
            EnableAddFriend = false;
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_MAX_FRIEND)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.MAX_FRIEND_GOOD_JOB_MESS,
                string.Empty, ShowSceneFriend);
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_YOUR_FRIEND_MAX)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.YOUR_FRIEND_FULL_MESSAGE,
                string.Empty, ShowResult);
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_ALREADY_FRIEND)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.ALREADY_FRIEND_MESSAGE,
                string.Empty, ShowResult);
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_ALREADY_REQUEST)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.ALREADY_REQUEST,
                string.Empty, ShowResult);
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(string.Empty,
                result.errorMessage, ShowResult);
        }
    }

    public void ShowResult(params object[] args)
    {
    }

    public void ShowSceneFriend(params object[] args)
    {
        // Blocks the footer before switching to the full friend list; SwitchSceneToFriend does the
        // same.
        SceneManager.Instance.BlockAllFooter(true);
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_FRIEND_FULL_LIST, true);
    }

    public void SwitchSceneToFriend(params object[] args)
    {
        SceneManager.Instance.BlockAllFooter(true);
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_FRIEND_FULL_LIST, true);
    }

    #endregion

    #region Good Job

    public bool VoteGoodjob
    {
        get { return _voteGoodjob; }
        set
        {
            _voteGoodjob = value;
            NotifyProperty("VoteGoodjob", _voteGoodjob);
        }
    }

    void UpdateResult()
    {
        // Uses the same good job source as Start, without the NPC case.
        if (string.IsNullOrEmpty(CurSlotInfo.Id) == false)
        {
            if (CurSlotInfo.Id == MultiManager._Instance.Me.Id)
            {
                GoodjobNum = userInfoCommon.FindById(CurSlotInfo.Id).GoodJob;
            }
            else
            {
                MultiManager._Instance.GetGoodjob(CurSlotInfo.Id, UpdateGoodjob);
            }
        }

        // Buttons appear only on other players' slots with ShowButton. The counter is hidden only
        // when ShowButton is false, so the local slot keeps it. The early return skips friend
        // state, vote lookup and IsBot for those slots.
        if (CurSlotInfo.Id != MultiManager._Instance.Me.Id && CurSlotInfo.ShowButton)
        {
            btnGoodjob.gameObject.SetActive(true);
            btnAddFriend.gameObject.SetActive(true);
            objGoodjob.gameObject.SetActive(true);
        }
        else
        {
            btnGoodjob.gameObject.SetActive(false);
            btnAddFriend.gameObject.SetActive(false);
            if (!CurSlotInfo.ShowButton)
            {
                objGoodjob.gameObject.SetActive(false);
            }
            return;
        }

        var info = userInfoCommon.FindById(CurSlotInfo.Id);
        // A pending request counts like a friendship and disables the add button.
        if (info != null && info.IsRequestOrFriend)
        {
            IsFriendOrRequest = true;
            EnableAddFriend = false;
        }
        else
        {
            IsFriendOrRequest = false;
            EnableAddFriend = true;
        }

        // The vote state arrives asynchronously through UpdateGoodjobButton.
        GoodJobService.IsVoted(CurSlotInfo.Id, UpdateGoodjobButton);

        if (CurSlotInfo.Id.Contains("NPC"))
        {
            IsBot = true;
        }
        else
        {
            IsBot = false;
        }
    }

    public void UpdateGoodjobButton(bool voted)
    {
        // Re-enables the vote button only when it is assigned and active. The stored flag feeds
        // OnClickVoteGoodJob and the bound VoteGoodjob.
        if (btnGoodjob != null && btnGoodjob.IsActive())
        {
            btnGoodjob.interactable = true;
        }

        isVoted = voted;
        VoteGoodjob = voted;
    }

    public void OnClickVoteGoodJob()
    {
        // Disabled until OnVoteGoodjob finishes. The click flips the stored vote, so an existing
        // vote is withdrawn.
        btnGoodjob.interactable = false;
        var isAdd = false;
        if (isVoted == true)
        {
            isAdd = false;
        }
        else
        {
            isAdd = true;
        }
        OnVoteGoodjob(isAdd);
    }

    public void OnVoteGoodjob(bool vote)
    {
        if (vote)
        {
            // The count changes locally first; e.g. 5 with a new vote shows 6, and a withdrawal
            // shows 4.
            GoodjobNum++;
        }
        else
        {
            GoodjobNum--;
        }

        // Also writes the new count back into CurSlotInfo.
        UpdateGoodjob(GoodjobNum);

        if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_RESULT)
        {
            var scene = (SceneEvrarioResultViewModel)SceneManager.Instance.CurrentState.Context;
            if (scene != null)
            {
                scene.RegistVoteGoodjob(CurSlotInfo.Id, vote);
            }
        }
        else
        {
            // Any state other than the EvraRio result screen is assumed to be the arena result
            // screen, and the cast throws if it is not.
            var arenaScene = (SceneArenaResultViewModel)SceneManager.Instance.CurrentState.Context;
            if (arenaScene != null)
            {
                arenaScene.RegistVoteGoodjob(CurSlotInfo.Id, vote);
            }
        }

        // After registering, the button is re-enabled and the new vote is stored as the current
        // state.
        btnGoodjob.interactable = true;
        UpdateGoodjobButton(vote);
    }

    public void UpdateGoodjob(int num)
    {
        // With no slot data, neither the slot's count nor the bound GoodjobNum changes.
        if (CurSlotInfo != null)
        {
            CurSlotInfo.GoodjobNum = num;
            GoodjobNum = num;
        }
    }

    #endregion

    #region Button Good Job

    /// <summary>
    /// These three must be assigned for any slot set up by UpdateResult.
    /// </summary>
    public Button btnAddFriend;
    public Button btnGoodjob;
    public GameObject objGoodjob;
    bool _voteGoodjob;
    bool isVoted;

    #endregion
}
