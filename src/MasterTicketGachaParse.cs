/// <summary>
/// MasterTicketGachaParse
/// </summary>
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps one gacha ticket entry as an integer object id; ParseList and ToList convert between lists
/// of these and lists of dictionaries keyed by object_id.
/// </summary>
public class MasterTicketGachaParse{
	public MasterTicketGachaParse() { }
	public  MasterTicketGachaParse(Dictionary<string,object> data1)
	{
		// With null data, Id stays 0.
		if (data1 != null)
		{
			Id = JsonParser.GetInt(data1, "object_id");
		}
	}

	/// <summary>
	/// Get Object id
	/// </summary>
	public int Id { get; private set; }

	public static List<MasterTicketGachaParse> ParseList(List<object> list)
	{
		var lib = new List<MasterTicketGachaParse>();
		foreach (var item in list)
		{
			// The explicit cast throws InvalidCastException for any entry that is not a
			// string-keyed dictionary.
			var dataDict = (Dictionary<string, object>)item;
			var parsed = new MasterTicketGachaParse(dataDict);
			lib.Add(parsed);
		}
		return lib;
	}
	
	public Dictionary<string, object> ToDict()
	{
		return new Dictionary<string, object>()
		{
			{"object_id", Id}
			
		};
	}
	
	public static List<object> ToList(List<MasterTicketGachaParse> list)
	{
		var lib = new List<object>();
		foreach (var item in list)
		{
			lib.Add(item.ToDict());
		}
		return lib;
	}
}
