/*
 * Pages through listPrefabs and copies every TextMeshProUGUI and TextMeshPro under each prefab
 * into the scene for inspection. Start requests the default background texture from streaming
 * assets, waits a frame, then LoadAllPrefab resets the page counter and, after one second, shows
 * the first page. Each OnClickShowNextPage call destroys the previous copies, advances indexPage
 * and instantiates the texts of that page's prefabs. Most steps yield a frame, and progress is
 * reported in status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VerifyText : MonoBehaviour
{
    /// <summary>
    /// Source prefabs, read only here; each page covers up to Item_Amo of them.
    /// </summary>
    [HideInInspector] public List<GameObject> listPrefabs;

    public GameObject parentList;
    public GameObject canvas;
    public TextMeshProUGUI page;
    public TextMeshProUGUI status;
    public GameObject ButtonShowText;
    
    public Image ImageBG;

    /// <summary>
    /// Copies made for the current page; they are destroyed before the next page is built.
    /// </summary>
    public List<GameObject> listLoadText = new List<GameObject>();

    private int _indexPage;

    public int indexPage
    {
        get { return _indexPage; }
        set
        {
            _indexPage = value;
            // Rounded up, so a partial last page counts in the total: 25 prefabs show "/3".
            page.text = string.Format("{0}/{1}", _indexPage, (listPrefabs.Count + Item_Amo - 1) / Item_Amo);
        }
    }

    private const string BG_FOLDER = "Images/BGScene";
    private const string BG_EXT = ".jpg";

    /// <summary>
    /// Builds a lower-cased path from the enum name, e.g. IMG_DEFAULT gives
    /// "Images/BGScene/img_default.jpg".
    /// </summary>
    public static string GetBackgroundPath(ContextBackgroundType bgType)
    {
        return $"{BG_FOLDER}/{bgType.ToString().ToLower()}{BG_EXT}";
    }
    
    // Use this for initialization
    private IEnumerator Start()
    {
        string filename = GetBackgroundPath(ContextBackgroundType.IMG_DEFAULT);
        StreamingTextureManager.Instance.LoadStreamingAssetToTexture(filename, OnChangeBackground);
        yield return null;
        LoadAllPrefab();
    }

    public void OnChangeBackground(Texture2D bgSprite)
    {
        // The sprite covers the whole texture with a centred pivot.
        ImageBG.sprite =
            SpriteUtil.Create(bgSprite, new Rect(0, 0, bgSprite.width, bgSprite.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Counts copies placed directly under the canvas, so each is stacked 200 units below the
    /// previous one.
    /// </summary>
    private int indexPos;

    public void LoadAllPrefab()
    {
        status.text = "Loading ...";
        StartCoroutine(LoadPrefabAction());
    }

    IEnumerator LoadPrefabAction()
    {
        // Starting from 0 makes the first increment in LoadTextOnGameObject land on page 1, and
        // the setter refreshes the label.
        indexPage = 0;
        yield return new WaitForSeconds(1);
        OnClickShowNextPage();
        yield return null;
    }

    public void OnClickShowNextPage()
    {
        StartCoroutine("LoadTextOnGameObject");
    }
    
    private const int Item_Amo = 10;

    private IEnumerator LoadTextOnGameObject()
    {
        status.text = "Loading ...";
        // The button stays hidden until the page finishes loading, so it cannot start a second
        // load while one is running.
        ButtonShowText.SetActive(false);
        indexPage++;
        // Wraps to page 1 once a page would start past the end. With 25 prefabs, page 4 (30 >=
        // 25) becomes page 1, so the last partial page is still shown.
        if ((indexPage - 1) * Item_Amo >= listPrefabs.Count)
        {
            indexPage = 1;
        }

        // end is exclusive; with 25 prefabs, page 2 gives end 20 and the loop below reads indices
        // 10 to 19.
        var end = indexPage * Item_Amo;
        if (end > listPrefabs.Count)
        {
            end = listPrefabs.Count;
        }

        indexPos = 0;

        // Old copies are destroyed one per frame, and each slot is nulled before its object is
        // destroyed.
        for (int index = 0; index < listLoadText.Count; index++)
        {
            var go = listLoadText[index];
            listLoadText[index] = null;
            Destroy(go);
            yield return null;
        }

        listLoadText.Clear();


        for (int i = Mathf.Max(0, end - Item_Amo); i < end; i++)
        {
            // Null entries and prefabs whose name contains "Cheat" are skipped.
            if (listPrefabs[i] != null && !listPrefabs[i].name.Contains("Cheat"))
            {
                var tmpUGUIs = listPrefabs[i].GetComponentsInChildren<TextMeshProUGUI>();
                yield return null;
                foreach (var tmpUGui in tmpUGUIs)
                {
                    var newGO = Instantiate(tmpUGui.gameObject);
                    yield return null;
                    newGO.name = listPrefabs[i].name + "_" + newGO.name;
                    // Copies without a RectTransform are placed under the canvas at x 1110, y 545
                    // − 200 × indexPos: 545 for the first, 345 for the second.
                    if (!newGO.GetComponent<RectTransform>())
                    {
                        newGO.transform.parent = canvas.transform;
                        newGO.transform.localPosition = new Vector3(1110, 545 - indexPos * 200, 0);
                        indexPos += 1;
                    }
                    else
                    {
                        // UI copies go under parentList with worldPositionStays false, so they
                        // keep their local layout values.
                        newGO.transform.SetParent(parentList.transform, false);
                    }

                    newGO.transform.localScale = new Vector3(1, 1, 1);
                    listLoadText.Add(newGO);
                    yield return null;
                }

                // Repeats the same copy and placement steps for world-space TextMeshPro
                // components.
                var tmps = listPrefabs[i].GetComponentsInChildren<TextMeshPro>();
                yield return null;
                foreach (var tmp in tmps)
                {
                    var newGO = Instantiate(tmp.gameObject);
                    yield return null;
                    newGO.name = listPrefabs[i].name + "_" + newGO.name;
                    if (!newGO.GetComponent<RectTransform>())
                    {
                        newGO.transform.parent = canvas.transform;
                        newGO.transform.localPosition = new Vector3(1110, 545 - indexPos * 200, 0);
                        indexPos += 1;
                    }
                    else
                    {
                        newGO.transform.SetParent(parentList.transform, false);
                    }

                    newGO.transform.localScale = new Vector3(1, 1, 1);
                    listLoadText.Add(newGO);
                    yield return null;
                }
            }

            yield return null;
        }

        status.text = "Load Complete " + listLoadText.Count + " Text";
        ButtonShowText.SetActive(true);
    }
}
