/*
 * Static helpers for a looping scroll list. They rotate a list one step so its items cycle, and
 * build typed component lists from item objects or from their first children.
 */
#pragma warning disable 649 
using System.Collections.Generic;
using UnityEngine;

public class ModernLoopScrollUtility {
    public static void ChangePanel(Transform item, Transform panel) {
        item.SetParent(panel, false);
    }
    /// <summary>
    /// Moves the last element to the front, so [a,b,c] becomes [c,a,b]; an empty list throws.
    /// </summary>
    public static void ChangeRightItemControl<T>(ref List<T> list) {
        int listItemCount = list.Count;
        T wantDelete = list[listItemCount - 1];
        list.RemoveAt(list.Count - 1);
        list.Insert(0, wantDelete);
    }
    /// <summary>
    /// Moves the first element to the end, so [a,b,c] becomes [b,c,a]; an empty list throws.
    /// </summary>
    public static void ChangeLeftItemControl<T>(ref List<T> list) {
        T wantDelete = list[0];
        list.RemoveAt(0);
        list.Add(wantDelete);
    }

    /// <summary>
    /// Replaces list with a new one holding the T found on each item, skipping items without one;
    /// null or empty Items give an empty list.
    /// </summary>
    public static void GetListControl<T, K>(ref List<T> list, List<K> Items) where K : Component {
        list = new List<T>();
        if (Items != null && Items.Count > 0) {
            for (int i = 0; i < Items.Count; i++) {
                T item = Items[i].GetComponent<T>();
                if (item != null) {
                    list.Add(item);
                }
            }
        }
    }

    /// <summary>
    /// Reads the component from each transform's first child instead; a transform with no children
    /// throws.
    /// </summary>
    public static void GetListControlIsChild<T, K>(ref List<T> list, List<K> Items) where K : Transform {
        list = new List<T>();
        if (Items != null && Items.Count > 0) {
            for (int i = 0; i < Items.Count; i++) {
                T item = Items[i].GetChild(0).GetComponent<T>();
                if (item != null) {
                    list.Add(item);
                }
            }
        }
    }
}
