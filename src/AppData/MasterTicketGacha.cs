/*
 * Holds one ticket gacha master record parsed from JSON: display text, image and background ids, a
 * quantity, a priority and the id of the gacha it points to. ParseObject fills these fields. The
 * MasterGacha property resolves GachaId through the CRUD store on first use and caches the record.
 * Id has a public setter, so code outside this class can change it after parsing, which also
 * changes the key that Serialize reads.
 */
using System.Collections.Generic;

namespace AppData {
	public class MasterTicketGacha : JsonSerializer {
		public string Id { get; set; }

		public string Title { get; private set; }

		public string Description { get; private set; }

		public string ImageId { get; private set; }

		public string BackgroundId { get; private set; }

		public string GachaId { get; private set; }

		public int Quantity { get; private set; }

		public int Priority { get; private set; }

		MasterGacha _masterGacha;

		public MasterTicketGacha() {
		}

		public string GetId() {
			return Id.ToString();
		}
		
		public string Serialize() {
			// Reads through the MasterTicketGacha store, so the serialized text comes from
			// that store.
			return CRUDFactory.GetCRUDByModel<MasterTicketGacha>().GetSerializeFromDB(Id);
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
				ImageId = JsonParser.GetString(data, "image_id");
				BackgroundId = JsonParser.GetString(data, "background_id");
				GachaId = JsonParser.GetString(data, "gacha_id");
				Quantity = JsonParser.GetInt(data, "quantity");
				Priority = JsonParser.GetInt(data, "priority");
			}
		}

		public MasterGacha MasterGacha {
			get {
				// Only a non-null result is kept; a missing gacha is looked up again on each
				// access.
				if (_masterGacha == null) {
					_masterGacha = CRUDFactory.GetCRUDByModel<MasterGacha>().FindById(GachaId);
				}
				return _masterGacha;
			}
		}

		public void ResetRef()
		{
		}
	}
}
