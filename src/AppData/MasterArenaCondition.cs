/*
 * Holds an arena entry condition master record: a condition type, filters on attribute, rarity,
 * class, monster and source type, and an int MonsterRequireCondition. ParseObject fills them from
 * a JSON object and is reached through either Deserialize overload. ClassIds and MonsterIds
 * project the item lists to their ids once and cache the result until ResetRef. RarityList instead
 * sorts the parsed rarity list each time it is read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using static CommonObj;

namespace AppData
{
  using Item = CommonObj.Item;
  public class MasterArenaCondition : JsonSerializer
  {

    public string Id { get; private set; }

    public string Title { get; private set; }

    public string Description { get; private set; }

    public ArenaConditionTypeEnum ConditionType { get; private set; }

    public List<AttributeTypeEnum> AttributeTypeList { get; private set; }

    public List<RarityTypeEnum> RarityTypeList { get; private set; }

    public List<Item> ClassList { get; private set; }

    public List<Item> MonsterList { get; private set; }

    /// <summary>
    /// Named after its element type, but read from the source_type_list key.
    /// </summary>
    public List<FamilySourceTypeEnum> FamilySourceTypeEnum { get; private set; }

    public int MonsterRequireCondition { get; private set; }

    /* serialize    */
    public string GetId()
    {
      return this.Id.ToString();
    }

    public string Serialize()
    {
      return CRUDFactory.GetCRUDByModel<MasterArenaCondition>().GetSerializeFromDB(Id);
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
      this.ConditionType = JsonParser.ParseEnumDefault<ArenaConditionTypeEnum>(JsonParser.GetString(data, "condition_type", string.Empty));
      this.AttributeTypeList = JsonParser.GetListEnum<AttributeTypeEnum>(data, "attribute_type_list", null);
      this.RarityTypeList = JsonParser.GetListEnum<RarityTypeEnum>(data, "rarity_type_list", null);
      this.ClassList = Item.ParseList(JsonParser.GetListDict(data, "class_list", null));
      this.MonsterList = Item.ParseList(JsonParser.GetListDict(data, "monster_list", null));
      this.FamilySourceTypeEnum = JsonParser.GetListEnum<FamilySourceTypeEnum>(data, "source_type_list", null);
      this.MonsterRequireCondition = JsonParser.GetInt(data, "monster_require_condition", 0);
    }

    /* external link    */
    public List<RarityTypeEnum> RarityList
    {
      // Sorts RarityTypeList in place and returns that same list, so after the first read
      // RarityTypeList itself is in ascending enum order. A null RarityTypeList throws here.
      get {
        List<RarityTypeEnum> list = RarityTypeList;
        list.Sort();
        return list;
      }
    }

    private List<string> _classIds;
    public List<string> ClassIds 
    {
      get {
        // Built from ClassList on first read and then reused, with ids in ClassList order.
        // MonsterIds below works the same way over MonsterList.
        if(this._classIds == null)
        {
          this._classIds = this.ClassList.Select(s => s.Id).ToList();
        }
        return this._classIds;
      }
    }

    private List<string> _monsterIds;
    public List<string> MonsterIds
    {
      get {
        if(this._monsterIds == null)
        {
          this._monsterIds = this.MonsterList.Select(s => s.Id).ToList();
        }
        return this._monsterIds;
      }
    }

    /// <summary>
    /// Drops both cached id lists so they are rebuilt from ClassList and MonsterList on the next
    /// read. RarityList has no cache to clear.
    /// </summary>
    public void ResetRef()
    {
      this._monsterIds = null;
      this._classIds = null;
    }

  }
}
