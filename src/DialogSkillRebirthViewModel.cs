/*
 * Confirmation dialog for a monster's skill rebirth. PassParams copies the monster's transform
 * skills into CurrentQuests and picks a header from the monster's action history and its available
 * evolution, fusion and transform targets. Yes and No report through DialogCallBack. AlPhaBadge
 * drives a badge's opacity: AfterShow sets it to 1, and AlphaExpire can pulse it.
 */
using System.Collections;
using System.Linq;
using Foundation.Databinding.Model;
using UnityEngine;

public class DialogSkillRebirthViewModel : DialogContext {
    [SerializeField] private AppData.UserMonster _userMonster;
    private AppData.UserMonster nextMonster;
    [SerializeField] private string _header = string.Empty;
    private float _alPhaBadge;
    public ObservableCollection<AppData.SkillForShow> CurrentQuests = new ObservableCollection<AppData.SkillForShow>();

    public AppData.UserMonster userMonster {
        get { return _userMonster; }
        set {
            _userMonster = value;
            NotifyProperty("userMonster", value);
        }
    }

    public string Header {
        get { return _header; }
        set {
            _header = value;
            NotifyProperty("Header", value);
        }
    }
    
    public override void PassParams(params object[] args) {
        base.PassParams(args);
        userMonster = args[0] as AppData.UserMonster;
        
        CurrentQuests.Clear();
        foreach (var skill in userMonster.MasterSkillTransformForShow) {
            CurrentQuests.Add(skill);
        }

        // The NONE header requires that the history holds no evolution, fusion or transform of
        // either kind, and that both MonsterEvoReceive and MonsterFusionReceive are set.
        if (!userMonster.ActionHistoryList.Contains(MonsterActionType.TRANSFORM_EVOLUTION) &&
            !userMonster.ActionHistoryList.Contains(MonsterActionType.TRANSFORM_FUSION) &&
            !userMonster.ActionHistoryList.Contains(MonsterActionType.FUSION) &&
            !userMonster.ActionHistoryList.Contains(MonsterActionType.EVOLUTION) &&
            userMonster.MonsterEvoReceive != null && userMonster.MonsterFusionReceive != null) {
            Header = GameDefine.REBIRTH_NONE_MONSTER;
        } else if (userMonster.ActionHistoryList.Contains(MonsterActionType.TRANSFORM_EVOLUTION) ||
                   userMonster.ActionHistoryList.Contains(MonsterActionType.TRANSFORM_FUSION) ||
                   (userMonster.MonsterTransformEvoReceive == null && userMonster.MonsterTransformFusionReceive == null &&
                    userMonster.ActionHistoryList.Contains(MonsterActionType.EVOLUTION))) {
            // TRANSFORM is chosen when either transform action is in the history, or when the
            // monster has evolved and has neither transform target.
            Header = GameDefine.REBIRTH_TRANSFORM_MONSTER;
        } else if (userMonster.ActionHistoryList.Contains(MonsterActionType.EVOLUTION)) {
            // EVO covers evolved monsters that still have a transform target. Everything else
            // falls to FUSION, for example an empty history with MonsterFusionReceive null.
            Header = GameDefine.REBIRTH_EVO_MONSTER;
        } else {
            Header = GameDefine.REBIRTH_FUSION_MONSTER;
        }
    }

    public void OnCancelClick() {
        DialogCallBack((int) ButtonType.NO);
    }

    public void OnOkClick() {
        DialogCallBack((int) ButtonType.YES);
    }

    public override void AfterShow() {
        base.AfterShow();
        AlPhaBadge = 1;
    }
    
    public override void BeforeHide() {
        base.BeforeHide();
    }

    public float AlPhaBadge {
        get { return _alPhaBadge; }
        set {
            _alPhaBadge = value;
            NotifyProperty("AlPhaBadge", value);
        }
    }

    /// <summary>
    /// Routes tween values through the property, so every update notifies the binding.
    /// </summary>
    void UpdateAlPhaBadge(float val) {
        AlPhaBadge = val;
    }

    /// <summary>
    /// Fades from 0 to 1 over 0.6 s, waits 1.3 s, fades from 1 to 0 over 0.6 s, waits 0.5 s, then
    /// restarts itself by name, giving a 1.8 s cycle. Because it restarts by name,
    /// StopCoroutine("AlphaExpire") ends the loop.
    /// </summary>
    IEnumerator AlphaExpire() {
        LeanTween.value(gameObject, 0f, 1f, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(1.3f);
        LeanTween.value(gameObject, 1f, 0f, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("AlphaExpire");
    }   
}
