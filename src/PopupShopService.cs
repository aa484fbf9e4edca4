/*
 * Tracks each user's state for one-time shop popups: whether each one is unlocked, shown, timed or
 * completed. UpdateUserPopup seeds a user record for every master popup on this device and syncs
 * per-group purchase counters. The UnlockPopup overloads react to stage, gacha and PvP results by
 * passing matching inactive records to ActiveOneTimeShop, which applies user filters, device type
 * and group purchase limits and logs a SHOW action. CompleteOneTimeShop counts purchases per group
 * package, deactivates popups and logs a BUY action. Multi-record updates are wrapped between
 * StorageHelper.Begin and Commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppData;
using static CommonObj;
using Battle;

public class PopupShopService : DomainService<UserOneTimeShop>
{
    /// <summary>
    /// Per-user purchase counters for each group's packages, looked up by the master group's Id.
    /// </summary>
    private CRUD<UserOneTimeShopGroup> _groupCrud;
    public PopupShopService() : base()
    {
        _cRUD = CRUDFactory.GetCRUDByModel<UserOneTimeShop>();
        _groupCrud = CRUDFactory.GetCRUDByModel<UserOneTimeShopGroup>();
    }

    public List<MasterOneTimeShop> GetAvailablePopup()
    {
        // Only active popups whose timer has not started (ActivedDate == 0) are returned, with the
        // highest Priority first.
        return GetActivePopup().Select(s => s.MasterOneTimeShop).OrderByDescending(s => s.Priority).ToList();
    }

    public void UpdateUserPopup() {
        // Keeps masters meant for every device or for exactly the current device type.
        var listMaster = CRUDFactory.GetCRUDByModel<MasterOneTimeShop>().GetListAll().Where(s => s.DeviceType == DeviceTypeEnum.ALL || s.DeviceType == VersionControl.GetDeviceType());
        var listGroupMaster = CRUDFactory.GetCRUDByModel<MasterOneTimeShopGroup>().GetListAll();

        StorageHelper.Begin();
        foreach(var master in listMaster){
            var popup = _cRUD.FindById(master.Id);
            if(popup == null){
                // Seeds the record as inactive. ActiveOneTimeShop stores it only when its master
                // resolves, so this loop retries unresolved ids on later calls.
                ActiveOneTimeShop(master.Id, String.Empty, false);        
            }
        }

        foreach (var masterGroup in listGroupMaster)
        {
            var groupUser = _groupCrud.FindById(masterGroup.Id);
            if(groupUser == null){
                groupUser = new UserOneTimeShopGroup(masterGroup);
                // A user group the user has never seen is saved right away, even with nothing
                // bought yet.
                _groupCrud.Update(groupUser);
            }
            else{
                var isDifferent = false;
                // Only adds packages that are new in the master, with a count of 0. Existing
                // counts are kept, and packages dropped from the master stay in the user list.
                foreach(var package in masterGroup.PackageList){
                    var userPackage = groupUser.PackageList.FirstOrDefault(s => s.Id == package.Id);
                    if(userPackage == null){
                        groupUser.PackageList.Add(new ItemNum(){Id = package.Id, Num = 0});
                        isDifferent = true;
                    }
                }

                if(isDifferent){
                    _groupCrud.Update(groupUser);
                }
            }
        }
        StorageHelper.Commit();
    }

    private IEnumerable<UserOneTimeShop> GetInactivePopup() {
        // These are the candidates for unlocking: not active, never completed, master present and
        // allowed on this device.
        return CRUDFactory.GetCRUDByModel<UserOneTimeShop>().GetListAll().Where(s => !s.IsActive && s.CompletedDate == 0 && s.MasterOneTimeShop != null && VersionControl.CheckDeviceType(s.MasterOneTimeShop.DeviceType));
    }
    private IEnumerable<UserOneTimeShop> GetActivePopup() {
        UserFilterService filterService = SF.Get<UserFilterService>();
        // Once ActivePopup stamps ActivedDate, a popup drops out of this list even though IsActive
        // stays true.
        return _cRUD.GetListAll().Where(s => s.IsActive && s.MasterOneTimeShop != null && filterService.CheckValidUser(s.MasterOneTimeShop.UserFilterList) && 
                                        VersionControl.CheckDeviceType(s.MasterOneTimeShop.DeviceType) && s.ActivedDate == 0);
    }

    private IEnumerable<UserOneTimeShop> GetActivePopup(string groupId)
    {
        // Does no filter or device checks; CompleteOneTimeShop uses it to close every active popup
        // of a group.
        return _cRUD.GetListAll().Where(s => s.IsActive && s.MasterOneTimeShop != null && s.MasterOneTimeShop.GroupId == groupId);
    }

    /// <summary>
    /// Returns false when the popup has no stored record, including a popup not yet saved. Returns
    /// true when it has no group or the user list is empty. Returns false once any package count
    /// reaches its master Num; for example, master Num 1 with user Num 1 blocks the popup.
    /// </summary>
    private bool CheckGroupTime(string popupId) {
        var popup = _cRUD.FindById(popupId);
        if(popup != null){
            var groupMaster = popup.MasterOneTimeShopGroup;
            if(groupMaster == null){
                return true;
            }
            if(groupMaster.UserOneTimeShopGroup == null) {
                // Builds the user group in memory only; nothing is saved here.
                groupMaster.UserOneTimeShopGroup = new UserOneTimeShopGroup(groupMaster);
            }

            if(ListUltis.IsEmpty(groupMaster.UserOneTimeShopGroup.PackageList)){
                return true;
            }
            
            foreach(var package in groupMaster.UserOneTimeShopGroup.PackageList){
                var listMasterPopup = groupMaster.PackageList.FirstOrDefault(s => s.Id == package.Id);
                if(listMasterPopup != null && package.Num >= listMasterPopup.Num){
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    public void ActivePopup(string popupId) {
        var popup = _cRUD.FindById(popupId);
        // The timer is stamped once, and only for active popups whose master sets a nonzero
        // ActiveTime.
        if(popup != null && popup.IsActive && popup.ActivedDate == 0 && popup.MasterOneTimeShop.ActiveTime != 0){
            popup.ActivedDate = TimeHelper.CurrentTimeStamp();
            _cRUD.Update(popup);
        }
    }

    public long GetRemainTimePackage(int maxTime, long activeDate) {
        long remainTime = 0;
        // Converts maxTime from minutes to milliseconds and subtracts the time elapsed since
        // activeDate. With maxTime 30 and 10 minutes elapsed, 20 minutes remain. The result goes
        // negative after expiry because it is not clamped.
        remainTime = maxTime * TimeHelper.MILISECOND_IN_MINUTE - (TimeHelper.CurrentTimeStamp() - activeDate);
        return remainTime;
    }

    public void UnlockPopup(string stageId, bool isWin, AttributeTypeEnum leaderAttributeType) {
        var resultType = isWin ? ResultTypeEnum.WIN : ResultTypeEnum.LOSE;
        // A HOME popup matches when it lists the stage, its result type is NONE or equal to this
        // result, its attribute list is empty or holds the leader's attribute, and the stage has
        // not already triggered it.
        var listPopup = GetInactivePopup().Where(s => s.MasterOneTimeShop.SceneType == SceneTypeEnum.HOME && s.MasterOneTimeShop.StageIds.Contains(stageId) 
                                                    && (s.MasterOneTimeShop.ResultType == ResultTypeEnum.NONE || s.MasterOneTimeShop.ResultType == resultType)
                                                    && (s.MasterOneTimeShop.AttributeTypeList.Count == 0 || s.MasterOneTimeShop.AttributeTypeList.Contains(leaderAttributeType))
                                                    && !s.ActivedStageList.Contains(stageId));
        foreach(var popup in listPopup) {
            ActiveOneTimeShop(popup.Id, stageId);
        }
    }

    public void UnlockPopup(string gachaId, List<string> monsterIds) {
        var listPopup = GetInactivePopup().Where(s => s.MasterOneTimeShop.SceneType == SceneTypeEnum.GACHA 
                                                    && s.MasterOneTimeShop.GachaIds.Contains(gachaId) && !s.ActivedGachaList.Contains(gachaId));
        foreach(var popup in listPopup) {
            // With IsCheckMonster set, the popup fires only if every pulled monster exists in the
            // master data and none of them is FIVE rarity. An empty pull never fires it.
            if(popup.MasterOneTimeShop.IsCheckMonster){
                if(monsterIds.Count == 0){
                    continue;
                }
                var crudMonster = CRUDFactory.GetCRUDByModel<MasterMonster>();
                // The lookup is lazy; All runs it and stops at the first monster that fails.
                var monsters = monsterIds.Select(monsterId => {
                    return crudMonster.FindById(monsterId);
                });
                if(monsters.All(masterMonster => masterMonster != null && masterMonster.RarityType != RarityTypeEnum.FIVE)){
                    ActiveOneTimeShop(popup.Id, gachaId);
                }
            }
            else{
                ActiveOneTimeShop(popup.Id, gachaId);
            }
        }
    }

    public void UnlockPopup(PvpModeType pvpMode, bool isWin) {
        var resultType = isWin ? ResultTypeEnum.WIN : ResultTypeEnum.LOSE;
        var listPopup = GetInactivePopup().Where(s => s.MasterOneTimeShop.SceneType == SceneTypeEnum.PVP_RESULT
                                                    && (s.MasterOneTimeShop.PvpType == PvpModeType.ALL || s.MasterOneTimeShop.PvpType == pvpMode)
                                                    && (s.MasterOneTimeShop.ResultType == ResultTypeEnum.NONE || s.MasterOneTimeShop.ResultType == resultType));
        foreach(var popup in listPopup) {
            // No item id is passed, so nothing is recorded to stop repeats. The popup can fire
            // again after any later PvP result while it stays inactive and uncompleted.
            ActiveOneTimeShop(popup.Id);
        }
    }

    /// <summary>
    /// Acts only when the requested state differs from the stored one or the record is new, and
    /// only when the master resolves. Otherwise the popup is returned unchanged and, if new,
    /// unsaved.
    /// </summary>
    public UserOneTimeShop ActiveOneTimeShop(string id, string itemId = "", bool isActived = true) {
        var popup = _cRUD.FindById(id);
        var isNewPopup = false;
        if(popup == null){
            popup = new UserOneTimeShop {
                Id = id, IsActive = false
            };
            isNewPopup = true;
        }

        if(popup.IsActive != isActived || isNewPopup) {
            if(popup.MasterOneTimeShop != null){
                // Deactivating an existing PvP popup stamps CompletedDate, which removes it from
                // the unlock pool for good.
                if(!isActived && !isNewPopup && popup.MasterOneTimeShop.SceneType == SceneTypeEnum.PVP_RESULT){
                    popup.CompletedDate = TimeHelper.CurrentTimeStamp();
                }
                var userFilter = SF.Get<UserFilterService>();
                var isValid = userFilter.CheckValidUser(popup.MasterOneTimeShop.UserFilterList);
                // IsActive ends true only when activation was asked for and the user filter,
                // device type and group limit all pass.
                popup.IsActive = isActived && isValid && VersionControl.CheckDeviceType(popup.MasterOneTimeShop.DeviceType) 
                                    && CheckGroupTime(popup.Id);
                if(popup.IsActive){
                    // An empty itemId logs SHOW alone. Otherwise the item is recorded by scene
                    // type so the same gacha or stage cannot trigger it again. An itemId with any
                    // other scene type is neither recorded nor logged.
                    if(string.IsNullOrEmpty(itemId)){
                        var action = new OneTimeShopAction(popup.Id, ShopActionType.SHOW, null);
                        ActionWriter.InitWithAction(action).Write();
                    }
                    else if(popup.MasterOneTimeShop.SceneType == SceneTypeEnum.GACHA){
                        popup.ActivedGachaList.Add(itemId);
                        var action = new OneTimeShopAction(popup.Id, ShopActionType.SHOW, itemId);
                        ActionWriter.InitWithAction(action).Write();
                    }
                    else if(popup.MasterOneTimeShop.SceneType == SceneTypeEnum.HOME){
                        popup.ActivedStageList.Add(itemId);
                        var action = new OneTimeShopAction(popup.Id, ShopActionType.SHOW, null, itemId);
                        ActionWriter.InitWithAction(action).Write();
                    }
                }
                // Saved even when the checks fail, so the stored record keeps IsActive false.
                _cRUD.Update(popup);
            }
        }
        return popup;
    }

    /// <summary>
    /// The group path runs only when packageId matches a package in the user group. For example,
    /// with master Num 2, the first buy sets the count to 1 and deactivates just this popup while
    /// CompletedDate stays 0, so it can unlock again. The second buy reaches 2 and closes every
    /// active popup in the group.
    /// </summary>
    public void CompleteOneTimeShop(string id, string packageId = "") {
        var popup = _cRUD.FindById(id);
        if(popup.UserOneTimeShopGroup != null){
            foreach(var package in popup.UserOneTimeShopGroup.PackageList){
                if(package.Id == packageId){ 
                    StorageHelper.Begin();
                    package.Num++;
                    _groupCrud.Update(popup.UserOneTimeShopGroup);
                    var listPackageMaster = popup.MasterOneTimeShopGroup.PackageList.FirstOrDefault(s => s.Id == package.Id);
                    if(listPackageMaster != null && package.Num >= listPackageMaster.Num){
                        var listPopup = GetActivePopup(popup.UserOneTimeShopGroup.Id);
                        foreach(var p in listPopup){
                            p.IsActive = false;
                            if(p.Id == popup.Id){
                                // Only the popup that was bought gets a completion time; the other
                                // popups in the group are just deactivated.
                                p.CompletedDate = TimeHelper.CurrentTimeStamp();
                            }
                            _cRUD.Update(p);
                        }
                    }
                    else{
                        popup.IsActive = false;
                        _cRUD.Update(popup);
                    }
                    SF.Get<MissionService>().CheckMissionOneTimeGacha(popup.Id);
                    SF.Get<MissionService>().SendOneTimeGachaAction(popup.Id);
                    StorageHelper.Commit();
                    // The BUY action is written after the storage commit.
                    var action = new OneTimeShopAction(popup.Id, ShopActionType.BUY, null, null, packageId);
                    ActionWriter.InitWithAction(action).Write();
                    return;
                }
            }
        }
        // Guarding on CompletedDate keeps a repeated call from completing the popup twice or
        // firing the mission checks again.
        if(popup.CompletedDate == 0){
            StorageHelper.Begin();
            popup.IsActive = false;
            popup.CompletedDate = TimeHelper.CurrentTimeStamp();
            _cRUD.Update(popup);
            SF.Get<MissionService>().CheckMissionOneTimeGacha(popup.Id);
            SF.Get<MissionService>().SendOneTimeGachaAction(popup.Id);
            StorageHelper.Commit();
            var action = new OneTimeShopAction(popup.Id, ShopActionType.BUY, null, null, packageId);
            ActionWriter.InitWithAction(action).Write();
        }
    }

    public void StartCountOneTime(string missionId){
        
    }

    public MasterOneTimeShop FindMasterById(string id) {
        CRUD<MasterOneTimeShop> crud = CRUDFactory.GetCRUDByModel<MasterOneTimeShop>();
        return crud.FindById(id);
    }

    public List<UserOneTimeShop> GetAllList() 
    {
        List<UserOneTimeShop> popupShops = new List<UserOneTimeShop>();
        // Returns every stored record as is, with no active, filter or device checks.
        popupShops = _cRUD.GetListAll();
        return popupShops;
    }

    public void DeleteData()
    {
        // Clears only the popup records; the group purchase counters in _groupCrud are left in
        // place.
        _cRUD.DeleteAll();
    }
}
