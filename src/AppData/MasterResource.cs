/*
 * Holds a downloadable resource's master record: type, URL, file name, checksum, version, image
 * info and dependency ids. ParseObject fills it from a JSON dictionary and picks the checksum key
 * according to a device-memory check. LocalPath joins the file name to PathHelper.FilePath. After
 * SetNullResourceUrl, the URL is no longer kept in memory, and every ResourceUrl read fetches the
 * record from the database instead. IsDownloaded and Name can still change after parsing, through
 * the IsDownloaded setter and SetName.
 */
using System;
using System.Collections.Generic;

namespace AppData
{
    public class MasterResource : JsonSerializer
    {
        public MasterResource() { }

        public string Id { get; private set; }
        public ResourceTypeEnum ResourceType { get; private set; }
        public ResourceSubTypeEnum ResourceSubType { get; private set; }
        public List<Dependency> DependencyList { get; private set; }

        /// <summary>
        /// Backing field, read only while isOptimize is false.
        /// </summary>
        private string resourceUrl;
        /// <summary>
        /// While isOptimize is set, each read loads a fresh record with FindByIdFromDB and returns
        /// that record's URL, which costs one database read per access. Otherwise it returns the
        /// parsed value.
        /// </summary>
        public string ResourceUrl
        {
            get
            {
                if (isOptimize)
                {
                    var record = CRUDFactory.GetCRUDByModel<MasterResource>().FindByIdFromDB(Id);
                    return record.ResourceUrl;
                }

                return resourceUrl;
            }
            private set
            {
                resourceUrl = value;
            }
        }

        public string Checksum { get; private set; }
        public string FileName { get; private set; }
        public int Version { get; private set; }
        public ActionTypeEnum ActionType { get; private set; }
        public bool IsDownloaded { get; set; }
        public List<ImageInfo> ImageInfoList { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// One dependency entry keyed by "resource_id" in both directions, so ToDict writes the
        /// same key ParseList reads.
        /// </summary>
        public class Dependency
        {
            public Dependency()
            {
            }

            public Dependency(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    Id = JsonParser.GetString((IDictionary<string, object>)data, "resource_id");
                }
            }

            public string Id { get; set; }

            /// <summary>
            /// MemberwiseClone makes a shallow copy; because the only field is a string, setting Id
            /// on the copy leaves the original untouched.
            /// </summary>
            public Dependency Copy()
            {
                return (Dependency)this.MemberwiseClone();
            }

            public static List<Dependency> ParseList(List<object> list)
            {
                List<Dependency> result = new List<Dependency>();
                foreach (var o in list)
                {
                    Dictionary<string, object> data = (Dictionary<string, object>)o;
                    Dependency dependency = new Dependency(data);
                    result.Add(dependency);
                }
               
                return result;
            }

            public Dictionary<string, object> ToDict()
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("resource_id", Id);              

                return dict;
            }

            public static List<object> ToList(List<Dependency> list)
            {
                List<object> result = new List<object>();
                foreach (Dependency o in list)
                {
                    result.Add(o.ToDict());                
                }

                return result;
            }
        }

        /// <summary>
        /// Four floats read from "u0", "v0", "u1" and "v1", each 0 when its key is missing or the
        /// dictionary is null; ToDict writes them back under the same keys.
        /// </summary>
        public class ImageInfo
        {
            public ImageInfo(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    u0 = JsonParser.GetFloat(data, "u0", 0f);
                    v0 = JsonParser.GetFloat(data, "v0", 0f);
                    u1 = JsonParser.GetFloat(data, "u1", 0f);
                    v1 = JsonParser.GetFloat(data, "v1", 0f);
                }
            }

            public float u0 { get; private set; }
            public float v0 { get; private set; }
            public float u1 { get; private set; }
            public float v1 { get; private set; }

            public static List<ImageInfo> ParseList(List<object> list)
            {
                List<ImageInfo> result = new List<ImageInfo>();
                foreach (var o in list)
                {
                    Dictionary<string, object> data = (Dictionary<string, object>)o;
                    ImageInfo ship = new ImageInfo(data);
                    result.Add(ship);
                }

                return result;
            }

            public Dictionary<string, object> ToDict()
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("u0", u0);
                dict.Add("v0", v0);
                dict.Add("u1", u1);
                dict.Add("v1", v1);

                return dict;
            }

            public static List<object> ToList(List<ImageInfo> list)
            {
                List<object> result = new List<object>();
                foreach (ImageInfo i in list)
                {
                    result.Add(i.ToDict());
                }

                return result;
            }
        }

        public string GetId()
        {
            return Id.ToString();
        }

        /// <summary>
        /// Returns the stored database copy for Id, not this instance's current values.
        /// </summary>
        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterResource>().GetSerializeFromDB(Id);
        }
        /// <summary>
        /// Set by SetNullResourceUrl and cleared by ParseObject; while true, ResourceUrl reads go
        /// to the database.
        /// </summary>
        private bool isOptimize;
        /// <summary>
        /// Drops the in-memory URL; ResourceUrl reads go to the database until ParseObject runs
        /// again.
        /// </summary>
        public void SetNullResourceUrl()
        {
            isOptimize = true;
            ResourceUrl = null;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            Dictionary<string, object> data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (data != null)
            {
                this.ParseObject(data);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString((IDictionary<string, object>)data, "id");
                ResourceType = JsonParser.ParseEnumDefault<ResourceTypeEnum>(JsonParser.GetString((IDictionary<string, object>)data, "resource_type"));
                ResourceSubType = JsonParser.ParseEnumDefault<ResourceSubTypeEnum>(JsonParser.GetString((IDictionary<string, object>)data, "resource_sub_type"));
            // isOptimize is cleared before ResourceUrl is assigned, so a re-parsed instance serves
            // its own parsed URL again.
            isOptimize = false;
                ResourceUrl = JsonParser.GetString((IDictionary<string, object>)data, "resource_url");
                FileName = JsonParser.GetString((IDictionary<string, object>)data, "file_name");
                Name = JsonParser.GetString((IDictionary<string, object>)data, "name");

                // Devices that pass IsDeviceMemoryOK read "checksum", and others read
                // "resize_checksum", so the same record can yield a different Checksum on
                // different devices.
                string checksum = DeviceHelper.IsDeviceMemoryOK() ? "checksum" : "resize_checksum";
                Checksum = JsonParser.GetString((IDictionary<string, object>)data, checksum);
                
                Version = JsonParser.GetInt(data, "version", 0);
                ActionType = JsonParser.ParseEnumDefault<ActionTypeEnum>(JsonParser.GetString((IDictionary<string, object>)data, "action_type"));
                // IsDownloaded defaults to false when the key is absent and can be changed later
                // through its public setter.
                IsDownloaded = JsonParser.GetBool(data, "is_downloaded", false);
                ImageInfoList = ImageInfo.ParseList(JsonParser.GetListDict(data, "image_info_list"));
                DependencyList = Dependency.ParseList(JsonParser.GetListDict(data, "dependency_list"));
            }
        }

        /// <summary>
        /// Built with Path.Combine, so a rooted FileName replaces PathHelper.FilePath entirely.
        /// </summary>
        public string LocalPath
        {
            get
            {
                return System.IO.Path.Combine(PathHelper.FilePath, FileName);
            }
        }

        /// <summary>
        /// No linked records are cached here, so there is nothing to clear.
        /// </summary>
        public void ResetRef()
        {
        }

        public void SetName(string name)
        {
            Name = name;
        }
    }
}
