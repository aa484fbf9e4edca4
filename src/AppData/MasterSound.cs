/*
 * Holds one sound record parsed from a JSON dictionary, covering playback settings such as loop,
 * volume and preload, plus a ResourceId that points to a resource record. MasterResource looks
 * that record up on first read and caches it, and LocalResourcePath reads its LocalPath through
 * it, falling back to an empty string. ResetRef clears the cache so that a changed ResourceId is
 * looked up again.
 */
using System.Collections.Generic;

namespace AppData
{
    public class MasterSound : JsonSerializer

    {
        // Cache resource
        private MasterResource _masterResource;

        #region Constructors

        public MasterSound() { }

        #endregion

        #region Member Variable

        public string Id { get; private set; }

        public string Name { get; private set; }

        public bool IsLoop { get; private set; }

        public float Volume { get; private set; }

        public float DuckValue { get; private set; }

        public bool IsPreload { get; private set; }

        public string ResourceId { get; private set; }

        public MixRefTypeEnum MixRefType { get; private set; }

        public SoundTypeEnum SoundType { get; private set; }

        #endregion

        #region JsonSerializer implement methods

        public string GetId()
        {
            // Returns the string Id unchanged; a null Id throws NullReferenceException.
            return Id.ToString();
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterSound>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }
        public void Deserialize(string json)
        {
            // Text that is not a JSON object leaves the instance unchanged.
            Dictionary<string, object> dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data == null)
                return;
            
            Id = JsonParser.GetString(data, "id");
            Name = JsonParser.GetString(data, "name");
            IsLoop = JsonParser.GetBool(data, "is_loop");
            // Volume and DuckValue are read as floats, and no range is enforced here.
            Volume = JsonParser.GetFloat(data, "volume");
            DuckValue = JsonParser.GetFloat(data, "duck_value");
            IsPreload = JsonParser.GetBool(data, "is_preload");
            ResourceId = JsonParser.GetString(data, "resource_id");
            MixRefType = JsonParser.ParseEnumDefault<MixRefTypeEnum>(JsonParser.GetString(data, "mix_ref_type"));
            SoundType = JsonParser.ParseEnumDefault<SoundTypeEnum>(JsonParser.GetString(data, "sound_type"));
        }
        #endregion

        #region refs - Use to cache ref data - call resetRef when updating when updating database

        public MasterResource MasterResource
        {
            get
            {
                // Only a found resource is cached; a ResourceId with no record causes a new lookup
                // on each read.
                if (_masterResource == null)
                {
                    CRUD<MasterResource> crud = CRUDFactory.GetCRUDByModel<MasterResource>();
                    _masterResource = crud.FindById(ResourceId);
                }

                return _masterResource;
            }
        }

        public string LocalResourcePath
        {
            get
            {
                // Gives an empty string, not null, when the resource record is missing.
                if (MasterResource != null) return MasterResource.LocalPath;
                return string.Empty;
            }

        }

        public void ResetRef()
        {
            _masterResource = null;
        }
        #endregion

    }
}
