/*
 * Room-type picker offering normal, event, ticket and material rooms. PassParams resets the event
 * block, totals tickets into TicketNum and BlockTicket, and, under push-mission v2, blocks the
 * event, ticket and material entries while mission MISSION_VER2_13 exists and is not DONE. A
 * blocked click opens a push-mission dialog naming that mission's PopupStartTitle instead of
 * switching scene. An allowed click switches scene state and then closes the dialog with callback
 * 0.
 */
using System.Collections.Generic;
using AppData;
using UnityEngine;

public class DialogCreateRoomViewModel : DialogContext
{
    #region DATABIND
    private string _ticketNum = string.Empty;
    [SerializeField]
    private bool _blockTicket;
    [SerializeField]
    private bool _blockEvent;
    #endregion

    #region Warehouse
    private TicketService ticketService = SF.Get<TicketService>();
   

    private int ticketCount;
    #endregion Warehouse

    #region override

    public string TicketNum
    {
        get { return _ticketNum; }
        set
        {
            _ticketNum = value;
            NotifyProperty("TicketNum", value);
        }
    }

    public bool BlockTicket
    {
        get { return _blockTicket; }
        set
        {
            _blockTicket = value;
            NotifyProperty("BlockTicket", value);
        }
    }

    public bool BlockEvent
    {
        get { return _blockEvent; }
        set
        {
            _blockEvent = value;
            NotifyProperty("BlockEvent", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        // CheckPushMission only ever sets BlockEvent to true, so it is cleared here on each open
        // so that a block from an earlier open does not carry over.
        BlockEvent = false;
        CountTicket();

        if (VersionControl.IsApplyPushMissionV2)
        {
            CheckPushMission();
        }
    }
    #endregion override

    public void OnNormalClick()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_NORMAL, MultiType.EVERYONE);
        DialogCallBack(0);
    }

    public void OnEventClick()
    {
        if (!BlockEvent)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, MultiType.EVERYONE, null, true);
        }
        else
        {
            SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_EVENT_TITLE, 
                string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, Mission_13_Name), masterMission);
            return;
        }

        DialogCallBack(0);
    }
    /// <summary>
    /// True only when push-mission v2 is off and mission 65 is missing or not DONE; it decides
    /// which message a blocked ticket click shows.
    /// </summary>
    private bool _isBlockTicket = false;

    public void OnTicketClick()
    {
        // The push-mission block is checked first, so it takes priority over the ticket block.
        if (BlockEvent)
        {
            SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_TICKET_TITLE, 
                string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, Mission_13_Name), masterMission);
            return;
        }

        if (BlockTicket)
        {
            
            // BlockTicket without the mission lock means the ticket count was 0, so the
            // not-enough-ticket message is shown.
            if(_isBlockTicket && !VersionControl.IsApplyPushMissionV2)
            {
                SceneManager.Instance.ShowForceMessageDialog(string.Empty, GameDefine.BLOCK_TICKET_MISSION);
            }
            else
            {
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_NOT_ENOUGH_TICKET);

            }
            return;
        }

        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_TICKET, MultiType.EVERYONE);
        DialogCallBack(0);
    }

    public void CountTicket()
    {
        // Reset so that repeated PassParams calls do not add to an earlier total.
        ticketCount = 0;
        IEnumerable<UserQuestTicket> ticketList = ticketService.GetAllList();

        foreach (UserQuestTicket ticket in ticketList)
        {
            ticketCount += ticket.Quantity;
        }
        // Example: two ticket entries with quantities 2 and 3 give a count of 5 in TicketNum.
        TicketNum = string.Format(GameDefine.TICKET_COUNT, ticketCount);

        if(!VersionControl.IsApplyPushMissionV2)
        {
            var block = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_ID_65);
            // A missing mission record counts as not done, so tickets stay blocked under the old
            // mission rules.
            if (block != null && block.StatusType == MissionStatusTypeEnum.DONE)
            {
                _isBlockTicket = false;
            }
            else
            {
                _isBlockTicket = true;
            }
        }
        else
        {
            _isBlockTicket = false;
        }

        

        // Example: 5 tickets with the mission lock on still gives BlockTicket true; 0 tickets
        // always blocks.
        if (ticketCount > 0 && !_isBlockTicket)
        {
            BlockTicket = false;
        }
        else
        {
            BlockTicket = true;
        }
    }

    public void OnCloseDialog()
    {
        DialogCallBack(0);
    }

    #region push mission

    public void CheckPushMission()
    {
        UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_13);
        // If the mission record is missing, nothing is blocked and masterMission keeps its earlier
        // value.
        if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)
        {
            masterMission = mission.MasterMission;
            Mission_13_Name = masterMission.PopupStartTitle;
            BlockEvent = true;
        }
    }

    #endregion push mission
    public void OnMaterialClick()
    {
        if (!BlockEvent)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_MATERIAL_POOL, MultiType.EVERYONE, null, true);
        }
        else
        {
            SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_MATERIAL_TITLE, 
                string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, Mission_13_Name), masterMission);
            return;
        }

        DialogCallBack(0);
    }

    /// <summary>
    /// Set only by CheckPushMission when it blocks; the three blocked-click dialogs read these two
    /// fields.
    /// </summary>
    private AppData.MasterMission masterMission;
    private string Mission_13_Name = string.Empty;
}
