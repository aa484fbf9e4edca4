/*
 * Holds an arena ranking reward master record: id, title, description and a list of RewardRange
 * entries from ranking_reward_list. Unlike the class and point reward masters, this list is kept
 * in source order and is not sorted. Either Deserialize overload reaches ParseObject, which
 * ignores a null dictionary, and ResetRef is empty.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using static CommonObj;

namespace AppData
{
  //アリーナのランキング報酬のマスター///
  public class MasterArenaRankingReward : JsonSerializer
  {
    //キーとなるプロパティー 

    public string Id { get; private set; }

    public string Title { get; private set; }

    public string Description { get; private set; }

    public List<RewardRange> RankingRewardList { get; private set; }

    //serialize 

    public string GetId()
    {
      return this.Id.ToString();
    }

    /// <summary>
    /// Returns the CRUD's stored serialization for Id rather than one built from the current
    /// properties.
    /// </summary>
    public string Serialize()
    {
      return CRUDFactory.GetCRUDByModel<MasterArenaRankingReward>().GetSerializeFromDB(Id);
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
      this.RankingRewardList = RewardRange.ParseList(JsonParser.GetListDict(data, "ranking_reward_list", null));
    }

    /* external link  */
    public void ResetRef()
    {
    }

  }
}
