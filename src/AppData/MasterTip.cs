/*
 * Holds one tip master record parsed from JSON, with text, a tip type, an optional image id and an
 * optional monster id. ImageResourceId prefers the tip's own image. Otherwise it falls back to the
 * large image of the monster found through MasterMonster, which queries MonsterService via SF.
 * ResetRef clears the stored monster.
 */
using System.Collections.Generic;

namespace AppData {
  public class MasterTip : JsonSerializer {
    public string Id { get; private set; }

    public string Title { get; private set; }

    public string Content { get; private set; }

    public TipTypeEnum TipType { get; private set; }

    public string ImageId { get; private set; }

    public string MonsterId { get; private set; }

    MasterMonster _masterMonster;

    public MasterTip() {
    }

    public string GetId()
    {
      return Id.ToString();
    }
    
    public string Serialize() {
      return CRUDFactory.GetCRUDByModel<MasterTip>().GetSerializeFromDB(Id);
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
        Content = JsonParser.GetString(data, "content");
        ImageId = JsonParser.GetString(data, "image_id");
        MonsterId = JsonParser.GetString(data, "monster_id");
        TipType = JsonParser.ParseEnumDefault<TipTypeEnum>(JsonParser.GetString(data, "tip_type"));
      }
    }

    public MasterMonster MasterMonster {
      get {
        // The lookup runs on every read while MonsterId is not the empty string, including when it
        // is null. With an empty id, the previously stored monster, if any, is returned.
        if (MonsterId != string.Empty) {
          _masterMonster = SF.Get<MonsterService>().FindMasterMonsterById(MonsterId);
        }

        return _masterMonster;
      }
    }

    // get imageid if None  get monster imageId
    public string ImageResourceId {
      get {
        if (ResourceHelper.IsValideId(ImageId)) {
          return ImageId;
        } else {
          var monster = MasterMonster;
          if (monster != null) {
            return monster.LargeImageId;
          }
        }
        // Reached when ImageId fails the IsValideId check and no monster is found.
        return null;
      }
    }

    public void ResetRef()
    {
      _masterMonster = null;
    }
  }
}
