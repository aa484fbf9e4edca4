using System;
using System.Collections.Generic;
using System.Reflection;
using AppData;

/// <summary>
/// Holds one store for each model: a table per MasterModelEnum entry in the master database and per
/// UserModelEnum entry in the user database (the tables MetaTableService creates). The stores are
/// made once; Init(true), ResetCache and InitData empty their caches, which then fill again from
/// the tables on next use.
/// </summary>
public class CRUDFactory
{
	private static readonly object lockObj = new object();

	private static Dictionary<Type, BaseCRUD> crudByType;

	private static Dictionary<string, BaseCRUD> crudByName;

	private static volatile bool hasInitialized;

	public static bool HasInitialized
	{
		get { return hasInitialized; }
	}

	public CRUDFactory()
	{
	}

	public static void Init()
	{
		Init(false);
	}

	/// <summary>
	/// Makes the stores if they are not made yet; with isForce every cache is read again from its
	/// table.
	/// </summary>
	public static void Init(bool isForce)
	{
		lock (lockObj)
		{
			if (crudByType == null)
			{
				CreateAll();
			}
			else if (isForce)
			{
				foreach (BaseCRUD crud in AllCRUD())
				{
					crud.Reset();
				}
			}
			hasInitialized = true;
		}
	}

	/// <summary>
	/// After the master tables were filled again: the master caches are read again.
	/// </summary>
	public static void InitData()
	{
		Init(false);
		foreach (BaseCRUD crud in AllCRUD())
		{
			if (!crud.IsUser())
			{
				crud.Reset();
			}
		}
	}

	private static List<BaseCRUD> AllCRUD()
	{
		lock (lockObj)
		{
			if (crudByType == null)
			{
				return new List<BaseCRUD>();
			}
			return new List<BaseCRUD>(crudByName.Values);
		}
	}

	private static void EnsureCreated()
	{
		if (crudByType == null)
		{
			lock (lockObj)
			{
				if (crudByType == null)
				{
					CreateAll();
				}
			}
		}
	}

	private static void CreateAll()
	{
		var byType = new Dictionary<Type, BaseCRUD>();
		var byName = new Dictionary<string, BaseCRUD>();
		foreach (MasterModelEnum model in Enum.GetValues(typeof(MasterModelEnum)))
		{
			if (model == MasterModelEnum.NONE)
			{
				continue;
			}
			Register(byType, byName, model.ToString(), false);
		}
		foreach (UserModelEnum model in Enum.GetValues(typeof(UserModelEnum)))
		{
			if (model == UserModelEnum.NONE)
			{
				continue;
			}
			Register(byType, byName, model.ToString(), true);
		}
		crudByName = byName;
		crudByType = byType;
	}

	private static Type FindModelType(string name)
	{
		Assembly assembly = typeof(CRUDFactory).Assembly;
		Type type = assembly.GetType("AppData." + name) ?? assembly.GetType(name);
		if (type == null || type.IsAbstract || !typeof(JsonSerializer).IsAssignableFrom(type)
		    || type.GetConstructor(Type.EmptyTypes) == null)
		{
			return null;
		}
		return type;
	}

	private static void Register(Dictionary<Type, BaseCRUD> byType, Dictionary<string, BaseCRUD> byName, string name, bool isUser)
	{
		Type type = FindModelType(name);
		if (type == null || byType.ContainsKey(type))
		{
			return;
		}
		BaseCRUD crud = Create(type, isUser);
		bool persistent = true;
		if (isUser && typeof(BaseModel).IsAssignableFrom(type))
		{
			StorageTypeEnum storage = ((BaseModel)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type)).StorageType();
			persistent = storage != StorageTypeEnum.CacheOnly && storage != StorageTypeEnum.SyncOnly;
		}
		crud.SetTableName(name, isUser, persistent, persistent);
		byType[type] = crud;
		byName[name] = crud;
	}

	/// <summary>
	/// The store class of a model: the game's own subclass where one exists, UserCRUD for user
	/// models that sync, else CRUD.
	/// </summary>
	private static BaseCRUD Create(Type type, bool isUser)
	{
		if (type == typeof(UserInfo))
		{
			return new UserInfoCrud();
		}
		if (type == typeof(UserFriend))
		{
			return new UserFriendCrud();
		}
		if (type == typeof(ActionWriter))
		{
			return new ActionWriterCrud();
		}
		if (type == typeof(MasterResource))
		{
			return new MasterResourceCrud();
		}
		Type crudType;
		if (isUser && type != typeof(DataSync) && typeof(BaseModel).IsAssignableFrom(type) && typeof(UserModel).IsAssignableFrom(type))
		{
			crudType = typeof(UserCRUD<>).MakeGenericType(type);
		}
		else
		{
			crudType = typeof(CRUD<>).MakeGenericType(type);
		}
		return (BaseCRUD)Activator.CreateInstance(crudType);
	}

	/// <summary>
	/// The store of model T. A model named in neither enum gets a store on first use, with its table
	/// made if it does not exist (user database for names starting with "User").
	/// </summary>
	public static CRUD<T> GetCRUDByModel<T>() where T : class, JsonSerializer, new()
	{
		EnsureCreated();
		BaseCRUD crud;
		lock (lockObj)
		{
			if (!crudByType.TryGetValue(typeof(T), out crud))
			{
				string name = typeof(T).Name;
				bool isUser = name.StartsWith("User", StringComparison.Ordinal);
				crud = Create(typeof(T), isUser);
				crud.SetTableName(name, isUser, true, true);
				StorageManager.CreateTableIfNotExist(name, isUser);
				crudByType[typeof(T)] = crud;
				crudByName[name] = crud;
			}
		}
		return (CRUD<T>)crud;
	}

	public static UserCRUD<T> GetUserCRUDByModel<T>() where T : BaseModel, UserModel, new()
	{
		return GetCRUDByModel<T>() as UserCRUD<T>;
	}

	public static BaseCRUD GetCRUDByModel(MasterModelEnum model)
	{
		return GetCRUDByName(model.ToString());
	}

	public static BaseCRUD GetCRUDByModel(UserModelEnum model)
	{
		return GetCRUDByName(model.ToString());
	}

	private static BaseCRUD GetCRUDByName(string name)
	{
		EnsureCreated();
		lock (lockObj)
		{
			BaseCRUD crud;
			crudByName.TryGetValue(name, out crud);
			return crud;
		}
	}

	public static List<BaseCRUD> getAllUserCRUD()
	{
		var result = new List<BaseCRUD>();
		foreach (BaseCRUD crud in AllCRUD())
		{
			if (crud.IsUser())
			{
				result.Add(crud);
			}
		}
		return result;
	}

	/// <summary>
	/// Every cached record drops the references it keeps to other records.
	/// </summary>
	public static void ResetCacheRef()
	{
		foreach (BaseCRUD crud in AllCRUD())
		{
			crud.ResetRef();
		}
	}

	/// <summary>
	/// Every cache is emptied; each fills again from its table on next use.
	/// </summary>
	public static void ResetCache()
	{
		foreach (BaseCRUD crud in AllCRUD())
		{
			crud.Reset();
		}
	}

	public static void OptimizeCache()
	{
		foreach (BaseCRUD crud in AllCRUD())
		{
			crud.OptimizeCache();
		}
	}
}
