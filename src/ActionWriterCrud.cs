/*
 * Keeps ActionWriter entries in the inherited in-memory dictionary keyed by Id. It mirrors them to
 * StorageManager only when both this CRUD's isPersistent and the entry's IsPersistent are true.
 * Insert and Delete touch storage synchronously when no finishCallback is given; with one, storage
 * runs through ThreadUtil.Run and the callback is then queued on the main thread. Update,
 * DeleteList and the object overload of Delete all route through these two methods.
 */
using System;
using System.Collections.Generic;

public class ActionWriterCrud : CRUD<ActionWriter>
{

    public ActionWriterCrud() : base()
    {

    }

    public override ActionWriter Insert(ActionWriter t, Action finishCallback = null, CRUDActionResult result = null)
    {
        string id = t.Id;
        // Remove before Add so that inserting an existing Id replaces the entry instead of Add
        // throwing on a duplicate key.
        if (dict.ContainsKey(id))
        {
            dict.Remove(id);
        }
        dict.Add(id, t);
        if (isPersistent && t.IsPersistent)
        {
            // Serialized on the calling thread before any thread switch, so the stored text
            // reflects the entry at Insert time. The result is set before the callback is queued.
            string ser = t.Serialize();
            if (finishCallback != null)
            {
                ThreadUtil.Run(() =>
                {
                    bool inserted = StorageManager.InsertResource(tableName, id, ser, isUser);
                    if (result != null)
                    {
                        result.SetResult(inserted);
                    }
                    Loom.QueueOnMainThread(finishCallback);
                }, null, null);
            } else
            {
                bool inserted = StorageManager.InsertResource(tableName, id, ser, isUser);
                if (result != null)
                {
                    result.SetResult(inserted);
                }
            }
        }
        return t;
    }

    /// <summary>
    /// An id that is not in the dictionary is a no-op: storage is not touched and result is not
    /// set.
    /// </summary>
    public override void Delete(string id, Action finishCallback = null, CRUDActionResult result = null)
    {
        if (dict.ContainsKey(id))
        {
            var action = dict[id];
            dict.Remove(id);
            if (isPersistent && action.IsPersistent)
            {
                if (finishCallback != null)
                {
                    ThreadUtil.Run(() =>
                    {
                        bool deleted = StorageManager.DeleteResource(tableName, id, isUser);
                        if (result != null)
                        {
                            result.SetResult(deleted);
                        }
                        Loom.QueueOnMainThread(finishCallback);
                    }, null, null);
                } else
                {
                    bool deleted = StorageManager.DeleteResource(tableName, id, isUser);
                    if (result != null)
                    {
                        result.SetResult(deleted);
                    }
                }
            }
        }
    }

    /// <summary>
    /// All deletes run synchronously and share one result object, which ends up holding the outcome
    /// of the last persisted delete.
    /// </summary>
    public override void DeleteList(List<string> list, CRUDActionResult result = null)
    {
        foreach (var id in list)
        {
            Delete(id, null, result);
        }
    }

    public override void Delete(ActionWriter t, Action finishCallback = null, CRUDActionResult result = null)
    {
        Delete(t.Id, finishCallback, result);
    }

    public override ActionWriter Update(ActionWriter t, Action finishCallback = null, CRUDActionResult result = null)
    {
        return Insert(t, finishCallback, result);
    }
}
