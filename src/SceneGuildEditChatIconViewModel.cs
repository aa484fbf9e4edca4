/*
 * Lets a guild member pick the icon shown with their guild chat messages and saves the choice
 * through GuildService. The choices are a leader option or any collection monster whose State is
 * 1. PassParams supplies the saved icon id, and BeforeShow checks guild membership and starts
 * LoadData to fill listMonster. Clicks set CurrentChooseId, which drives a repeating alpha pulse
 * and the IsHaveChosse flag, and the id "-1" stands for the leader option throughout. OnClickOK
 * sends the update, and its callbacks return to the previous scene or handle a lost membership.
 */
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using UnityEngine;
using Foundation.Databinding;

public class SceneGuildEditChatIconViewModel : SceneContext
{
    /// <summary>
    /// Moved back to the top each time LoadData runs and when the leader option is clicked.
    /// </summary>
    public RectTransform scrollView;
	#region C# members
	/// <summary>
	/// Pending selection, not yet saved: empty means nothing is selected, "-1" means the leader
	/// option, and anything else is a MasterMonster Id.
	/// </summary>
	private string _currentChooseId;

    public string CurrentChooseId
    {
        get { return _currentChooseId; }
        // CheckTweenAlpha runs before the change notification, so the pulse and IsHaveChosse are
        // already updated when bound views see the new id.
        set
        {
            _currentChooseId = value;
            CheckTweenAlpha();
            NotifyProperty("CurrentChooseId", _currentChooseId);
        }

    }
    private bool _isReadyShow;
    /// <summary>
    /// False while LoadData is still filling listMonster. It becomes true when LoadData finishes,
    /// or at once when the player has no guild so the kick dialog can appear.
    /// </summary>
    public override bool IsReadyShow
    {
        get { return _isReadyShow; }
    }

    /// <summary>
    /// Icon id saved before this scene opened, where "-1" means the leader icon. OnClickOK compares
    /// the selection against it to skip an update that changes nothing.
    /// </summary>
    public string CurrentIconChat;
    private string _iconCurrentChosse;
    public string IconCurrentChosse
    {
        get { return _iconCurrentChosse; }
        set
        {
            _iconCurrentChosse = value;
            NotifyProperty("IconCurrentChosse", _iconCurrentChosse);
            IsHaveIconCurrentChosse = !string.IsNullOrEmpty(value);
        }
    }
    private bool _isHaveIconCurrentChosse;
    public bool IsHaveIconCurrentChosse
    {
        get { return _isHaveIconCurrentChosse; }
        set
        {
            _isHaveIconCurrentChosse = value;
            NotifyProperty("IsHaveIconCurrentChosse", _isHaveIconCurrentChosse);
        }
    }

    private bool _isChosse1;
    public bool IsChosse1
    {
        get { return _isChosse1; }
        set
        {
            _isChosse1 = value;
            NotifyProperty("IsChosse1", _isChosse1);
        }
    }

    private bool _isHaveChosse;
    public bool IsHaveChosse
    {
        get { return _isHaveChosse; }
        set
        {
            _isHaveChosse = value;
            NotifyProperty("IsHaveChosse", _isHaveChosse);
        }
    }

    /// <summary>
    /// After a rebuild, entry 0 is an empty MasterMonster placeholder, followed by the collection
    /// monsters in the order the service returns them.
    /// </summary>
    public ObservableCollection<AppData.MasterMonster> listMonster = new ObservableCollection<AppData.MasterMonster>();
    private AppData.UserGuild userGuild;

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Only a single argument is used, converted with ToString. Any other count leaves
        // CurrentIconChat as it was from the previous opening.
        if (args != null && args.Length == 1)
        {
            CurrentIconChat = args[0].ToString();
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        IsChosse1 = false;
        userGuild = SF.Get<GuildService>().GetMyGuildInData();
        
        // With no guild, the scene is marked ready at once so the dialog can show. Closing the
        // dialog moves to the non-guild scene instead of loading icons.
        if (userGuild == null)
        {
            _isReadyShow = true;
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.KICK_GUILD_MESSAGE, (args) =>
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
            });
            return;
        }

        _isReadyShow = false;
        StartCoroutine("LoadData");
    }

    /// <summary>
    /// Clears the selection first, so the pulse stops and OnClickOK has nothing to send until the
    /// player picks again.
    /// </summary>
    public IEnumerator LoadData()
    {
        scrollView.anchoredPosition = Vector2.zero;
        IconCurrentChosse = string.Empty;
        CurrentChooseId = string.Empty;

        List<AppData.UserMonsterCollection> userCollections = SF.Get<UserMonsterCollectionService>().GetListUserCollection();
        if (userCollections != null && userCollections.Count > 0)
        {
            // The list is rebuilt only when its count differs from the number of collection
            // entries. Entries whose State is not 1 are skipped.
            if (listMonster == null || listMonster.Count != userCollections.Count)
            {
                if (listMonster != null)
                {
                    listMonster.Clear();
                }
                listMonster.Add(new AppData.MasterMonster());
                int countIcon = 0;
                for (int i = 0; i < userCollections.Count; i++)
                {
                    if (userCollections[i].State == 1)
                    {
                        countIcon++;
                        listMonster.Add(userCollections[i].MasterMonsterObj);
                        // Yields one frame per icon only for the first 39 icons, and from the 40th
                        // on the rest are added in the same frame. For example, with 100 matching
                        // monsters, 39 frames pass and then 61 are added at once.
                        if (countIcon < 40)
                        {
                            yield return null;
                        }
                    }
                }

            }

        }
		_isReadyShow = true;
	}

    /// <summary>
    /// The leader item selects "-1" and sets IsChosse1 but leaves IconCurrentChosse unchanged. A
    /// monster item selects its Id and shows its thumbnail, and an item with neither does nothing.
    /// </summary>
    public void OnClickIcon(IconChatViewModel IconChatViewModel)
    {
        if (IconChatViewModel.IsLeaderItem)
        {
            CurrentChooseId = "-1";
            IsChosse1 = true;
        }
        else if (IconChatViewModel.MasterMonster != null)
        {
            CurrentChooseId = IconChatViewModel.MasterMonster.Id;
            IsChosse1 = false;
            IconCurrentChosse = IconChatViewModel.MasterMonster.ThumbnailImageId;
        }
    }

    public bool CheckIsChooseIconChat(IconChatViewModel iconChatViewModel)
    {
        bool result = false;
        if (iconChatViewModel.IsLeaderItem)
        {
            result = CurrentChooseId == "-1";
        }
        else if (iconChatViewModel.MasterMonster != null)
        {
            result = iconChatViewModel.MasterMonster.Id == CurrentChooseId;
        }
        return result;
    }
    /// <summary>
    /// True on an id match while CurrentIconChat is non-empty, or for the leader item while
    /// CurrentIconChat is "-1". For example, with CurrentIconChat "-1", a leader item passed id "5"
    /// still returns true.
    /// </summary>
    public bool CheckIsCurrentIconChat(string id, bool isLeaderIcon)
    {
        var result = false;
        if (!string.IsNullOrEmpty(CurrentIconChat))
        {
            result = id == CurrentIconChat;
        }
        if (isLeaderIcon && CurrentIconChat == "-1")
        {
            result = true;
        }
        return result;
    }
    /// <summary>
    /// Selects the leader option without setting IsChosse1, and scrolls the list back to the top.
    /// </summary>
    public void OnClickLeader()
    {
        CurrentChooseId = "-1";
        scrollView.anchoredPosition = Vector2.zero;
    }

    public void OnClickOK()
    {
        // With nothing selected there is nothing to send, and re-choosing the saved icon just
        // closes the scene without an API call.
        if (string.IsNullOrEmpty(CurrentChooseId))
            return;
        if (CurrentChooseId == CurrentIconChat)
        {
            OnChangeComplete();
            return;
        }
        AppData.MasterMonster selectedMonster = null;
        // The leader choice sends "-1" as the icon id directly, without showing the loading
        // overlay.
        if (CurrentChooseId == "-1")
        {
            SF.Get<GuildService>().UpdateMemberInfo(userGuild.Id, null,
            CurrentChooseId, null, null, null, OnChangeComplete, OnErrChangeSetting);
            return;
        }
        else
        {
            // Any other id must resolve to a MasterMonster. If the lookup returns null, or no
            // guild was loaded, the click does nothing.
            selectedMonster = CRUDFactory.GetCRUDByModel<AppData.MasterMonster>().FindById(CurrentChooseId);
        }

        if (selectedMonster != null && userGuild != null)
        {
            SceneManager.Instance.ShowLoading(true, true);
            SF.Get<GuildService>().UpdateMemberInfo(userGuild.Id, null, selectedMonster.Id, null, null, null, OnChangeComplete, OnErrChangeSetting);
        }
    }

    /// <summary>
    /// Shared success path for both the unchanged case and a saved update: it hides loading and
    /// returns to the previous scene.
    /// </summary>
    private void OnChangeComplete()
    {
        SceneManager.Instance.HideLoading();
        SceneManager.Instance.SwitchBackState();
    }
    private void OnErrChangeSetting(int status, string meassge)
    {
        SceneManager.Instance.HideLoading();
        // Only status 1020 shows a dialog, which leads on to the non-guild scene. Other errors
        // just hide loading and keep this scene open.
        if (status == 1020)
        {
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_MEMBER_NOT_EXISTS_MESSAGE, OnClickMoveToNoneGuild);
        }
    }

    public void OnClickMoveToNoneGuild(params object[] args)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
    }
    #endregion
    #region Alpha
    private float _alPhaValue;
    public float AlPhaValue
    {
        get { return _alPhaValue; }
        set
        {
            _alPhaValue = value;
            NotifyProperty("AlPhaValue", value);
        }
    }

    /// <summary>
    /// One pulse fades in over 0.6 s, holds until 2 s after the start, and fades out over 0.6 s. It
    /// then waits 0.6 s and restarts itself, so each cycle lasts 2.6 s until stopped.
    /// </summary>
    private IEnumerator AlphaExpire()
    {
        LeanTween.value(gameObject, 0, 1, 0.6f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(2.0f);
        LeanTween.value(gameObject, 1, 0, 0.6f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.6f);
        // Restarting by string name keeps the loop stoppable through StopCoroutine("AlphaExpire").
        StartCoroutine("AlphaExpire");
    }
    private void UpdateValue(float val)
    {
        AlPhaValue = val;
    }

    /// <summary>
    /// Restarts the pulse from its beginning on every non-empty selection, and stops it when the
    /// selection is cleared.
    /// </summary>
    private void CheckTweenAlpha()
    {
        if (!string.IsNullOrEmpty(CurrentChooseId))
        {
            StopCoroutine("AlphaExpire");
            StartCoroutine("AlphaExpire");
        }
        else
        {
            StopCoroutine("AlphaExpire");
        }
        IsHaveChosse = !string.IsNullOrEmpty(CurrentChooseId);
    }
    #endregion

    #region override
    /// <summary>
    /// Stops the pulse when the scene hides, because AlphaExpire otherwise keeps restarting itself.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        // Clear the yield coroutine
        StopCoroutine("AlphaExpire");
    }
    #endregion
    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }
}
