using System.Collections.Generic;
using Foundation.Databinding.Model;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Foundation.Databinding.Components;

public class SceneGuildHistoryViewModel : SceneContext
{
    #region Properties
    public ScrollRect scrollRect;
    private bool _isReadyShow;
    #endregion

    public ObservableCollection<AppData.UserGuildHistory> ListGuildHistory = new ObservableCollection<AppData.UserGuildHistory>();

    #region original unity functions
    void Start()
    {
    }
    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }
    public override void AfterShow()
    {
        base.AfterShow();
        
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        _isReadyShow = false;
        if (SF.Get<GuildService>().IsInGuild())
        {
            StartCoroutine(GetData());
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.KICK_GUILD_MESSAGE, delegate(object[] arg)
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
            });
            _isReadyShow = true;
        }

    }

    IEnumerator GetData()
    {
        bool waite = true;
        bool done = false;
        while (!done)
        {
            waite = true;
            SceneManager.Instance.ShowLoading(true, true);
#if UNITY_EDITOR
            Debug.Log(" Call api get guildinfo!!!! ");
#endif
            SF.Get<GuildService>().GetGuildHistory(
                delegate(List<AppData.UserGuildHistory> historys)
                {
                    GetHistoryComplete(historys);
                    done = true;
                    waite = false;
                },
                delegate(int errorCode, string message)
                {
                    SceneManager.Instance.HideLoading();

                    if (!SF.Get<GuildService>().IsInGuild())
                    {
                        SceneManager.Instance.ShowMessageDialog(" ", GameDefine.KICK_GUILD_MESSAGE, delegate(object[] arg)
                        {
                            SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
                            waite = false;
                            done = true;
                        });
                        _isReadyShow = true;
                    }
                    else
                    {
                        SceneManager.Instance.ShowApiError((int)Error.CONNECTION,delegate(object[] args)
                        {
                            waite = false;
                        });
                    }

                });
            while (waite)
            {
                yield return null;
            }
        }
        SceneManager.Instance.HideLoading();
    }
    public override void AfterHide()
    {
        ListGuildHistory.Clear();
        base.AfterHide();
    }
    #endregion
    private void GetHistoryComplete(List<AppData.UserGuildHistory> historys)
    {
        ListGuildHistory.Clear();

        foreach (var item in historys)
        {
            ListGuildHistory.Add(item);
        }
        SceneManager.Instance.HideLoading();
        scrollRect.verticalNormalizedPosition = 1;
        _isReadyShow = true;
    }
    #region Define C#
    public override bool IsReadyShow
    {
        get { return _isReadyShow; }
    }
    #endregion

    void Update()
    {
    }
}
