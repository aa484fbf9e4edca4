/*
 * Holds a user's quantity of one material, keyed by Id, and converts it to and from a dictionary
 * and JSON like the other user models. NeedLogTime returns true. MasterMaterial loads the master
 * record by Id on first use and caches it in _masterMaterial until ResetRef clears it. IconId,
 * Title and NeedQuantity all read through that cached record.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
	public class UserMaterial : BaseModel,JsonSerializer, UserModel
	{
		public	int Quantity { get; set; }
		/// <summary>
		/// Cache behind MasterMaterial; ResetRef clears it so the next access fetches it again.
		/// </summary>
		MasterMaterial _masterMaterial;

		public UserMaterial ()
		{

		}


		public string GetId ()
		{
			return Id;
		}

		public string Serialize ()
		{
			return Json.Serialize (ToDict ());
		}

		public override bool NeedLogTime(){
			return true;
		}


		public Dictionary<string, object> ToDict ()
		{
			var dict = GetDefaultDict ();

			dict.Add ("id", Id);
			dict.Add ("quantity", Quantity);

			return dict;
		}

		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}

		public void Deserialize (string json)
		{
			var dict = Json.Deserialize (json) as Dictionary<string, object>;

			if (dict != null) {
				ParseObject (dict);
			}
		}

		private void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
				ParseDefaultData (data);
				Id = JsonParser.GetString (data, "id", string.Empty);
				Quantity = JsonParser.GetInt (data, "quantity", 0);
			}
		}

		public virtual MasterMaterial MasterMaterial {
			get {
				// No lookup happens while Id is null or empty. If the lookup yields null, the
				// cache stays empty and the next access tries again.
				if (_masterMaterial == null && !string.IsNullOrEmpty (Id)) {
					_masterMaterial = CRUDFactory.GetCRUDByModel<MasterMaterial> ().FindById (Id + "");
				}
				return _masterMaterial;
			}
		}

        public string IconId {
            get {
                // Gives null when no master record is found.
                return MasterMaterial != null ? MasterMaterial.IconId : null;
            }
        }

		public string Title {
			get {
				return MasterMaterial != null ? MasterMaterial.Title : null;
			}
		}

		public void ResetRef(){
			_masterMaterial = null;
		}

		public int NeedQuantity {
			get {
				// Gives 0 when there is no master record or it has no ExchangeObj; otherwise gives
				// that object's Number.
				return MasterMaterial != null && MasterMaterial.ExchangeObj != null ? MasterMaterial.ExchangeObj.Number : 0;
			}
		}
	}

}
