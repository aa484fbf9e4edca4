/*
 * Stores one invitation record as a MiniJSON-serializable model. The constructor fixes Id to "1"
 * and stamps CreatedDate with the current time. ParseObject then overwrites both from the data, so
 * a parsed record keeps only what the dictionary holds.
 */
using MiniJSON;
using System.Collections.Generic;

namespace AppData
{
	public class UserInvitation : BaseModel, JsonSerializer , UserModel
	{
		public UserInvitation()
		{
			// Every new instance gets the same id, "1".
			Id = "1";	//ここ固定
			CreatedDate = TimeHelper.CurrentTimeStamp();
		}
		/// <summary>
		/// 招待情報
		/// </summary>
		public string InvitedInfo{ set; get;}
		/// <summary>
		/// 招待された日
		/// </summary>
		public long CreatedDate{ internal set; get;}
		/// <summary>
		/// プレゼントを受け取った日
		/// </summary>
		public long ReceviceGiftDate{ set; get;}
		/// <summary>
		/// ギフトID
		/// </summary>
		public string GiftId{ set; get;}

		public string GetId ()
		{
			return Id;
		}

		public string Serialize ()
		{
			return Json.Serialize(ToDict ());
		}
		public Dictionary<string, object> ToDict ()
		{
			var dict = GetDefaultDict();
			dict.Add ("id", Id);
			dict.Add ("invited_info", InvitedInfo);
			dict.Add ("created_date", CreatedDate );
			dict.Add ("recevice_gift_date", ReceviceGiftDate);
			dict.Add ("gift_id", GiftId);
			return dict;
		}
		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}
		public void Deserialize (string json)
		{
			var data = Json.Deserialize(json) as Dictionary<string, object>;
			if (data != null) {
				ParseObject(data);
			}
		}
		/// <summary>
		/// Private, so it is reached only through the two Deserialize overloads. A null dictionary
		/// is ignored.
		/// </summary>
		private void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
				ParseDefaultData(data);
				Id                   = JsonParser.GetString(data, "id", string.Empty);
				InvitedInfo          = JsonParser.GetString (data, "invited_info", string.Empty);
				// A missing key sets CreatedDate to 0, replacing the constructor's timestamp.
				CreatedDate          = JsonParser.GetLong   (data, "created_date", 0);
				ReceviceGiftDate     = JsonParser.GetLong  (data, "recevice_gift_date", 0);
				GiftId               = JsonParser.GetString (data, "gift_id", string.Empty);
			}
		}

		public void ResetRef ()
		{
		}
	}
    
}
