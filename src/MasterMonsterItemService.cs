/*
 * Domain service for master monster items that lists the items offered in the exchange and equips
 * an item on one of a user monster's two rune slots. Init must run first, since it creates the
 * CRUD objects the list and update methods use.
 */
using System.Linq;
using BriteLix;
using System.Collections.Generic;

/// <summary>
/// Domain service class for Item in master_monster_item table
/// </summary>
public class MasterMonsterItemService : DomainService<AppData.MasterMonsterItem>, BriteLix.IService
{
    CRUD<AppData.UserMonster> _crudUserMonster;

    public MasterMonsterItemService() : base()
    {
    }

    public void Init()
    {
        _crud = CRUDFactory.GetCRUDByModel<AppData.MasterMonsterItem>();
        _crudUserMonster = CRUDFactory.GetCRUDByModel<AppData.UserMonster>();
    }

    public List<AppData.MasterMonsterItem> GetMasterMonsterItemList()
    {
        // Keeps items whose IsNotShowInEvrarioExchange flag is false and sorts them with the
        // highest Priority first.
        List<AppData.MasterMonsterItem> masterMonsterItems = _crud.GetListAll()
                                                                  .Where(s => s.IsNotShowInEvrarioExchange == false)
                                                                  .OrderByDescending(s => s.Priority)
                                                                  .ToList();
        return masterMonsterItems;
    }

    /// <summary>
    /// Returns false without changes for a missing monster or one of type MATERIAL_FUSION.
    /// Otherwise it writes the item id into ItemId or ItemId2, records 1 or 2 in
    /// CommonLogicManager.Instance.ItemChange, saves the monster, then runs the mission and
    /// challenge checks and a sync.
    /// </summary>
    virtual public bool UpdateUserMonsterItem(string monsterId, string masterMonsterItemId, bool isRuneSlot1)
    {
        AppData.UserMonster userMonster = SF.Get<MonsterService>().GetUserMonsterById(monsterId, false);

        if(userMonster == null || userMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION)
            return false;

        if(isRuneSlot1)
        {
            userMonster.ItemId = masterMonsterItemId;
            CommonLogicManager.Instance.ItemChange = 1;
        }   
        else
        {
            userMonster.ItemId2 = masterMonsterItemId;
            CommonLogicManager.Instance.ItemChange = 2;
        }
        _crudUserMonster.Update(userMonster);

        SF.Get<MissionService>().CheckCompleteMission(MissionConditionTypeEnum.EQUIP_ITEM, null, null);
        SF.Get<ChallengeMissionService>().CheckEquipRune(masterMonsterItemId, userMonster);

        UserDataSyncService.SyncForLogic(DataLogicType.EXCHANGE_WAI_WAI_POINT);

        return true;
    }

    public void writeItemExchangeLog(string userMonsterId, int evraRioPoint, string itemId)
    {
        var itemExchangeAction = new ItemExchangeAction(userMonsterId, evraRioPoint, itemId);
        var actionWriter = ActionWriter.InitWithAction(itemExchangeAction);
        actionWriter.Write();
    }
}
