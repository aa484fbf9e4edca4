/*
 * Drives a viewer that lists Spine monster resources, shows the chosen one on a single
 * SkeletonAnimation, and can step through every monster to write a texture-size report. Start
 * filters the full resource table into MonsterListMain. A list click, Next, Back or the auto timer
 * each go through ShowMonster, which fetches a SkeletonDataAsset with WWWAssetBundleService and
 * hands it to LoadMonster. indexSke is the cursor those paths share. Offline mode instead loads
 * assets from Resources once and caches them by name. The report path counts unfinished loads in
 * pendingChecks so that the last monster's check can wait for the others before it writes the
 * file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Foundation.Databinding.View;
using Foundation.Databinding.Model;
using Spine;
using TMPro;
using UnityEngine.Profiling;
using UnityEngine.UI;
using AppData;

public class LoadAllMonster : ModuleContext
{
    /// <summary>
    /// Filtered, name-sorted monster list built once in Start; search, index lookup and the size
    /// report all read from it.
    /// </summary>
    public ObservableCollection<MasterResource> MonsterListMain = new ObservableCollection<MasterResource>();
    /// <summary>
    /// Output of SearchMonster, cleared and rebuilt on each call.
    /// </summary>
    public ObservableCollection<MasterResource> MonsterListSearch = new ObservableCollection<MasterResource>();
    /// <summary>
    /// Entries built by LoadMonsterOffline carry only a name; their skeletons are kept in
    /// resourceSkeletons.
    /// </summary>
    public ObservableCollection<MasterResource> MonsterListOffline = new ObservableCollection<MasterResource>();
    public Text monsterName;
    public Camera mainCamera;
    public InputField search;

    private const string MONSTERS_RESOURCE_PATH = "Monsters-Spine";
    private CRUD<MasterResource> crud = CRUDFactory.GetCRUDByModel<MasterResource>();
    List<MasterResource> listResourceSkeleton = new List<MasterResource>();
    /// <summary>
    /// skeGo is the displayed skeleton; skeShadow is the clone made by LoadShadow and is destroyed
    /// on every load.
    /// </summary>
    public GameObject skeGo, skeShadow;
    /// <summary>
    /// Used both as a child index into scroll.content and as an index into MonsterListMain, so the
    /// two orders must match.
    /// </summary>
    public int indexSke;

    //Report
    private string report = string.Empty;
    /// <summary>
    /// Selects which textures CheckSize writes to the report.
    /// </summary>
    public ReportSizeMode reportSizeMode;

    public ScrollRect scroll;

    void Start()
    {
        IsAuto = false;
        PlayerPrefs.SetString("curNameMonster", string.Empty);
        // Keeps sorted rows whose name starts with MP- in any case, leaving out images, dependency
        // sub-types and names starting with MP-B; for example mp-wolf becomes MP-WOLF and is kept,
        // while MP-B12 is dropped.
        listResourceSkeleton = crud.GetListAll();
        var templistResourceSkeleton = listResourceSkeleton.OrderBy(l => l.Name).ToList();

        foreach (var rs in templistResourceSkeleton)
        {
            var nameCheck = rs.Name.ToUpper();
            if (nameCheck.StartsWith("MP-") && rs.ResourceType != ResourceTypeEnum.IMAGE &&
                rs.ResourceSubType != ResourceSubTypeEnum.DEPENDENCY && !nameCheck.StartsWith("MP-B"))
            {
                MonsterListMain.Add(rs);
            }
        }

        Debug.LogWarning("MonsterListMain Count : " + MonsterListMain.Count);
        // Shows the child at indexSke, so scroll.content must already hold a bound child at that
        // index when Start runs.
        ShowMonster(scroll.content.GetChild(indexSke).GetComponent<BindingContext>());
    }

    protected IEnumerator InstantiateGameObjectAsync(MasterResource item)
    {
        yield return null;
    }

    /// <summary>
    /// Entry point for list items: reads the MasterResource bound to the clicked child and displays
    /// it.
    /// </summary>
    public void ShowMonster(BindingContext obj)
    {
        var item = obj.DataInstance as MasterResource;
        showMonsterFromMasterResource(item);
    }

    void showMonsterFromMasterResource(MasterResource data)
    {
        // A successful fetch goes to LoadMonster; the error callback is empty, so on failure the
        // label changes but the previous skeleton stays.
        Action<string, SkeletonDataAsset> callback = (id, skeData) =>
        {
            LoadMonster(skeData);
        };
        Action<Action, Error, string> errorCallback = (a, e, err) =>
        {
        };

        if (data != null)
        {
            WWWAssetBundleService.GetSkeletonDataAsset(data, callback, errorCallback);
        }

        monsterName.text = data.Name;

        // Finds the monster's position by name so Next and Back continue from it; with duplicate
        // names the last match wins, and a name missing from MonsterListMain leaves indexSke
        // unchanged.
        for (int i = 0; i < MonsterListMain.Count; i++)
        {
            if (MonsterListMain[i].Name == data.Name)
            {
                indexSke = i;
            }
        }
    }

    private void LoadMonster(SkeletonDataAsset skeData)
    {
        // LoadSkeleton is passed to ThreadUtil.ForceRun together with the lambda that rebinds
        // skeGo and starts the looping idle animation.
        ThreadUtil.ForceRun(skeData.LoadSkeleton, () =>
        {
            skeGo.GetComponent<SkeletonAnimation>().skeletonDataAsset = skeData;
            // Reset runs after the new asset is assigned so that it works from the new data.
            skeGo.GetComponent<SkeletonAnimation>().Reset();
            skeGo.GetComponent<SkeletonAnimation>().customShaderName = "Spine/Skeleton";
            skeGo.GetComponent<SkeletonAnimation>().AnimationName = "idle";
            skeGo.GetComponent<SkeletonAnimation>().loop = true;

            // The old shadow clone is removed before every load, whether or not a new one is made.
            if (skeShadow != null)
            {
                Destroy(skeShadow);
            }

            // A skeleton with its own customshadow bone gets that slot tinted white at 0.8 alpha;
            // any other skeleton gets a cloned shadow from LoadShadow.
            Bone bone = skeGo.GetComponent<SkeletonAnimation>().Skeleton.FindBone("customshadow");
            if (bone != null)
            {
                Slot slot = skeGo.GetComponent<SkeletonAnimation>().Skeleton.FindSlot("customshadow");
                if (slot != null)
                {
                    slot.SetColor(new Color(1f, 1f, 1f, 0.8f));
                }
            }
            else if (skeGo != null)
            {
                LoadShadow();
            }

            // Appends one line per atlas material; for example, a 2048 by 1024 texture adds WxH :
            // 2048 x 1024.
            foreach (var i in skeData.atlasAssets)
            {
                foreach (var m in i.materials)
                {
                    var texture = m.mainTexture;
                    monsterName.text += "\nWxH : " + texture.width + " x " + texture.height;
                }
            }
        });
    }

    /// <summary>
    /// Builds a dark, tilted copy of skeGo to act as a ground shadow.
    /// </summary>
    private void LoadShadow()
    {
        skeShadow = Instantiate(skeGo, skeGo.transform.position, skeGo.transform.rotation);
        skeShadow.GetComponent<SkeletonAnimation>().isClone = true;
        if (skeShadow.GetComponent<MeshRenderer>().materials != null)
        {
            // Each material gets the shadow shader and a black colour at 0.8 alpha.
            foreach (var mat in skeShadow.GetComponent<MeshRenderer>().materials)
            {
                mat.shader = Shader.Find("Cylefen/SkeletonShadow");
                mat.SetColor("_Color", new Color(0f, 0f, 0f, 0.8f));
            }
        }

        // One sorting step lower draws the shadow behind the skeleton.
        skeShadow.GetComponent<MeshRenderer>().sortingOrder = skeShadow.GetComponent<MeshRenderer>().sortingOrder - 1;
        skeShadow.transform.SetParent(skeGo.transform.parent);
        skeShadow.transform.localPosition = Vector3.zero;
        // Zero local position puts the clone at the parent's origin, and the 75 degree X rotation
        // lays it nearly flat.
        skeShadow.transform.localEulerAngles = new Vector3(75f, 0, 0);
        skeShadow.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Raises the orthographic size by 0.5, which widens the visible area; ZoomOut lowers it by the
    /// same step.
    /// </summary>
    public void ZoomIn()
    {
        mainCamera.orthographicSize = mainCamera.orthographicSize + 0.5f;
    }

    public void ZoomOut()
    {
        mainCamera.orthographicSize = mainCamera.orthographicSize - 0.5f;
    }

    /// <summary>
    /// Show and Hide tween only the X scale over 0.25 seconds, opening or collapsing the panel
    /// sideways.
    /// </summary>
    public void Show()
    {
        LeanTween.scaleX(this.gameObject, 1f, 0.25f);
    }

    public void Hide()
    {
        LeanTween.scaleX(this.gameObject, 0f, 0.25f);
    }

    public void Back()
    {
        indexSke--;
        // Clamps at 0, so Back on the first item reloads that item.
        indexSke = indexSke < 0 ? 0 : indexSke;
        if (scroll.content.GetChild(indexSke) != null)
        {
            ShowMonster(scroll.content.GetChild(indexSke).GetComponent<BindingContext>());
        }
    }

    public void Next()
    {
        indexSke++;
        // Clamps to the last child; with 10 children, Next at index 9 stays at 9 and reloads it.
        indexSke = indexSke >= (scroll.content.childCount - 1) ? (scroll.content.childCount - 1) : indexSke;

        if (scroll.content.GetChild(indexSke) != null)
        {
            ShowMonster(scroll.content.GetChild(indexSke).GetComponent<BindingContext>());
        }
    }

    bool _isAuto;

    public bool IsAuto
    {
        get
        {
            return _isAuto;
        }
        set
        {
            _isAuto = value;
            // The notification lets bound views follow the flag.
            NotifyProperty("IsAuto", value);
        }
    }

    public void Auto()
    {
        IsAuto = !IsAuto;
        if (IsAuto)
        {
            // Calls runAutoCheckMonster by its name every 0.5 seconds after a 0.5 second delay, so
            // renaming that method stops the timer.
            InvokeRepeating("runAutoCheckMonster", 0.5f, 0.5f);
        }
        else
        {
            CancelInvoke("runAutoCheckMonster");
        }
    }

    /// <summary>
    /// Same step as Next; at the last child it reloads the same monster on every tick until Auto is
    /// toggled off.
    /// </summary>
    void runAutoCheckMonster()
    {
        indexSke++;
        indexSke = indexSke >= (scroll.content.childCount - 1) ? (scroll.content.childCount - 1) : indexSke;
        var item = scroll.content.GetChild(indexSke).GetComponent<BindingContext>().DataInstance as MasterResource;
        ShowMonster(scroll.content.GetChild(indexSke).GetComponent<BindingContext>());
    }

    /// <summary>
    /// Case-insensitive substring match over MonsterListMain that also leaves offline mode; an
    /// empty box matches every entry because every string contains the empty string.
    /// </summary>
    public void SearchMonster()
    {
        IsShowOffline = false;
        string search = this.search.text;
        MonsterListSearch.Clear();
        foreach (var item in MonsterListMain)
        {
            if (item.Name.ToLower().Contains(search.ToLower()))
            {
                MonsterListSearch.Add(item);
            }
        }
    }

    private bool initOffline;

    /// <summary>
    /// Turns offline mode on at every call, but loads from Resources only on the first call.
    /// </summary>
    public void LoadMonsterOffline()
    {
        IsShowOffline = true;
        if (initOffline)
        {
            return;
        }

        initOffline = true;
        MonsterListOffline.Clear();
        foreach (var item in Resources.LoadAll(MONSTERS_RESOURCE_PATH, typeof(SkeletonDataAsset)))
        {
            var skeletonDataAsset = (SkeletonDataAsset)item;
            // Dictionary.Add throws if two loaded assets share a name.
            resourceSkeletons.Add(skeletonDataAsset.name, skeletonDataAsset);
            var masterResource = new MasterResource();
            masterResource.SetName(skeletonDataAsset.name);
            MonsterListOffline.Add(masterResource);
        }
    }

    /// <summary>
    /// Offline counterpart of ShowMonster; an unknown name changes only the label, and indexSke is
    /// not updated.
    /// </summary>
    public void LoadMonsterSkeleton(BindingContext obj)
    {
        var item = obj.DataInstance as MasterResource;
        monsterName.text = item.Name;
        if (resourceSkeletons.TryGetValue(item.Name, out SkeletonDataAsset skeletonDataAsset))
        {
            LoadMonster(skeletonDataAsset);
        }
    }

    public Dictionary<string, SkeletonDataAsset> resourceSkeletons = new Dictionary<string, SkeletonDataAsset>();

    private bool _isShowOffline;
    public bool IsShowOffline
    {
        get
        {
            return _isShowOffline;
        }

        set
        {
            _isShowOffline = value;
            NotifyProperty("IsShowOffline", value);
        }
    }

    public enum ReportSizeMode
    {
        ALL = 0,
        Full_2048x2048 = 1,
        With_Or_Height_2048 = 2,
        WH_1024x2048_Or2048x1024 = 3,
    }

    /// <summary>
    /// positionMonster numbers report rows across all monsters; pendingChecks counts asset requests
    /// that have not finished.
    /// </summary>
    int positionMonster = 0;
    int pendingChecks = 0;

    public void ReportAllMonsterSize()
    {
        positionMonster = 0;
        pendingChecks = 0;
        StartCoroutine(ReportAllMonsterSizeAction());
    }

    /// <summary>
    /// Requests one monster per frame and flags the last one as final; progress is i over Count-1,
    /// so with 5 monsters i = 2 shows about 50.00 %.
    /// </summary>
    IEnumerator ReportAllMonsterSizeAction()
    {
        report +="  STT         Name                Memmory       Size" + Environment.NewLine;
        
        for (int i = 0; i < MonsterListMain.Count; i++)
        {
            if (i == MonsterListMain.Count - 1)
            {
                showMonsterFromMasterResourceCheckSize(MonsterListMain[i],true);
                yield return null;
            }
            else
            {
                showMonsterFromMasterResourceCheckSize(MonsterListMain[i]);
                yield return null;
            }
            monsterName.text = string.Format("Inprogress - {0:p2}", (float)i / (MonsterListMain.Count - 1));
        }
    }

    IEnumerator CheckSize(int pos, SkeletonDataAsset skeData, bool isFinal = false)
    {
        foreach (var item in skeData.atlasAssets)
        {
            foreach (var mat in item.materials)
            {
                var texture = mat.mainTexture;
                float size = Profiler.GetRuntimeMemorySize(texture);
                // Converts runtime bytes to MiB and halves the result; for example, 8388608 bytes
                // gives 4.00.
                size = (size / (1024f * 1024f)) / 2f;
                var wh = string.Format("{0}x{1}", texture.width, texture.height);
                var isAddReport = false;
                switch(reportSizeMode)
                {
                    case ReportSizeMode.ALL:
                        isAddReport = true;
                        break;
                    case ReportSizeMode.Full_2048x2048:
                        if (texture.width == 2048 && texture.height == 2048)
                        {
                            isAddReport = true;
                        }
                        break;
                    case ReportSizeMode.With_Or_Height_2048:
                        if (texture.width == 2048 || texture.height == 2048)
                        {
                            isAddReport = true;
                        }
                        break;
                    case ReportSizeMode.WH_1024x2048_Or2048x1024:
                        // Matches 1024x2048, 2048x1024 and any other pair that sums to 3072.
                        if ((texture.width + texture.height) == 3072)
                        {
                            isAddReport = true;

                        }
                        break;
                }
                

                if (isAddReport)
                {
                    positionMonster++;
                    // Sizes above 9 use two fewer spaces so that two-digit values such as 12.34
                    // line up with one-digit values; {1, 12} right-aligns names to 12 characters.
                    if (size > 9)
                    {
                        report += string.Format("  {0:000}    {1, 12}         {2:0.00}        {3:9} {4}", positionMonster, texture.name, size, wh, Environment.NewLine);
                    }
                    else
                    {
                        report += string.Format("  {0:000}    {1, 12}           {2:0.00}        {3:9} {4}", positionMonster, texture.name, size, wh, Environment.NewLine);
                    }
                }

                if (isFinal)
                {
                    // Waits until every other monster's check has added its rows.
                    while (pendingChecks > 1)
                    {
                        yield return null;
                    }
                    // Names the file from today's year, month and day, and deletes any same-day
                    // file first so that AppendAllText writes only this run's text.
                    var fileName = string.Format("Report_Size_{0}_{1}_{2}",DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day);
                    var reportPath = @"D:\" + fileName + ".txt";
                    if (File.Exists(reportPath))
                    {
                        File.Delete(reportPath);
                    }
                    File.AppendAllText(reportPath, report);
                    monsterName.text = "Done";
                }

                // Destroys each texture right after it is measured; the true argument allows asset
                // objects to be destroyed.
                DestroyImmediate(texture,true);
                yield return null;
            }
            yield return null;
        }
        // Each finished check lowers the count that the final check waits on.
        pendingChecks--;

    }

    /// <summary>
    /// pendingChecks rises before the request and falls on error or when CheckSize finishes.
    /// </summary>
    void showMonsterFromMasterResourceCheckSize(MasterResource data,bool isFinal = false)
    {
        Action<string, SkeletonDataAsset> callback = (id, skeData) =>
        {
            var posIndex = 0;

            for (int i = 0; i < MonsterListMain.Count; i++)
            {
                if (MonsterListMain[i].Name == data.Name)
                {
                    posIndex = i;
                }
            }


            // Gives a 1-based list position; for example, the third entry gives 3.
            posIndex++;
            StartCoroutine(CheckSize(posIndex, skeData, isFinal));
        };
        Action<Action, Error, string> errorCallback = (a, e, err) =>
        {
            pendingChecks--;
        };

        if (data != null)
        {
            pendingChecks++;
            WWWAssetBundleService.GetSkeletonDataAsset(data, callback, errorCallback);
        }
    }
}
