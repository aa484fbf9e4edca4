/*
 * Holds an arena class reward master record with two reward lists, both sorted ascending by
 * ClassType right after parsing so that callers can walk them in class order. Either Deserialize
 * overload reaches ParseObject, which ignores a null dictionary, and ResetRef is empty because
 * nothing is cached.
 */
using System.Linq;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using static CommonObj;

namespace AppData
{
  public class MasterArenaClassReward : JsonSerializer
  {
    public string Id { get; private set; }

    public string Title { get; private set; }

    public string Description { get; private set; }

    public List<ArenaClassReward> ClassRewardList { get; private set; }

    public List<ArenaClassReward> MainClassRewardList { get; private set; }

    public string GetId()
    {
      return this.Id.ToString();
    }

    public string Serialize()
    {
      return CRUDFactory.GetCRUDByModel<MasterArenaClassReward>().GetSerializeFromDB(Id);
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
      this.ClassRewardList = ArenaClassReward.ParseList(JsonParser.GetListDict(data, "class_reward_list", null));
      // OrderBy is stable, so rewards with the same ClassType keep their order from
      // class_reward_list. The sorted copy replaces the parsed list, and the main list below is
      // treated the same way.
      this.ClassRewardList = this.ClassRewardList.OrderBy(s => s.ClassType).ToList();
      this.MainClassRewardList = ArenaClassReward.ParseList(JsonParser.GetListDict(data, "main_class_reward_list", null));
      this.MainClassRewardList = this.MainClassRewardList.OrderBy(s => s.ClassType).ToList();
    }

    public void ResetRef()
    {
    }

  }

}
