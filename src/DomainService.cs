/*
 * Generic base for services that wrap one CRUD store of type T. Subclasses assign the store,
 * usually in their Init. Every public method forwards directly to crud, so calling any of them
 * before it is assigned throws NullReferenceException.
 */
using System;
using System.Collections.Generic;
public class DomainService<T> where T : class, JsonSerializer, new() {
    protected CRUD<T> crud;
    /// <summary>
    /// This and each alias below get and set the same crud field, so assigning through any one of
    /// them changes them all.
    /// </summary>
    protected CRUD<T> fda { get { return crud; } set { crud = value; } }
    protected CRUD<T> _crud { get { return crud; } set { crud = value; } }
    protected CRUD<T> crudDB { get { return crud; } set { crud = value; } }
    protected CRUD<T> _dao { get { return crud; } set { crud = value; } }
    protected CRUD<T> _cRUD { get { return crud; } set { crud = value; } }
    protected CRUD<T> userCrud { get { return crud; } set { crud = value; } }
    protected CRUD<T> DB { get { return crud; } set { crud = value; } }
    protected CRUD<T> Crud { get { return crud; } set { crud = value; } }
    protected CRUD<T> CRUD { get { return crud; } set { crud = value; } }
    protected CRUD<T> _daCrud { get { return crud; } set { crud = value; } }
    protected CRUD<T> crudTable { get { return crud; } set { crud = value; } }

    public DomainService() {
    }

    /// <summary>
    /// isRealData is passed to the store unchanged.
    /// </summary>
    public virtual T FindById(string idl, bool isRealData) {
        return crud.FindById(idl, isRealData);
    }

    public virtual T FindById(string idl) {
        return crud.FindById(idl);
    }

    public virtual Dictionary<string, T> GetAll() {
        return crud.GetAll();
    }

    public virtual List<T> GetListAll() {
        return crud.GetListAll();
    }

    public virtual int Count() {
        return crud.Count();
    }

    public virtual T FindOne() {
        return crud.FindOne();
    }
}
