/*
 * Holds the id, a version counter and a last-update stamp for stored models. Subclasses get
 * virtual hooks for storage type, time logging and sync behaviour, plus helpers that read and
 * write the version fields as dictionary entries.
 */
using MiniJSON;
using System;
using System.Collections.Generic;

public class BaseModel
{
    public string Id { get; set;}
    public long Version { get; internal set; }
    public long LastUpdate { get; internal set; }


    public BaseModel()
    {
    }
    public object MemberClone()
    {
        // Shallow copy: reference-typed members stay shared between the clone and this instance.
        return this.MemberwiseClone();
    }

    public virtual bool IsAsSync()
    {
        return true;
    }

    public virtual StorageTypeEnum StorageType()
    {
        return StorageTypeEnum.Normal;
    }

    public virtual bool NeedLogTime()
    {
        return false;
    }
       
    public virtual void LogTime()
    {
        LastUpdate = TimeHelper.CurrentTimeStamp ();
    }
                    
    protected virtual void ParseDefaultData(Dictionary<string, object> data)
    {
        LastUpdate = JsonParser.GetLong (data, "last_update", 0);
        Version= JsonParser.GetLong (data, "version", 0);
    }

    protected virtual Dictionary<string, object> GetDefaultDict()
    {
        var dict = new Dictionary<string, object>();
        // With the default NeedLogTime of false, the dictionary holds only the version key.
        if (NeedLogTime ()) {
            dict.Add ("last_update", LastUpdate);
        }

        dict.Add ("version", Version);
        return dict;
    }

    public void IncreaseVersion()
    {
        Version++;
    }

}
