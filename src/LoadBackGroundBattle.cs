/*
 * Drives a background browser for the battle scene. Start loads every MasterResource sorted by Id,
 * keeps those whose upper-cased name begins with one of three prefixes, creates the game prefab
 * and loads the first entry. LoadBackGround records the entry's position in that list in indexBG
 * and asks the asset bundle manager for the prefab, which is handed to the game controller's
 * camera path. Next, Back and the repeating Auto timer step indexBG through the list, clamped at
 * both ends. SearchBackGround fills a second, filtered list, Show and Hide scale the two scroll
 * views, and AutoView plays a timed camera sweep.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppData;
using Foundation.Databinding.Model;
using UnityEngine;
using UnityEngine.UI;

public class LoadBackGroundBattle : ModuleContext
{
    public AttachPrefab CutIn;
    public AttachPrefab gamePrefab;
    public Animator CrowControl;
    public GameObject scroll;
    public GameObject scrollSearch;

    /// <summary>
    /// The filtered list that indexBG indexes into; the search list below is built only from its
    /// entries.
    /// </summary>
    public ObservableCollection<MasterResource> ListResourceBackGround = new ObservableCollection<MasterResource>();
    public ObservableCollection<MasterResource> ListResourceBackGroundSearch = new ObservableCollection<MasterResource>();
    private CRUD<MasterResource> crud = CRUDFactory.GetCRUDByModel<MasterResource>();

    /// <summary>
    /// Position in ListResourceBackGround of the last loaded entry; Next and Back step from here.
    /// </summary>
    private int indexBG;
    private bool isAuto;
    /// <summary>
    /// Remembered so AutoView can reopen the scroll views after its sweep hides them.
    /// </summary>
    private bool isShowList;
    private string _buttonAuto;

    public string ButtonAuto
    {
        get => _buttonAuto;
        set
        {
            _buttonAuto = value;
            NotifyProperty("ButtonAuto", value);
        }
    }

    private string _bgName;

    public string BGName
    {
        get => _bgName;
        set
        {
            _bgName = value;
            NotifyProperty("BGName", value);
        }
    }

    public InputField _searchInput;

    /// <summary>
    /// Falls back to the first InputField found in the scene when none is assigned, then keeps that
    /// result.
    /// </summary>
    public InputField SearchInput
    {
        get
        {
            if (_searchInput == null)
            {
                _searchInput = FindObjectOfType<InputField>();
            }

            return _searchInput;
        }

        set => _searchInput = value;
    }

    public Battle.CamPath _camPath;

    /// <summary>
    /// Same lazy lookup as SearchInput, for the scene's CamPath.
    /// </summary>
    public Battle.CamPath CamPath
    {
        get
        {
            if (_camPath == null)
            {
                _camPath = FindObjectOfType<Battle.CamPath>();
            }

            return _camPath;
        }

        set => _camPath = value;
    }

    // Use this for initialization
    public void Start()
    {
        ButtonAuto = "AutoCheck";
        var _listAll = new List<MasterResource>();
        _listAll = crud.GetListAll();
        _listAll = _listAll.OrderBy(l => l.Id).ToList();
        ListResourceBackGround.Clear();
        foreach (var _resource in _listAll)
        {
            // Prefixes are tested on the upper-cased name, so letter case in the resource name
            // does not matter.
            if (_resource.Name.ToUpper().StartsWith("BG0") || _resource.Name.ToUpper().StartsWith("IMG_MP-") || _resource.Name.ToUpper().StartsWith("MP-B0"))
            {
                ListResourceBackGround.Add(_resource);
            }
        }

        gamePrefab.Create(true);
        Debug.LogError("Amo BG Battle " + ListResourceBackGround.Count);
        LoadBackGround(ListResourceBackGround[0]);
    }

    public void LoadBGFromeData(Foundation.Databinding.View.BindingContext obj)
    {
        // A DataInstance that is not a MasterResource becomes null, which LoadBackGround ignores.
        MasterResource _bgResource = obj.DataInstance as MasterResource;
        LoadBackGround(_bgResource);
    }


    public void LoadBackGround(MasterResource bg)
    {
        if (bg != null)
        {
            // Stopping by name works because AutoPlay starts AutoView by name; loading a
            // background cancels any running sweep.
            StopCoroutine("AutoView");
            LeanTween.rotateLocal(CamPath.lookAt.gameObject, new Vector3(0, 0, 0), 0.1f).setEase(LeanTweenType.easeOutQuad);
            BGName = bg.Name;
            // Keeps the last index whose name matches, so with duplicate names the later entry
            // wins; an unlisted name leaves indexBG unchanged.
            for (int i = 0; i < ListResourceBackGround.Count; i++)
            {
                if (ListResourceBackGround[i].Name == BGName)
                {
                    indexBG = i;
                }
            }

            // The prefab arrives asynchronously, so the background swap happens later than BGName
            // and indexBG are updated.
            AssetBundleManager.Instance.LoadPrefab(bg.Id, prefab =>
            {
                ReferSingleton<Battle.GameController>.Instance.camPath.ChangeBackground(prefab);
                ReferSingleton<Battle.GameController>.Instance.camPath.StopStartAnima();
            });
            for (int i = 0; i < ListResourceBackGround.Count; i++)
            {
                if (ListResourceBackGround[i].Name == bg.Name)
                {
                    indexBG = i;
                }
            }
        }
    }

    public void SearchBackGround()
    {
        var _dataSearch = SearchInput.text;
        if (!isShowList)
        {
            Show();
        }

        // Empty search text leaves the previous search results as they were.
        if (!string.IsNullOrEmpty(_dataSearch))
        {
            ListResourceBackGroundSearch.Clear();
            foreach (var _resource in ListResourceBackGround)
            {
                // Case-insensitive substring match: "mp" finds "IMG_MP-01".
                if (_resource.Name.ToLower().Contains(_dataSearch.ToLower()))
                {
                    ListResourceBackGroundSearch.Add(_resource);
                }
            }
        }
    }

    public void Show()
    {
        isShowList = true;
        LeanTween.scaleX(scroll, 1, 0.25f);
        LeanTween.scaleX(scrollSearch, 1, 0.25f);
    }

    public void Hide()
    {
        isShowList = false;
        LeanTween.scaleX(scroll, 0, 0.25f);
        LeanTween.scaleX(scrollSearch, 0, 0.25f);
    }

    public void Auto()
    {
        // While on, Next runs every 0.5 seconds after a 0.5 second delay until Auto is called
        // again.
        isAuto = !isAuto;
        if (isAuto)
        {
            ButtonAuto = "Stop";
            InvokeRepeating("Next", 0.5f, 0.5f);
        }
        else
        {
            ButtonAuto = "AutoCheck";
            CancelInvoke("Next");
        }
    }

    public void Next()
    {
        indexBG++;
        // Clamps at the last index: with 5 entries, index 4 stays 4, so auto stepping keeps
        // reloading the last background until stopped.
        indexBG = indexBG >= ListResourceBackGround.Count - 1 ? ListResourceBackGround.Count - 1 : indexBG;
        LoadBackGround(ListResourceBackGround[indexBG]);
    }

    public void Back()
    {
        indexBG--;
        // Clamps at the first index, so Back at index 0 reloads entry 0.
        indexBG = indexBG < 0 ? 0 : indexBG;
        LoadBackGround(ListResourceBackGround[indexBG]);
    }

    public void AutoPlay()
    {
        StartCoroutine("AutoView");
    }

    private IEnumerator AutoView()
    {
        // Hides the scroll views without clearing isShowList, so the end of the sweep can restore
        // them.
        LeanTween.scaleX(scroll, 0, 0.25f);
        LeanTween.scaleX(scrollSearch, 0, 0.25f);
        CamPath.EndGameAnimation();
        yield return new WaitForSeconds(1.2f);
        // Each rotation tweens the look-at target over 1.2 seconds and is followed by a 1.2 second
        // wait: yaw 0, 345, 0, 18, 0.
        LeanTween.rotateLocal(CamPath.lookAt.gameObject, new Vector3(0, 0, 0), 1.2f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(1.2f);
        LeanTween.rotateLocal(CamPath.lookAt.gameObject, new Vector3(0, 345, 0), 1.2f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(1.2f);
        LeanTween.rotateLocal(CamPath.lookAt.gameObject, new Vector3(0, 0, 0), 1.2f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(1.2f);
        LeanTween.rotateLocal(CamPath.lookAt.gameObject, new Vector3(0, 18, 0), 1.2f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(1.2f);
        LeanTween.rotateLocal(CamPath.lookAt.gameObject, new Vector3(0, 0, 0), 1.2f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(1.2f);
        if (isShowList)
        {
            Show();
        }
    }
}
