/*
 * Shows a collection reward dialog with a title, a reward image, two shared description texts and
 * an optional badge. PassParams reads the title and reward image and decides whether the OK button
 * is locked and whether the badge shows. AfterShow starts the reward animation, fills the badge
 * and animation images from the collection config, and starts a 2.75-second timer that unlocks OK.
 * Once unlocked, OnClickOK closes the dialog with result 0.
 */
using System.Collections;
using System.Collections.Generic;
using AppData;
using UnityEngine;

/// <summary>
///clas description reward
/// </summary>
public class DescriptionRewardCollection
{
    /// <summary>
    /// mô tả 
    /// </summary>
    public static string Description1;

    /// <summary>
    /// Static texts shared by every dialog instance. PassParams copies both into the bound
    /// Description properties, so they must be set before the dialog is shown.
    /// </summary>
    public static string Description2;
}

public class DialogCollectionRewardViewModel : DialogContext
{
    #region Binding UIs

    private string _title;

    public string Title
    {
        get { return _title; }
        set
        {
            _title = value;
            NotifyProperty("Title", _title);
        }
    }

    private string _rewardImage;

    public string RewardImage
    {
        get { return _rewardImage; }
        set
        {
            _rewardImage = value;
            NotifyProperty("RewardImage", _rewardImage);
        }
    }

    private bool _showAnimation;

    public bool ShowAnimation
    {
        get { return _showAnimation; }
        set
        {
            _showAnimation = value;
            NotifyProperty("ShowAnimation", _showAnimation);
        }
    }

    private string _iconGetRewardImage;

    public string IconGetRewardImage
    {
        get { return _iconGetRewardImage; }
        set
        {
            _iconGetRewardImage = value;
            NotifyProperty("IconGetRewardImage", _iconGetRewardImage);
        }
    }

    /// <summary>
    /// play animation
    /// </summary>
    private bool isPlayAnimation;

    private string _imageDialogCollectionReward;

    public string ImageDialogCollectionReward
    {
        get { return _imageDialogCollectionReward; }
        set
        {
            // Notifies only when the value changes, unlike the other setters here, which notify on
            // every assignment.
            if (_imageDialogCollectionReward != value)
            {
                _imageDialogCollectionReward = value;
                NotifyProperty("ImageDialogCollectionReward", _imageDialogCollectionReward);
            }
        }
    }

    private string _imageRecevieReward;

    public string ImageRecevieReward
    {
        get { return _imageRecevieReward; }
        set
        {
            _imageRecevieReward = value;
            NotifyProperty("ImageRecevieReward", _imageRecevieReward);
        }
    }

    /// <summary>
    /// hiển thị badge nếu là myself
    /// </summary>
    private float _alphaBadge;


    /// <summary>
    /// Set at the end of PassParams: 1 when IsMyselft is true, 0 otherwise.
    /// </summary>
    public float AlphaBadge
    {
        get { return _alphaBadge; }
        set
        {
            _alphaBadge = value;
            NotifyProperty("AlphaBadge", _alphaBadge);
        }
    }

    //cờ check có phải là trường hợp myself ko

    public bool IsMyselft = false;

    private string _description1;

    public string Description1
    {
        get { return _description1; }
        set
        {
            _description1 = value;
            NotifyProperty("Description1", _description1);
        }
    }

    private string _description2;

    public string Description2
    {
        get { return _description2; }
        set
        {
            _description2 = value;
            NotifyProperty("Description2", _description2);
        }
    }

    #endregion

    /// <summary>
    /// pass param from show context
    /// </summary>
    /// <param name="args"></param>
    public override void PassParams(params object[] args)
    {
        // The flags and descriptions are reset first so values from an earlier show do not carry
        // over. When fewer than two args arrive, the title and image keep their old values.
        base.PassParams(args);
        IsMyselft = false;
        isPlayAnimation = false;
        Description1 = string.Empty;
        Description2 = string.Empty;
        if (args != null && args.Length >= 2)
        {
            Title = args[0].ToString();
            RewardImage = args[1].ToString();
            // Exactly two args lock OK until the animation timer ends. A third arg is read as the
            // IsMyselft bool and leaves OK unlocked from the start. Example: (title, image) locks
            // OK; (title, image, true) shows the badge with no lock.
            if (args.Length == 2)
            {
                isPlayAnimation = true;
            }

            if (args.Length >= 3)
            {
                IsMyselft = (bool)args[2];
            }
            Description1 = DescriptionRewardCollection.Description1;
            Description2 = DescriptionRewardCollection.Description2;
        }

        AlphaBadge = IsMyselft ? 1 : 0;
    }

    /// <summary>
    ///     Khi hiện xong thì chạy animation
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();
        ShowAnimation = true;
        var config = SF.Get<CollectionRewardService>().CollectionConfig;
        IconGetRewardImage = config.BadgeImageReceiveAnim;
        ImageDialogCollectionReward = config.BadgeCompleteRewardDetail;
        ImageRecevieReward = config.AnimationReceivedImageId;

        // The timer starts after the show completes, so with two args OK is ignored for 2.75
        // seconds from that point.
        StartCoroutine("WaitePlayAnimation");
    }

    /// <summary>
    /// khi hide context xong thì tắt animation
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        // Resetting to false lets the next AfterShow set it to true again and raise a change
        // notification.
        ShowAnimation = false;
    }

    /// <summary>
    /// đợi animation chạy xong
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitePlayAnimation()
    {
        yield return new WaitForSeconds(2.75f);
        isPlayAnimation = false;
    }

    /// <summary>
    /// Nhấn onclick ok
    /// </summary>
    public void OnClickOK()
    {
        // Clicks made while the lock is set are ignored, not queued.
        if (!isPlayAnimation)
        {
            DialogCallBack(0);
        }
    }
}
