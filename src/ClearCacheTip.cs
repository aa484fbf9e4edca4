/*
 * Tracks image ids and Image components. ClearCacheImage makes every listed Image transparent and
 * empties the id list, while the Image list itself is kept.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class ClearCacheTip : MonoBehaviour
{
    public bool isTipMypage;
    public List<string> listImageID = new List<string>();
    public List<Image> litsImage = new List<Image>();

    /// <summary>
    /// An id is added only when the list does not already contain it, so the list holds no
    /// duplicates.
    /// </summary>
    public void GetNewTextTure(string id) {
        if(listImageID == null || !listImageID.Contains(id))    {
            listImageID.Add(id);
        }
    }

    public void ClearCacheImage() {
        if(litsImage != null && litsImage.Count > 0)    {
            for(int i = 0; i < litsImage.Count; i++)
            {
                litsImage[i].color = Color.clear;
            }
        }
        if(listImageID != null)
        {
            listImageID.Clear();            
        }
    }
}
