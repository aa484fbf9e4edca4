using System;
using System.Collections.Generic;
using AppData;

/// <summary>
/// The store of one user model. Besides the table, each change is queued as a DataSync entry (for
/// models that sync with the server) so that UserDataSyncService uploads it, and reported to the
/// onChange listeners.
/// </summary>
public class UserCRUD<T> : CRUD<T> where T : BaseModel, UserModel, new()
{
	private static readonly object syncLock = new object();

	public event CRUDOnChange<T> onChange;

	public UserCRUD()
	{
		isUser = true;
	}

	/// <summary>
	/// Records that change the server copy: models that sync, kept locally or sent only.
	/// </summary>
	protected virtual bool IsSyncModel(T t)
	{
		if (t == null || !t.IsAsSync())
		{
			return false;
		}
		StorageTypeEnum type = t.StorageType();
		return type == StorageTypeEnum.Normal || type == StorageTypeEnum.SyncOnly;
	}

	/// <summary>
	/// Queues the change for upload; an older queued change of the same record is replaced.
	/// </summary>
	protected void RecordSync(string id, ActionTypeEnum action)
	{
		CRUD<DataSync> syncCrud = CRUDFactory.GetCRUDByModel<DataSync>();
		if (syncCrud == null || (object)syncCrud == (object)this)
		{
			return;
		}
		string model = typeof(T).Name;
		lock (syncLock)
		{
			foreach (DataSync old in syncCrud.GetListAll())
			{
				if (old.Model == model && old.RecordId == id)
				{
					syncCrud.Delete(old.Id);
				}
			}
			syncCrud.Insert(new DataSync(id, model, action));
		}
	}

	protected void NotifyChange(T t)
	{
		CRUDOnChange<T> handler = onChange;
		if (handler == null)
		{
			return;
		}
		ThreadUtil.ForceRunMainThread(() => handler(t));
	}

	public override T Insert(T t, bool isAsync, Action finishCallback = null, CRUDActionResult result = null)
	{
		if (t == null)
		{
			return null;
		}
		EnsureLoaded();
		bool exists = dict.ContainsKey(t.GetId());
		if (t.NeedLogTime())
		{
			t.LogTime();
		}
		base.Insert(t, isAsync, finishCallback, result);
		if (IsSyncModel(t))
		{
			ActionTypeEnum action = exists ? ActionTypeEnum.OVERWRITE : ActionTypeEnum.INSERT;
			if (t.StorageType() == StorageTypeEnum.SyncOnly)
			{
				action = ActionTypeEnum.SYNC_ONLY;
			}
			RecordSync(t.GetId(), action);
		}
		NotifyChange(t);
		return t;
	}

	public override T Update(T t, bool isAsync, Action finishCallback = null, CRUDActionResult result = null)
	{
		if (t == null)
		{
			return null;
		}
		t.IncreaseVersion();
		return Insert(t, isAsync, finishCallback, result);
	}

	public override void Delete(string id, bool isAsync, Action finishCallback = null, CRUDActionResult result = null)
	{
		if (id == null)
		{
			return;
		}
		T old = FindById(id);
		base.Delete(id, isAsync, finishCallback, result);
		if (old != null ? IsSyncModel(old) : IsSyncModel(new T()))
		{
			RecordSync(id, ActionTypeEnum.DELETE);
		}
	}
}
