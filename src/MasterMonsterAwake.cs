/*
 * Holds a monster awake master record: Atk, Hp, Def and Spd values plus the ids of a passive skill
 * and a special skill. ParseObject fills these from a dictionary reached through either
 * Deserialize overload. The MasterSkillSpecial and MasterPassiveSkill properties later resolve the
 * two ids to AppData skill records through the CRUD layer and cache each one once it is found. The
 * class sits outside the AppData namespace, so it names those types with the AppData prefix.
 */
using System.Collections.Generic;
using MiniJSON;

public class MasterMonsterAwake : JsonSerializer
{
    public string Id { get; private set; }
    public string Title { get; private set; }
    public string Description { get; private set; }
    public int Atk { get; private set; }
    public int Hp { get; private set; }
    public int Def { get; private set; }
    public int Spd { get; private set; }
    public string PassiveSkillId { get; private set; }
    public string SpecialSkillId {get; private set; }

    /// <summary>
    /// Caches for the skill getters. ResetRef leaves them untouched, so a skill that has been found
    /// stays cached for the object's lifetime.
    /// </summary>
    private AppData.MasterSkill _masterSkillSpecial;
    private AppData.MasterPassiveSkill _masterPassiveSkill;

    /// <summary>
    /// Class constructor.
    /// </summary>
    public MasterMonsterAwake()
    {

    }

    public string GetId()
    {
        return Id.ToString();
    }

    public string Serialize()
    {
        return CRUDFactory.GetCRUDByModel<MasterMonsterAwake>().GetSerializeFromDB(Id);
    }

    public void Deserialize(Dictionary<string, object> dict)
    {
        ParseObject(dict);
    }

    public void Deserialize(string json)
    {
        var dict = Json.Deserialize(json) as Dictionary<string, object>;
        if (dict != null)
            ParseObject(dict);
    }

    private void ParseObject(Dictionary<string, object> data)
    {
        if (data != null) {
            Id = JsonParser.GetString(data, "id", string.Empty);
            Title = JsonParser.GetString(data, "title", string.Empty);
            Description = JsonParser.GetString(data, "description", string.Empty);
            Atk = JsonParser.GetInt(data, "atk", 0);
            Hp = JsonParser.GetInt(data, "hp", 0);
            Def = JsonParser.GetInt(data, "def", 0);
            Spd = JsonParser.GetInt(data, "spd", 0);
            PassiveSkillId = JsonParser.GetString(data, "passive_skill_id", string.Empty);
            SpecialSkillId = JsonParser.GetString(data, "special_skill_id", string.Empty);
        }
    }

    public AppData.MasterSkill MasterSkillSpecial
    {
        get
        {
            // A null result is not cached, so a missing or empty SpecialSkillId makes every read
            // call FindById again.
            if (_masterSkillSpecial == null)
            {
                _masterSkillSpecial = CRUDFactory.GetCRUDByModel<AppData.MasterSkill>().FindById(SpecialSkillId);
            }
            return _masterSkillSpecial;
        }
    }

    public AppData.MasterPassiveSkill MasterPassiveSkill
    {
        get
        {
            if (_masterPassiveSkill == null)
            {
                _masterPassiveSkill = CRUDFactory.GetCRUDByModel<AppData.MasterPassiveSkill>().FindById(PassiveSkillId);
            }
            return _masterPassiveSkill;
        }
    }

    public void ResetRef()
    {

    }
}
