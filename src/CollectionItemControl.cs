/*
 * Fills one tile of a series grid from a UserCollectionReward and cycles a small set of badge
 * objects on it. Setting DataInstance sends null to LoadNoneData and any other value to
 * UpdateData. Both start with Reset, which hides the icons, clears the sprites and empties
 * BlinkList, so nothing from the previous data stays on screen. Frame, background and progress
 * sprites come from MainController._cacheLoadResource, keyed by ids in collectionConfig, while the
 * item and reward icons load asynchronously through TextureManager. UpdateData lists at most one
 * badge per call; OnUpdateBlinkStatus then shows it, or rotates through them if several are
 * listed, and OnBlinkShow and OnBlinkHide fire animator triggers on the visible badge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AppData;
using UnityEngine.EventSystems;
using Foundation.Databinding.Components;
using TMPro;


public class CollectionItemControl: ModuleContext, IBinding
{
  private bool _isNoneCollection;
  /// <summary>
  /// Supplies the sprite cache, the IsMyself flag and the view state passed on click. It must be
  /// assigned before any data is set, because LoadNoneData and UpdateData index its cache directly.
  /// </summary>
  public SceneSeriesList MainController;
  public Image NoneCollectionFrame;
  public Image NoneCollectionFrame2;
  public Image CollectionFrame;
  public Image CollectionBG;
  public Image ItemIcon;
  public Image RewardIcon;
  public Image BadgeProgress;
  public Image LimitTypeBadge;
  public GameObject OverLimitType;
  public TextMeshProUGUI Progress;
  public GameObject OverLimitTypeBadge;
  public GameObject LimitBadge;
  public GameObject NewBadge;
  public GameObject CompleteBadge;
  public Animator OverLimitAnimator;
  public Animator NewAnimator;
  public Animator LimitAnimator;
  public Animator CompleteAnimator;
  public Animator RewardIconAnimator;
  
  private string _overLimitNumber = string.Empty;
  /// <summary>
  /// Looked up through SF on every access. collectionConfig below is instead captured once, when
  /// the instance is constructed.
  /// </summary>
  private CollectionRewardService collectionService => SF.Get<CollectionRewardService>();
  /// <summary>
  /// Badges that may blink for the current data. Reset replaces it with a new list, so any
  /// reference to the old list kept elsewhere stops tracking this tile after each data change.
  /// </summary>
  public List<GameObject> BlinkList = new List<GameObject>();
    
  private AppData.MasterCollectionConfig collectionConfig = SF.Get<CollectionRewardService>().CollectionConfig;

  /// <summary>
  /// The setter raises the binding notification on every assignment, even when the value does not
  /// change.
  /// </summary>
  public bool IsNoneCollection
  {
    get => _isNoneCollection; set  {
      _isNoneCollection = value;
      NotifyProperty("IsNoneCollection", value);
    }
  }

  public string OverLimitNumber
  {
    get => _overLimitNumber;
    set
    {
      _overLimitNumber = value;
      NotifyProperty("OverLimitNumber", value);
    }
  }


  private object _data;

  /// <summary>
  /// _showColor and _hideColor differ only in alpha, so hiding an image this way keeps it in the
  /// layout while making it invisible.
  /// </summary>
  private Color _showColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
  private Color _hideColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
  private UserCollectionReward _dataCollectionReward;
  
  /// <summary>
  /// Compared with 0.5 in UpdateData, so 0.5 itself still selects the bronze set.
  /// </summary>
  private float _percentProgress;


  /// <summary>
  /// True after UpdateData when BlinkList has at least one entry. It gates the animator triggers,
  /// and in OnUpdateBlinkStatus it chooses between cycling badges and activating all of them.
  /// </summary>
  private bool _isBadgeBlink = false;

  /// <summary>
  /// Name of the badge last shown by OnUpdateBlinkStatus. OnBlinkShow fires SHOW only on an
  /// animator whose GameObject has exactly this name, so an animator and its BlinkList badge must
  /// share a name for the trigger to reach it.
  /// </summary>
  private string currentBlink = string.Empty;
  /// <summary>
  /// Next BlinkList position to show when cycling. Reset sets it back to 0 along with the new list,
  /// which keeps it in range.
  /// </summary>
  private int BadgeIndex = 0;
  public object DataInstance
  {
    get
    {
      return _data;
    }
    set
    {
      // The non-null branch casts with as, so UpdateData expects a UserCollectionReward here.
      if(value == null)
      {
        _data = null;
        LoadNoneData();
        return;
      }
      _data = value;
      UpdateData(_data as AppData.UserCollectionReward);
    }
  }


  /// <summary>
  /// Empty slot: after Reset, IsNoneCollection lets bindings switch the layout, and only the none
  /// frame sprite is loaded.
  /// </summary>
  public void LoadNoneData()
  {
    Reset();
    IsNoneCollection = true;
    OnSpriteLoaded(NoneCollectionFrame, MainController._cacheLoadResource[collectionConfig.NoneFrameId]);
  }
  public void UpdateData(AppData.UserCollectionReward data)
  {
    Reset();
    // Stored before the MasterCollectionReward check. If that check returns early, the tile stays
    // blank from Reset but OnThisItemClick still navigates with this data.
    _dataCollectionReward = data;
    AppData.MasterCollectionReward masterCollectionReward = data.MasterCollectionReward;
    if (masterCollectionReward == null)
    {
      return;
    }

    _percentProgress = data.PercentProgress;

    // For LIMIT series, an over-limit collection shows the OverLimitType object with a "+" text
    // built from its setting. Otherwise the limit badge image is made visible again (Reset hid it)
    // and given its cached sprite.
    if (data.MasterCollectionReward.SeriesType == CollectionSeriesTypeEnum.LIMIT)
    {
      if(collectionService.IsOverLimitTypeCollection(data.MasterCollectionReward))
      {
        OverLimitNumber = string.Format(GameDefine.FORMAT_SPACE_CHAR_OVER_LIMIT_NUMBER,
          "+",
          data.MasterCollectionReward.GetOverLimitSetting);
        OverLimitType.SetActive(true);
      }
      else
      {
        OverLimitNumber = string.Empty;
        LimitTypeBadge.color = _showColor;
        OnSpriteLoaded(LimitTypeBadge, MainController._cacheLoadResource[collectionConfig.LimitBadgeId]);
      }
     
    }
    
    // The sprite is applied in the callback. OnSpriteLoaded also sets the color to white, which
    // undoes the transparent color Reset gave ItemIcon.
    TextureManager.Instance.LoadResourceToSprite(masterCollectionReward.SeriesIcon,
      (Sprite sprite) =>
      {
        OnSpriteLoaded(ItemIcon, sprite);
      });
    // The second none frame is loaded for filled tiles too, not only for empty ones.
    OnSpriteLoaded(NoneCollectionFrame2, MainController._cacheLoadResource[collectionConfig.NoneFrameId]);
    // Only an uncollected series is tiered by progress: 0.5 or below gets bronze and above that gets
    // silver. Anything else gets the gold frame.
    if(data.SeriesCollectedResult == CollectedTypeEnum.NONE)
    {
      if(_percentProgress <= 0.5f)
      {
        OnSpriteLoaded(CollectionFrame, MainController._cacheLoadResource[collectionConfig.BronzeFrameId]);
        OnSpriteLoaded(CollectionBG, MainController._cacheLoadResource[collectionConfig.BronzeBgImageId]);
        OnSpriteLoaded(BadgeProgress, MainController._cacheLoadResource[collectionConfig.BronzeProgressImageId]);

      }
      else
      {
        OnSpriteLoaded(CollectionFrame, MainController._cacheLoadResource[collectionConfig.SilverFrameId]);
        OnSpriteLoaded(CollectionBG,  MainController._cacheLoadResource[collectionConfig.SilverBgImageId]);
        OnSpriteLoaded(BadgeProgress,  MainController._cacheLoadResource[collectionConfig.SilverProgressImageId]);
      }
    }
    else
    {
      OnSpriteLoaded(CollectionFrame, MainController._cacheLoadResource[collectionConfig.GoldFrameId]);
      OnSpriteLoaded(CollectionBG, MainController._cacheLoadResource[collectionConfig.GoldBgImageId]);
      // This branch only runs when the result is not NONE, so a normal completion gets its own
      // progress image and any other result gets the full-complete one.
      if (data.SeriesCollectedResult == CollectedTypeEnum.NORMAL_COMPLETE)
      {
        OnSpriteLoaded(BadgeProgress, MainController._cacheLoadResource[collectionConfig.NormalCompleteProgressImageId]);
  
      }else {
        OnSpriteLoaded(BadgeProgress, MainController._cacheLoadResource[collectionConfig.FullCompleteProgressImageId]);
      }
    }

    // The reward icon appears only on the player's own view with an unreceived reward. Reset
    // disables the animator on every call, so here it is re-enabled only when AnimCollectedResult
    // is not NONE.
    if (MainController.IsMyself && data.IsNotReceivedReward())
    {
      RewardIcon.color = _showColor;
      TextureManager.Instance.LoadResourceToSprite(masterCollectionReward.RewardIcon,
        (Sprite sprite) =>
        {
          OnSpriteLoaded(RewardIcon, sprite);
        });
      if(data.AnimCollectedResult != AnimCollectedResultEnum.NONE)
      {
        RewardIconAnimator.enabled = true;
      }
    }

    // Only a normal completion gets "progress of family count" text; every other result keeps the
    // empty text set by Reset.
    if(data.SeriesCollectedResult == CollectedTypeEnum.NORMAL_COMPLETE)
    {
      Progress.text = string.Format(GameDefine.PROGRESS_FORMAT, data.Progress, data.MasterCollectionReward.ListFamily.Count);
    }


    // Badge priority on the player's own view is complete, then limit, then new. The else-if chain
    // lists at most one of them, and for a limit badge the over-limit check picks which object is
    // listed.
    if (MainController.IsMyself)
    {
      if (data.IsShowBadgeComplete())
      {
        BlinkList.Add(CompleteBadge);
      }
      else if (data.IsShowBadgeLimitMonster())
      {
        if(collectionService.IsOverLimitTypeCollection(data.MasterCollectionReward))
        {
          BlinkList.Add(OverLimitTypeBadge);
        }
        else
        {
          BlinkList.Add(LimitBadge);
        }
       
      }
      else if (data.IsShowBadgeNewMonster())
      {
        BlinkList.Add(NewBadge);
      }
    }
    _isBadgeBlink = BlinkList.Count >= 1;
  }

  /// <summary>
  /// Hides images by alpha and badges by deactivation, and clears every sprite the tile can set. It
  /// does not clear _dataCollectionReward.
  /// </summary>
  private void Reset()
  {
    RewardIconAnimator.enabled = false;
    Progress.text = string.Empty;
    IsNoneCollection = false;
    _isBadgeBlink= false;
    BadgeIndex = 0;
    BlinkList = new List<GameObject>();
    OverLimitNumber = string.Empty;
    ItemIcon.color = _hideColor;
    RewardIcon.color = _hideColor;
    LimitTypeBadge.color = _hideColor;
    OverLimitType.SetActive(false);
    CompleteBadge.SetActive(false);
    LimitBadge.SetActive(false);
    NewBadge.SetActive(false);
    OverLimitTypeBadge.SetActive(false);
    ItemIcon.sprite = null;
    RewardIcon.sprite = null;
    CollectionFrame.sprite = null;
    CollectionBG.sprite = null;
    
    ItemIcon.sprite = null;
    RewardIcon.sprite = null;
    BadgeProgress.sprite = null;
    LimitTypeBadge.sprite = null;
    NoneCollectionFrame.sprite = null;
    NoneCollectionFrame2.sprite = null;
  }
  
  
  
  
  /// <summary>
  /// A null target is ignored. Unless isHide is set, the image turns opaque white whatever its
  /// previous color, so for example a RewardIcon at _hideColor becomes visible. It also starts a
  /// 0.01-second LeanTween value tween on this GameObject, from the original color at alpha 0 to
  /// the original color.
  /// </summary>
  private void OnSpriteLoaded(Image target, Sprite sprite, bool isHide = false)
  {
    if (target != null)
    {
      var originalColor = target.color;
      target.sprite = sprite;
			
      if (!isHide)
      {
        target.color = Color.white;
        LeanTween.value(gameObject, new Color(originalColor.r, originalColor.g, originalColor.b, 0f), originalColor, 0.01f);
      }
      else
      {
        target.color = _hideColor;
      }
    }
  }


  public void OnThisItemClick()
  {
    // Null until UpdateData has run once, so clicks do nothing before that. The detail scene
    // receives the data, IsMyself, the sort setting, the viewed user id and the current scroll
    // position.
    if(_dataCollectionReward != null)
    {
      SceneManager.Instance.SwitchState(global::ContextEnum.SCENE_COLLECTION_SCREEN_DETAIL,
        _dataCollectionReward, MainController.IsMyself, MainController.SortCollectionSumary, MainController.ViewUserId, MainController.scrollRect.verticalNormalizedPosition);
    }
  }

  public void OnBlinkHide()
  {
    // Unlike OnBlinkShow, HIDE goes to every badge animator that is active in the hierarchy, with
    // no name filter.
    if (_isBadgeBlink)
    {
      if (NewAnimator != null && NewAnimator.gameObject.activeInHierarchy)
      {
        NewAnimator.SetTrigger("HIDE");
      }

      if (LimitAnimator != null && LimitAnimator.gameObject.activeInHierarchy)
      {
        LimitAnimator.SetTrigger("HIDE");
      }

      if (CompleteAnimator != null && CompleteAnimator.gameObject.activeInHierarchy)
      {
        CompleteAnimator.SetTrigger("HIDE");
      }

      if (OverLimitAnimator != null && OverLimitAnimator.gameObject.activeInHierarchy)
      {
        OverLimitAnimator.SetTrigger("HIDE");
      }
    }
  }

  public void OnBlinkShow()
  {
    // SHOW reaches only the animator whose object name matches currentBlink, so with several
    // badges only the one just activated plays.
    if (_isBadgeBlink)
    {
      if (NewAnimator != null && NewAnimator.gameObject.activeInHierarchy &&
          NewAnimator.gameObject.name.Equals(currentBlink))
      {
        NewAnimator.SetTrigger("SHOW");
      }

      if (LimitAnimator != null && LimitAnimator.gameObject.activeInHierarchy &&
          LimitAnimator.gameObject.name.Equals(currentBlink))
      {
        LimitAnimator.SetTrigger("SHOW");
      }

      if (CompleteAnimator != null && CompleteAnimator.gameObject.activeInHierarchy &&
          CompleteAnimator.gameObject.name.Equals(currentBlink))
      {
        CompleteAnimator.SetTrigger("SHOW");
      }

      if (OverLimitAnimator != null && OverLimitAnimator.gameObject.activeInHierarchy &&
          OverLimitAnimator.gameObject.name.Equals(currentBlink))
      {
        OverLimitAnimator.SetTrigger("SHOW");
      }
    }
  }

  /// <summary>
  /// With two badges: the first call hides both, shows entry 0 and moves BadgeIndex to 1; the
  /// second call shows entry 1 and wraps BadgeIndex back to 0. With one badge, that badge is
  /// activated on every call.
  /// </summary>
  public void OnUpdateBlinkStatus(int index = 0)
  {

    if (BlinkList != null)
    {
      if (_isBadgeBlink)
      {
        if (BlinkList.Count > 1)
        {
          
          // Every listed badge is deactivated first, so only the one at BadgeIndex ends up
          // visible.
          foreach (GameObject item in BlinkList)
          {
            if (item.activeSelf)
            {
              item.SetActive(false);
            }
          }
          currentBlink = BlinkList[BadgeIndex].name;
          if (!BlinkList[BadgeIndex].activeSelf)
          {
            BlinkList[BadgeIndex].SetActive(true);
          }

          BadgeIndex++;
          if (BadgeIndex > BlinkList.Count - 1)
          {
            BadgeIndex = 0;

          }
        }
        else if (BlinkList.Count == 1)
        {
          BlinkList[0].SetActive(true);
          currentBlink = BlinkList[0].name;
        }
      }
      else {
        
        // When not blinking, every listed badge is activated at once; after UpdateData this list
        // is empty.
        for (int i = 0; i < BlinkList.Count; i++)
        {
          BlinkList[i].SetActive(true);
        }
      }

    }
  }
  
}
