/*
 * Records one user action as a log entry: an id, action type, payload, timestamp and device
 * identifiers taken from an ActionBase, plus a list of model changes added through AppendInsert,
 * AppendUpdate and AppendDelete. ToDict flattens all of it, together with the current user info,
 * into a dictionary. Serialize turns that dictionary into JSON, and Deserialize reads part of it
 * back. Write stores the entry as it stands through the ActionWriter CRUD and hands it to
 * ActionLogSyncService, and it takes effect only once per instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Foundation.Databinding;

public class ActionWriter : BaseModel, UserModel, JsonSerializer
{
    /// <summary>
    /// Keys used inside each change entry and in the serialized entry; "data_type" and
    /// "change_list" are written as literals instead.
    /// </summary>
    public const string MODEL = "model";
    public const string ID = "id";
    public const string ACTION = "action";
    public const string DATA = "data";
    public const string DATA_BEFORE = "data_before";
    public const string TIME = "time";
    public const string DEVICE_ID = "device_id";
    public const string IMEI = "imei";
    public const string ANDROID_ID = "android_id";
    public const string SERIAL_NUMBER = "serial_number";
    public const string MAC_ADDRESS = "mac_address";

    /// <summary>
    /// Cached user info, filled by SetUserInfo or, on the first ToDict call, looked up from
    /// storage.
    /// </summary>
    AppData.UserInfo userInfo;
    public Dictionary<string, object> data;
    /// <summary>
    /// Holds one dictionary per appended change, in the order the Append methods were called.
    /// </summary>
    public List<Dictionary<string, object>> changeList;
    /// <summary>
    /// Set by Write so that a second call logs an error instead of storing the entry again.
    /// </summary>
    bool isWritten;

    public string Id { get; private set; }
    public string Type { get; private set; }
    public long Time { get; private set; }
    public string DeviceId { get; private set; }
    public string Imei { get; private set; }
    public string AndroidId { get; private set; }
    public string SerialNumber { get; private set; }
    public string MacAddress { get; private set; }
    /// <summary>
    /// Set only by InitWithAction; the plain constructors leave it false, and ActionWriterCrud
    /// writes to storage only when it is true.
    /// </summary>
    public bool IsPersistent { get; private set; }

    public ActionWriter()
    {
        changeList = new List<Dictionary<string, object>>();
    }

    /// <summary>
    /// An empty seedId takes the action's own uid as Id; otherwise Id comes from StorageManager.MD5
    /// of the seed. If two writers share an Id, ActionWriterCrud.Insert keeps only the later one.
    /// </summary>
    public ActionWriter(ActionBase actionBase, string seedId = "")
    {
        if (string.IsNullOrEmpty(seedId))
        {
            this.Id = actionBase.GetUid();
        } else
        {
            this.Id = StorageManager.MD5(seedId);
        }
        this.Type = actionBase.actionType.ToString();
        this.data = actionBase.ToDict();
        this.changeList = new List<Dictionary<string, object>>();
        this.Time = actionBase.time;
        // Device identifiers come from static members of ActionBase, so each entry carries the
        // values current at construction.
        this.DeviceId = ActionBase.DeviceId;
        this.Imei = ActionBase.Imei;
        this.AndroidId = ActionBase.AndroidId;
        this.SerialNumber = ActionBase.SerialNumber;
        this.MacAddress = ActionBase.MacAddress;
    }

    public ActionWriter(Dictionary<string, object> dict)
    {
        changeList = new List<Dictionary<string, object>>();
        ParseObject(dict);
    }

    /// <summary>
    /// Always "0"; ActionWriterCrud keys this entry on Id, which GetKey returns.
    /// </summary>
    public string GetId()
    {
        return "0";
    }

    public string GetKey()
    {
        return Id;
    }

    public string Serialize()
    {
        Dictionary<string, object> dict = ToDict();
        return MiniJSON.Json.Serialize(dict);
    }

    public ActionWriter SetUserInfo(AppData.UserInfo userInfo)
    {
        this.userInfo = userInfo;
        return this;
    }

    public Dictionary<string, object> ToDict()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add(ID, Id);
        dict.Add("data_type", Type);
        dict.Add(DATA, data);
        dict.Add("change_list", changeList);
        dict.Add(TIME, Time);
        dict.Add(DEVICE_ID, DeviceId);
        dict.Add(IMEI, Imei);
        dict.Add(ANDROID_ID, AndroidId);
        dict.Add(SERIAL_NUMBER, SerialNumber);
        dict.Add(MAC_ADDRESS, MacAddress);
        // When no user info was set, the first ToDict loads one from the UserInfo CRUD and caches
        // it, so later calls reuse that snapshot. If none is found, the "after_userinfo" key is
        // left out.
        if (userInfo == null)
        {
            userInfo = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne();
        }
        if (userInfo != null)
        {
            dict.Add("after_userinfo", userInfo.ToDict());
        }
        return dict;
    }

    public static ActionWriter InitWithAction(ActionBase actionBase)
    {
        return new ActionWriter(actionBase, string.Empty) {
            IsPersistent = actionBase.IsPersistent()
        };
    }

    public static ActionWriter InitWithAction(ActionBase actionBase, string seedId)
    {
        return new ActionWriter(actionBase, seedId) {
            IsPersistent = actionBase.IsPersistent()
        };
    }

    /// <summary>
    /// Reads back id, data_type, data, change_list and time only; the device fields, user info and
    /// IsPersistent are not restored. A null dict leaves the object unchanged.
    /// </summary>
    void ParseObject(Dictionary<string, object> dict)
    {
        if (dict != null)
        {
            this.Id = JsonParser.GetString(dict, ID, string.Empty);
            this.Type = JsonParser.GetString(dict, "data_type", "");
            this.data = JsonParser.GetDict(dict, DATA, null);
            List<object> referenceChangeList = JsonParser.GetListDict(dict, "change_list", null);
            this.Time = JsonParser.GetLong(dict, TIME, 0);
            // Each element is cast to a dictionary, so a change_list element of another type
            // throws InvalidCastException.
            foreach (object reference in referenceChangeList)
            {
                this.changeList.Add((Dictionary<string, object>)reference);
            }
        }
    }

    public void Deserialize(string input)
    {
        Dictionary<string, object> dict = MiniJSON.Json.Deserialize(input) as Dictionary<string, object>;
        ParseObject(dict);
    }

    public void Deserialize(Dictionary<string, object> dict)
    {
    }

    /// <summary>
    /// Records an update of obj: data holds each field's new value and data_before its old one,
    /// both keyed by the field's underscore-case property name. The model name comes from the
    /// static type T, while AppendInsert and AppendDelete use the runtime type.
    /// </summary>
    public void AppendUpdate<T>(T obj, params IField[] fields) where T : JsonSerializer
    {
        Dictionary<string, object> change = new Dictionary<string, object>();
        change.Add(MODEL, typeof(T).Name.ToString());
        change.Add(ID, obj.GetId());
        change.Add(ACTION, DataActionType.UPDATE.ToString());
        Dictionary<string, object> afterDict = new Dictionary<string, object>();
        Dictionary<string, object> beforeDict = new Dictionary<string, object>();
        for (int i = 0; i < fields.Length; i++)
        {
            // Field dictionaries carry "prop", "before" and "after"; two fields with the same prop
            // make Add throw ArgumentException.
            Dictionary<string, object> fieldDict = fields[i].ToDict();
            string props_name = fieldDict["prop"].ToString();
            object before_obj = fieldDict["before"];
            object after_obj = fieldDict["after"];
            afterDict.Add(props_name, after_obj);
            beforeDict.Add(props_name, before_obj);
            // Matching before and after values only produce a log message; the field is still
            // recorded.
            if (before_obj == after_obj)
            {
                Logger.Log(string.Format("AppendUpdate may fail, before value and after value are equal, Action {2} model {0} id {1}", obj.GetType().Name, obj.GetId(), Type));
            }
        }
        // With no fields the change is still appended, but without data or data_before.
        if (afterDict.Count > 0)
        {
            change.Add(DATA, afterDict);
            change.Add(DATA_BEFORE, beforeDict);
        }
        this.changeList.Add(change);
    }

    /// <summary>
    /// Inserts carry the model's full ToDict as data; deletes carry only model, id and action.
    /// </summary>
    public void AppendInsert<T>(T obj) where T : JsonSerializer, UserModel
    {
        Dictionary<string, object> change = new Dictionary<string, object>();
        change.Add(MODEL, obj.GetType().Name);
        change.Add(ID, obj.GetId());
        change.Add(ACTION, DataActionType.INSERT.ToString());
        change.Add(DATA, obj.ToDict());
        this.changeList.Add(change);
    }

    public void AppendDelete<T>(T obj) where T : JsonSerializer
    {
        Dictionary<string, object> change = new Dictionary<string, object>();
        change.Add(MODEL, obj.GetType().Name);
        change.Add(ID, obj.GetId());
        change.Add(ACTION, DataActionType.DELETE.ToString());
        this.changeList.Add(change);
    }

    /// <summary>
    /// Inserts into the ActionWriter CRUD first and only then schedules
    /// ActionLogSyncService.AddEntry on the main thread, so the sync service never receives an
    /// entry the CRUD has not seen.
    /// </summary>
    public void Write()
    {
        if (!isWritten)
        {
            var crud = CRUDFactory.GetCRUDByModel<ActionWriter>();
            crud.Insert(this);
			ThreadUtil.ForceRunMainThread(() =>
			{
				ActionLogSyncService.AddEntry(this);
			});
            isWritten = true;
        } else
        {
            // A repeated Write stores nothing; it logs the action type and the serialized entry.
            UnityEngine.Debug.LogError(string.Format("Write action log multiple times, action type: {0}, content: {1}", Type, Serialize()));
        }
    }

    public void ResetRef()
    {
        
    }
}
