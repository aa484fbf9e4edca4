using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// The store of one model: an in-memory cache of its records keyed by id, backed by one table
/// (id, value JSON) of StorageManager when the table is persistent. The cache is filled from the
/// table on first use (and again after Reset). Writes go to the cache first and then to the table;
/// with isAsync the callback comes back on the main thread.
/// </summary>
public class CRUD<T> : BaseCRUD, CRUDMaster<T> where T : class, JsonSerializer, new()
{
	/// <summary>
	/// The cache: a dictionary guarded by one lock, since the store is used from worker threads
	/// too.
	/// </summary>
	public class DataDictionary
	{
		private readonly Dictionary<string, T> items = new Dictionary<string, T>();

		public object SyncRoot
		{
			get { return items; }
		}

		public Dictionary<string, T> Inner
		{
			get { return items; }
		}

		public int Count
		{
			get { lock (items) { return items.Count; } }
		}

		public T this[string id]
		{
			get { lock (items) { return items[id]; } }
			set { lock (items) { items[id] = value; } }
		}

		public bool ContainsKey(string id)
		{
			if (id == null)
			{
				return false;
			}
			lock (items) { return items.ContainsKey(id); }
		}

		public bool TryGetValue(string id, out T value)
		{
			value = null;
			if (id == null)
			{
				return false;
			}
			lock (items) { return items.TryGetValue(id, out value); }
		}

		/// <summary>
		/// Adds or replaces.
		/// </summary>
		public void Add(string id, T value)
		{
			lock (items) { items[id] = value; }
		}

		public bool Remove(string id)
		{
			if (id == null)
			{
				return false;
			}
			lock (items) { return items.Remove(id); }
		}

		public void Clear()
		{
			lock (items) { items.Clear(); }
		}

		/// <summary>
		/// A copy, so callers may change the cache while they walk it.
		/// </summary>
		public Dictionary<string, T> GetAll()
		{
			lock (items) { return new Dictionary<string, T>(items); }
		}

		public List<T> GetValues()
		{
			lock (items) { return new List<T>(items.Values); }
		}

		public List<string> GetKeys()
		{
			lock (items) { return new List<string>(items.Keys); }
		}

		public T First()
		{
			lock (items)
			{
				foreach (T value in items.Values)
				{
					return value;
				}
			}
			return null;
		}
	}

	protected DataDictionary dict = new DataDictionary();

	protected bool isPersistent = true;

	protected bool isUser;

	/// <summary>
	/// True once the cache holds the table's rows.
	/// </summary>
	protected bool isLoaded;

	private readonly object loadLock = new object();

	public CRUD()
	{
		tableName = typeof(T).Name;
	}

	#region BaseCRUD

	public override void SetTableName(string name, bool isUserModel, bool per, bool perTest)
	{
		this.tableName = name;
		this.isUser = isUserModel;
		this.isPersistent = StorageManager.isUnitTest ? perTest : per;
	}

	public override IDictionary GetDict()
	{
		EnsureLoaded();
		return dict.Inner;
	}

	public override bool IsPersistent()
	{
		return isPersistent;
	}

	public override bool IsUser()
	{
		return isUser;
	}

	/// <summary>
	/// Fills the cache from the table; with isForce the cache is read again even when it was
	/// filled before.
	/// </summary>
	public override void Init(bool isForce = false)
	{
		lock (loadLock)
		{
			if (isLoaded && !isForce)
			{
				return;
			}
			dict.Clear();
			if (isPersistent)
			{
				Dictionary<string, string> rows = StorageManager.GetAllResourcesString(tableName, isUser);
				foreach (KeyValuePair<string, string> row in rows)
				{
					T item = Parse(row.Value);
					if (item != null)
					{
						dict.Add(row.Key, item);
					}
				}
			}
			isLoaded = true;
		}
	}

	public override void DeleteAll(CRUDActionResult result = null)
	{
		lock (loadLock)
		{
			base.DeleteAll(result);
			isLoaded = true;
		}
	}

	public override Dictionary<string, string> ExportAll()
	{
		if (isPersistent)
		{
			return StorageManager.GetAllResourcesString(tableName, isUser);
		}
		var result = new Dictionary<string, string>();
		foreach (KeyValuePair<string, T> pair in GetAll())
		{
			result[pair.Key] = pair.Value.Serialize();
		}
		return result;
	}

	public override List<object> ExportUserAll()
	{
		var result = new List<object>();
		foreach (T item in GetListAll())
		{
			UserModel model = item as UserModel;
			if (model != null)
			{
				result.Add(model.ToDict());
			}
			else
			{
				object parsed = Json.Deserialize(item.Serialize());
				if (parsed != null)
				{
					result.Add(parsed);
				}
			}
		}
		return result;
	}

	public override object FindObjectById(string id)
	{
		return FindById(id);
	}

	/// <summary>
	/// Empties the cache; it is read from the table again on next use.
	/// </summary>
	public override void Reset()
	{
		lock (loadLock)
		{
			dict.Clear();
			isLoaded = false;
		}
	}

	/// <summary>
	/// Drops the references each cached record keeps to other records.
	/// </summary>
	public override void ResetRef()
	{
		if (!isLoaded)
		{
			return;
		}
		foreach (T item in dict.GetValues())
		{
			if (item != null)
			{
				item.ResetRef();
			}
		}
	}

	public override void OptimizeCache()
	{
	}

	#endregion

	protected void EnsureLoaded()
	{
		if (!isLoaded)
		{
			Init(false);
		}
	}

	protected static T Parse(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}
		Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object>;
		if (data == null)
		{
			return null;
		}
		T item = new T();
		item.Deserialize(data);
		return item;
	}

	#region find

	public virtual T FindById(string id)
	{
		if (id == null)
		{
			return null;
		}
		EnsureLoaded();
		T value;
		dict.TryGetValue(id, out value);
		return value;
	}

	/// <summary>
	/// With isRealData a record missing from the cache is looked for in the table too (and kept in
	/// the cache when found).
	/// </summary>
	public virtual T FindById(string id, bool isRealData)
	{
		T value = FindById(id);
		if (value == null && isRealData && isPersistent && id != null)
		{
			value = FindByIdFromDB(id);
			if (value != null)
			{
				dict.Add(id, value);
			}
		}
		return value;
	}

	/// <summary>
	/// A new record read from the table row, not the cached one; null when there is no row.
	/// </summary>
	public virtual T FindByIdFromDB(string id)
	{
		if (id == null)
		{
			return null;
		}
		if (!isPersistent)
		{
			return FindById(id);
		}
		return Parse(StorageManager.GetResourceContentString(tableName, id, isUser));
	}

	public virtual T FindOne()
	{
		EnsureLoaded();
		return dict.First();
	}

	public virtual T FindOneFromDB()
	{
		if (!isPersistent)
		{
			return FindOne();
		}
		DataRow row = StorageManager.GetFirstResourceContentString(tableName, isUser);
		if (row == null)
		{
			return null;
		}
		object value = row[StorageManager.VALUE];
		return value == null ? null : Parse(value.ToString());
	}

	public virtual List<T> GetListAll()
	{
		EnsureLoaded();
		return dict.GetValues();
	}

	public virtual Dictionary<string, T> GetAll()
	{
		EnsureLoaded();
		return dict.GetAll();
	}

	public virtual List<string> GetListIdAll()
	{
		EnsureLoaded();
		return dict.GetKeys();
	}

	public virtual int Count()
	{
		EnsureLoaded();
		return dict.Count;
	}

	/// <summary>
	/// The JSON stored in the table for id (string.Empty when there is no row). Master records
	/// serialize through this, since the table keeps the JSON they were read from.
	/// </summary>
	public string GetSerializeFromDB(string id)
	{
		if (!isPersistent)
		{
			T item = FindById(id);
			return item == null ? string.Empty : item.Serialize();
		}
		return StorageManager.GetResourceContentString(tableName, id, isUser);
	}

	#endregion

	#region write

	/// <summary>
	/// Runs the table write now, so a later read of the table (FindOneFromDB) sees it; the result
	/// is set and the callback is called once it has run (queued on the main thread when isAsync).
	/// </summary>
	protected void Store(Func<bool> write, bool isAsync, Action finishCallback, CRUDActionResult result)
	{
		if (!isPersistent)
		{
			if (finishCallback != null)
			{
				finishCallback();
			}
			return;
		}
		bool written = write();
		if (result != null)
		{
			result.SetResult(written);
		}
		if (finishCallback != null)
		{
			if (isAsync)
			{
				Loom.QueueOnMainThread(finishCallback);
			}
			else
			{
				finishCallback();
			}
		}
	}

	/// <summary>
	/// Adds or replaces the record under its id. With a callback it is called on the main thread.
	/// </summary>
	public virtual T Insert(T t, Action finishCallback = null, CRUDActionResult result = null)
	{
		return Insert(t, finishCallback != null, finishCallback, result);
	}

	public virtual T Insert(T t, bool isAsync, Action finishCallback = null, CRUDActionResult result = null)
	{
		if (t == null)
		{
			return null;
		}
		EnsureLoaded();
		string id = t.GetId();
		dict.Add(id, t);
		if (isPersistent)
		{
			// Serialized here, so later changes to t do not reach a write still pending.
			string serialized = t.Serialize();
			Store(() => StorageManager.InsertResource(tableName, id, serialized, isUser), isAsync, finishCallback, result);
		}
		else
		{
			Store(null, isAsync, finishCallback, result);
		}
		return t;
	}

	public virtual T Update(T t, Action finishCallback = null, CRUDActionResult result = null)
	{
		return Update(t, finishCallback != null, finishCallback, result);
	}

	/// <summary>
	/// Same as Insert: the record under its id is replaced (or added).
	/// </summary>
	public virtual T Update(T t, bool isAsync, Action finishCallback = null, CRUDActionResult result = null)
	{
		return Insert(t, isAsync, finishCallback, result);
	}

	public virtual void InsertList(List<T> list, CRUDActionResult result = null)
	{
		if (list == null)
		{
			return;
		}
		foreach (T item in list)
		{
			Insert(item, false, null, result);
		}
	}

	public virtual void UpdateList(List<T> list, CRUDActionResult result = null)
	{
		if (list == null)
		{
			return;
		}
		foreach (T item in list)
		{
			Update(item, false, null, result);
		}
	}

	/// <summary>
	/// Stores a record read from the server: the object in the cache, and the server's JSON in the
	/// table, merged over the JSON already stored for that id.
	/// </summary>
	public virtual void InsertByDrawData(string id, Dictionary<string, object> data, T item)
	{
		EnsureLoaded();
		dict.Add(id, item);
		if (!isPersistent)
		{
			return;
		}
		Dictionary<string, object> raw = data;
		string old = StorageManager.GetResourceContentString(tableName, id, isUser);
		if (!string.IsNullOrEmpty(old) && data != null)
		{
			Dictionary<string, object> oldData = Json.Deserialize(old) as Dictionary<string, object>;
			if (oldData != null)
			{
				foreach (KeyValuePair<string, object> pair in data)
				{
					oldData[pair.Key] = pair.Value;
				}
				raw = oldData;
			}
		}
		StorageManager.InsertResource(tableName, id, Json.Serialize(raw), isUser);
	}

	#endregion

	#region delete

	public override void Delete(string id, Action finishCallback = null, CRUDActionResult result = null)
	{
		Delete(id, finishCallback != null, finishCallback, result);
	}

	public virtual void Delete(string id, bool isAsync, Action finishCallback = null, CRUDActionResult result = null)
	{
		if (id == null)
		{
			return;
		}
		EnsureLoaded();
		dict.Remove(id);
		Store(() => StorageManager.DeleteResource(tableName, id, isUser), isAsync, finishCallback, result);
	}

	public virtual void Delete(T t, Action finishCallback = null, CRUDActionResult result = null)
	{
		if (t == null)
		{
			return;
		}
		Delete(t.GetId(), finishCallback, result);
	}

	public virtual void DeleteList(List<string> list, CRUDActionResult result = null)
	{
		if (list == null)
		{
			return;
		}
		foreach (string id in list)
		{
			Delete(id, null, result);
		}
	}

	public virtual void DeleteList(List<T> list, CRUDActionResult result = null)
	{
		if (list == null)
		{
			return;
		}
		foreach (T item in list)
		{
			Delete(item, null, result);
		}
	}

	#endregion
}
