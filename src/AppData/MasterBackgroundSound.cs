/*
 * Describes one background sound read from JSON: playback settings and a resource id.
 * MasterResource resolves that id through CRUDFactory and keeps the result until ResetRef is
 * called.
 */
using System.Collections.Generic;
using Master;
using MiniJSON;
using UnityEngine;

namespace AppData
{
	public class MasterBackgroundSound : JsonSerializer
	{
		public MasterBackgroundSound ()
		{
		}
		public string Id { get; private set; }
		public string Name { get; private set; }
		public bool IsLoop{ get; private set; }
		public bool IsStreaming{ get; private set; }
		public float Volume{ get; private set; }
		public string ResourceId{ get; private set; }
		public int CompressorValue{ get; private set; }
		public string GetId ()
		{
			return Id.ToString ();
		}

		public string Serialize ()
		{
			return CRUDFactory.GetCRUDByModel<MasterBackgroundSound> ().GetSerializeFromDB (Id);
		}

		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}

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
				Name = JsonParser.GetString (data, "name", string.Empty);
				// When their keys are missing, the sound loops, does not stream, plays at volume
				// 1.0 and has compressor value 100.
				IsLoop = JsonParser.GetBool (data, "is_loop", true);
				IsStreaming = JsonParser.GetBool (data, "is_streaming", false);
				Volume = JsonParser.GetFloat (data, "volume", 1.0f);
				ResourceId = JsonParser.GetString (data, "resource_id", string.Empty);
				CompressorValue = JsonParser.GetInt (data, "compressor_value", 100);
			}
		}

		MasterResource _masterResource;
		public MasterResource MasterResource {
			get {
				// A null lookup is not cached, so each read tries again until a matching resource
				// exists.
				if (_masterResource == null) {
					CRUD<MasterResource> crud = CRUDFactory.GetCRUDByModel<MasterResource>();
					_masterResource = crud.FindById(ResourceId);					
				}

				return _masterResource;
			}
		}

		/// <summary>
		/// Returns an empty string, not null, when no resource matches ResourceId, so callers can
		/// test for emptiness.
		/// </summary>
		public string LocalResourcePath {
			get {
				if (MasterResource != null) {
					return MasterResource.LocalPath;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Clears the cached resource so the next MasterResource read queries again with the
		/// current ResourceId.
		/// </summary>
		public void ResetRef ()
		{
			_masterResource = null;
		}
	}
}
