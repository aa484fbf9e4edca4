using System;
using System.Collections.Generic;
/// <summary>
/// Base for services backed by one CRUD store. Subclasses must assign crud, usually in Init, before
/// any of these members are called.
/// </summary>
public class DomainService<T> where T : class, JsonSerializer, new() {
    protected CRUD<T> crud;

    public DomainService() {
    }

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
