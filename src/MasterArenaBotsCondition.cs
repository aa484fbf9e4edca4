/*
 * Holds an arena bot condition master record: a point range from PointFrom to PointTo and a
 * TotalBattle count, each read as an int with 0 as the fallback. Unlike the other masters here, it
 * is declared in the global namespace, not in AppData. Both Deserialize overloads reach
 * ParseObject, which ignores a null dictionary, and ResetRef has nothing to clear.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using static CommonObj;

//アリーナの戦うNPCの種類のマスター///
public class MasterArenaBotsCondition : JsonSerializer
{
  //キーとなるプロパティー 

  public string Id { get; private set; }

  public string Title { get; private set; }

  public string Description { get; private set; }

  public int PointFrom { get; private set; }

  public int PointTo { get; private set; }

  public int TotalBattle { get; private set; }

  //serialize 

  public string GetId()
  {
    return this.Id.ToString();
  }

  public string Serialize()
  {
    return CRUDFactory.GetCRUDByModel<MasterArenaBotsCondition>().GetSerializeFromDB(Id);
  }

  public void Deserialize(Dictionary<string, object> dict)
  {
    this.ParseObject(dict);
  }

  public void Deserialize(string json)
  {
    // Text that is not a JSON object makes the as cast return null, so the method returns early
    // and leaves the record as it was.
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
    this.PointFrom = JsonParser.GetInt(data, "point_from", 0);
    this.PointTo = JsonParser.GetInt(data, "point_to", 0);
    this.TotalBattle = JsonParser.GetInt(data, "total_battle", 0);
  }

  /* external link  */
  public void ResetRef()
  {
  }

}
