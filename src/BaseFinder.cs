/*
 * Read-only wrapper that forwards every lookup to the CRUD<T> passed to its constructor and
 * returns that object's results unchanged, with no caching or filtering.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BaseFinder<T> : Finder<T> where T : class, JsonSerializer, new()
{
    private CRUD<T> crud;

    public BaseFinder(CRUD<T> crud)
    {
        this.crud = crud;
    }

    public const string CONST_ID = "0";

    public T FindById(string idl)
    {
        return crud.FindById(idl);
    }

    public Dictionary<string, T> GetAll()
    {
        return crud.GetAll();
    }

    public int Count()
    {
        return crud.Count();
    }

    public T FindOne()
    {
        return crud.FindOne();
    }
}
