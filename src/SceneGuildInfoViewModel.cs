/*
 * Shows one guild's details and member list, and lets the player apply to it or cancel an
 * application. Both actions are handed to the list item or scout item controller that opened the
 * scene. PassParams resets state, reads the guild and controller from its arguments, and starts
 * InitData to fill lstGuildMembers one member per frame. It then fills the member count and
 * description text. ReloadDataGuild fetches the guild again, and its success callback repeats the
 * same reset, fill and binding steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Databinding.Model;
using Foundation.Databinding.Components;
using System.Collections;
using UnityEngine;

public class SceneGuildInfoViewModel : SceneContext
{
    #region Members

    private GuildInfoItemController _itemControlData;
    [SerializeField]
    private GuildScoutItemController _itemScoutData;
    private bool _isFromGuildTop;
    public ListPoolBinder ListPoolSnap;

    /// <summary>
    /// Resolved once, when the component instance is created, and reused by every request in this
    /// class.
    /// </summary>
    private GuildService guildService = SF.Get<GuildService>();
    private bool _isAlreadyHaveGuild;
    private string _descriptionGuild;
    private AppData.UserGuild myGuild;
    #endregion
    #region Properties
    private AppData.UserGuild _curUserGuild;
    public AppData.UserGuild CurUserGuild
    {
        get { return _curUserGuild; }
        set { _curUserGuild = value; NotifyProperty("CurUserGuild", value); }
    }
    public ObservableCollection<AppData.UserGuildMember> lstGuildMembers = new ObservableCollection<AppData.UserGuildMember>();
    /// <summary>
    /// Bottom padding for the member list, set again on every fill so it stays at 125.
    /// </summary>
    private const int DEFAULT_PADING_BOT = 125;

    private string _totalMemberInfo;
    public string TotalMemberInfo
    {
        get { return _totalMemberInfo; }
        set { _totalMemberInfo = value; NotifyProperty("TotalMemberInfo", value); }
    }
    private bool _isApplyAlready;
    public bool IsApplyAlready
    {
        get { return _isApplyAlready; }
        set { _isApplyAlready = value; NotifyProperty("IsApplyAlready", value); }
    }
    public GuildInfoItemController ItemControlData
    {
        get { return _itemControlData; }
        set { _itemControlData = value; NotifyProperty("ItemControlData", value); }
    }
    public GuildScoutItemController ItemScoutData
    {
        get { return _itemScoutData; }
        set { _itemScoutData = value; NotifyProperty("ItemScoutData", value); }
    }
    public bool IsFromGuildTop
    {
        get { return _isFromGuildTop; }
        set { _isFromGuildTop = value; NotifyProperty("IsFromGuildTop", value); }
    }
    public bool IsAreadyHaveGuild
    {
        get { return _isAlreadyHaveGuild; }
        set { _isAlreadyHaveGuild = value; NotifyProperty("IsAreadyHaveGuild", value); }
    }
    public string DescriptionGuild
    {
        get { return _descriptionGuild; }
        set { _descriptionGuild = value; NotifyProperty("DescriptionGuild", value); }
    }
    #endregion

    #region Constructors

    public SceneGuildInfoViewModel()
    {

    }
    #endregion

    #region Commands
    #endregion

    #region overrides

    /// <summary>
    /// Argument layout: args[0] is the guild and args[1] is the already-applied flag. With exactly
    /// three arguments, args[2] is the list item controller; with exactly four, args[3] is the
    /// scout controller and args[2] is ignored.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        // ResetData does not clear ItemScoutData, so a call with fewer than three arguments keeps
        // the scout controller from the previous opening.
        ResetData();
        ListPoolSnap.PadingBot = DEFAULT_PADING_BOT;
        if (args != null && args.Length > 0)
        {
            CurUserGuild = args[0] as AppData.UserGuild;
            if (args.Length > 1)
            {
                // An explicit unboxing cast, so args[1] must be a boxed bool or it throws
                // InvalidCastException.
                IsApplyAlready = (bool)args[1];
            }
            if (args.Length == 3)
            {
                ItemControlData = args[2] as GuildInfoItemController;
                ItemScoutData = null;
            }
            if (args.Length == 4)
            {
                ItemScoutData = args[3] as GuildScoutItemController;
                ItemControlData = null;
            }
        }
        // IsFromGuildTop is taken only from a list item controller; scout openings keep it false.
        if (ItemControlData != null && ItemControlData.mainController != null)
        {
            IsFromGuildTop = ItemControlData.mainController.IsFromGuildTop;
        }

        // The loading overlay shown here is hidden by InitData after its last member is added.
        if (CurUserGuild != null)
        {
            SceneManager.Instance.ShowLoading(true, true);
            StartInitData(CurUserGuild.ListGuildMember);
        }

        myGuild = guildService.GetMyGuildInData();
        // Only an own guild with a non-empty GuildId counts as already having a guild.
        if (myGuild != null && !string.IsNullOrEmpty(myGuild.GuildId))
        {
            IsAreadyHaveGuild = true;
        }
        SetDataBinding();
    }

    private void ResetData()
    {
        CurUserGuild = null;
        lstGuildMembers.Clear();
        IsAreadyHaveGuild = false;
        myGuild = null;

        ItemControlData = null;
        IsApplyAlready = false;
        IsFromGuildTop = false;
    }

    /// <summary>
    /// Unlike ResetData, this keeps the apply flag, both item controllers and IsFromGuildTop, so a
    /// reload still knows how the scene was opened.
    /// </summary>
    private void ResetReloadData()
    {
        CurUserGuild = null;
        lstGuildMembers.Clear();
        IsAreadyHaveGuild = false;
        myGuild = null;
    }

    public void ReloadDataGuild()
    {
        if (CurUserGuild != null)
        {
            SceneManager.Instance.ShowLoading(true, true);
            guildService.GetGuildInfo(CurUserGuild.GuildId, GetGuildSuccessCallBack, GetGuildErrorCallBack);
        }
    }

    /// <summary>
    /// Expects CurUserGuild and its ListGuildMember to be set. For example, 12 members and a limit
    /// of 30 from MaxGuildMemberUI give "12/30", and that limit depends on IsNewbieGuild.
    /// </summary>
    private void SetDataBinding()
    {
        TotalMemberInfo = string.Format("{0}/{1}", CurUserGuild.ListGuildMember.Count, guildService.MaxGuildMemberUI(CurUserGuild.IsNewbieGuild));
        DescriptionGuild = string.IsNullOrEmpty(CurUserGuild.Description) ? GameDefine.DEFAULT_GUILD_DESCRIPTION_TEXT : CurUserGuild.Description;
    }

    private void StartInitData(List<AppData.UserGuildMember> lstMembers)
    {
        StartCoroutine(InitData(lstMembers));
    }
    /// <summary>
    /// Sorts by Role ascending, then by the member's LastPlayDate newest first, into a new list, so
    /// the guild's own list keeps its order. Members are then added one per frame, and loading is
    /// hidden at the end.
    /// </summary>
    private IEnumerator InitData(List<AppData.UserGuildMember> lstMembers)
    {
        if (lstMembers.Count > 1)
        {
            lstMembers = lstMembers.OrderBy(s => s.Role).ThenByDescending(m => m.UserInfo.LastPlayDate).ToList();
        }
        for (int i = 0; i < lstMembers.Count; i++)
        {
            lstGuildMembers.Add(lstMembers[i]);
            yield return null;
        }
        SceneManager.Instance.HideLoading();
    }
    #endregion

    #region WebApi calls
    #endregion

    #region Technical methods
    /// <summary>
    /// Uses the list item controller only when it holds the same GuildId, and sets GuildInfoView so
    /// that controller can reach this scene. Otherwise it uses the scout controller; with neither,
    /// nothing happens.
    /// </summary>
    public void OnClickJoinGuild()
    {
        if (CurUserGuild != null)
        {
            if (ItemControlData != null && ItemControlData.CurUserGuild != null
                && CurUserGuild.GuildId.Equals(ItemControlData.CurUserGuild.GuildId))
            {
                ItemControlData.GuildInfoView = this;
                ItemControlData.OnClickApply();
            }
            else if (ItemScoutData != null)
            {
                ItemScoutData.OnClickApply(CurUserGuild);
            }
        }
    }
    public void OnClickInactiveButton()
    {
        SceneManager.Instance.ShowMessageDialog(string.Format(GameDefine.GUILD_INFO_HAVE_GUILD_DETAIL_TITLE, CurUserGuild.Name), GameDefine.GUILD_INFO_HAVE_GUILD_DETAIL_MSG,null);
    }
    /// <summary>
    /// Same routing as OnClickJoinGuild; the scout controller is passed true.
    /// </summary>
    public void OnClickCancelApply()
    {
        if (CurUserGuild != null)
		{
			if (ItemControlData != null && ItemControlData.CurUserGuild != null
			    && CurUserGuild.GuildId.Equals(ItemControlData.CurUserGuild.GuildId))
			{
                ItemControlData.GuildInfoView = this; 
				ItemControlData.OnClickCancelApply();
			}
			else if (ItemScoutData != null)
			{
				ItemScoutData.OnClickCancelApply(true);
			}
		}
    }
	/// <summary>
	/// A null guild leaves the current data untouched. HideLoading runs in either case, right after
	/// InitData is started.
	/// </summary>
	private void GetGuildSuccessCallBack(AppData.UserGuild userGuild, bool isApply)
	{
		if (userGuild != null)
		{
            ResetReloadData();
			ListPoolSnap.PadingBot = DEFAULT_PADING_BOT;
			CurUserGuild = userGuild;
            SceneManager.Instance.ShowLoading(true, true);
            StartInitData(CurUserGuild.ListGuildMember);
			myGuild = guildService.GetMyGuildInData();
			if (myGuild != null && !string.IsNullOrEmpty(myGuild.GuildId))
			{
				IsAreadyHaveGuild = true;
			}
			SetDataBinding();
		}
        SceneManager.Instance.HideLoading();
	}
	private void GetGuildErrorCallBack(int statusCode, string message)
	{
		// Both not-exist status codes show a dialog naming the guild; any other status only hides
		// loading.
		if (statusCode == GameDefine.GUILD_INFO_ERROR_NOT_EXIST || statusCode == GameDefine.GUILD_NOT_EXISTS)
		{
            SceneManager.Instance.ShowMessageDialog(string.Empty, string.Format(GameDefine.JOIN_GUILD_ERROR_NOT_EXIST_GUILD, CurUserGuild.Name), null);
		}
		SceneManager.Instance.HideLoading();
	}
	#endregion
	protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }
}
