/*
 * Shows one monster family slot on the collection detail screen: the monster currently displayed,
 * whether it is collected, the star and ownership markers, the attribute icon and over-limit
 * numbers. UpdateData stores the family and reward, works out the zoom-out target from the slot
 * index, and passes the family's default monster to UpdateMonster, which sets the bound properties
 * that drive the view. A click cycles to the next monster of the family in a coroutine guarded by
 * MainController.isClickChangeIndex, so further clicks on any control sharing that controller are
 * ignored until it finishes. ZoomOutMonster, ZoonInMonster and DefaultMonster move and scale the
 * Monster object and raise or restore its sorting order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using AppData;
using Foundation.Databinding.Components;
using TMPro;

public class CollectionScreenItemControl : ModuleContext
{
  private string _animtionID;

  private string _monsterImage;

  private bool _isShowAnimation;

  private bool _isShowShadow;

  private string _limit;

  private bool _isHaveData;

  private bool _isNew;

  private bool _isShowLimit;
  private bool _isNewForLimit;

  /// <summary>
  /// Reparented under the star of the displayed monster by CheckForcus.
  /// </summary>
  public GameObject Forcus;
  /// <summary>
  /// listStar holds one marker per family position; entries beyond the family size are hidden.
  /// listHaveMonster is indexed by the same positions and needs at least as many entries as the
  /// family has monsters.
  /// </summary>
  public List<GameObject> listStar; 
  public List<GameObject> listHaveMonster;
  /// <summary>
  /// Set from the reward's series type in UpdateData; it selects the limit branch in UpdateMonster.
  /// </summary>
  private bool IsLimitType;
    
  public MasterMonster MasterMonster;
  public UserCollectionFamily UserCollectionFamily;
  public UserCollectionReward UserCollectionReward;
  /// <summary>
  /// Position of the displayed monster in ListMonsterInFamily, taken with IndexOf. The click
  /// coroutine advances it.
  /// </summary>
  public int monsterIndex;

  /// <summary>
  /// Ids of this family's collected monsters, checked with Contains for the shadow, animation and
  /// ownership markers.
  /// </summary>
  private List<string> listCollected;

  public SceneCollectionScreenDetail MainController;
  
  public GameObject Monster;
  /// <summary>
  /// Target local position for ZoomOutMonster, computed by CheckZoomOut.
  /// </summary>
  private Vector3 posZoomOut;

  public MeshRenderer MonsterMeshRenderer;
  public Canvas CanvasMonster;

  public CylefenNumText LimitText;
  public GridLayoutGroup StarGridLayoutGroup;

  public GameObject SkeletonMonster;
  public GameObject ImageMonster;

  public SkeletonBinder SkeletonBinder;

  public Color ShadowColor;

  public Image ImageUIMonster;

  public Image Attribute;
  public Sprite Light;
  public Sprite Fire;
  public Sprite Water;
  public Sprite Dark;
  public Sprite Tree;

  /// <summary>
  /// Set by IsShowShadow: exactly one of the two alphas is 1 and the other is 0.
  /// </summary>
  private float _alphaNorman;
  private float _alphaShadow;

  private string _attributeShadowImage;

  public string AnimtionID
  {
    get
    {
      return _animtionID;
    }

    set
    {
      _animtionID = value;
      NotifyProperty("AnimtionID", _animtionID);
    }
  }

  /// <summary>
  /// Assigning the value already held raises no notification. OnClickChangeIndexAction sets this to
  /// empty first, so the next UpdateMonster assignment always counts as a change.
  /// </summary>
  public string MonsterImage
  {
    get
    {
      return _monsterImage;
    }

    set
    {
      if (_monsterImage == value)
      {
        return;
      }
      _monsterImage = value;
      NotifyProperty("MonsterImage", _monsterImage);
    }
  }

  public bool IsShowAnimation
  {
    get
    {
      return _isShowAnimation;
    }

    set
    {
      _isShowAnimation = value;
      NotifyProperty("IsShowAnimation", _isShowAnimation);
    }
  }

  public bool IsShowShadow
  {
    get
    {
      return _isShowShadow;
    }

    // True tints ImageUIMonster with ShadowColor and gives the shadow alpha 1 and the normal alpha
    // 0. False restores white and swaps the alphas back.
    set
    {
      _isShowShadow = value;
      if (value)
      {
        ImageUIMonster.color = ShadowColor;
        AlphaShadow = 1;
        AlphaNorman = 0;
      }else
      {
        ImageUIMonster.color = Color.white;
        AlphaShadow = 0;
        AlphaNorman = 1;
      }
      
      
      NotifyProperty("IsShowShadow", _isShowShadow);
    }
  }

  public string Limit
  {
    get
    {
      return _limit;
    }

    // Writes LimitText directly as well as notifying bindings.
    set
    {
      _limit = value;
      LimitText.Text = value;
      NotifyProperty("Limit", _limit);
    }
  }

  public bool IsHaveData
  {
    get
    {
      return _isHaveData;
    }

    set
    {
      _isHaveData = value;
      NotifyProperty("IsHaveData", _isHaveData);
        
    }
  }

  public bool IsNew
  {
    get
    {
      return _isNew;
    }

    set
    {
      _isNew = value; 
      NotifyProperty("IsNew", _isNew);
    }

  }

  public bool IsNewForLimit
  {
    get
    {
      return _isNewForLimit;
    }

    set
    {
      _isNewForLimit = value;
      NotifyProperty("IsNewForLimit", _isNewForLimit);
    }
  }

  public bool IsShowLimit
  {
    get
    {
      return _isShowLimit;
    }

    set
    {
      _isShowLimit = value; 
      NotifyProperty("IsShowLimit", _isShowLimit);
    }
  }

  public string AttributeShadowImage
  {
    get
    {
      return _attributeShadowImage;
    }

    set
    {
      if (_attributeShadowImage == value)
      {
        return;
      }
      _attributeShadowImage = value;
      NotifyProperty("AttributeShadowImage", _attributeShadowImage);
    }
  }

  /// <summary>
  /// Index is 1-based, since UpdateData passes index + 1. Index % 3 picks x: 1 gives 200, 2 gives
  /// 0, 0 gives -200. Indices 1-3 get y -420, 4-6 get y -160, and 7 and above get y 100. Examples:
  /// Index 5 gives (0, -160); Index 9 gives (-200, 100).
  /// </summary>
  private void CheckZoomOut(int Index)
  {
    int x = 0;
    int y = 0;
    switch (Index % 3)
    {
      case 1:
        x = 200;
        break;
      case 2:
        x = 0;
        break;
      case 0:
        x = -200;
        break;
    }

    if (Index < 4)
    {
      y = -420;
    }
    else if (Index < 7)
    {
      y = -160;
    }else
    {
      y = 100;
    }
    posZoomOut = new Vector3(x, y, 0);
  }

  public void UpdateData(AppData.UserCollectionFamily _userCollectionFamily, AppData.UserCollectionReward _userCollectionReward, int index)
  {
    // Restores the normal sorting order and clears the shared click lock, so a slot rebound during
    // a zoom or a monster change starts from a neutral state.
    MonsterMeshRenderer.sortingOrder = 1;
    CanvasMonster.sortingOrder = 1;
    CheckZoomOut(index + 1);
    MainController.isClickChangeIndex = false;
    MasterMonster = null;
    UserCollectionFamily = _userCollectionFamily;
    // With a null family, only IsHaveData becomes false. The reward and collected list keep their
    // earlier values and UpdateMonster is not called.
    if (UserCollectionFamily != null)
    {
      UserCollectionReward = _userCollectionReward;
      // Requires a non-null reward and MasterCollectionReward whenever the family is non-null.
      IsLimitType = UserCollectionReward.MasterCollectionReward.SeriesType == CollectionSeriesTypeEnum.LIMIT;
      listCollected = UserCollectionFamily.ListMonsterCollected;
      UpdateMonster(_userCollectionFamily.MonsterDefault(_userCollectionReward));
    }
    IsHaveData = (UserCollectionFamily != null);

  }

  /// <summary>
  /// A null monster clears the animation and image, but the layout and limit-number steps below
  /// still run with the Limit and IsShowLimit values already held.
  /// </summary>
  public void UpdateMonster(AppData.MasterMonster masterMonster)
  {
   
    MasterMonster = masterMonster;
    if(MasterMonster != null)
    {
      // The shadow marks an uncollected monster. The animation plays only when the whole series is
      // FULL_COMPLETE and this monster is collected.
      IsShowShadow =  !listCollected.Contains(MasterMonster.Id);
      IsShowAnimation = UserCollectionReward.SeriesCollectedResult == CollectedTypeEnum.FULL_COMPLETE && listCollected.Contains(MasterMonster.Id);
     

      if (IsLimitType)
      {
        int limitValue = 0;

        // To check limit type complete
        if (SF.Get<CollectionRewardService>().IsClearOverLimitType(UserCollectionReward.MasterCollectionReward, UserCollectionFamily))
        {
          limitValue = UserCollectionReward.MasterCollectionReward.OverLimitCondition;
        }

        else
        {
          limitValue = UserCollectionFamily.GetHighestOverLimitMonster();
        }
        // check monster overlimit of master family
        if (UserCollectionReward.MasterCollectionReward != null
            && UserCollectionReward.MasterCollectionReward.OverLimitCondition > 0
            && UserCollectionReward.MasterCollectionReward.OverLimitCondition < 99)
        {
          IsShowLimit = limitValue == UserCollectionReward.MasterCollectionReward.OverLimitCondition;
        }
        else 
        {
          IsShowLimit = limitValue == 99;
        }
        
        Limit = IsShowLimit ? string.Empty : "+" + limitValue.ToString();
        // Family ids come from MainController.LstLimitFamily.
        IsNewForLimit = MainController.LstLimitFamily.Contains(MasterMonster.FamiyId);

      }
      else
      {
        IsShowLimit = false; 
        Limit = string.Empty;
        IsNewForLimit = false;
      }

      // Excluding IsNewForLimit means at most one of the two "new" flags is set.
      IsNew =  MainController.LstNewMonster.Contains(MasterMonster.Id) && !IsNewForLimit;

      // Example: a family of 3 with 5 star objects shows the first three stars.
      for (int i = 0; i < listStar.Count; i++)
      {
        listStar[i].SetActive(i < UserCollectionFamily.ListMonsterInFamily.Count);
      }
      for (int i = 0; i < UserCollectionFamily.ListMonsterInFamily.Count; i++)
      {
        listHaveMonster[i].SetActive(listCollected.Contains(UserCollectionFamily.ListMonsterInFamily[i]));
      }
      // The focus marker follows the displayed monster's star.
      monsterIndex = UserCollectionFamily.ListMonsterInFamily.IndexOf(MasterMonster.Id);
      CheckForcus(monsterIndex);
      AnimtionID = MasterMonster.AnimationId;
      MonsterImage = MasterMonster.LargeImageId;
      UpdateAttributeType(MasterMonster.AttributeType);
    }
    else
    {
      AnimtionID = string.Empty;
      MonsterImage = string.Empty;
    }

    // With no limit text and no reached limit, the star row is centered at x 0. Otherwise it is
    // right-aligned and shifted to x -30.4.
    if(string.IsNullOrEmpty(Limit) && !IsShowLimit)
    {
      StarGridLayoutGroup.childAlignment = TextAnchor.MiddleCenter;
      StarGridLayoutGroup.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -68.81f, 0);
    }else
    {
      StarGridLayoutGroup.childAlignment = TextAnchor.MiddleRight;
      StarGridLayoutGroup.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-30.4f, -68.81f, 0);
    }

    // For an in-range condition, a reached limit (as in the condition 5 example) turns IsShowLimit
    // back to false and shows "+5" through LimitHaveNum instead. A condition of 0 or 99 and above
    // leaves IsShowLimit as set and the number empty.
    if(IsShowLimit 
       && UserCollectionReward != null
       && UserCollectionReward.MasterCollectionReward != null
       && UserCollectionReward.MasterCollectionReward.OverLimitCondition > 0
       && UserCollectionReward.MasterCollectionReward.OverLimitCondition < 99)
    {
      IsShowLimit = false;
      var overLimitValue = "+" + UserCollectionReward.MasterCollectionReward.OverLimitCondition.ToString();
      UpdateHaveNum(overLimitValue);
    }
    else
    {
      UpdateHaveNum(string.Empty);
    }

    // When IsNewForLimit is false, neither LimitNormal nor LimitHaveNumNew is touched, so they
    // keep their previous state.
    if(
      IsNewForLimit  
         && UserCollectionReward != null
         && UserCollectionReward.MasterCollectionReward != null
         && UserCollectionReward.MasterCollectionReward.OverLimitCondition > 0
         && UserCollectionReward.MasterCollectionReward.OverLimitCondition < 99)
    {
      LimitNormal.SetActive(false);
      var overLimitValue = string.Format(GameDefine.FORMAT_SPACE_CHAR_OVER_LIMIT_NUMBER, "+", UserCollectionReward.MasterCollectionReward.OverLimitCondition.ToString());
      UpdateHaveNumNew(overLimitValue);
    }else if(IsNewForLimit)
    {
      LimitNormal.SetActive(true);
      UpdateHaveNumNew(string.Empty);
    }
  }

  /// <summary>
  /// The first switch picks the icon sprite and the second picks the image id from the config,
  /// which is read on every call. Unlisted values fall back to the light sprite and the light image
  /// id in both switches.
  /// </summary>
  public void UpdateAttributeType(AttributeTypeEnum AttributeTypeEnum)
  {
    switch (AttributeTypeEnum)
    {
      case AttributeTypeEnum.FIRE:
        Attribute.sprite = Fire;
        break;
      case AttributeTypeEnum.WATER:
        Attribute.sprite = Water;
        break;
      case AttributeTypeEnum.TREE:
        Attribute.sprite = Tree;
        break;
      case AttributeTypeEnum.DARK:
        Attribute.sprite = Dark;
        break;
      case AttributeTypeEnum.LIGHT:
        Attribute.sprite = Light;
        break;
      default:
        Attribute.sprite = Light;
        break;
    }
    AppData.MasterCollectionConfig collectionConfig = SF.Get<CollectionRewardService>().CollectionConfig;
    switch (AttributeTypeEnum)
    {
      case AttributeTypeEnum.FIRE:
        AttributeShadowImage = collectionConfig.AttributeFireImageId;
        break;
      case AttributeTypeEnum.WATER:
        AttributeShadowImage = collectionConfig.AttributeWaterImageId;
        break;
      case AttributeTypeEnum.TREE:
        AttributeShadowImage = collectionConfig.AttributeTreeImageId;
        break;
      case AttributeTypeEnum.DARK:
        AttributeShadowImage = collectionConfig.AttributeDarkImageId;
        break;
      case AttributeTypeEnum.LIGHT:
        AttributeShadowImage = collectionConfig.AttributeLightImageId;
        break;
      default:
        AttributeShadowImage = collectionConfig.AttributeLightImageId;
        break;
    }
  }

  /// <summary>
  /// worldPositionStays is false, so the marker keeps its local offsets under the new star.
  /// SetAsLastSibling makes it the star's last child. index must be a valid listStar position.
  /// </summary>
  public void CheckForcus(int index)
  {
    Forcus.transform.SetParent(listStar[index].transform, false);
    Forcus.transform.SetAsLastSibling();
  }

  /// <summary>
  /// The flag is set before the coroutine starts, so a second click in the same frame returns
  /// early. The coroutine is started by name, so the string must match the method name.
  /// </summary>
  public void OnClickChangeIndex()
  {
    if(MainController.isClickChangeIndex)
    {
      return;
    }

    MainController.isClickChangeIndex = true;

    StartCoroutine("OnClickChangeIndexAction");
  }

  IEnumerator OnClickChangeIndexAction()
  {
    // Example: a family of 3 with monsterIndex 2 wraps to 0. The skeleton and image caches are
    // cleared for the outgoing monster while MasterMonster still refers to it, before
    // UpdateMonster replaces it.
    if (MasterMonster != null && UserCollectionFamily.ListMonsterInFamily.Count > 1)
    {
      AnimtionID = string.Empty;
      MonsterImage = string.Empty;
      yield return new WaitForSeconds(0.25f);

      monsterIndex = (monsterIndex < UserCollectionFamily.ListMonsterInFamily.Count-1)?(monsterIndex+1):0;
      AssetBundleManager.Instance.clearSkeletonGacha(MasterMonster.AnimationId);
      yield return null;
      TextureTipManager.Instance.ClearCacheById(MasterMonster.LargeImageId);
      yield return null;
      yield return new WaitForSeconds(0.05f);
      UpdateMonster(CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(UserCollectionFamily.ListMonsterInFamily[monsterIndex]));
      yield return null;
    }

    // This wait runs in every case, so even a single-monster family keeps the lock for 0.6
    // seconds.
    yield return new WaitForSeconds(0.6f);
    MainController.isClickChangeIndex = false;
  }

  public void ZoomOutMonster()
  {
    // Sorting order 3 draws the monster above slots left at 1. Scale and position tween over 0.5
    // seconds to 80 and posZoomOut.
    MonsterMeshRenderer.sortingOrder = 3;
    CanvasMonster.sortingOrder = 3;
    LeanTween.scale(Monster, new Vector3(80,80,1), 0.5f);
    LeanTween.moveLocal(Monster, posZoomOut, 0.5f);
  }

  public void ZoonInMonster()
  {
    StartCoroutine("ZoomInMonsterAction");
  }

  /// <summary>
  /// The sorting order drops back to 1 only after the 0.5-second tweens finish, so the shrinking
  /// monster stays on top until it is back at scale 28 and (0, -100).
  /// </summary>
  IEnumerator ZoomInMonsterAction()
  {
    LeanTween.scale(Monster, new Vector3(28, 28, 1), 0.5f);
    LeanTween.moveLocal(Monster, new Vector3(0, -100, 0), 0.5f);
    yield return new WaitForSeconds(0.5f);
    MonsterMeshRenderer.sortingOrder = 1;
    CanvasMonster.sortingOrder = 1;
  }

  /// <summary>
  /// Gives the same end state as ZoomInMonsterAction, immediately and without tweens.
  /// </summary>
  public void DefaultMonster()
  {
    MonsterMeshRenderer.sortingOrder = 1;
    CanvasMonster.sortingOrder = 1;
    Monster.transform.localPosition = new Vector3(0, -100, 0);
    Monster.transform.localScale = new Vector3(28, 28, 1);
  }

  public float AlphaNorman
  {
    get
    {
      return _alphaNorman;
    }

    set
    {
      _alphaNorman = value;
      NotifyProperty("AlphaNorman", _alphaNorman);
    }
  }

  public float AlphaShadow
  {
    get
    {
      return _alphaShadow;
    }

    set
    {
      _alphaShadow = value;
      NotifyProperty("AlphaShadow", _alphaShadow);
    }
  }


  /// <summary>
  /// LimitHaveNum is a world-space text and LimitHaveNumNew a UI text; UpdateMonster fills them
  /// through UpdateHaveNum and UpdateHaveNumNew.
  /// </summary>
  public TextMeshPro LimitHaveNum;
  public TextMeshProUGUI LimitHaveNumNew;
  public GameObject LimitNormal;

  public void UpdateHaveNum(string haveNum)
  {
    LimitHaveNum.text = haveNum;
  }

  public void UpdateHaveNumNew(string haveNum)
  {
    LimitHaveNumNew.text = haveNum;
  }

}
