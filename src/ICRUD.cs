/*
 * Contract for a table name and a DeleteAll whose result argument defaults to null.
 */
using UnityEngine;

public interface ICRUD
{
    string GetTableName();
    void DeleteAll(CRUDActionResult result = null);
}
