/*
 * Holds an arena point reward master record. ParseObject reads id, title and description, then
 * sorts PointRewardList ascending by Num immediately after parsing, so the first entry has the
 * lowest Num. Either Deserialize overload reaches ParseObject, which ignores a null dictionary,
 * and ResetRef has nothing to clear.
 */
using System.Linq;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using static CommonObj;

namespace AppData
{
  //アリーナのポイント報酬のマスター///
  public class MasterArenaPointReward : JsonSerializer
  {
    //キーとなるプロパティー 

    public string Id { get; private set; }

    public string Title { get; private set; }

    public string Description { get; private set; }

    public List<ItemNum> PointRewardList { get; private set; }

    //serialize 

    public string GetId()
    {
      return this.Id.ToString();
    }

    public string Serialize()
    {
      return CRUDFactory.GetCRUDByModel<MasterArenaPointReward>().GetSerializeFromDB(Id);
    }

    public void Deserialize(Dictionary<string, object> dict)
    {
      this.ParseObject(dict);
    }

    public void Deserialize(string json)
    {
      Dictionary<string, object> jsonObj = Json.Deserialize(json) as Dictionary<string, object>;
      if (jsonObj == null)
      {
        return;
      }

      this.ParseObject(jsonObj);
    }

    private void ParseObject(Dictionary<string, object> data)
    {
      if (data == null)
      {
        return;
      }

      this.Id = JsonParser.GetString(data, "id", string.Empty);
      this.Title = JsonParser.GetString(data, "title", string.Empty);
      this.Description = JsonParser.GetString(data, "description", string.Empty);
      this.PointRewardList = ItemNum.ParseList(JsonParser.GetListDict(data, "point_reward_list", null));
      // Entries with Num 300, 100 and 200 end up as 100, 200 and 300. Equal Num values keep their
      // source order because OrderBy is stable.
      this.PointRewardList = this.PointRewardList.OrderBy(s => s.Num).ToList();
    }

    /* 外部参照用    */
    public void ResetRef()
    {
    }

  }
}
