
/*
 * Lets the player pick a guild mark from the master list. BeforeShow starts LoadData, which resets
 * scrolling, clears any choice and fills listMark with mark ids. Tapping an icon sets
 * CurrentChooseMark, whose setter drives IsHaveChosse and a looping alpha pulse. OK maps the
 * chosen MarkId back to its master Id and returns it as result 0, while No returns result 1.
 */
using UnityEngine;
using System.Collections;
using Foundation.Databinding.Model;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Linq;

using AppData;
using static CommonObj;

public class DialogGuildChosseMarkViewModel : DialogContext
{
    public RectTransform scrollView;

    private string _currentChooseMark;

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
    /// Set from PassParams only when exactly one argument is passed.
    /// </summary>
    public string currentGuildMark;

    private List<MasterGuildMark> guildMarks;

    public string CurrentChooseMark
    {
        get { return _currentChooseMark; }
        set 
        {
            _currentChooseMark = value;
            CheckTweenAlpha();
            NotifyProperty("CurrentChooseMark", _currentChooseMark);
        }
    }
    public ObservableCollection<string> listMark = new ObservableCollection<string> ();

    public override void BeforeShow()
    {
        base.BeforeShow();
        StartCoroutine("LoadData");
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null && args.Length == 1)
        {
            currentGuildMark = args[0].ToString();
        }
    }
    public IEnumerator LoadData()
    {
        scrollView.anchoredPosition = Vector2.zero;        
        yield return null;
        // Clearing the choice here stops any running pulse and disables OK through
        // CheckTweenAlpha.
        CurrentChooseMark = string.Empty;
        guildMarks = GetGuildMark();
        if (guildMarks != null && guildMarks.Count > 0)
        {
            // The list is rebuilt only when its size differs from the master list; equal counts
            // keep the existing entries.
            if ( listMark == null || listMark.Count != guildMarks.Count)
            {
                if ( listMark != null)
                {
                    listMark.Clear();
                }
                for(int i = 0; i < guildMarks.Count; i++)
                {
                    listMark.Add(guildMarks[i].MarkId);
                    // Waits one frame after each of the first 40 adds, then adds the rest in one
                    // frame; for 50 marks that is 40 frames followed by the remaining 10 at once.
                    if( i < 40)
                    {
                        yield return null;
                    }
                }
            }
        }
    }

    public void OnClickOK()
    {
        if (!IsHaveChosse)
        {
            return;
        }
        string strMarkId = CurrentChooseMark;
        if (!string.IsNullOrEmpty(CurrentChooseMark))
        {
            // The loop does not stop at a match, so the last entry with this MarkId supplies the
            // Id; with no match the MarkId itself is returned.
            for (int i = 0; i < guildMarks.Count; i++)
            {
                if (guildMarks[i].MarkId == CurrentChooseMark)
                {
                    strMarkId = guildMarks[i].Id;
                }
            }
        }
        DialogCallBack(0, strMarkId);
    }

    public void OnClickNo()
    {
        DialogCallBack(1);
    }

    public bool IsCurrentChosse(string icon)
    {
        return icon == CurrentChooseMark;
    }

    /// <summary>
    /// The guild's current mark cannot be chosen again; tapping it leaves the selection unchanged.
    /// </summary>
    public void OnClickIconMark(IconMarkViewModel IconMarkViewModel)
    {
        if (IconMarkViewModel.IsCurrentGuldMark)
        {
            return;
        }
        CurrentChooseMark = IconMarkViewModel.MarkIcon;
    }

    private List<MasterGuildMark> GetGuildMark()
    {
        return SF.Get<GuildService>().GetListGuildMark();
    }

    private string GetGuildMarkDefault()
    {
        string DefaultGuildMarkId = string.Empty;
        GuildConfig config = SF.Get<MasterAppSettingService>().GetConfig<GuildConfig>();
        if (config != null)
        {
            DefaultGuildMarkId = config.DefaultGuildMarkId;
        }
        return DefaultGuildMarkId;
    }

    private float _alPhaValue;
    public float AlPhaValue
    {
        get
        {
            return _alPhaValue;
        }
        set
        {
            _alPhaValue = value;
            NotifyProperty("AlPhaValue", value);
        }
    }

    /// <summary>
    /// One pulse cycle lasts 2.6 seconds: a 0.6 second fade in, full alpha until 2 seconds after
    /// the start, a 0.6 second fade out, then the coroutine restarts itself by name so
    /// StopCoroutine with that name can end the loop.
    /// </summary>
    private IEnumerator AlphaExpire()
    {
        LeanTween.value(gameObject, 0f, 1f, 0.6f).setOnUpdate((val)=>
        {
            UpdateValue(val);
        });
        yield return new WaitForSeconds(2f);
        LeanTween.value(gameObject, 1f, 0f, 0.6f).setOnUpdate((val) =>
        {
            UpdateValue(val);
        });
        yield return new WaitForSeconds(0.6f);
        StartCoroutine("AlphaExpire");
    }

    private void UpdateValue(float val)
    {
        AlPhaValue = val;
    }

    /// <summary>
    /// Restarting on every non-empty choice makes each new pick begin its pulse from zero.
    /// </summary>
    private void CheckTweenAlpha()
    {
        if (!string.IsNullOrEmpty(CurrentChooseMark))
        {
            StopCoroutine("AlphaExpire");
            StartCoroutine("AlphaExpire");
        }
        else
        {
            StopCoroutine("AlphaExpire");
        }
        IsHaveChosse = !string.IsNullOrEmpty(CurrentChooseMark);
    }

    public override void AfterHide()
    {
        base.AfterHide();
        StopCoroutine("AlphaExpire");
    }
}
