/*
 * Defines an abstract base for table-backed data stores. Each store keeps its records in an
 * in-memory dictionary and, when persistent, also in storage addressed by table name and the user
 * flag. Subclasses supply the dictionary, the persistence flag, and all lookup, export and reset
 * behaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppData;

public abstract class BaseCRUD : ICRUD
{
	public const string CONST_ID = "0";

	protected string tableName;

	public string GetTableName()
	{
		return this.tableName;
	}

	public abstract void SetTableName(string name, bool isUserModel, bool per, bool perTest);

	public abstract IDictionary GetDict();

	public abstract bool IsPersistent();

	public virtual void DeleteAll(CRUDActionResult result = null)
	{
		this.GetDict().Clear();
		// The in-memory dictionary is cleared even for non-persistent stores. Storage deletion and
		// reporting happen only when IsPersistent is true; otherwise result is left untouched.
		if (this.IsPersistent())
		{
			bool res = StorageManager.DeleteAllResource(this.GetTableName(), this.IsUser());
			if (result != null)
			{
				result.SetResult(res);
			}
		}
	}

	public abstract Dictionary<string, string> ExportAll();

	public abstract List<object> ExportUserAll();

	public abstract void Init(bool isForce = false);

	public abstract bool IsUser();

	public abstract object FindObjectById(string id);

	public abstract void Delete(string idl, Action finishCallback = null, CRUDActionResult result = null);

	public abstract void Reset();

	public abstract void ResetRef();

	public abstract void OptimizeCache();

    /// <summary>
    /// Returns null instead of throwing when this instance is not a T.
    /// </summary>
    public T ConvertTo<T>() where T : BaseCRUD
    {
        return this as T;
    }
}
