/*
 * Records which skill jewels the user has owned, keyed by master jewel id. SaveList flags each
 * incoming jewel as new when no POSSESSION record exists for its id. It then saves POSSESSION for
 * those ids, so later calls treat them as known.
 */
using System.Collections.Generic;
using System.Linq;
using AppData;

public class UserSkillJewelCollectionService : DomainService<UserSkillJewelCollection>
{
    public UserSkillJewelCollectionService()
    {
        fda = CRUDFactory.GetCRUDByModel<UserSkillJewelCollection>();
    }

    //スキルジュエル持っているかの保存
    public void Save(string masterSkillJewelId, int state)
    {
        //state状態は
        //NONE = 0, 
        //POSSESSION = 1, //持っている

        var collectionInfo = fda.FindById(masterSkillJewelId);
        // Upsert: a missing record is created with the master id as its key; an existing one only
        // has its state changed.
        if (collectionInfo == null)
        {
            collectionInfo = new UserSkillJewelCollection();
            collectionInfo.Id = masterSkillJewelId;
            collectionInfo.State = (byte)state;
            fda.Insert(collectionInfo);
        }
        else
        {
            collectionInfo.State = (byte)state;
            fda.Update(collectionInfo);
        }
    }

    //今、持っているのかチェックしてますが

    public bool IsUserSkillJewelExistCollection(string masterSkillJewelId)
    {
        var lst = fda.GetListAll();
        if (lst == null || lst.Count == 0)
            return false;
        // A record with this id but another state, such as NONE = 0, counts as not owned.
        return lst.Where(obj => obj.Id == masterSkillJewelId && obj.State == (int)UserSkillJewelCollection.StateType.POSSESSION).FirstOrDefault() != null;
    }

    //スキルジュエル持っているかの保存
    public List<UserSkillJewelNew> SaveList(List<UserSkillJewel> userSkillJewelLst)
    {
        var userSkillJewelNewLst = new List<UserSkillJewelNew>();
        var isNewByJewelId = new Dictionary<string, bool>();//全部同じのやつある場合は、一回処理しかしない
        if (userSkillJewelLst != null && userSkillJewelLst.Count > 0)
        {
            foreach (var userSkillJewel in userSkillJewelLst)
            {
                var userSkillJewelNew = new UserSkillJewelNew();
                userSkillJewelNew.userSkillJewel = userSkillJewel;
                // Duplicate jewel ids reuse the first lookup, so every copy in one batch gets the
                // same flag; for example, two copies of an unowned jewel are both marked new.
                if (isNewByJewelId.ContainsKey(userSkillJewel.SkillJewelId))
                {
                    userSkillJewelNew.isNew = isNewByJewelId[userSkillJewel.SkillJewelId];
                }
                else
                {
                    //コレクションあるかを確認
                    var isExist = IsUserSkillJewelExistCollection(userSkillJewel.SkillJewelId);
                    isNewByJewelId.Add(userSkillJewel.SkillJewelId, !isExist);
                    userSkillJewelNew.isNew = !isExist;
                }
                userSkillJewelNewLst.Add(userSkillJewelNew);
            }
        }

        //SAVE

        if (isNewByJewelId != null && isNewByJewelId.Count > 0)
        {
            // Saving runs only after the whole list is classified, so every lookup sees the state
            // from before this call. Only ids flagged new are saved.
            foreach (var pair in isNewByJewelId)
            {
                if (pair.Value)
                    Save(pair.Key, (int)UserSkillJewelCollection.StateType.POSSESSION);
            }
        }

        // Keeps the input order and length; null or empty input gives an empty list.
        return userSkillJewelNewLst;
    }
}
