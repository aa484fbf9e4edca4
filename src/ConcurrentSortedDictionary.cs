/*
 * Wraps a SortedDictionary so that all IDictionary operations from several threads go through one
 * lock, and reads, writes and enumeration never run at the same time on the inner dictionary.
 * Keys, Values and enumeration return copies in key order, taken under the lock, so later changes
 * do not show in them and changes to them do not reach the dictionary.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>A SortedDictionary whose every operation takes a lock; enumeration walks a snapshot.</summary>
public class ConcurrentSortedDictionary<TKey, TValue> : IDictionary<TKey, TValue>
{
    private readonly SortedDictionary<TKey, TValue> items = new SortedDictionary<TKey, TValue>();
    private readonly object sync = new object();

    public TValue this[TKey key]
    {
        // The getter throws KeyNotFoundException for a missing key, as SortedDictionary does;
        // TryGetValue avoids that. The setter adds a new key or replaces the value of an existing
        // one.
        get { lock (sync) { return items[key]; } }
        set { lock (sync) { items[key] = value; } }
    }

    public ICollection<TKey> Keys
    {
        get { lock (sync) { return new List<TKey>(items.Keys); } }
    }

    public ICollection<TValue> Values
    {
        get { lock (sync) { return new List<TValue>(items.Values); } }
    }

    public int Count
    {
        get { lock (sync) { return items.Count; } }
    }

    public bool IsReadOnly
    {
        get { return false; }
    }

    public void Add(TKey key, TValue value)
    {
        // Add throws ArgumentException on a duplicate key, unlike the indexer setter, which
        // overwrites.
        lock (sync) { items.Add(key, value); }
    }

    public void Add(KeyValuePair<TKey, TValue> item)
    {
        Add(item.Key, item.Value);
    }

    public void Clear()
    {
        lock (sync) { items.Clear(); }
    }

    public bool Contains(KeyValuePair<TKey, TValue> item)
    {
        // Matches only when the key is present and its stored value equals the pair's value.
        lock (sync) { return ((ICollection<KeyValuePair<TKey, TValue>>)items).Contains(item); }
    }

    public bool ContainsKey(TKey key)
    {
        lock (sync) { return items.ContainsKey(key); }
    }

    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
    {
        lock (sync) { items.CopyTo(array, arrayIndex); }
    }

    public bool Remove(TKey key)
    {
        lock (sync) { return items.Remove(key); }
    }

    public bool Remove(KeyValuePair<TKey, TValue> item)
    {
        lock (sync) { return ((ICollection<KeyValuePair<TKey, TValue>>)items).Remove(item); }
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        lock (sync) { return items.TryGetValue(key, out value); }
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        List<KeyValuePair<TKey, TValue>> snapshot;
        lock (sync) { snapshot = new List<KeyValuePair<TKey, TValue>>(items); }
        return snapshot.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
