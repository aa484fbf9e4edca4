/*
 * Lets several threads add to, clear and count one list; GetEnumerator copies the items under the
 * lock, so a loop sees the list as it was when the loop began, and another thread's Add or Clear
 * cannot break it.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>A list whose every operation takes a lock; enumeration walks a snapshot.</summary>
public class ConcurrentList<T> : IEnumerable<T>
{
    private readonly List<T> items;
    private readonly object sync = new object();

    public ConcurrentList()
    {
        items = new List<T>();
    }

    public ConcurrentList(IEnumerable<T> collection)
    {
        // The items are copied, so later changes to collection are not seen here.
        items = new List<T>(collection);
    }

    public int Count
    {
        get { lock (sync) { return items.Count; } }
    }

    public void Add(T item)
    {
        lock (sync) { items.Add(item); }
    }

    public void Clear()
    {
        lock (sync) { items.Clear(); }
    }

    public IEnumerator<T> GetEnumerator()
    {
        List<T> snapshot;
        lock (sync) { snapshot = new List<T>(items); }
        return snapshot.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
