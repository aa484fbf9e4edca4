/*
 * Holds one arena tip read from JSON: a title, a description, and a help page id with its button
 * text, each empty when its key is missing.
 */
using System.Collections.Generic;
using Master;
using MiniJSON;
using UnityEngine;

namespace AppData
{
	public class MasterArenaTip : JsonSerializer
	{
		public MasterArenaTip ()
		{
		}
		public string Id { get; private set; }
		public string Title { get; private set; }
		public string Description { get; private set; }
		public string HelpPageId { get; private set; }
		public string HelpButtonText { get; private set; }
		public string GetId ()
		{
			return Id;
		}

		/// <summary>
		/// Returns the stored JSON for Id from the tip CRUD table, not a form built from the
		/// properties.
		/// </summary>
		public string Serialize ()
		{
			return CRUDFactory.GetCRUDByModel<MasterArenaTip> ().GetSerializeFromDB (Id);
		}

		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}

		/// <summary>
		/// Text that does not parse to a JSON object is skipped, leaving the properties unchanged.
		/// </summary>
		public void Deserialize (string json)
		{

			Dictionary<string, object> dict = Json.Deserialize (json) as Dictionary<string, object>;
			if (dict != null) {
				ParseObject (dict);
			}

		}

		private void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
				Id = JsonParser.GetString (data, "id", string.Empty);
				Title = JsonParser.GetString (data, "title", string.Empty);
				Description = JsonParser.GetString (data, "description", string.Empty);
				HelpPageId = JsonParser.GetString (data, "help_page_id", string.Empty);
				HelpButtonText = JsonParser.GetString (data, "help_button_text", string.Empty);
			}
		}
		/// <summary>
		/// Nothing to clear: this record caches no lookups of other master data.
		/// </summary>
		public void ResetRef ()
		{
		}
	}
}
