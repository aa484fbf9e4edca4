/*
 * Holds a static table from each maintenance area to the screens it covers, plus a Title and Url
 * read from a JSON object. Both Deserialize overloads pass through ParseObject. ParseObject leaves
 * the previous values in place when the input is null or is not a JSON object.
 */
using System.Collections.Generic;
using MiniJSON;

public class MaintenanceData{
	/// <summary>
	/// Key is the maintenance area, value is the list of screens it closes. Most areas list one
	/// screen, but QUEST lists six and SHOP and STRENGTHEN list two each. The dictionary reference
	/// is readonly, but the lists inside can still be changed.
	/// </summary>
	public static readonly Dictionary<MaintenanContextEnum, List<ContextEnum>> MaintenanMap = new Dictionary<MaintenanContextEnum, List<ContextEnum>> {
		{
			MaintenanContextEnum.MISSION,
			new List<ContextEnum>() {
				ContextEnum.SCENE_MISSION
			}
		},
		{
			MaintenanContextEnum.GIFTBOX,
			new List<ContextEnum>() {
				ContextEnum.SCENE_PRESENT
			}
		},
		{
			MaintenanContextEnum.QUEST,
			new List<ContextEnum>() {
				ContextEnum.SCENE_EVENT_QUEST,
				ContextEnum.SCENE_MATERIAL_QUEST_POOL,
				ContextEnum.SCENE_MULTI_EVENT,
				ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW,
				ContextEnum.SCENE_SELECT_TEAM_MULTI,
				ContextEnum.SCENE_TICKET_NEW
			}
		},
		{
			MaintenanContextEnum.PVP,
			new List<ContextEnum>() {
				ContextEnum.SCENE_EVRARIO_MODE
			}
		},
		{
			MaintenanContextEnum.MONSTER_BOX,
			new List<ContextEnum>() {
				ContextEnum.SCENE_MONSTER_BOX_MAIN
			}
		},
		{
			MaintenanContextEnum.TEAM_EDIT,
			new List<ContextEnum>() {
				ContextEnum.SCENE_EDIT_TEAM_MONSTER
			}
		},
		{
			MaintenanContextEnum.STRENGTHEN,
			new List<ContextEnum>() {
				ContextEnum.SCENE_STRENGTHEN,
				ContextEnum.SCENE_STRENGTHEN_INFO
			}
		},
		{
			MaintenanContextEnum.EVOLUTION,
			new List<ContextEnum>() {
				ContextEnum.SCENE_EVOLUTION
			}
		},
		{
			MaintenanContextEnum.REBIRTH,
			new List<ContextEnum>() {
				ContextEnum.SCENE_REBIRTH
			}
		},
		{
			MaintenanContextEnum.SKILL_BOX,
			new List<ContextEnum>() {
				ContextEnum.SCENE_SKILL_JEWEL_BOX_HOLDER
			}
		},
		{
			MaintenanContextEnum.SELL_MONSTER,
			new List<ContextEnum>() {
				ContextEnum.SCENE_SELL_MONSTER
			}
		},
		{
			MaintenanContextEnum.SELL_SKILL,
			new List<ContextEnum>() {
				ContextEnum.SCENE_SELL_SKILL_JEWEL
			}
		},
		{
			MaintenanContextEnum.RENTAL,
			new List<ContextEnum>() {
				ContextEnum.SCENE_MONSTER_RENTAL
			}
		},
		{
			MaintenanContextEnum.COLLECTION,
			new List<ContextEnum>() {
				ContextEnum.SCENE_MONSTER_COLLECTION
			}
		},
		{
			MaintenanContextEnum.MATERIAL,
			new List<ContextEnum>() {
				ContextEnum.SCENE_MATERIAL
			}
		},
		{
			MaintenanContextEnum.MONSTER_ITEM,
			new List<ContextEnum>() {
				ContextEnum.SCENE_RUNE_SHOP
			}
		},
		{
			MaintenanContextEnum.GACHA,
			new List<ContextEnum>() {
				ContextEnum.SCENE_GACHA
			}
		},
		{
			MaintenanContextEnum.SHOP,
			new List<ContextEnum>() {
				ContextEnum.SCENE_BUY_DIAMOND,
				ContextEnum.SCENE_SHOP
			}
		},
		{
			MaintenanContextEnum.FRIEND,
			new List<ContextEnum>() {
				ContextEnum.SCENE_FRIEND
			}
		},
		{
			MaintenanContextEnum.HELP,
			new List<ContextEnum>() {
				ContextEnum.SCENE_HELP
			}
		},
		{
			MaintenanContextEnum.OPTION,
			new List<ContextEnum>() {
				ContextEnum.SCENE_OPTION_MENU_LIST
			}
		},
		{
			MaintenanContextEnum.RANK_RECORD,
			new List<ContextEnum>() {
				ContextEnum.SCENE_ACHIEVEMENT
			}
		},
		{
			MaintenanContextEnum.PURCHASE_INFO,
			new List<ContextEnum>() {
				ContextEnum.SCENE_MENU_BUY_COIN_INFO
			}
		},
		{
			MaintenanContextEnum.CHANGE_NICK_NAME,
			new List<ContextEnum>() {
				ContextEnum.SCENE_CHANGE_NICK_NAME
			}
		},
		{
			MaintenanContextEnum.BACKUP_DATA,
			new List<ContextEnum> () {
				ContextEnum.SCENE_MENU_BACKUP_DATA
			}
		},
		{
			MaintenanContextEnum.ARENA_BATTLE,
			new List<ContextEnum> () {
				ContextEnum.SCENE_GACHI_MODE
			}
		},
		{
			MaintenanContextEnum.ARENA_RANKING,
			new List<ContextEnum> () {
				ContextEnum.SCENE_ARENA_RANKING
			}
		},

	};

	/// <summary>
	/// Read from the "title" key by ParseObject.
	/// </summary>
	public string Title {get; set;}
	/// <summary>
	/// Read from the "url" key by ParseObject.
	/// </summary>
	public string Url {get; set;}

	public void Deserialize (Dictionary<string, object> dict)
	{
		ParseObject (dict);
	}
	
	public void Deserialize (string json)
	{
		// Text that is not a JSON object, such as an array or invalid JSON, casts to null and the
		// call does nothing.
		Dictionary<string, object> dict = Json.Deserialize (json) as Dictionary<string, object>;
		
		if (dict != null)
		{
			ParseObject (dict);
		}
	}
	
	public void ParseObject (Dictionary<string, object> data)
	{
		// For non-null data both fields are overwritten every time, so a missing key replaces the
		// old value with whatever JsonParser.GetString returns.
		if (data != null)
		{
			Title = JsonParser.GetString (data, "title");
			Url = JsonParser.GetString (data, "url");
		}
	}
}
