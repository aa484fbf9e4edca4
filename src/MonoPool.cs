/*
 * Keeps a fixed set of prefab instances under one parent and hands out the first one that is not
 * shown. Show and Hide only flip a flag. Callers must call Show on what FindOne returns, or the
 * next call returns the same item. When every item is shown, FindOne returns null, and the pool
 * never grows.
 */
using UnityEngine;
using System.Collections.Generic;
public class MonoPool : MonoBehaviour
{
    bool show;
    public bool IsShow
    {
        get
        {
            return show;
        }
    }
    public virtual void Show()
    {
        show = true;
    }

    public virtual void Hide()
    {
        show = false;
    }
}

public class MonoListPool<T> where T : MonoPool
{
    List<T> list;
    public MonoListPool(T prefab, Transform parent, int max)
    {
        list = new List<T>();
        for (int i = 0; i < max; i++)
        {
            T item = GameObject.Instantiate<T>(prefab);
            item.transform.SetParent(parent);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;
            item.Hide();
            list.Add(item);
        }

    }
    public T FindOne()
    {
        foreach (var item in list)
        {
            if (!item.IsShow)
            {
                return item;
            }
        }
        return null;
    }
}
