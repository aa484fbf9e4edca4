using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using AppData;

public class MonsterService : DomainService<UserMonster>, BriteLix.IService {

    private IDictionary<string, string[]> _monsterGrowths;

	public MonsterService():base() {
        _dao = CRUDFactory.GetCRUDByModel<UserMonster>();
    }

    #region init
    public void Init(){
        _monsterGrowths = new Dictionary<string, string[]>();
        CRUD<MasterMonster> masterMonsterCRUD = CRUDFactory.GetCRUDByModel<MasterMonster>();
        if(masterMonsterCRUD != null){
            Dictionary<string, MasterMonster> listMaster = masterMonsterCRUD.GetAll();
            foreach(var mons in listMaster){
                if((mons.Value != null && mons.Value.RarityType >= RarityTypeEnum.FIVE
                    && mons.Value.EvolutionObj != null && mons.Value.EvolutionObj.MonsterId != "0")
                        || (mons.Value.FusionObj != null && mons.Value.FusionObj.MonsterId != "0")){
                    if(!_monsterGrowths.ContainsKey(mons.Key)){
                        string[] growthLine = new string[3];
                        growthLine[0] = mons.Key;
                        _monsterGrowths.Add(growthLine[0], growthLine);
                        if(mons.Value.EvolutionObj != null && mons.Value.EvolutionObj.MonsterId != "0"){
                            growthLine[1] = mons.Value.EvolutionObj.MonsterId;
                            if(!_monsterGrowths.ContainsKey(growthLine[1])) {
                                _monsterGrowths.Add(growthLine[1], growthLine);
                            }
                        }
                        if(mons.Value.FusionObj != null && mons.Value.FusionObj.MonsterId != "0"){
                            growthLine[2] = mons.Value.FusionObj.MonsterId;
                            if(!_monsterGrowths.ContainsKey(growthLine[2])) {
                                _monsterGrowths.Add(growthLine[2], growthLine);
                            }
                        }
                    }else{
                        //do nothing
                    }
                }
            }

        }
    }

    public string[] GetMonsterIdsGrowth(string monsterId) {
        if (_monsterGrowths.ContainsKey(monsterId)) {
            return _monsterGrowths[monsterId];
        }
        return null;
    }

    public void LockMonsterInitForever(UserMonster monsterLock) {
        if (monsterLock != null)
        {
            monsterLock.IsLocked = true;
            monsterLock.IsFavourite = true;
            CRUD<UserInfo> userInfoCRUD = CRUDFactory.GetCRUDByModel<UserInfo>();
            UserInfo user = userInfoCRUD.FindOne();
            if (user != null) {
                user.InitMonsterId = monsterLock.Id;
                userInfoCRUD.Update(user);
            }
            _dao.Update(monsterLock);
        }
    }

    public void LockMonsterEffort(string userMonsterId) {
        UserMonster userMonster = _dao.FindByIdFromDB(userMonsterId);
        if (userMonster != null) {
            userMonster.IsLockedEffort = !userMonster.IsLockedEffort;
            _dao.Update(userMonster);
        }
    }
    #endregion

    public List<UserMonster> GetList(UserMonsterSortEnum sortType, List<AttributeTypeEnum> filterAtt = null, bool isFavouriteOnly = false, List<string> filterClass = null, List<StatusTypeEnum> passiveEffect = null)
    {
        IEnumerable<UserMonster> lstUserMonsterTemp  = SF.Get<MonsterService>().GetAllUserMonster().Where(o => o.MasterMonster != null);

        if (isFavouriteOnly)
        {
            lstUserMonsterTemp = lstUserMonsterTemp.Where(o => o.IsFavourite);
        }

        if (filterAtt != null && filterAtt.Count > 0)
        {
            lstUserMonsterTemp = lstUserMonsterTemp.Where(o => filterAtt.Contains(o.AttributeType));
        }

        if (filterClass != null && filterClass.Count > 0){
            lstUserMonsterTemp = lstUserMonsterTemp.Where(o => filterClass.Contains(o.MasterMonster.ClassId));
        }

        if (passiveEffect != null && passiveEffect.Count > 0){
            List<UserMonster> userMonsterTmp = new List<UserMonster>();
            foreach (var item in lstUserMonsterTemp.ToList())
            {
                if (item.PassiveSkill != null && item.PassiveSkill. ListMasterPassiveEffect.Count > 0){
                    foreach (var master in item.PassiveSkill.ListMasterPassiveEffect)
                    {
                        if (master.EffectType == PassiveEffectTypeEnum.STATE_TOLERANCE
                            && master.ConditionList.Count == 0
                            && passiveEffect.Contains(master.StatusType))
                        {
                            userMonsterTmp.Add(item);
                            break;
                        }
                    }
                }
            }
            lstUserMonsterTemp = userMonsterTmp.Where(o => true);
        }

        switch (sortType)
        {
            case UserMonsterSortEnum.ATK:
                lstUserMonsterTemp = lstUserMonsterTemp.OrderByDescending(o => o.ATK).ThenByDescending(o => o.IsFavourite).ThenByDescending(o => o.MasterMonster.CollectionNo).ThenByDescending(o => o.IsNew);
                break;
            case UserMonsterSortEnum.DEF:
                lstUserMonsterTemp = lstUserMonsterTemp.OrderByDescending(o => o.DEF).ThenByDescending(o => o.IsFavourite).ThenByDescending(o => o.MasterMonster.CollectionNo).ThenByDescending(o => o.IsNew);
                break;
            case UserMonsterSortEnum.HP:
                lstUserMonsterTemp = lstUserMonsterTemp.OrderByDescending(o => o.HP).ThenByDescending(o => o.IsFavourite).ThenByDescending(o => o.MasterMonster.CollectionNo).ThenByDescending(o => o.IsNew);
                break;
            case UserMonsterSortEnum.SPEED:
                lstUserMonsterTemp = lstUserMonsterTemp.OrderByDescending(o => o.SPEED).ThenByDescending(o => o.IsFavourite).ThenByDescending(o => o.MasterMonster.CollectionNo).ThenByDescending(o => o.IsNew);
                break;
            case UserMonsterSortEnum.FAVOURITE:
                lstUserMonsterTemp = lstUserMonsterTemp.OrderByDescending(o => o.IsFavourite).ThenByDescending(o => o.MasterMonster.CollectionNo).ThenByDescending(o => o.IsNew);
                break;
            case UserMonsterSortEnum.ATTRIBUTE:
                lstUserMonsterTemp = lstUserMonsterTemp.OrderBy(o => o.AttributeType).ThenByDescending(o => o.IsFavourite).ThenByDescending(o => o.MasterMonster.CollectionNo).ThenByDescending(o => o.IsNew);
                break;
            case UserMonsterSortEnum.CLASS:
                lstUserMonsterTemp = lstUserMonsterTemp.OrderBy(o => o.MasterMonster.ClassId).ThenByDescending(o => o.IsFavourite).ThenByDescending(o => o.MasterMonster.CollectionNo).ThenByDescending(o => o.IsNew);
                break;
            case UserMonsterSortEnum.RARITY:
                lstUserMonsterTemp = lstUserMonsterTemp.OrderByDescending(o => o.Rarity).ThenByDescending(o => o.IsFavourite).ThenByDescending(o => o.MasterMonster.CollectionNo).ThenByDescending(o => o.IsNew);
                break;
            case UserMonsterSortEnum.LV:
                lstUserMonsterTemp = lstUserMonsterTemp.OrderByDescending(o => o.Level).ThenByDescending(o => o.IsFavourite).ThenByDescending(o => o.MasterMonster.CollectionNo).ThenByDescending(o => o.IsNew);
                break;
            case UserMonsterSortEnum.RECEIVED_DATE:
                lstUserMonsterTemp = lstUserMonsterTemp.OrderByDescending(o => o.ReceivedDate).ThenByDescending(o => o.IsFavourite).ThenByDescending(o => o.MasterMonster.CollectionNo).ThenByDescending(o => o.IsNew);
                break;
            case UserMonsterSortEnum.COLLECTION_NO:
                lstUserMonsterTemp = lstUserMonsterTemp.OrderBy(o => o.MasterMonster.CollectionNo).ThenByDescending(o => o.IsFavourite).ThenByDescending(o => o.MasterMonster.CollectionNo).ThenByDescending(o => o.IsNew);
                break;
            default:
                break;
        }
        return lstUserMonsterTemp.ToList();
    }


    public List<UserMonster> SortEvoMonster(List<UserMonster> evoList)
    {
        for (int i = evoList.Count - 1; i >= 0 ; i--)
        {
             if(string.IsNullOrEmpty(evoList[i].SortKey))
            {
                evoList.RemoveAt(i);
            }
        }
        List<UserMonster> evoLst = new List<UserMonster>();
        List<UserMonster> sortLst = new List<UserMonster>();
        foreach(var item in evoList)
        {
            if (item.SortKey == GameDefine.SORTKEY_EVOLUTION)
            {
                evoLst.Add(item);
            }
            else
            {
                sortLst.Add(item);
            }
        }
        evoList.Clear();
        evoList.AddRange(evoLst);
        evoList.AddRange(sortLst);
        return evoList;
    }

    public UserMonster SetMonsterSorting(UserMonster userMonster, UserMonsterSortEnum sortType)
    {
        if (sortType == UserMonsterSortEnum.ATTRIBUTE){
            userMonster.SortKey = userMonster.AttributeType.ToString();
        }
        return userMonster;
    }

    public void ViewedAllMonster() {
        ThreadUtil.Run(
            () => {
                var listUpdate = _dao.GetListAll().Where(s => s.IsNew);
                UserCRUD<UserMonster> userCrud = CRUDFactory.GetUserCRUDByModel<UserMonster>();
                foreach (var item in listUpdate) {
                    item.IsNew = false;
                    userCrud.Update(item, isAsync: false);
                }
            }
        );
    }

    private bool ListCompare(List<UserMonster> list1, List<UserMonster> list2) {
        if (list1.Count != list2.Count) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// những attribute không đổi thì không sort lại làm cho việc đổi thuộc tính khi chọn thì màn hình nhanh hơn.
    /// nhưng nếu trick như vậy thì phần filter chỉ được làm từ DB
    /// </summary>
    /// <param name="sortType"></param>
    /// <param name="filterAtt"></param>
    /// <param name="isFavouriteOnly"></param>
    /// <param name="filterClass"></param>
    /// <returns></returns>
    public List<UserMonster> GetList2(UserMonsterSortEnum sortType, List<AttributeTypeEnum> filterAtt = null, bool isFavouriteOnly = false, List<string> filterClass = null) {
        IComparer<UserMonster> comparer;
        switch (sortType) {
            case UserMonsterSortEnum.ATK:
                comparer = new MonsterATKComparer(); ;
                break;
            case UserMonsterSortEnum.DEF:
                comparer = new MonsterDEFComparer();
                break;
            case UserMonsterSortEnum.HP:
                comparer = new MonsterHPComparer();
                break;
            case UserMonsterSortEnum.SPEED:
                comparer = new MonsterSPEEDComparer();
                break;
            case UserMonsterSortEnum.FAVOURITE:
                comparer = new MonsterFavoriteComparer();
                break;
            case UserMonsterSortEnum.ATTRIBUTE:
                comparer = new MonsterATTComparer();
                break;
            case UserMonsterSortEnum.CLASS:
                comparer = new MonsterCLComparer();
                break;
            case UserMonsterSortEnum.RARITY:
                comparer = new MonsterRarityComparer();
                break;
            case UserMonsterSortEnum.LV:
                comparer = new MonsterLvComparer();
                break;
            case UserMonsterSortEnum.RECEIVED_DATE:
                comparer = new MonsterDateComparer();
                break;
            case UserMonsterSortEnum.COLLECTION_NO:
                comparer = new MonsterColNoComparer();
                break;
            default:
                comparer = new MonsterFavoriteComparer();
            break;
        }

        List<UserMonster> lstUserMonster = new List<UserMonster>();
        Dictionary<string, UserMonster> dicUserMonster = _dao.GetAll();
        foreach (UserMonster monster in dicUserMonster.Values) {
            if (isFavouriteOnly && !monster.IsFavourite) {
                continue;
            }

            if (filterAtt != null && filterAtt.Count > 0 && !filterAtt.Contains(monster.AttributeType)) {
                continue;
            }

            if (filterClass != null && filterClass.Count > 0 && !filterClass.Contains(monster.MasterMonster.ClassId)) {
                continue;
            }

            lstUserMonster.Add(monster);
        }

        lstUserMonster.Sort(comparer);

        return lstUserMonster;
    }

    public class MonsterBaseCompare {
        public MonsterBaseCompare() {

        }

        public int CompareOther(UserMonster a, UserMonster b) {
            int result = -a.IsFavourite.CompareTo(b.IsFavourite);
            if (result != 0) {
                return result;
            }
            result = -a.MonsterId.CompareTo(b.MonsterId);
            if (result != 0) {
                return result;
            }
            result = -a.IsNew.CompareTo(b.IsNew);
            if (result != 0) {
                return result;
            }
            return 0;
        }
    }

    public class MonsterATKComparer : MonsterBaseCompare, IComparer<UserMonster> {
        public MonsterATKComparer() {

        }

        public int Compare(UserMonster a, UserMonster b) {
            int result = -a.ATK.CompareTo(b.ATK);
            if (result != 0) {
                return result;
            }
            return CompareOther(a, b);
        }
    }

    public class MonsterDEFComparer : MonsterBaseCompare, IComparer<UserMonster> {
        public MonsterDEFComparer() {

        }

        public int Compare(UserMonster a, UserMonster b) {
            int result = -a.DEF.CompareTo(b.DEF);
            if (result != 0) {
                return result;
            }
            return CompareOther(a, b);
        }
    }

    public class MonsterHPComparer : MonsterBaseCompare, IComparer<UserMonster> {
        public MonsterHPComparer() {

        }

        public int Compare(UserMonster a, UserMonster b) {
            int result = -a.HP.CompareTo(b.HP);
            if (result != 0) {
                return result;
            }
            return CompareOther(a, b);
        }
    }

    public class MonsterSPEEDComparer : MonsterBaseCompare, IComparer<UserMonster> {
        public MonsterSPEEDComparer() {

        }

        public int Compare(UserMonster a, UserMonster b) {
            int result = -a.SPEED.CompareTo(b.SPEED);
            if (result != 0) {
                return result;
            }
            return CompareOther(a, b);
        }
    }

    public class MonsterFavoriteComparer : MonsterBaseCompare, IComparer<UserMonster> {
        public MonsterFavoriteComparer() {

        }

        public int Compare(UserMonster a, UserMonster b) {
            return CompareOther(a, b);
        }
    }

    public class MonsterATTComparer : MonsterBaseCompare, IComparer<UserMonster> {
        public MonsterATTComparer() {

        }

        public int Compare(UserMonster a, UserMonster b) {
            int result = -a.AttributeType.CompareTo(b.AttributeType);
            if (result != 0) {
                return result;
            }
            return CompareOther(a, b);
        }
    }

    public class MonsterCLComparer : MonsterBaseCompare, IComparer<UserMonster> {
        public MonsterCLComparer() {

        }

        public int Compare(UserMonster a, UserMonster b) {
            int result = a.MasterMonster.ClassType.CompareTo(b.MasterMonster.ClassType);
            if (result != 0) {
                return result;
            }
            return CompareOther(a, b);
        }
    }

    public class MonsterRarityComparer : MonsterBaseCompare, IComparer<UserMonster> {
        public MonsterRarityComparer() {

        }

        public int Compare(UserMonster a, UserMonster b) {
            int result = -a.Rarity.CompareTo(b.Rarity);
            if (result != 0) {
                return result;
            }
            return CompareOther(a, b);
        }
    }

    public class MonsterLvComparer : MonsterBaseCompare, IComparer<UserMonster> {
        public MonsterLvComparer() {

        }

        public int Compare(UserMonster a, UserMonster b) {
            int result = -a.Level.CompareTo(b.Level);
            if (result != 0) {
                return result;
            }
            return CompareOther(a, b);
        }
    }

    public class MonsterDateComparer : MonsterBaseCompare, IComparer<UserMonster> {
        public MonsterDateComparer() {

        }

        public int Compare(UserMonster a, UserMonster b) {
            int result = -a.ReceivedDate.CompareTo(b.ReceivedDate);
            if (result != 0) {
                return result;
            }
            return CompareOther(a, b);
        }
    }

    public class MonsterColNoComparer : MonsterBaseCompare, IComparer<UserMonster> {
        public MonsterColNoComparer() {

        }

        public int Compare(UserMonster a, UserMonster b) {
            int result = a.MasterMonster.CollectionNo.CompareTo(b.MasterMonster.CollectionNo);
            if (result != 0) {
                return result;
            }
            return CompareOther(a, b);
        }
    }

    public static UserMonster CreateNewUserMonster(MasterMonster masterMonster) {
        UserMonster userMonster = new UserMonster();
        userMonster.MonsterId = masterMonster.Id;
        userMonster.Id = GuidService.GetGUID();
        userMonster.Level = 1;
        userMonster.PersonalityType = GetRandomEnum<PersonalityTypeEnum>();
        while (userMonster.PersonalityType == PersonalityTypeEnum.NONE){
            userMonster.PersonalityType = GetRandomEnum<PersonalityTypeEnum>();
        }
        System.Random random = RandomService.GetRandom();
        userMonster.RebirthAtk = random.Next(1, 12);
        userMonster.RebirthDef = random.Next(1, 12);
        userMonster.RebirthHp = random.Next(1, 12);
        userMonster.RebirthSpeed = random.Next(1, 12);
        userMonster.EffortAtk = 0;
        userMonster.EffortDef = 0;
        userMonster.EffortHp = 0;
        userMonster.EffortSpeed = 0;
        userMonster.ActiveSkillList = GetListSkill(userMonster.MonsterId);
        userMonster.UnlockSkillList = new List<string>();
        userMonster.IsNew = true;
        userMonster.ReceivedDate = TimeHelper.CurrentTimeStamp();
        userMonster.ActionHistoryList = new List<MonsterActionType>();
        if (masterMonster != null)
        {
            if (masterMonster.RarityType == RarityTypeEnum.FIVE || masterMonster.RarityType == RarityTypeEnum.SIX)
            {
                if(masterMonster.MasterMonsterFamily != null)
                {
                    if (masterMonster.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.MONPASS
                    || masterMonster.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.RARE_GACHA)
                    {
                        userMonster.IsFavourite = true;
                    }
                }
            }
        }
        return userMonster;
    }

    public static UserMonster CreateNewUserMonster(MasterBotMonster botMonster) {
        UserMonster userMonster = new UserMonster();
        userMonster.Id = string.Format("{0}/{1}", GuidService.GetGUID(), botMonster.Id);
        userMonster.MonsterId = botMonster.MonsterId;
        userMonster.Level = (ushort)botMonster.Level;
        userMonster.OverLimitLevel = (ushort)botMonster.OverLimit;
        userMonster.PersonalityType = botMonster.PersonalityType;
        userMonster.RebirthAtk = botMonster.RebirthAtk;
        userMonster.RebirthDef = botMonster.RebirthDef;
        userMonster.RebirthHp = botMonster.RebirthHp;
        userMonster.RebirthSpeed = botMonster.RebirthSpd;
        userMonster.EffortAtk = botMonster.EffortAtk;
        userMonster.EffortDef = botMonster.EffortDef;
        userMonster.EffortHp = botMonster.EffortHp;
        userMonster.EffortSpeed = botMonster.EffortSpd;
        int numSkill = botMonster.ActiveSkillList.Count;
        userMonster.ActiveSkillList = botMonster.ActiveSkillList.ConvertAll<CommonObj.ItemNum>((CommonObj.Item s) => new CommonObj.ItemNum(s.Id, 24 / numSkill));
        userMonster.UnlockSkillList = new List<string>();
        userMonster.IsNew = true;
        userMonster.ReceivedDate = TimeHelper.CurrentTimeStamp();
        userMonster.ActionHistoryList = new List<MonsterActionType>();
        userMonster.ItemId = botMonster.MonsterItemId;
        return userMonster;
    }

    public UserMonster UnlockNewMonster(string monsterId) {
        if (string.IsNullOrEmpty(monsterId)) {
            return null;
        }
        UserMonster monster = FindById(monsterId);
        if (monster != null) {
            if (monster.IsNew) {
                monster.IsNew = false;
                _dao.Update(monster);
            }
        }
        return monster;
    }

    public void LockMonster(string monsterId, bool lockMonster) {
        if (string.IsNullOrEmpty(monsterId)) {
            return;
        }
        UserMonster monster = FindById(monsterId);
        if (monster != null) {
            if (monster.IsLocked) {
                if (!monster.IsFavourite) {
                    monster.IsFavourite = true;
                    _dao.Update(monster);
                }
            }
            else if (monster.IsFavourite != lockMonster) {
                monster.IsFavourite = lockMonster;
                _dao.Update(monster);
            }
        }
    }

    public void UpdateMonster(string monsterId) {
        UserMonster monster = SF.Get<MonsterService>().GetUserMonsterById(monsterId);
        if (monster == null) {
            return;
        }
        _dao.Update(monster);
    }

    private static T GetRandomEnum<T>(){
        Array A = Enum.GetValues(typeof(T));
        return (T)A.GetValue(RandomService.RandomRange(0, A.Length - 1));
    }

    public static List<CommonObj.ItemNum> GetListSkill(string monsterId){
        List<CommonObj.ItemNum> roulleteList = new List<CommonObj.ItemNum>();
        if(string.IsNullOrEmpty(monsterId)) {
            return roulleteList;
        }
        MasterMonster monster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(monsterId);
        if(monster != null && monster.MasterMonsterFamily != null) {
            var roulette = monster.MasterMonsterFamily.RoulettePointList;
            if(roulette != null && roulette.Count > 0) {
                foreach(MasterMonsterFamily.RoulettePoint roululetePoint in roulette) {
                    CommonObj.ItemNum item = new CommonObj.ItemNum();
                    item.Id = roululetePoint.SkillId;
                    item.Num = roululetePoint.Point;
                    roulleteList.Add(item);
                }
            }

        }
        return roulleteList;
    }

    public static UserMonster CreateNewUserMonster(UserMonster userMonster, MasterMonster masterMonster) {
        return new UserMonster(){
            MonsterId = masterMonster.Id,
            IsNew = true,
            Id = GuidService.GetGUID()
        };
    }

    public static BusinessResult SaveNewUserMonsterFromList(List<UserMonster> userMonsterLst, bool isCheckFull = false, bool isGacha = false) {
        BusinessResult result = new BusinessResult();
        CRUD<UserMonster> userMonsterCrud = CRUDFactory.GetCRUDByModel<UserMonster>();
        if (isCheckFull) {
            if (SF.Get<UserInfoService>().isMonsterBoxFull(userMonsterLst.Count)) {
                result.result = BusinessResult.FAIL;
                result.errorCode = BusinessResult.ERROR_CODE_MONSTER_BOX_IS_FULL;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_MONSTER_BOX_IS_FULL;
                return result;
            }
        }

        if (userMonsterLst != null && userMonsterLst.Count > 0) {
            userMonsterLst.ForEach(s => {
                userMonsterCrud.Insert(s);
            });
            UserDataSyncService.InvokeIfNeeded(null);
            if (!isGacha)
            {
                SF.Get<UserMonsterCollectionService>().SaveList(userMonsterLst, 1);
                for (int i = 0; i < userMonsterLst.Count; i++)
                {
                    if (userMonsterLst[i].OverLimitLevel > 0)
                    {
                        SF.Get<UserMonsterCollectionService>().SaveHighestOverLimit(userMonsterLst[i]);
                    }
                }
                userMonsterLst.ForEach(m => {
                    SF.Get<CollectionRewardService>().CheckCollectionByMonster(m);
                });
            }
        }
        UserDataSyncService.InvokeIfNeeded(null);
        result.result = BusinessResult.SUCCESS;

        return result;
    }

    public MasterMonster FindMasterMonsterById(string monsterId) {
        CRUD<MasterMonster> masterCrud = CRUDFactory.GetCRUDByModel<MasterMonster>();
        return masterCrud.FindById(monsterId);
    }

    public UserMonster NewMonsterToShowDetail(string monsterId) {
        MasterMonster masterMonster = FindMasterMonsterById(monsterId);
        if (masterMonster == null) {
            return null;
        }

        UserMonster userMonster = new UserMonster();
        userMonster.Id = "-1";
        userMonster.ChangeMasterMonsterId(monsterId);
        userMonster.Level = 1;
        userMonster.Exp = 0;
        userMonster.EffortAtk = 0;
        userMonster.EffortDef = 0;
        userMonster.EffortHp = 0;
        userMonster.EffortSpeed = 0;
        userMonster.OverLimitLevel = 0;
        userMonster.RebirthAtk = 0;
        userMonster.RebirthDef = 0;
        userMonster.RebirthHp = 0;
        userMonster.RebirthSpeed = 0;
        userMonster.UnlockSkillList = new List<string>();
        return userMonster;
    }

    public UserMonster NewMonsterToShowMaxParams(string monsterId, bool isMaxLimit = false) {
        MasterMonster masterMonster = FindMasterMonsterById(monsterId);
        if (masterMonster == null) {
            return null;
        }

        UserMonster userMonster = new UserMonster();
        userMonster.Id = "-1";
        userMonster.ChangeMasterMonsterId(monsterId);
        userMonster.Level = (masterMonster.MaxLevel);
        userMonster.Exp = 0;
        userMonster.EffortAtk = 0;
        userMonster.EffortDef = 0;
        userMonster.EffortHp = 0;
        userMonster.EffortSpeed = 0;
        if (isMaxLimit) {
            userMonster.OverLimitLevel = 99;
        }
        else {
            userMonster.OverLimitLevel = 0;
        }
        userMonster.RebirthAtk = 0;
        userMonster.RebirthDef = 0;
        userMonster.RebirthHp = 0;
        userMonster.RebirthSpeed = 0;
        userMonster.UnlockSkillList = new List<string>();
        userMonster.PersonalityType = PersonalityTypeEnum.NONE;
        return userMonster;
    }

    public UserMonster CloneNewMonster(UserMonster userMonster, int hpEffort = 0, int atkEffort = 0, int defEffort = 0, int spdEffort = 0) {
        UserMonster masterMonster = new UserMonster();
        masterMonster.Id = userMonster.Id;
        masterMonster.ChangeMasterMonsterId(userMonster.MonsterId);
        masterMonster.Level = userMonster.Level;
        masterMonster.Exp = userMonster.Exp;
        masterMonster.EffortAtk = userMonster.EffortAtk - atkEffort;
        masterMonster.EffortDef = userMonster.EffortDef - defEffort;
        masterMonster.EffortHp = userMonster.EffortHp - hpEffort;
        masterMonster.EffortSpeed = userMonster.EffortSpeed - spdEffort;
        masterMonster.OverLimitLevel = (userMonster.OverLimitLevel);
        masterMonster.RebirthAtk = (userMonster.RebirthAtk);
        masterMonster.RebirthDef = (userMonster.RebirthDef);
        masterMonster.RebirthHp = (userMonster.RebirthHp);
        masterMonster.RebirthSpeed = (userMonster.RebirthSpeed);
        masterMonster.PersonalityType = (userMonster.PersonalityType);
        masterMonster.ActiveSkillList = userMonster.ActiveSkillList;
        masterMonster.UnlockSkillList = userMonster.UnlockSkillList;
        masterMonster.ActionHistoryList = userMonster.ActionHistoryList;
        masterMonster.IsLockedEffort = userMonster.IsLockedEffort;
        masterMonster.Awake = userMonster.Awake;
        masterMonster.IsUnlockSecondItem = userMonster.IsUnlockSecondItem;
        return masterMonster;
    }

    public void Update(UserMonster monster, bool isAsync = false) {
        if (isAsync) {
            ThreadUtil.Run(
                () => {
                    _dao.Update(monster);
                }
            );
        }
        else {
            _dao.Update(monster);
        }
    }

    public UserMonster ForgetSkill(UserMonster monster, int numberSkill) {
        if (monster.UnlockSkillList.Count >= numberSkill) {
            for (int index = 0; index < numberSkill; index++) {
                monster.UnlockSkillList.RemoveAt(0);
            }
        }
        _dao.Update(monster);
        return monster;
    }

    public List<UserMonster> UpdateListMonster(List<UserMonster> listMonster) {
        foreach (UserMonster m in listMonster) {
            _dao.Update(m);
        }
        return listMonster;
    }

    public UserMonster GetFusionMonster(string MasterMonsterId) {
        List<UserMonster> userMonsterList = GetAllUserMonster();
        if (userMonsterList != null) {
            UserMonster monster = userMonsterList.Where(monster1 => monster1.MonsterId == MasterMonsterId).FirstOrDefault<UserMonster>();
            if (monster != null) {
                return monster;
            }
        }

        return NewMonsterToShowDetail(MasterMonsterId);
    }

    /// <summary>
    /// lấy độ hiếm của quái bằng số sao, mặc định là 1 sao
    /// </summary>
    /// <param name="monsterId"> masterID của quái</param>
    /// <returns></returns>
    public int GetMonsterRarity(string monsterId) {
        int rarityType = 1;
        MasterMonster master = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(monsterId);
        if (master != null) {
            switch (master.RarityType) {
                case RarityTypeEnum.TWO:
                    rarityType = 2;
                    break;
                case RarityTypeEnum.THREE:
                    rarityType = 3;
                    break;
                case RarityTypeEnum.FOUR:
                    rarityType = 4;
                    break;
                case RarityTypeEnum.FIVE:
                    rarityType = 5;
                    break;
                case RarityTypeEnum.SIX:
                    rarityType = 6;
                    break;
            }
        }
        return rarityType;
    }

    public virtual UserMonster GetUserMonsterById(string userMonsterId, bool isFromDb = false)
    {
        //avoid access db is speed > using dictionary
        var userMonster = isFromDb == false ? _dao.FindById(userMonsterId) : _dao.FindByIdFromDB(userMonsterId);

        if (userMonster == null)
        {
            UserRental userRental = SF.Get<RentalService>().GetUserRetalIsRental();
            if (userRental != null && userRental.MonsterObj != null)
            {
                if (userRental.UserMonsterId == userMonsterId || userRental.MonsterObj.Id == userMonsterId)
                    userMonster = userRental.MonsterObj;
            }

        }

        return userMonster;
    }

    /// <summary>
    /// get monmster bao gồm cả thuê
    /// </summary>
    /// <returns></returns>
    public List<UserMonster> GetAllUserMonster()
    {
        List<UserMonster> all = _dao.GetListAll();
        if (all == null)
        {
            all = new List<UserMonster>();
        }
        UserRental userRental = SF.Get<RentalService>().GetUserRetalIsRental();
        if (userRental != null && userRental.MonsterObj != null)
        {
            all.Add(userRental.MonsterObj);
        }
        return all;
    }

    /// <summary>
    /// kiểm tra sở hữu quái v
    /// </summary>
    /// <param name="Id">MasterMonsterId</param>
    /// <returns></returns> true là sở hữu, còn false là chưa sở hữu
    public bool IsOwnerMonster(string Id)
    {
        var lstAll = _dao.GetListAll();
        for (int i = 0; i < lstAll.Count; i++)
        {
            if (lstAll[i].MasterMonster.Id == Id)
            {
                return true;
            }
        }

        return false;
    }

    public void DeleteMonster(string userMonsterId) {
        CRUDFactory.GetCRUDByModel<UserMonster>().Delete(userMonsterId);
    }

    //BOBA-406
    // Kiểm tra người dùng có monster 5 &&6 sao
    public List<List<string>> GetMonster5And6Star()
    {
        // thứ 1 là lưu 5 sao, thứ 2 là 6 sao
        var check = new List<List<string>>(2);
        var monster6Star = new List<string>();
        var monster5Star = new List<string>();

        var allMonsterUser = _dao.GetListAll();

        for (var i=0; i < allMonsterUser.Count(); i++){
            var userMonster = allMonsterUser[i];
            // only for normal quest
            if (userMonster.MasterMonster.MonsterType != MonsterType.NORMAL) {
                continue;
            }
            
            if (userMonster.MasterMonster.RarityType == RarityTypeEnum.FIVE){
                monster5Star.Add(userMonster.MasterMonster.Id);
            }

            if (userMonster.MasterMonster.RarityType == RarityTypeEnum.SIX){
                monster6Star.Add(userMonster.MasterMonster.Id);
            }
        }
        
        check.Add(monster5Star);
        check.Add(monster6Star);
        return check;
    }


    /// <summary>
    /// Check xem có monter 5, 6 sao thức tinh hay không
    /// </summary>
    /// <returns></returns>
    public List<UserMonster> GetAllMonsterAwake(AwakeType AwakeType)
    {
        var rs = new List<UserMonster>();
        List<UserMonster> all = _dao.GetListAll();
        if (all == null)
        {
            all = new List<UserMonster>();
        }
        UserRental userRental = SF.Get<RentalService>().GetUserRetalIsRental();
        if (userRental != null && userRental.MonsterObj != null)
        {
            all.Add(userRental.MonsterObj);
        }

        if (all != null)
        {
            for (var i = 0; i < all.Count; i++)
            {
                if (all[i].MasterMonster.MasterMonsterFamily.AwakeType == AwakeType)
                {
                    rs.Add(all[i]);
                }
            }
        }
        return rs;
    }

    public enum UserMonsterSortEnum {
        NONE,       ///<No Use
        ATK,        ///<Sort by Atk
        DEF,        ///<Sort by Def
        HP,         ///<Sort by Hp
        SPEED,      ///<Sort by Speed
        FAVOURITE,  ///<Sort by Favourite
        ATTRIBUTE,  ///<Sort by Attribute
        CLASS,      ///<Sort by Class
        RARITY,     ///<Sort by rarity
        LV,         ///<Sort by lv
        RECEIVED_DATE,///<Sort by Date
        COLLECTION_NO,///<Sort by Collection No
        EVOLUTION,
    }

    public enum UserMonsterClassEnum {
        NONE,
        DRAGON,
        WARRIOR,
        MAGICIAN,
        FLY,
        FAIRY,
        ZOMBIE,
        GHOST,
        GOD,
        ROBOT,
        ANGEL,
        INSECT,
        PLAN,
        DEMI_HUMAN,
        DIVING,
        MINERAL,
        EVIL_SPIRIT,
    }
}
