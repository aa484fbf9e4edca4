/*
 * Base class for loggable actions. Each instance gets an id and a timestamp when it is created,
 * and subclasses supply their own fields through Serialize. ToDict adds the shared time and
 * version fields to those, and Write passes the action to ActionWriter. A static constructor works
 * out one DeviceId that all actions share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ActionBase
{
    /// <summary>
    /// Field initializers run once per instance, so uid and time record when the action was
    /// constructed, not when it was serialized or written.
    /// </summary>
    public string uid = StorageHelper.GenerateUniqueId();
    public long time = TimeHelper.CurrentTimeStamp();
    public ActionLogType actionType;


    /// <summary>
    /// Each fallback source is tried only while the previous one gave null, empty or the literal
    /// "null". An exception logs and keeps whatever value was last assigned.
    /// </summary>
    static ActionBase()
    {
        try{
            ActionBase.DeviceId = VendorIdHelper.GetVendorIdFromKeychain();
            if (string.IsNullOrEmpty(ActionBase.DeviceId) || ActionBase.DeviceId == "null")
            {
                ActionBase.DeviceId = VendorIdHelper.GetVendorIdFromDb();
                if (string.IsNullOrEmpty(ActionBase.DeviceId) || ActionBase.DeviceId == "null")
                {
                    ActionBase.DeviceId = UserDataManager.Instance.GetImei();
                    if (string.IsNullOrEmpty(ActionBase.DeviceId) || ActionBase.DeviceId == "null")
                    {
                        ActionBase.DeviceId = UserDataManager.Instance.GetAndroidId();
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Logger.Log(e.ToString(), string.Empty, string.Empty);
        }

    }

    public static string DeviceId
    {
        get;
        private set;
    }
	
	public static string Imei
	{
		get{ return UserDataManager.Instance.GetImei(); }
	}

	public static string AndroidId
	{
        get{ return UserDataManager.Instance.GetAndroidId(); }
	}

	public static string SerialNumber
	{
        get{ return UserDataManager.Instance.GetSerialNo(); }
	}

	public static string MacAddress
	{
        get{ return UserDataManager.Instance.GetMacAddress(); }
	}

    public string GetUid()
    {
        return uid;
    }

    private void AddTime(Dictionary<string, object> dict)
    {
        dict.Add("time", time);
    }

    private void AddDeviceId(Dictionary<string, object> dict)
    {
        try{
            dict.Add("device_id", DeviceId);
        }
        catch (System.Exception e)
        {
            Logger.Log(e.ToString(), string.Empty, string.Empty);
        }
    }

    public abstract Dictionary<string, object> Serialize();

	/// <summary>
	/// Subclasses override this to opt in; the base returns false.
	/// </summary>
	public virtual bool IsPersistent()
	{
		return false;
	}

    /// <summary>
    /// Serialize must return a mutable dictionary that lacks these keys, because Add throws on a
    /// duplicate key.
    /// </summary>
    public Dictionary<string, object> ToDict()
    {
        Dictionary<string, object> dict = this.Serialize();
        this.AddTime(dict);
        dict.Add("app_master_version", StorageManager.GetMasterVersion());
        var ver = VersionControl.UserVersion;
        dict.Add("register_version", ver);
        dict.Add("register_version_int", VersionControl.VersionToInt(ver));
        return dict;
    }

    public virtual void Write()
    {
        ActionWriter writer = ActionWriter.InitWithAction(this);
        writer.Write();
    }
}
