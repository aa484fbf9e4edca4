/*
 * View model for a cheat dialog that adds, edits or builds a helper monster from typed-in stats.
 * PassParams picks the mode from its arguments and fills the bound string properties, either from
 * an existing UserMonster or from AutoFill defaults. MasterMonsterRefesh gathers the master
 * monster and its evolution and fusion targets into transformMonsters, lists their active skills
 * in skillInfos and, when adding or building a helper, seeds skillMocks with the family's roulette
 * skills. AddMonster turns those strings back into values through UpdateMonster and returns the
 * result via DialogCallBack.
 */
using System;
using System.Collections.Generic;
using AppData;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;

namespace DialogCheat
{
  /// <summary>
  /// One editable skill slot; Idx is 1-based, matching the index that LearnSkillforMonster
  /// subtracts one from.
  /// </summary>
  public class MonsterSkillMock{
    public int Idx {get;set;}
    public string SkillId {get;set;}
  }

  /// <summary>
  /// Display row for one skill of the monster or of a form it can turn into; Info is the list text
  /// and Detail is what ShowSkillInfo shows.
  /// </summary>
  public class MonsterSkillInfoMock{
    public string Id {get;set;}
    public string Info {get;set;}
    public string Detail {get;set;}
  }

  public class DialogAddMonsterForCheatTeamViewModel : DialogContext
  {
    private string awakeLevel;
    private string _isUnLockSecondItem;
    private string _familyId;
    /// <summary>
    /// Typed awake level read by ShowSkill and UpdateAwakeMonster; int.Parse throws FormatException
    /// if the text is not a whole number.
    /// </summary>
    public InputField LearnSkillAtAwake;
    public GameObject SkillInfoGO;
    public GameObject AwakeInfoGO;

    public string AwakeLevel{
      get{
        return awakeLevel;
      }
      set{
        awakeLevel = value;
        NotifyProperty("AwakeLevel", awakeLevel);
      }
    }
    public string IsUnLockSecondItem{
      get{
        return _isUnLockSecondItem;
      }
      set{
        _isUnLockSecondItem = value;
        NotifyProperty("IsUnLockSecondItem", _isUnLockSecondItem);
      }
    }
    public string FamilyId{
      get{
        return _familyId;
      }
      set{
        _familyId = value;
        NotifyProperty("FamilyId", _familyId);
      }
    }
    /// <summary>
    /// Opens the active-skill dialog for the current monster at the typed awake level; CurMonster
    /// is null in add and helper modes.
    /// </summary>
    public void ShowSkill(){
      SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MONSTER_ACTIVE_SKILL, null, CurMonster, int.Parse(LearnSkillAtAwake.text));
    }
    /// <summary>
    /// Writes only the awake level onto a freshly loaded copy of the current monster and saves it;
    /// no other field of the dialog is applied here.
    /// </summary>
    public void UpdateAwakeMonster(){
      UserMonster userMonster = CRUDFactory.GetCRUDByModel<UserMonster>().FindById(CurMonster.Id);
      userMonster.Awake = int.Parse(LearnSkillAtAwake.text);
      CRUDFactory.GetCRUDByModel<UserMonster>().Update(userMonster);
    }
    private string _textShowInfo;
    public string TextShowInfo{
      get{
        return _textShowInfo;
      }
      set{
        _textShowInfo = value;
        NotifyProperty("TextShowInfo", _textShowInfo);
      }
    }
    /// <summary>
    /// The label names the panel the toggle will switch to, so it reads Show Awake Info while skill
    /// info is visible.
    /// </summary>
    public void CheckShowText(){
      if(SkillInfoGO.activeSelf){
        TextShowInfo = "Show Awake Info";
      }else{
        TextShowInfo = "Show Skill Info";
      }
    }
    /// <summary>
    /// Flips both panels, so they stay in opposite states only if they start that way; the label is
    /// refreshed after the flip.
    /// </summary>
    public void ShowSkillAwakeInfo(){
      SkillInfoGO.SetActive(!SkillInfoGO.activeSelf);
      AwakeInfoGO.SetActive(!AwakeInfoGO.activeSelf);
      CheckShowText();
    }

    /// <summary>
    /// Both flags start true because the dialog defaults to add mode; PassParams resets them on
    /// every opening.
    /// </summary>
    private bool _isAddMonster = true;
    private bool _isEditMasterMonster = true;

    /// <summary>
    /// Keyed by the form codes MASTER, EVOLUTION, FUSION, TRAN_EVOLUTION and TRAN_FUSION, and
    /// rebuilt by MasterMonsterRefesh.
    /// </summary>
    public Dictionary<string, MasterMonster> transformMonsters = new Dictionary<string, MasterMonster>();
    public ObservableCollection<MonsterSkillMock> skillMocks = new ObservableCollection<MonsterSkillMock>();


    private string _masterMonsterId;
    /// <summary>
    /// These setters notify only when the value changes, so assigning the same text twice raises
    /// one notification.
    /// </summary>
    public string MasterMonsterId {
      get{
        return _masterMonsterId;
      }
      set{
        if(_masterMonsterId!= value){
          _masterMonsterId = value;
          NotifyProperty("MasterMonsterId", _masterMonsterId);  
        }
      }
    }

    private string _monsterLv;
    public string MonsterLv {
      get{
        return _monsterLv;
      }
      set{
        if(_monsterLv != value){
          _monsterLv = value;
          NotifyProperty("MonsterLv", _monsterLv);  
        }
      }
    }
    private string _monsterOverLimit;
    public string MonsterOverLimit {
      get{
        return _monsterOverLimit;
      }
      set{
        if(_monsterOverLimit != value){
          _monsterOverLimit = value;
          NotifyProperty("MonsterOverLimit", _monsterOverLimit);  
        }
      }
    }
    private string _monsterRebirth;
    public string MonsterRebirth {
      get{
        return _monsterRebirth;
      }
      set{
        if(_monsterRebirth!= value){
          _monsterRebirth = value;
          NotifyProperty("MonsterRebirth", _monsterRebirth);  
        }
      }
    }
    private string _monsterEffHp;
    public string MonsterEffHp {
      get{
        return _monsterEffHp;
      }
      set{
        if(_monsterEffHp != value){
          _monsterEffHp = value;
          NotifyProperty("MonsterEffHp", _monsterEffHp);  
        }
      }
    }
    private string _monsterEffAtk;
    public string MonsterEffAtk {
      get{
        return _monsterEffAtk;
      }
      set{
        if(_monsterEffAtk != value){
          _monsterEffAtk = value;
          NotifyProperty("MonsterEffAtk", _monsterEffAtk);  
        }
      }
    }
    private string _monsterExp;
    public string MonsterExp {
      get{
        return _monsterExp;
      }
      set{
        if(_monsterExp != value){
          _monsterExp = value;
          NotifyProperty("MonsterExp", _monsterExp);  
        }
      }
    }
    private string _monsterEffDef;
    public string MonsterEffDef {
      get{
        return _monsterEffDef;
      }
      set{
        if(_monsterEffDef != value){
          _monsterEffDef = value;
          NotifyProperty("MonsterEffDef", _monsterEffDef);  
        }
      }
    }
    private string _monsterEffSpd;
    public string MonsterEffSpd {
      get{
        return _monsterEffSpd;
      }
      set{
        if(_monsterEffSpd != value){
          _monsterEffSpd = value;
          NotifyProperty("MonsterEffSpd", _monsterEffSpd);  
        }
      }
    }
    private string _monsterItemId;
    public string MonsterItemId {
      get{
        return _monsterItemId;
      }
      set{
        if(_monsterItemId != value){
          _monsterItemId = value;
          NotifyProperty("MonsterItemId", _monsterItemId); 
        }
      }
    }
    private string _monsterNum;
    public string MonsterNum {
      get{
        return _monsterNum;
      }
      set{
        if(_monsterNum != value){
          _monsterNum = value;
          NotifyProperty("MonsterNum", _monsterNum); 
        }
      }
    }
    private string _skillInfo;
    public string SkillInfo {
      get{
        return _skillInfo;
      }
      set{
        if(_skillInfo != value){
          _skillInfo = value;
          NotifyProperty("SkillInfo", _skillInfo);
        }
      }
    }
    public bool IsAddMonster {
      get{
        return _isAddMonster;
      }
      set{
        if(_isAddMonster != value){
          _isAddMonster = value;
          NotifyProperty("IsAddMonster", _isAddMonster);
        }
      }
    }
    private bool _isChangeHelper = false;
    public bool IsChangeHelper {
      get{
        return _isChangeHelper;
      }
      set{
        if(_isChangeHelper != value){
          _isChangeHelper = value;
          NotifyProperty("IsChangeHelper", _isChangeHelper);
        }
      }
    }
    public bool IsEditMasterMonster {
      get{
        return _isEditMasterMonster;
      }
      set{
        if(_isEditMasterMonster != value){
          _isEditMasterMonster = value;
          NotifyProperty("IsEditMasterMonster", _isEditMasterMonster);
        }
      }
    }
    private bool _isShowSkillInfo = false;
    public bool IsShowSkillInfo {
      get{
        return _isShowSkillInfo;
      }
      set{
        if(_isShowSkillInfo != value){
          _isShowSkillInfo = value;
          NotifyProperty("IsShowSkillInfo", _isShowSkillInfo);
        }
      }
    }

    /// <summary>
    /// Builds a plain-text dump of the master monster's special and passive skills with all their
    /// effects. If the ID matches no master monster, both parts stay empty and SkillInfo becomes
    /// only line breaks; the panel is shown either way.
    /// </summary>
    public void OnShowSkill(){
      IsShowSkillInfo = true;
      string skillEffect = string.Empty;
      string passitveEffect = string.Empty;
      MasterMonster master = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(MasterMonsterId);
      if(master != null){
        MasterSkill skill = master.GetSpecialSkill();
        skillEffect = string.Format("Special\nId= {0}\nTit= {1}\nType= {2}\nRare= {3}\nAtt= {4}\nEffect-----\n", 
        skill.Id, skill.Title, skill.SkillType, skill.RarityType, skill.AttributeType);
        foreach(MasterSkillEffect effect in skill.ListMasterSkillEffect){
          skillEffect+=string.Format("-----Effect {0}\n, Att= {1}\n, CreRank= {2}\n, Dam= {3}\n, DisableCycle= {4}\n, " +
          "EffParam= {5}\n, EffType= {6}\n, EffValue= {7}\n, ExtraEffType= {8}\n, Atk= {9}\n, KillAtt= {10}\n", 
          effect.Id, effect.AttributeType, effect.CriticalRank, effect.DamageValue, effect.DisableCycleNumber, 
          effect.EffectParamType, effect.EffectType, effect.EffectValue, effect.ExtraEffectType, 
          effect.IsAtkEffect, effect.KillerAttributeType);
        }
        
        MasterPassiveSkill passiveSkill = master.GetPassiveSkill();
        passitveEffect = string.Format("Passive\nId= {0}\nDes= {1}\nEffect: \n", 
          passiveSkill.Id, passiveSkill.Description);
        foreach(MasterPassiveEffect effect in passiveSkill.ListMasterPassiveEffect){
          passitveEffect+=string.Format("\n--------Effect {0}\n, Att= {1}\n, CriticalValue= {2}\n, EffectType= {3}\n, EffectValue= {4}\n, " + 
          "GetSusscessRate= {5}\n, IsReliefEffect= {6}\n, MasterStateEffect= {7}\n, Rank= {8} -> {9}\n, ParameterType= {10}\n, " +
          "ParameterValue= {11}\n, Recovery= {12}\n, RecoveryType= {13}\n, Reward= {14}\n, Scope= {15}\n, SkillDam= {16}\n, " +
          "SucessRate= {17}\n, ValueType= {18}", 
          effect.Id, effect.AttributeType, effect.CriticalValue, effect.EffectType, effect.EffectValue, 
          effect.GetSusscessRate, effect.IsReliefEffect, effect.MasterStateEffect, effect.MinRank, effect.MaxRank,
          effect.ParameterType, effect.ParameterValue, effect.Recovery, effect.RecoveryType, effect.RewardType,
          effect.ScopeType, effect.SkillDamage, effect.SuccessRate, effect.ValueType);
        }
      }
      SkillInfo = "\n" + skillEffect + "\n" + passitveEffect + "\n";
    }

    public void OnCloseSkillInfo(){
      IsShowSkillInfo = false;
    }

    /// <summary>
    /// No arguments means add mode with AutoFill defaults and a count of 1. A null first argument
    /// means helper mode with AutoFill defaults. Any other first argument is the UserMonster to
    /// edit, and its values are copied into the fields. Flags and skill slots are reset first, so a
    /// reused dialog carries nothing over from its last opening.
    /// </summary>
    public override void PassParams(params object[] args)
    {
      base.PassParams(args);
      CurMonster = null;
      IsAddMonster = true;
      IsEditMasterMonster = true;
      IsChangeHelper = false;
      skillMocks.Clear();
      if(args != null && args.Length > 0){
        IsAddMonster = false;
        if(args[0] == null){
          IsChangeHelper = true;
          AutoFill();
        }else{
          IsEditMasterMonster = false;
          // args[0] must be a UserMonster here: the as cast gives null otherwise, and the reads
          // below would throw.
          CurMonster = args[0] as UserMonster;    
          
          MasterMonsterId=CurMonster.MonsterId;
          MonsterLv=CurMonster.Level.ToString();
          MonsterOverLimit=CurMonster.OverLimitTime;
          MonsterRebirth=CurMonster.RebirthTime.ToString();
          MonsterEffHp=CurMonster.EffortHp.ToString();
          MonsterEffAtk=CurMonster.EffortAtk.ToString();
          MonsterExp=CurMonster.Exp.ToString();
          MonsterEffDef=CurMonster.EffortDef.ToString();
          MonsterEffSpd=CurMonster.EffortSpeed.ToString();
          MonsterItemId=CurMonster.ItemId;
          AwakeLevel = CurMonster.Awake.ToString();
          IsUnLockSecondItem = CurMonster.IsUnlockSecondItem.ToString();
          FamilyId = CurMonster.MasterMonster.MasterMonsterFamily.Id;
          // Slots are numbered from 1 in list order, e.g. the second active skill becomes Idx 2.
          int i =1;
          foreach(CommonObj.ItemNum activeskill in CurMonster.ActiveSkillList){
            skillMocks.Add(new MonsterSkillMock(){
              Idx = i,
              SkillId = activeskill.Id
            });
            i++;
          }      
          // MasterMonsterId is already set, which the refresh needs for its lookup. Both the add
          // and helper flags are false here, so the refresh keeps these slots instead of reseeding
          // them from the family.
          MonsterRefesh();
        }
        
      }else{
        AutoFill();
        MonsterNum = "1";
      }

      CheckShowText();
    }
    /// <summary>
    /// Set only in edit mode; null in add and helper modes.
    /// </summary>
    private UserMonster CurMonster;

    [Show]
    public void AddAA(){
      // Appends four empty slots; their null SkillId makes LearnSkillforMonster skip them.
      skillMocks.Add(new MonsterSkillMock());
      skillMocks.Add(new MonsterSkillMock());
      skillMocks.Add(new MonsterSkillMock());
      skillMocks.Add(new MonsterSkillMock());
    }
    public void ShowSkillName(BindingContext data){
    }
    [Show]
    public void ShowAAA(){
    }

    /// <summary>
    /// In add mode, creates MonsterNum monsters (1 if the text does not parse) and calls back with
    /// the last one created. In helper mode, builds one unsaved monster with Id -1. Otherwise
    /// applies the fields to CurMonster and saves it. When the master ID is unknown, add and helper
    /// mode fall through to hiding the dialog and showing an error message.
    /// </summary>
    public void AddMonster(){
      if(IsAddMonster){
        MasterMonster masterMonster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(MasterMonsterId);
        if(masterMonster != null){
          int count =1;
          if(!int.TryParse(MonsterNum, out count)){
            count = 1;
          }
          UserMonster userMonster = null;
          // With a count of 0 or less the loop does not run, and the callback receives null.
          for(int monNum =0; monNum<count;monNum++){
            userMonster = MonsterService.CreateNewUserMonster(masterMonster);
            UpdateMonster(userMonster);   
          }
         
          DialogCallBack(0, userMonster);   
          return;
        }
      } else if(IsChangeHelper) {
        MasterMonster masterMonster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(MasterMonsterId);
        if(masterMonster != null){
          UserMonster helperMonster = MonsterService.CreateNewUserMonster(masterMonster);
          helperMonster.Id = "-1";
          // iSave false skips both save calls, so the helper exists only in the callback result.
          UpdateMonster(helperMonster, false);
          DialogCallBack(0, helperMonster);
          return;
        }
      }else{
        UpdateMonster(CurMonster);
        DialogCallBack(0, CurMonster);   
        return;
      }
      Hide();
      SceneManager.Instance.ShowMessageDialog("Input ERR Monster", " ");
    }
    
    public void Cancel(){
      Hide();
    }

    /// <summary>
    /// Index is the 1-based slot number. The slot changes only when the ID is non-empty, the list
    /// has at least index entries and the ID names an existing MasterSkill; otherwise the call does
    /// nothing. E.g. index 3 on a four-skill list replaces ActiveSkillList[2].Id.
    /// </summary>
    public void LearnSkillforMonster(string id, ref UserMonster um, int index){
      if(!string.IsNullOrEmpty(id)){

        if(um.ActiveSkillList != null && um.ActiveSkillList.Count >= index){
          CRUD<MasterSkill> skillCurd = CRUDFactory.GetCRUDByModel<MasterSkill>();
          MasterSkill masterSkill = skillCurd.FindById(id);
          if(masterSkill != null){
            um.ActiveSkillList[index -1].Id = id;
          }
        }
      }
    }

    public void ShowSkillInfo(MonsterSkillInfoMock skillInfo){
      SceneManager.Instance.ShowForceMessageDialog(string.Empty, skillInfo.Detail);
    }

    public ObservableCollection<MonsterSkillInfoMock> skillInfos = new ObservableCollection<MonsterSkillInfoMock>();

    /// <summary>
    /// Refreshes master data first, then user data; UserMonsterRefesh has an empty body.
    /// </summary>
    public void MonsterRefesh(){
      MasterMonsterRefesh();
      UserMonsterRefesh();
    }
    public void UserMonsterRefesh(){
      
    }
    /// <summary>
    /// Does nothing when MasterMonsterId matches no master monster, so transformMonsters,
    /// skillInfos and skillMocks keep their previous contents.
    /// </summary>
    public void MasterMonsterRefesh(){
      MasterMonster mstMonster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(MasterMonsterId);
      if(mstMonster != null){
        transformMonsters.Clear();
        transformMonsters.Add(MASTER, mstMonster);
        // An empty ID or "0" means the monster has no such target, and that form is left out.
        if(mstMonster.EvolutionObj != null && !string.IsNullOrEmpty(mstMonster.EvolutionObj.MonsterId)
        && !mstMonster.EvolutionObj.MonsterId.Equals("0")){
          MasterMonster target = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(mstMonster.EvolutionObj.MonsterId);
          // The lookup result is added even if it is null, and the loop below then throws on
          // form.Value.
          transformMonsters.Add(EVOLUTION, target);
        }
        if(mstMonster.FusionObj != null && !string.IsNullOrEmpty(mstMonster.FusionObj.MonsterId)
        && !mstMonster.FusionObj.MonsterId.Equals("0")){
          MasterMonster target = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(mstMonster.FusionObj.MonsterId);
          transformMonsters.Add(FUSION, target);
        }
        if(mstMonster.TransformEvolutionObj != null && !string.IsNullOrEmpty(mstMonster.TransformEvolutionObj.MonsterId)
        && !mstMonster.TransformEvolutionObj.MonsterId.Equals("0")){
          MasterMonster target = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(mstMonster.TransformEvolutionObj.MonsterId);
          transformMonsters.Add(TRAN_EVOLUTION, target);
        }
        if(mstMonster.TransformFusionObj != null && !string.IsNullOrEmpty(mstMonster.TransformFusionObj.MonsterId)
        && !mstMonster.TransformFusionObj.MonsterId.Equals("0")){
          MasterMonster target = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(mstMonster.TransformFusionObj.MonsterId);
          transformMonsters.Add(TRAN_FUSION, target);
        }
        skillInfos.Clear();
        // Adds one info row for each active skill of each form whose MasterSkill exists. E.g. a
        // level 2 skill of the evolution form shows E(2) after its ID.
        foreach(KeyValuePair<string, MasterMonster> form in transformMonsters){
          foreach(MasterMonster.ActiveSkill skill in form.Value.ActiveSkillList){
            MasterSkill mSkill = CRUDFactory.GetCRUDByModel<MasterSkill>().FindById(skill.SkillId);
            if(mSkill != null){
              // {3} is the rarity cast to int, printed before the star.
              string skillInfo = string.Format("ID: {0} - {1}({2}) - {3}* " +
              "\n - {4} - {5} -{6}", 
              mSkill.Id, form.Key, skill.Level, (int)mSkill.RarityType,
              mSkill.AttributeType, mSkill.SkillAliasType, mSkill.SkillScope)
              ;
              
              
              string skillDetail = "Skill Effect \n";
              foreach(MasterSkillEffect effect in mSkill.ListMasterSkillEffect){
                skillDetail+= string.Format("ID : {0} - {1} - {2} \n", 
                effect.Id, effect.EffectType, effect.ScopeType);
              }

              skillInfos.Add(new MonsterSkillInfoMock(){
                Id = mSkill.Id,
                Info = skillInfo,
                Detail = skillDetail
              });
            }
          }
        }

        MasterMonsterFamily family = CRUDFactory.GetCRUDByModel<MasterMonsterFamily>().FindById(mstMonster.FamiyId);
        // Only new monsters and helpers get the family's roulette skills as their slots; edited
        // monsters keep the slots copied from their own active skills.
        if(IsAddMonster || IsChangeHelper){
          skillMocks.Clear();
          int i = 1;
          foreach(MasterMonsterFamily.RoulettePoint point in family.RoulettePointList){
            skillMocks.Add(new MonsterSkillMock(){
                Idx = i,
                SkillId = point.SkillId
              });
            i++;
          }     
        }
      }

    }
    /// <summary>
    /// Later assignments overwrite earlier ones. The values left are level 99, over-limit 0,
    /// rebirth 6, item 25, and 75 for exp and each effort stat.
    /// </summary>
    public void AutoFill(){
      MonsterLv= "99";
      MonsterOverLimit= "0";
      MonsterRebirth= "1";
      MonsterEffHp= "300";
      MonsterEffAtk= "0";
      MonsterExp= "0";
      MonsterEffDef= "0";
      MonsterEffSpd= "0";
      MonsterItemId= "25";

      MonsterLv="99";
      MonsterOverLimit="0";
      MonsterRebirth="6";
      MonsterItemId = "25";
      
      MonsterEffHp= "75";
      MonsterEffAtk= "75";
      MonsterExp= "75";
      MonsterEffDef= "75";
      MonsterEffSpd= "75";
    }

    /// <summary>
    /// A field that fails to parse leaves the matching monster value unchanged, and parsed values
    /// are narrowed by unchecked casts, e.g. level 70000 becomes 70000 - 65536 = 4464 as a ushort.
    /// The item is set only if it names a MasterMonsterItem, skill slots are applied in skillMocks
    /// order, and saving happens only when iSave is true.
    /// </summary>
    public void UpdateMonster(UserMonster usermonster, bool iSave = true){
        int level =0;
        int rebirth =0;
        int overLimit =0;
        long effortHp =0;
        long effortAtk =0;
        long exp =0;
        long effortDef =0;
        long effortSpeed =0;
        if(int.TryParse(MonsterLv, out level)){
          usermonster.Level = (ushort)level;
        }
        if(int.TryParse(MonsterOverLimit, out overLimit)){
          usermonster.OverLimitLevel = (ushort)overLimit;
        }
        if(int.TryParse(MonsterRebirth, out rebirth)){
          usermonster.RebirthTime = (ushort)rebirth; 
        }
        if(long.TryParse(MonsterEffAtk, out effortAtk)){
          usermonster.EffortAtk = (int)effortAtk;
        }
        if(long.TryParse(MonsterExp, out exp)){
          usermonster.Exp = (int)exp;
        }
        if(long.TryParse(MonsterEffDef, out effortDef)){
          usermonster.EffortDef = (int)effortDef;
        }
        if(long.TryParse(MonsterEffHp, out effortHp)){
          usermonster.EffortHp = (int)effortHp;
        }
        if(long.TryParse(MonsterEffSpd, out effortSpeed)){
          usermonster.EffortSpeed = (int)effortSpeed;
        }

        if(!string.IsNullOrEmpty(MonsterItemId) && CRUDFactory.GetCRUDByModel<MasterMonsterItem>().FindById(MonsterItemId) != null){
          usermonster.ItemId = MonsterItemId;
        }
        foreach(MonsterSkillMock mock in skillMocks){
          LearnSkillforMonster(mock.SkillId, ref usermonster, mock.Idx);
        }
        if(iSave){
          CRUDFactory.GetCRUDByModel<UserMonster>().Update(usermonster);
          MonsterService.SaveNewUserMonsterFromList(new List<UserMonster>(){usermonster}, false, false);
        }
    }
    
    /// <summary>
    /// Keys for transformMonsters; they also appear in the skill info text to mark which form a
    /// skill belongs to.
    /// </summary>
    public const string EVOLUTION = "E";
    public const string FUSION = "F";
    public const string TRAN_EVOLUTION = "T_E";
    public const string TRAN_FUSION = "T_F";
    public const string MASTER = "M";


    }
}
