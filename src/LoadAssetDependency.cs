/*
 * Lets a user browse resources that have dependencies and spawns each one's prefab so its effect
 * can be viewed. Start initializes AssetDependencyManager, then keeps the rows with a non-empty
 * DependencyList, sorted by Id, in SkillListMain. A click, Next, Back, PlayAgain or the auto timer
 * each read the MasterResource from a child of scroll.content through its BindingContext and pass
 * it to ShowEffectDependency. That method loads the prefab through DependenciesV3, fixes its
 * material shaders and instantiates it. indexSkill is the cursor that all the navigation methods
 * share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Foundation.Databinding.View;
using Foundation.Databinding.Model;
using UnityEngine.UI;
using AppData;
using TMPro;

public class LoadAssetDependency : ModuleContext
{
    public ObservableCollection<MasterResource> SkillListMain = new ObservableCollection<MasterResource>();

    //Search
    public InputField search;
    public ObservableCollection<MasterResource> SkillSearchListMain = new ObservableCollection<MasterResource>();

    CRUD<MasterResource> crud = CRUDFactory.GetCRUDByModel<MasterResource>();
    List<MasterResource> listResourceSkillDependency = new List<MasterResource>();
    List<MasterResource> listResourceSkeleton = new List<MasterResource>();

    public Camera mainCamera;
    public int indexSkill;
    public ScrollRect scroll;

    void Start()
    {
        IsAuto = false;
        // Initialized before the list is built and before any load uses it.
        AssetDependencyManager.Instance.Initialize();

        listResourceSkillDependency = crud.GetListAll();
        var templistResourceSkillDependency = listResourceSkillDependency.OrderBy(l => l.Id).ToList();

        foreach (var rs in templistResourceSkillDependency)
        {
            if (rs.DependencyList.Count > 0)
            {
                SkillListMain.Add(rs);
            }
        }

        Debug.LogWarning("listResourceSkillDependency Count : " + listResourceSkillDependency.Count);
    }

    /// <summary>
    /// Waits for the asset-bundle request as a nested coroutine, instantiates the loaded prefab and
    /// records its list index by name; a null request ends the coroutine at once.
    /// </summary>
    protected IEnumerator InstantiateGameObjectAsync(MasterResource item)
    {
        AssetBundleLoadAssetOperation request = AssetDependencyManager.Instance.LoadAssetAsync(item, typeof(GameObject));
        if (request == null)
        {
            yield break;
        }
        else
        {
            yield return StartCoroutine(request);
            GameObject prefab = request.GetAsset<GameObject>();
            GameUtil.FixMaterialShader(prefab, true);
            if (prefab != null)
            {
                GameObject.Instantiate(prefab);
            }
            for (int i = 0; i < SkillListMain.Count; i++)
            {
                if (SkillListMain[i].Name == item.Name)
                {
                    indexSkill = i;
                }
            }
        }
    }



    /// <summary>
    /// Sets the label, then fixes the shaders of the prefab DependenciesV3 delivers and
    /// instantiates a new copy; data that is not a MasterResource does nothing.
    /// </summary>
    public void ShowEffectDependency(BindingContext obj)
    {
        var item = obj.DataInstance as MasterResource;
        if (item != null)
        {
            currentSkill.text = item.Name;
            DependenciesV3.Instance.LoadSkillAsset(item, (prefab) =>
                {
                    GameUtil.FixMaterialShader(prefab, true);
                    GameObject.Instantiate(prefab);
                });
        }
    }

    /// <summary>
    /// Case-insensitive substring filter; an empty box leaves the results empty instead of listing
    /// everything.
    /// </summary>
    public void SearchSkill()
    {
        string search = this.search.text;
        SkillSearchListMain.Clear();
        if (!string.IsNullOrEmpty(search))
        {
            foreach (var item in SkillListMain)
            {
                if (item.Name.ToLower().Contains(search.ToLower()))
                {
                    SkillSearchListMain.Add(item);
                }
            }
        }
    }

    /// <summary>
    /// Lowers the orthographic size by 10 and resets it to 1 once it reaches 0 or less; for
    /// example, 15 becomes 5, then 5 becomes 1.
    /// </summary>
    public void ZoomIn()
    {
        mainCamera.orthographicSize = mainCamera.orthographicSize - 10f;
        if (mainCamera.orthographicSize <= 0f)
        {
            mainCamera.orthographicSize = 1f;
        }
    }

    public void ZoomOut()
    {
        mainCamera.orthographicSize = mainCamera.orthographicSize + 10f;
    }

    public void Show()
    {
        LeanTween.scaleX(this.gameObject, 1f, 0.25f);
    }

    public void Hide()
    {
        LeanTween.scaleX(this.gameObject, 0f, 0.25f);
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
            NotifyProperty("IsAuto", value);
        }
    }

    public TextMeshProUGUI currentSkill;

    public void Auto()
    {
        IsAuto = !IsAuto;
        if (IsAuto)
        {
            // Calls runAutoCheckMonster by its name every 0.5 seconds after a 0.5 second delay,
            // until Auto is toggled off.
            InvokeRepeating("runAutoCheckMonster", 0.5f, 0.5f);
        }
        else
        {
            CancelInvoke("runAutoCheckMonster");
        }
    }

    public void runAutoCheckMonster()
    {
        indexSkill++;
        // Clamps at the last child, so the timer keeps respawning the final effect.
        indexSkill = indexSkill >= (scroll.content.childCount - 1) ? (scroll.content.childCount - 1) : indexSkill;
        var item = scroll.content.GetChild(indexSkill).GetComponent<BindingContext>().DataInstance as MasterResource;
        ShowEffectDependency(scroll.content.GetChild(indexSkill).GetComponent<BindingContext>());
    }

    public void Next()
    {
        indexSkill++;
        indexSkill = indexSkill >= (scroll.content.childCount - 1) ? (scroll.content.childCount - 1) : indexSkill;
        if (scroll.content.GetChild(indexSkill) != null)
        {
            ShowEffectDependency(scroll.content.GetChild(indexSkill).GetComponent<BindingContext>());
        }
    }

    public void Back()
    {
        indexSkill--;
        indexSkill = indexSkill < 0 ? 0 : indexSkill;
        if (scroll.content.GetChild(indexSkill) != null)
        {
            ShowEffectDependency(scroll.content.GetChild(indexSkill).GetComponent<BindingContext>());
        }
    }

    /// <summary>
    /// Replays the effect at the current index without moving it, after clamping the index at 0.
    /// </summary>
    public void PlayAgain()
    {
        indexSkill = indexSkill < 0 ? 0 : indexSkill;
        if (scroll.content.GetChild(indexSkill) != null)
        {
            ShowEffectDependency(scroll.content.GetChild(indexSkill).GetComponent<BindingContext>());
        }
    }
}
