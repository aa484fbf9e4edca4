/*
 * Loads a record by id from a CRUD store and sets it as a BindingContext's data, in the editor as
 * well as in play mode. Choosing a type picks the CRUD whose user or master model enum name occurs
 * in the type's name, and fills the ids offered by the IdSelect popup. Choosing an id sets Id,
 * whose setter reloads. Reload fetches the object, keeps it in dataObject and passes it to
 * context.DataInstance. Start fills in a missing context from the same GameObject and replays the
 * saved type and id.
 */
using System;
using System.Collections.Generic;
using Foundation.Databinding.View;
using UnityEngine;

[ExecuteInEditMode]
[BasicView]
public class MockBindingLoader : BetterBehaviour
{
    [SerializeField]
    [OnChanged("OnChangeObject")]
    [Show]
    public object dataObject;

    private string _id;

    [Show]
    public string Id
    {
        get
        {
            return _id;
        }
        set
        {
            Debug.Log("Set Id");
            _id = value;
            // Every assignment reloads, even when the id has not changed.
            Reload();
        }
    }

    [Popup("GetIds")]
    [OnChanged("OnChangeId")]
    public string IdSelect;

    public BindingContext context;

    [ShowType(typeof(JsonSerializer))]
    [OnChanged("OnChangeType")]
    public Type type;

    private BaseCRUD crud;

    private List<string> ids = new List<string>();

    private void Start()
    {
        if (context == null)
        {
            context = gameObject.GetComponent<BindingContext>();
        }
        OnChangeType(type);
        OnChangeId(IdSelect);
    }

    private void Update()
    {
    }

    public void OnChangeType(Type type)
    {
        if (type == null)
        {
            return;
        }

        // User models are checked before master models, and the first enum name found as a
        // substring of the type's full name wins, so a short name contained in a longer one can
        // match first.
        foreach (UserModelEnum model in Enum.GetValues(typeof(UserModelEnum)))
        {
            if (type.ToString().Contains(model.ToString()))
            {
                this.crud = CRUDFactory.GetCRUDByModel(model);
                this.ids = new List<string>();
                var list = this.crud.GetDict().Keys;
                foreach (var id in list)
                {
                    this.ids.Add(id.ToString());
                }
                this.Reload();
                return;
            }
        }

        foreach (MasterModelEnum model in Enum.GetValues(typeof(MasterModelEnum)))
        {
            if (type.ToString().Contains(model.ToString()))
            {
                this.crud = CRUDFactory.GetCRUDByModel(model);
                this.ids = new List<string>();
                var list = this.crud.GetDict().Keys;
                foreach (var id in list)
                {
                    this.ids.Add(id.ToString());
                }
                this.Reload();
                return;
            }
        }
    }

    private void Reload()
    {
        // Nothing loads until a type has chosen a CRUD and an id is set, which is why Start calls
        // OnChangeType before OnChangeId.
        if (this.crud == null || string.IsNullOrEmpty(this.Id))
        {
            return;
        }

        object obj = this.crud.FindObjectById(this.Id);
        this.dataObject = obj;
        ReloadBinding();
    }

    [Show]
    public void ReloadBinding()
    {
        // Without a context the fetched object stays only in dataObject.
        if (context != null)
        {
            context.DataInstance = this.dataObject;
        }
    }

    public void OnChangeId(string id)
    {
        Logger.Log("Id " + id);
        this.Id = id;
    }

    public string[] GetIds()
    {
        return this.ids.ToArray();
    }

    public void OnChangeObject(System.Object obj)
    {
        Logger.Log(obj);
    }
}
