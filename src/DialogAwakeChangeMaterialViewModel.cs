/*
 * Shows a dialog for choosing the material monster used to awaken AwakeMonster, drawn from the
 * same monster family. PassParams stores the target and the current material, sets the three
 * overlay alphas to 0 and starts LoadMonster. LoadMonster fills the family icon slots, builds an
 * icon per candidate material, disabling the ones that cannot be used, and then marks the dialog
 * ready. When any candidate has a rental status, AlphaExpire fades the rental and limit overlays
 * in a loop; otherwise they are fixed at full opacity. A tap records the choice in the static
 * CurrentMaterial and labels its icon, and OK returns it with callback code 0.
 */
using System.Collections;
using AppData;
using Foundation.Databinding;
using Foundation.Databinding.Model;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DialogAwakeChangeMaterialViewModel : DialogContext {

    public List<IconMonsterInFamily> ListIconMonsterInFamily;
    public ObservableCollection<MonsterIconController> monsterListMain = new ObservableCollection<MonsterIconController>();
    public UserMonster AwakeMonster;
    /// <summary>
    /// Static, so the chosen material is shared across instances; PassParams overwrites it from
    /// args[1] each time the dialog opens.
    /// </summary>
    public static UserMonster CurrentMaterial;
    public GameObject NoneMaterial;

   
    bool _isReadyShow;
    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Reads args[0] and args[1] whenever the list is non-empty, so callers pass at least two
        // arguments.
        if (args != null && args.Length > 0)
        {
            AwakeMonster = (UserMonster)args[0];
            CurrentMaterial = (UserMonster)args[1];
            _isReadyShow = false;
            // The overlays start invisible; LoadMonster later either starts the fade loop or sets
            // them to 1.
            UpdateAlPhaValueLastLogin(0);
            UpdateValue(0);
            UpdateAlphaBottom(0);
            StartCoroutine(LoadMonster());

        }
    }
    IEnumerator LoadMonster()
    {
        if (AwakeMonster != null)
        {
            List<MasterMonster> listMonster = SF.Get<AwakeService>().GetAllMonsterInFamily(AwakeMonster.MasterMonster.FamiyId);
            // Slot i shows family member i when one exists and is hidden otherwise; with three
            // family members and five slots, slots 3 and 4 are hidden, and a null list hides them
            // all.
            for (int i = 0; i < ListIconMonsterInFamily.Count; i++)
            {
                if (listMonster != null && listMonster.Count > i)
                {
                    ListIconMonsterInFamily[i].gameObject.SetActive(true);
                    ListIconMonsterInFamily[i].UpdateIcon(listMonster[i].ThumbnailImageId, (int)listMonster[i].RarityType);
                }
                else
                {
                    ListIconMonsterInFamily[i].gameObject.SetActive(false);
                }
            }
            // One frame passes after the family icons before the material list is built.
            yield return null;
            
            List<UserMonster> listUserMonster = SF.Get<AwakeService>().GetAllMonsterMaterialInFamily(AwakeMonster.MasterMonster.FamiyId,AwakeMonster.Id);
            isStartAlpha = false;
            if (listUserMonster != null && listUserMonster.Count > 0)
            {
                for (int i = 0; i < listUserMonster.Count; i++)
                {
                    MonsterIconController MonsterIconController = new MonsterIconController(listUserMonster[i]);
                    // Monsters in a team, with any rental status, marked favourite or locked are
                    // still listed but disabled, so tapping them does nothing.
                    if (listUserMonster[i].IsInTeam || listUserMonster[i].RentalStatusType != RentalStatusTypeEnum.NONE || listUserMonster[i].IsFavourite || listUserMonster[i].IsLocked)
                    {
                        MonsterIconController.IsDisable = true;
                    }
                    // Any rental status in the list turns on the looping overlay fade after the
                    // loop.
                    if(!isStartAlpha && listUserMonster[i].RentalStatusType != RentalStatusTypeEnum.NONE)
                    {
                        isStartAlpha = true;
                    }
                    MonsterIconController.IsInTeam = listUserMonster[i].IsInTeam;
                    monsterListMain.Add(MonsterIconController);
                    // Yields a frame after each of the first 25 items only; with 40 candidates, 25
                    // are added one per frame and the last 15 in a single frame.
                    if (monsterListMain.Count <= 25)
                        yield return null;
                }
                if (isStartAlpha)
                {
                    StartCoroutine("AlphaExpire");
                }
                else
                {
                    UpdateAlPhaValueLastLogin(1);
                    UpdateValue(1);
                    UpdateAlphaBottom(1);
                }
                       
                // Scrolls the list back to the top once it is filled.
                Scrollbar.value = 1;
                NoneMaterial.SetActive(false);
            }
            else
            {
                NoneMaterial.SetActive(true);
            }
           
           
        }
        // Set even when AwakeMonster is null or no candidates exist, so IsReadyShow always becomes
        // true once the coroutine ends.
        _isReadyShow = true;
    }

    public override void AfterShow()
    {
        base.AfterShow();
        StartCoroutine("AlPhaBadgeAction");
		// The list content is reset to its origin each time the dialog is shown.
		monsterBox.localPosition = Vector3.zero;
    }
	public Scrollbar Scrollbar;
    public override void AfterHide()
    {
        base.AfterHide();
        // Clearing the list and stopping both loops by name keeps a reopened dialog from showing
        // old items or running duplicate fades.
        monsterListMain.Clear();
        StopCoroutine("AlphaExpire");
        StopCoroutine("AlPhaBadgeAction");
    }

	public RectTransform monsterBox;

    public void OnClickOK()
    {
        DialogCallBack(0, CurrentMaterial);
    }

    public void OnClickMonsterIconController(MonsterBindingItem MonsterBindingItem)
    {
        // Disabled icons leave CurrentMaterial unchanged.
        if (MonsterBindingItem.iconController.IsDisable)
            return;
        CurrentMaterial = MonsterBindingItem.iconController.UserMonster;
        CheckIsCurrentMaterialAwake();
    }

    /// <summary>
    /// The icon whose UserMonster Id matches CurrentMaterial gets the selected label and every
    /// other icon gets a single space; when CurrentMaterial is null the labels are left as they
    /// are.
    /// </summary>
    public void CheckIsCurrentMaterialAwake()
    {
        if (CurrentMaterial != null)
        {
            for (int i=0;i<monsterListMain.Count;i++)
            {
                if (monsterListMain[i].UserMonster.Id == CurrentMaterial.Id)
                {
                    monsterListMain[i].CurrentMaterialAwake = GameDefine.CURRENT_MATERIAL_AWAKE;
                }
                else
                {
                    monsterListMain[i].CurrentMaterialAwake = " ";
                }
            }
        }
    }

    float _alPhaBadge;
    public float AlPhaBadge
    {
        get
        {
            return _alPhaBadge;
        }
        set
        {
            _alPhaBadge = value;
            NotifyProperty("AlPhaBadge", value);
        }
    }
    void UpdateAlPhaBadge(float val)
    {
        AlPhaBadge = val;
    }
    /// <summary>
    /// Fades the badge in over 0.6 s, waits 1.3 s, fades out over 0.6 s, waits 0.5 s and restarts
    /// itself by name, so StopCoroutine with the same string stops the loop.
    /// </summary>
    IEnumerator AlPhaBadgeAction()
    {
        LeanTween.value(this.gameObject, 0f, 1f, .6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(1.3f);
        LeanTween.value(this.gameObject, 1f, 0f, .6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(.5f);
        StartCoroutine("AlPhaBadgeAction");
    }

    float _alPhaLimit;
    public float AlPhaLimit
    {
        get
        {
            return _alPhaLimit;
        }
        set
        {
            _alPhaLimit = value;
            NotifyProperty("AlPhaLimit", value);
        }
    }
    float _alphaRental;
    public float AlphaRental
    {
        get
        {
            return _alphaRental;
        }
        set
        {
            _alphaRental = value;
            NotifyProperty("AlphaRental", value);
        }
    }
    float _alphaBottom;
    public float AlphaBottom
    {
        get
        {
            return _alphaBottom;
        }
        set
        {
            _alphaBottom = value;
            NotifyProperty("AlphaBottom", value);
        }
    }
    /// <summary>
    /// One 3-second cycle: the rental overlay and the bottom overlay fade in over 0.45 s and out
    /// again, then the limit overlay and the bottom overlay do the same, so AlphaBottom pulses in
    /// both halves while rental and limit alternate.
    /// </summary>
    IEnumerator AlphaExpire()
    {
        LeanTween.value(this.gameObject, 0f, 1f, .45f).setOnUpdate(UpdateValue);
        LeanTween.value(this.gameObject, 0f, 1f, .45f).setOnUpdate(UpdateAlphaBottom);
        yield return new WaitForSeconds(1f);
        LeanTween.value(this.gameObject, 1f, 0f, .45f).setOnUpdate(UpdateValue);
        LeanTween.value(this.gameObject, 1f, 0f, .45f).setOnUpdate(UpdateAlphaBottom);
        yield return new WaitForSeconds(.5f);
        LeanTween.value(this.gameObject, 0f, 1f, .45f).setOnUpdate(UpdateAlPhaValueLastLogin);
        LeanTween.value(this.gameObject, 0f, 1f, .45f).setOnUpdate(UpdateAlphaBottom);
        yield return new WaitForSeconds(1f);
        LeanTween.value(this.gameObject, 1f, 0f, .45f).setOnUpdate(UpdateAlPhaValueLastLogin);
        LeanTween.value(this.gameObject, 1f, 0f, .45f).setOnUpdate(UpdateAlphaBottom);
        yield return new WaitForSeconds(.5f);
        StartCoroutine("AlphaExpire");
    }
    /// <summary>
    /// Set by LoadMonster when a candidate has a rental status; decides whether AlphaExpire starts.
    /// </summary>
    bool isStartAlpha;
    void UpdateValue(float val)
    {
        AlphaRental = val;
    }
    void UpdateAlPhaValueLastLogin(float val)
    {
        AlPhaLimit = val;
    }
    void UpdateAlphaBottom(float val)
    {
        AlphaBottom = val;
    }

}
