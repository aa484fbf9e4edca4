/*
 * Stores user achievement records through a CRUD object taken from the factory, and adds a list of
 * used monster ids to per-monster usage counters. CountMonsterUsed groups duplicates first, so
 * each distinct monster is read and written once.
 */
using System.Collections.Generic;
using System.Linq;

using AppData;
using BriteLix;

public class AchievementService : DomainService<UserAchievement>
{
	public AchievementService()
	{
		Crud = CRUDFactory.GetCRUDByModel<UserAchievement>();
	}

	public void Update(UserAchievement ac)
	{
		Crud.Update(ac);
	}

    public virtual UserAchievementWrapper FindOne()
	{
        // FindOne returns UserAchievementWrapper.Instance() rather than going through Crud.
        return UserAchievementWrapper.Instance();
	}

    public void CountMonsterUsed(List<string> lstMonster)
    {
        UserMonsterCollectionService userMonsterCollectionService = SF.Get<UserMonsterCollectionService>();
        CRUD<UserMonsterCollection>  CrudMonsterCollection = CRUDFactory.GetCRUDByModel<UserMonsterCollection>();

        //summarize all monster used time
        IEnumerable<IGrouping<string, string>> monsterGroup = from s in lstMonster
                                group s by s
            into g
                                select g;

        // Example: ["a","b","a"] gives groups a (2) and b (1), so a's UsedTimes rises by 2; ids
        // without a collection record are skipped.
        foreach (var group in monsterGroup)
        {
            UserMonsterCollection monsterCollection = userMonsterCollectionService.FindById(group.Key);
            if (monsterCollection != null)
            {
                monsterCollection.UsedTimes += group.Count();
                CrudMonsterCollection.Update(monsterCollection);
            }
        }


    }
}
