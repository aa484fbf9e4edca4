/*
 * Holds one summon pool master record parsed from JSON: a title, a description, a pool condition
 * type and a gauge value. Both Deserialize overloads end in ParseObject, which replaces all five
 * properties from the dictionary. Serialize fetches the stored text for Id from the CRUD store for
 * this model. ResetRef has nothing to clear because the record holds no cached references.
 */
using System.Collections.Generic;

namespace AppData {
  public class MasterSummonPool : JsonSerializer {
    public string Id { get; private set; }

    public string Title { get; private set; }

    public string Description { get; private set; }

    public PoolConditionType ConditionType { get; private set; }

    public int GaugeValue { get; private set; }

    public MasterSummonPool() {
    }

    public string GetId()
    {
      return Id.ToString();
    }
    
    public string Serialize() {
      return CRUDFactory.GetCRUDByModel<MasterSummonPool>().GetSerializeFromDB(Id);
    }
    
    public void Deserialize(Dictionary<string, object> dict) {
      ParseObject(dict);
    }

    public void Deserialize(string json) {
      var responseData = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

      if(responseData != null) {
        ParseObject(responseData);
      }
    }

    void ParseObject(Dictionary<string, object> data) {
      if(data != null) {
        Id = JsonParser.GetString(data, "id");
        Title = JsonParser.GetString(data, "title");
        Description = JsonParser.GetString(data, "description");
        ConditionType = JsonParser.ParseEnumDefault<PoolConditionType>(JsonParser.GetString(data, "condition_type"));
        GaugeValue = JsonParser.GetInt(data, "gauge_value");
      }
    }

    public void ResetRef()
    {
    }
  }
}
