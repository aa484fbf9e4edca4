/*
 * Lets the user pick one of their monsters to lease out, reusing the monster box scene's list
 * controller as the picker. PassParams fetches that controller, and ResetData re-initialises it
 * with click handlers and a filter for monsters that cannot be leased. A valid pick moves to the
 * GPS rental scene with the chosen monster, and lease changes rebuild the list while the screen is
 * shown.
 */
using UnityEngine;
using AppData;
using Foundation.Databinding.View;

public class MonsterRentalSelectForLease : SceneContext
{
    public MonsterBoxViewModel mainController;
    public UserMonster selectedMonster;

    public bool isCanRelease=false;
    bool _isSelected = false;

    /// <summary>
    /// Showing waits until PassParams has fetched the controller and the controller reports isInit.
    /// </summary>
    public override bool IsReadyShow
    {
        get
        {
            return mainController != null && mainController.isInit;
        }
    }
    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad ();
        RegisterListener<UserLease>(new CRUDOnChange<UserLease>(OnChangeUserLease));
   
    }
    public void OnChangeUserLease(UserLease change)
    {
        if (Status == ContextStatus.SHOW) {
            ResetData ();
        }
    }
    public override void PassParams (params object [] args)
    {
        base.PassParams (args);
        // Exactly one argument clears isCanRelease. Null, no arguments, or two or more set it
        // true.
        if (args != null && args.Length==1) {
            isCanRelease=false;
        } else {
            isCanRelease=true;
        }
        if (args != null && args.Length==2) {

            // With two arguments, the GPS dialog opens on the first visit or whenever location is
            // off. The stored flag is set to 1 in both cases.
            if (PlayerPrefs.GetInt("FistRental",0)==0 || !Input.location.isEnabledByUser) {
                PlayerPrefs.SetInt("FistRental",1);
                SceneManager.Instance.ShowCustomDialog (ContextEnum.DIALOG_GPS_OFF, null,null);
            }
 
        }
       

              
        // The shared controller is fetched on every PassParams, and its list position and
        // scrollbar value are reset to their start values.
        mainController = SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX) as MonsterBoxViewModel;
        mainController.CurPosListMonster=new Vector2(0,0);
        mainController.scrollBar.value=1;

    }

    public override void BeforeShow ()
    {
        base.BeforeShow ();
        ResetData ();
    }
    private void ResetData()
    {
        _isSelected = true;
        mainController.Show ();
        mainController.isSmallBox = false;
        mainController.Init (true);
        mainController.OnClickAction += OnChooseMonsterLease;
        mainController.OnClickSortAction+=OnClickSort;
        mainController.OnClickDisableMonster += OnSelectMonsterDisable;
        // A monster is disabled when it is locked, in a team, a favourite, in any rental state, or
        // a fusion material.
        mainController.AddDisableFilter ((monsterIcon) => {
            return monsterIcon.UserMonster.IsLocked || monsterIcon.UserMonster.IsInTeam || monsterIcon.UserMonster.IsFavourite || monsterIcon.UserMonster.RentalStatusType != RentalStatusTypeEnum.NONE || monsterIcon.UserMonster.MasterMonster.MonsterType==MonsterType.MATERIAL_FUSION;
        });
    }

    public void OnSelectMonsterDisable(MonsterIconController userMonsterIcon)
    {
        if (userMonsterIcon.UserMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION) {
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.BLOCK_MONSTER_MATERIAL, null);
        }
    }

    public override void BeforeHide ()
    {
        base.BeforeHide ();
        mainController.Hide ();
    }

    public override void AfterHide ()
    {
        base.AfterHide ();
        mainController.RefreshListMonster ();
    }

    public void OnChooseMonsterLease (MonsterIconController monster)
    {

        if (monster != null) {
            monster.IsSelected = false;
            // The tapped icon is deselected first. When offline, only a connection error is shown
            // and the one-pick guard stays armed.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                SceneManager.Instance.ShowApiError((int)Error.CONNECTION, new BaseContext.Callback(OnClickOK));
            }

            else if (_isSelected)
            {
                // The guard is cleared before acting, so later taps are ignored until ResetData
                // runs again from a sort, a lease change or the next show.
                _isSelected = false;
                if (monster.UserMonster != null)
                {
                    //ここでチェックとりあわず、選択モンとと渡しだけ！

                    if (monster.UserMonster.RentalStatusType == RentalStatusTypeEnum.NONE)
                    {
                        selectedMonster = monster.UserMonster;
                        // Only a monster with no rental status goes on, and it is passed with
                        // RENTAL as the kind.
                        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL_GPS, MonsterRentalGPS.KindOfRental.RENTAL, monster.UserMonster);
                    }
                    else
                    {
                        // A monster already in a rental state rebuilds the list, which also
                        // re-arms the guard.
                        ResetData();
                    }
                }
            }
        }
    }

    public void OnClickSort()
    {
        ResetData ();
    }
    public void OnClickOK(params object[] args)
    {

    }
}
