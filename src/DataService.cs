/*
 * Clears the stored data for every master or user model type through the CRUD that each enum value
 * maps to, and turns a JSON master-data object into per-model deserializer calls.
 */
#define LOGGER

using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class DataService
{
	public DataService()
	{
	}

	public static void DeleteAllMasterData()
	{
		foreach (MasterModelEnum type in Enum.GetValues(typeof(MasterModelEnum)))
		{
			BaseCRUD crud = CRUDFactory.GetCRUDByModel(type);
			crud.DeleteAll(null);
		}
	}

	public static void DeleteAllUserData()
	{
		foreach (UserModelEnum type in Enum.GetValues(typeof(UserModelEnum)))
		{
			BaseCRUD crud = CRUDFactory.GetCRUDByModel(type);
			crud.DeleteAll(null);
		}
	}

	public static IEnumerator ParseMasterData(string input)
	{
		var entity = Json.Deserialize(input) as Dictionary<string, object>;

		if (entity != null)
		{
			foreach (KeyValuePair<string, object> pair in entity)
			{
				string key = pair.Key;
				// Only keys containing an underscore are used: "A_2" splits into ["A","2"] and "A"
				// is parsed as the enum name, while keys without an underscore are skipped.
				string[] keys = key.Split(new [] { '_' });

				if (keys.Length > 1)
				{
					MasterModelEnum modelEnum = JsonParser.ParseEnum<MasterModelEnum>(keys[0]);
					string value = JsonParser.EscapeJsonString(pair.Value.ToString());

					// The enum value's name must also resolve through Type.GetType to a type
					// deriving from JsonSerializer, otherwise creating the instance or the cast
					// throws.
					Type type = Type.GetType(modelEnum.ToString());
					JsonSerializer deserializer = (JsonSerializer)Activator.CreateInstance(type);
					deserializer.Deserialize(value);
				}

			}
		}

		// All parsing runs on the first MoveNext, before this single yield.
		yield return null;
	}

	public static IEnumerator ParseUserData(string input)
	{
		yield return null;

	}
}
