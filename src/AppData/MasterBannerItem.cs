/*
 * Describes one banner item read from JSON: a title, an image id, a link type, a url, an in-app
 * scene target, and App targets read from app_ios_obj, app_adr_obj and app_pc_obj. ParseObject
 * builds the nested Scene and App objects from their sub-dictionaries. Scene maps an app type name
 * to AppTypeEnum and keeps an extra parameter; App keeps a schema and an install url. Each nested
 * class can turn itself back into a dictionary with the same keys it reads.
 */
using System.Collections.Generic;
using Master;
using MiniJSON;
using UnityEngine;

namespace AppData
{
	public class MasterBannerItem : JsonSerializer
	{
		public MasterBannerItem ()
		{
		}

		public class Scene
		{
			public Scene (Dictionary<string, object> data)
			{
				// With a null dictionary, AppType stays at the enum's zero value and ExtraParam
				// stays null.
				if (data != null) {
					// app_type is read as a string, empty when absent, and converted by
					// ParseEnumDefault.
					AppType = JsonParser.ParseEnumDefault<AppTypeEnum> (JsonParser.GetString (data, "app_type", string.Empty));
					ExtraParam = JsonParser.GetString (data, "extra_param", string.Empty);
				}
			}

			public AppTypeEnum AppType { get; private set; }

			public string ExtraParam { get; private set; }

			public static List<App> ParseList (List<object> list)
			{
				List<App> retList = new List<App> ();
				foreach (object obj in list) {
					Dictionary<string, object> dic = (Dictionary<string, object>)obj;
					App work = new App (dic);
					retList.Add (work);
				}
				return retList;
			}

			public Dictionary<string, object> ToDict ()
			{
				// Writes AppType by its name, the string form the constructor reads.
				Dictionary<string, object> ret = new Dictionary<string, object> () 
				{
					{"app_type",AppType.ToString()},
					{"extra_param",ExtraParam}
				};
				return ret;
			}

			public static List<object> ToList (List<App> list)
			{
				List<object> ret = new List<object> ();
				foreach (App work in list) {
					ret.Add (work.ToDict ());
				}
				return ret;
			}
		}

		public class App
		{
			public App (Dictionary<string, object> data)
			{
				// A null dictionary leaves Schema and InstalUrl null rather than empty.
				if (data != null) {
					Schema = JsonParser.GetString (data, "schema", string.Empty);
					// The JSON key is install_url, while the property keeps the InstalUrl
					// spelling.
					InstalUrl = JsonParser.GetString (data, "install_url", string.Empty);
				}
			}

			public string Schema { get; private set; }

			public string InstalUrl { get; private set; }

			/// <summary>
			/// The list must not be null and every element must be a dictionary; otherwise the
			/// foreach or the cast throws.
			/// </summary>
			public static List<App> ParseList (List<object> list)
			{
				List<App> retList = new List<App> ();
				foreach (object obj in list) {
					Dictionary<string, object> dic = (Dictionary<string, object>)obj;
					App work = new App (dic);
					retList.Add (work);
				}
				return retList;
			}

			public Dictionary<string, object> ToDict ()
			{
				Dictionary<string, object> ret = new Dictionary<string, object> () 
				{
					{"schema",Schema.ToString()},
					{"install_url",InstalUrl}
				};
				return ret;
			}

			public static List<object> ToList (List<App> list)
			{
				List<object> ret = new List<object> ();
				foreach (App work in list) {
					ret.Add (work.ToDict ());
				}
				return ret;
			}
		}

		public string Id { get; private set; }
		public string Title { get; private set; }
		public string ImageId { get; private set; }
		public LinkTypeEnum LinkType { get; private set; }
		public Scene SceneObj { get; private set; }
		public App AppIosObj { get; private set; }
		public App AppAdrObj { get; private set; }
		public App AppPcObj { get; private set; }
		public string Url { get; private set; }
		#region CRUDTableInterface実装
		/// <summary>
		/// クラス情報をユニークにするためのキー
		/// </summary>
		/// <returns>The identifier.</returns>
		public string GetId ()
		{
			// Throws while Id is still null, that is, before any successful parse.
			return Id.ToString ();
		}

		/// <summary>
		/// クラス変数をJSON形式に変換
		/// </summary>
		/// <returns>The serialize.</returns>
		public string Serialize ()
		{
			return CRUDFactory.GetCRUDByModel<MasterBannerItem> ().GetSerializeFromDB (Id);
		}

		/// <summary>
		/// Dictionaryからクラス変数に変換
		/// </summary>
		/// <param name="dict">Dictionary.</param>
		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}

		/// <summary>
		/// JSON文字列からクラス変数に変換
		/// </summary>
		/// <param name="json">Json.</param>
		public void Deserialize (string json)
		{

			Dictionary<string, object> dict = Json.Deserialize (json) as Dictionary<string, object>;
			if (dict != null) {
				ParseObject (dict);
			}

		}
		#endregion
		private void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
				Id = JsonParser.GetString (data, "id", string.Empty);
				Title = JsonParser.GetString (data, "title", string.Empty);
				ImageId = JsonParser.GetString (data, "image_id", string.Empty);
				// link_type is read as a string, empty when absent, and converted by
				// ParseEnumDefault into LinkTypeEnum.
				LinkType = JsonParser.ParseEnumDefault<LinkTypeEnum> (JsonParser.GetString (data, "link_type", string.Empty));
				// Each nested object is always created, even when its key is missing, so SceneObj
				// and the three App properties are non-null after parsing; only their fields may
				// be null.
				SceneObj = new Scene (JsonParser.GetDict (data, "scene_obj", null));
				AppIosObj = new App (JsonParser.GetDict (data, "app_ios_obj", null));
				AppAdrObj = new App (JsonParser.GetDict (data, "app_adr_obj", null));
				AppPcObj = new App (JsonParser.GetDict (data, "app_pc_obj", null));
				Url = JsonParser.GetString (data, "url", string.Empty);
			}
		}

		public void ResetRef ()
		{
		}
	}
}
