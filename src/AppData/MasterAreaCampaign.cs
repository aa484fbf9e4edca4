/*
 * Holds one area campaign master record: a campaign type, a start and end date, a weekday list and
 * the list of areas it covers, all read from a JSON object in ParseObject. Both Deserialize
 * overloads end in ParseObject. A null dictionary, or text that is not a JSON object, leaves the
 * properties unchanged. Serialize returns the CRUD's stored serialization for Id rather than a
 * rendering of the current fields, and ResetRef has nothing to clear because no lookups are
 * cached.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using static CommonObj;

namespace AppData
{
    using Item = CommonObj.Item;
  public class MasterAreaCampaign : JsonSerializer
  {

    public string Id { get; private set; }

    public string Title { get; private set; }

    public string Description { get; private set; }

    public CampaignTypeEnum CampaignType { get; private set; }

    public long StartDate { get; private set; }

    public long EndDate { get; private set; }

    public List<DayOfWeekTypeEnum> DayOfWeekTypeList { get; private set; }

    public List<Item> AreaList { get; private set; }

    //serialize 

    public string GetId()
    {
      return this.Id.ToString();
    }

    public string Serialize()
    {
      return CRUDFactory.GetCRUDByModel<MasterAreaCampaign>().GetSerializeFromDB(Id);
    }

    public void Deserialize(Dictionary<string, object> dict)
    {
      this.ParseObject(dict);
    }

    public void Deserialize(string json)
    {
      // Json.Deserialize can yield an array or a scalar. The as cast turns those into null, and
      // the method then ignores them.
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
      this.CampaignType = JsonParser.ParseEnumDefault<CampaignTypeEnum>(JsonParser.GetString(data, "campaign_type", string.Empty));
      this.StartDate = JsonParser.GetLong(data, "start_date", 0L);
      this.EndDate = JsonParser.GetLong(data, "end_date", 0L);
      this.DayOfWeekTypeList = JsonParser.GetListEnum<DayOfWeekTypeEnum>(data, "day_of_week_type_list", null);
      this.AreaList = Item.ParseList(JsonParser.GetListDict(data, "area_list", null));
    }

    /* external link  */
    public void ResetRef()
    {
    }

  }
}
