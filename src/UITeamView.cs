/*
 * Displays the current team's three monsters on a rotating 3D carousel in the my-page scene and
 * binds the front monster's data to an info panel. Dragging rotates MonsterHolder, and on release
 * OnCheckNearestAngle picks a slot angle from arrCoor that Update then slerps to. On show,
 * OnInitContent compares the team's serialized text with lastTeamSerialize and, when they differ,
 * LoadUserTeamData reloads each slot's Spine skeleton, shadow and awake effect through
 * AssetBundleManager callbacks. listMonster, lastListMonster and monsterShadow are parallel
 * three-slot lists indexed like MonsterPanel and AwakesPanel, and WaitForLoadMonster fades the
 * monsters in once countLoadedMonster reaches 3.
 */
#define LOGGER

using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Spine.Unity;
using Foundation.Databinding;
using Foundation.Databinding.View;
using Spine;
using Foundation;
using Random = UnityEngine.Random;
using UnityEngine.EventSystems;

/// <summary>
/// Lifecycle hooks from ModuleContext (BeforeLoad, BeforeShow, AfterShow) drive loading, and
/// NotifyProperty pushes values to data-bound views such as the stars list.
/// </summary>
public class UITeamView : ModuleContext
{
    /// <summary>
    /// Index of the front slot in listMonster; -1 until SetShowingMonster or OnCheckNearestAngle
    /// sets it to a slot number.
    /// </summary>
    public int monsterIndex = -1;
    public Camera MonsterCamera;
    public GameObject ScrollRect;
    public GameObject ScrollView;
    public GameObject RootRectTranform;
    /// <summary>
    /// Degrees per second applied per drag event in MovingMonster; at 30 and a 0.016 s frame, one
    /// event turns the holder about 0.48 degrees.
    /// </summary>
    public float DragSpeed = 30f;
    public float RotateStep = 10f;
    public float SnapSpeed = 10f;
    public float determineSpeedTouch = 450f;
    public List<GameObject> MonsterPanel;
    public List<GameObject> listMonsterGO;
    public float timeTween = 1f;
    public Color startCol = Color.white;
    public Color endCol = Color.black;
    public List<Transform> listShadow;
    public List<Transform> listShadowTopRight;
    public GameObject PanelInfo;
    public GameObject ItemList;
    public AudioSource swapMonster;
    public GameObject MonsterInfo;    
    public List<GameObject> AwakesPanel;
    /// <summary>
    /// One entry per panel, in panel order, with null for an empty slot; entries are swapped with
    /// RemoveRange plus Insert, so the count stays at 3.
    /// </summary>
    [SerializeField] private List<AppData.UserMonster> listMonster = new List<AppData.UserMonster>(3) {null,null,null};    
    /// <summary>
    /// Snapshot of listMonster taken after each load, used to decide whether the previous
    /// occupant's textures are still needed.
    /// </summary>
    [SerializeField] private List<AppData.UserMonster> lastListMonster = new List<AppData.UserMonster>(3) { null, null, null };    
    /// <summary>
    /// Copy of the team's UserMonsterList in team order, not panel order; OnCheckClearMonsterRental
    /// indexes it by team position.
    /// </summary>
    [SerializeField] private List<AppData.UserMonster> lastListUserTeam = new List<AppData.UserMonster>();

    public bool isAutoBestFit = false;    
    private float curLength = -1.0F;
    private float preSlidePos = 0.0F;
    private float WidthMonster;
    private float Width;
    private float Height;
    private float targetSnap;
    private bool isMoving = false;
    private bool TurnRight;
    private float shadowScaleFactor = 0.5714286f;
    /// <summary>
    /// Camera distance to the nearest panel, used as the numerator of the tint ratio in
    /// OnTinMonsterAt.
    /// </summary>
    private float standardDistance = 1;
    private bool isShow = false;
    public GameObject MonsterHolder;    
    public Transform cameraPosition;
    public GameObject Monster;
    public string lastTeamSerialize;
    /// <summary>
    /// Snap angles in degrees, where arrCoor[i] is the holder angle that brings slot i to the
    /// front; the wrap-around in OnCheckNearestAngle treats it as three entries.
    /// </summary>
    public float[] arrCoor;
    private TeamService teamService = SF.Get<TeamService>();
    MissionService missionService = SF.Get<MissionService>();
    private List<string> teamsIdsLasted;
    private float slideTime = 0.2f;
    /// <summary>
    /// Seconds accumulated across OnDrag events and used as the divisor of the release speed.
    /// </summary>
    public float countTouchTime;
    /// <summary>
    /// Team change received while the view was hidden, or the latest one received while shown;
    /// OnInitContent applies it on the next show and clears it.
    /// </summary>
    [SerializeField] private AppData.UserTeam _lastChangeTeam;
	public int capMargin = 20;
	/// <summary>
	/// Last index passed to SetShowingMonster, used to skip repeat calls; reset to -1 to force the
	/// next call through.
	/// </summary>
	private int _lastIndex = -1;
    [SerializeField] private List<GameObject> monster = new List<GameObject>();
    /// <summary>
    /// Per-slot shadow clone created in InitGameObjectMonster, or null when the skeleton draws its
    /// own shadow or the slot is empty.
    /// </summary>
    [SerializeField] private List<GameObject> monsterShadow = new List<GameObject>(3) { null, null, null };
    private GameObject centerMonster = null;
    private GameObject leftMonster = null;
    private GameObject rightMonster = null;
    private CanvasGroup canvasMonsterInfo;
	private List<int> listStart = new List<int>();
    private AppData.UserTeam _userTeam;
    private bool isLoadedMonster = false;
    /// <summary>
    /// Handle to the running DelaySlide, so a new slide can stop the pending one before starting
    /// again.
    /// </summary>
    private IEnumerator slideInfo;
    /// <summary>
    /// Counts finished slot loads, successful or not; WaitForLoadMonster waits for it to reach 3.
    /// </summary>
    private int countLoadedMonster = 0;
    /// <summary>
    /// True between OnDrag and OnEndDrag so that OnCheckLastTouch does not snap while a finger is
    /// down.
    /// </summary>
    private bool isUseDrag = false;
    public AppData.UserTeam userTeam
    {
        get
        {
            return _userTeam;
        }
        set
        {
            _userTeam = value;
            // Notifies bound views so the panel refreshes with the new team.
            NotifyProperty("userTeam", value);
        }
    }


    /// <summary>
    /// Rarity of the last displayed monster, so GetStars is re-notified only when the star count
    /// changes.
    /// </summary>
    private int _lastStarCount = -1;
	/// <summary>
	/// Speed and direction stored by OnCheckLastTouch and replayed by OnEndDrag when a drag ends
	/// with no horizontal movement.
	/// </summary>
	private float lastTouchSpeed = 1;
	private float lastMoveDir = 1;

    public void Awake()
    {
		canvasMonsterInfo = MonsterInfo.GetComponent<CanvasGroup>();
        // The camera stays off until AfterShow, so nothing renders while monsters are still
        // loading.
        MonsterCamera.enabled = false;
        RegisterListener<AppData.UserTeam>(OnChangeUserTeam);
        RegisterListener<AppData.UserMonster>(OnUserMonsterChange);
        if(GameUtil.bIsIphoneX_Resolution)
        {
            // A wider field of view for the iPhone X resolution keeps all three monsters in frame.
            MonsterCamera.fieldOfView = 110;
        }        
    }

    public override void OnEnable()
    {
    }
    public void OnUserMonsterChange(AppData.UserMonster userMonster)
    {
        // Makes the next OnInitContent reload the slots, unless the team happens to serialize to
        // this same text.
        lastTeamSerialize = "-1";
        RefreshDataMonster(userMonster);
    }

    public void OnChangeUserTeam(AppData.UserTeam changeTeam)
    {
        // Acts at once only while the my-page scene is showing; the team is still stored below in
        // every case, so OnInitContent repeats the rental check on the next show.
        if (SceneManager.Instance.CurrentState.ContextEnum ==ContextEnum.SCENE_MYPAGE && Status == BaseContext.ContextStatus.SHOW)
        {
            OnCheckClearMonsterRental(changeTeam);
            _lastIndex = -1;
            SetShowingMonster(monsterIndex);
        }
        _lastChangeTeam = changeTeam;
    }
    /// <summary>
    /// Kiểm tra quái rental non-inheritance.
    /// </summary>
    /// <param name="changeTeam">Team Changed.</param>
    private void OnCheckClearMonsterRental(AppData.UserTeam changeTeam)
    {
        // Only a change to the current team matters; each null team position clears whatever
        // monster lastListUserTeam held at that same position, if it is still displayed.
        var currentTeam = teamService.GetCurrentTeam();
        if (currentTeam.Id == changeTeam.Id)
        {
            for (int i = 0; i < currentTeam.UserMonsterList.Count; i++)
            {
                if (currentTeam.UserMonsterList[i] == null)
                {
                    RemoveMonster(lastListUserTeam[i]);
                }
            }
        }
    }

    public bool IsLoadedMonster
    {
        get
        {
            return isLoadedMonster;
        }
    }
    public override void BeforeLoad()
    {
        base.BeforeLoad();
    }
    public void OnLoadMonsters(AppData.UserTeam userT)
    {
        // Resets the counter before loading so WaitForLoadMonster waits for three new completions
        // rather than counts left from an earlier load.
        countLoadedMonster = 0;
        StartCoroutine(LoadUserTeamData(userT));
    }
    /// <summary>
    /// Clear monster panel in mypage
    /// </summary>
    /// <param name="idx"></param>
    private void OnClearMonsterInMypage(int idx,bool isClearTexture = true)
    {
        // With isClearTexture the skeleton is hidden and its textures released; without it, the
        // skeleton and its textures stay for reuse by the next occupant.
        GameObject monster = listMonsterGO[idx];
        if (monster != null && isClearTexture)
        {
            monster.GetComponent<MeshRenderer>().enabled = false;
            AssetBundleManager.Instance.ClearTextureSkeleton(monster);
        }

        monster = monsterShadow[idx];
        if (monster != null)
        {
            // Releasing keeps the shadow clone object, while the keep-texture path destroys the
            // clone outright, since InitGameObjectMonster creates a fresh one.
            if (isClearTexture)
                AssetBundleManager.Instance.ClearTextureSkeleton(monster, true);
            else
                GameUtil.DestroyObj(monster);
        }

        var userMonster = listMonster[idx];
        if (userMonster != null && isClearTexture)
        {
            // Drops the cached skeleton data for the occupant's animation id only when textures
            // are being released.
            AssetBundleManager.Instance.ClearCacheById(userMonster.MasterMonster.AnimationId);
        }

        // The awake effect is always removed, whichever branch ran above.
        Transform awakeEffect = AwakesPanel[idx].transform.childCount > 0 ? AwakesPanel[idx].transform.GetChild(0) : null;
        if (awakeEffect != null)
        {
            Destroy(awakeEffect.gameObject);
        }
    }
    public override void BeforeShow()
    {
        // Example call parent BeforeShow
        base.BeforeShow();
        isLoadedMonster = false;
        isShow = true;
        _lastIndex = -1;
        _lastStarCount = -1;
        AppData.UserTeam currentTeam = teamService.GetCurrentTeam();
        List<AppData.MasterMonster> masterMonsters = new List<AppData.MasterMonster>();
        for (int i = 0; i < currentTeam.UserMonsterList.Count; i++)
        {
            AppData.UserMonster teamMonster = currentTeam.UserMonsterList[i];
            if (teamMonster != null && !string.IsNullOrEmpty(teamMonster.Id))
            {   
                masterMonsters.Add(teamMonster.MasterMonster);
            }
        }
        // Content setup is deferred to a coroutine so that OnInitContent can wait for the end of
        // the frame before measuring panel distances.
        StartCoroutine(OnInitContent());
    }
    public void AfterHideUITeamView()
    {
        MonsterCamera.enabled = false;
    }
    public override void AfterShow()
    {
        base.AfterShow();
        // Fades the monsters in once all three slots report loaded; during the gacha tutorial the
        // camera is left off.
        StartCoroutine(WaitForLoadMonster());
        bool isTutorial = TutorialService.IsTutorial() && !string.IsNullOrEmpty(TutorialService.GetGachaMonsterId());
        if (!isTutorial)
        {
            MonsterCamera.enabled = true;
        }
       
    }

    private IEnumerator OnInitContent()
    {
        yield return new WaitForEndOfFrame();

        // Measured after the frame ends so that panel transforms are in place; with no panels the
        // result is float.MaxValue.
        standardDistance = OnCheckNearestDiscance();
        // A zero distance would make every tint ratio zero, so the value falls back to 1.
        if (standardDistance <= 0)
            standardDistance = 1;
        if (_lastChangeTeam != null)
        {
            // A team change received while hidden removes freed rental slots and forces a full
            // reload below.
            OnCheckClearMonsterRental(_lastChangeTeam);
            lastTeamSerialize = "-1";
            _lastChangeTeam = null;
        }
        preSlidePos = 0.0F;
        userTeam = teamService.GetCurrentTeam();
        lastListUserTeam.Clear();
        lastListUserTeam.AddRange(userTeam.UserMonsterList);
        // An empty or null lastTeamSerialize always loads. Matching text skips loading and sets
        // the counter to 3, so WaitForLoadMonster fades in straight away.
        if (!string.IsNullOrEmpty(lastTeamSerialize))
        {
            if (!lastTeamSerialize.Equals(userTeam.Serialize()))
            {
                OnLoadMonsters(userTeam);
            }
            else
            {
                isLoadedMonster = true;
                countLoadedMonster = 3;
            }

        }
        else
        {
            OnLoadMonsters(userTeam);
        }
        // Stored after the check, so the next show compares against the team as it is now.
        lastTeamSerialize = userTeam.Serialize();
    }


    public void OnResetSkeletonShader()
    {
        foreach (var panel in MonsterPanel)
        {
            // Each panel's first child is the monster's skeleton object; its materials and custom
            // shader name are both set back to the plain Spine shader after a load.
            GameObject go = panel.transform.GetChild(0).gameObject;

            if (go != null)
            {
                foreach (var material in go.GetComponent<MeshRenderer>().materials)
                {
                    material.shader = Shader.Find("Spine/Skeleton");
                }
                go.GetComponent<SkeletonAnimation>().customShaderName = "Spine/Skeleton";
            }
        }
    }

    private void ShowMonster()
    {
        foreach (var panel in MonsterPanel)
        {
            GameObject go = panel.transform.GetChild(0).gameObject;
            // Fades every monster from transparent to opaque over the scene transition time.
            AlphaMonsterAt(go, 0, 1, GameDefine.TRANSITION_TIME);
        }

        // Shadows are enabled only after the fade ends, so they never show under a still-invisible
        // monster.
        Run.After(GameDefine.TRANSITION_TIME, () =>
        {
            foreach (var monsterShadow in monsterShadow)
            {
                if (monsterShadow != null)
                {
                    monsterShadow.GetComponent<MeshRenderer>().enabled = true;
                }
            }
        });

    }

    private void HideMonster()
    {
        foreach (var panel in MonsterPanel)
        {
            GameObject go = panel.transform.GetChild(0).gameObject;
            // Monsters fade out, but shadows are hidden at once because a mesh cannot fade through
            // skeleton alpha.
            AlphaMonsterAt(go, 1, 0, GameDefine.TRANSITION_TIME);
        }

        foreach (var monsterShadow in monsterShadow)
        {
            if (monsterShadow != null)
            {
                monsterShadow.GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }

    private void AlphaMonsterAt(GameObject go, float from, float to, float time)
    {
        MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
        SkeletonAnimation skeleton = go.GetComponent<SkeletonAnimation>();

        // Skips hidden or empty panels, so empty slots stay invisible.
        if (skeleton != null && meshRenderer.enabled && skeleton.skeletonDataAsset != null)
        {
            // Forces full transparency first so there is no opaque frame before the tween's first
            // update.
            if (from == 0)
                skeleton.skeleton.A = 0;

            LeanTween.value(go, from, to, time).setOnUpdate((float newVal) =>
            {
                float alpha = Convert.ToSingle(newVal);
                skeleton.skeleton.A = alpha;
            });
        }
    }

    public void BeforeHideUITeamView()
    {
        isShow = false;
        // Hiding starts 0.25 s after the hide begins; isShow is cleared at once so
        // SetShowingMonster stops changing the background.
        Run.After(0.25f, HideMonster);
    }

    /// <summary>
    /// Kiểm tra xem monster có thay đổi trong team hay không?.
    /// </summary>
    /// <param name="userMonster"></param>
    /// <returns></returns>
    public bool CheckMonsterInTeamChange(AppData.UserMonster userMonster)
    {
        // Matches by user monster id against the current team's id list and ignores master data.
        var userTeam = teamService.GetCurrentTeam();
        if (userTeam != null && userTeam.UserMonsterIdList != null)
        {
            for (int i = 0; i < userTeam.UserMonsterIdList.Count; i++)
            {
                if (userMonster.Id == userTeam.UserMonsterIdList[i])
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same id check as the overload above, against a team passed in rather than the current one.
    /// </summary>
    public bool CheckMonsterInTeamChange(AppData.UserMonster userMonster, AppData.UserTeam userTeam)
    {
        if (userTeam != null && userTeam.UserMonsterIdList != null)
        {
            for (int i = 0; i < userTeam.UserMonsterIdList.Count; i++)
            {
                if (userMonster.Id == userTeam.UserMonsterIdList[i])
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Kiểm tra master monster xem monster có thay đổi trong team hay không?.
    /// </summary>
    /// <param name="userMonster"></param>
    /// <returns></returns>
    public bool CheckMasterMonsterInTeam(AppData.UserMonster userMonster)
    {
        // Compares master (species) ids against the monsters loaded into the slots, so two
        // different user monsters of one species match.
        if (listMonster != null && userMonster != null)
        {
            for (int i = 0; i < listMonster.Count; i++)
            {
                AppData.UserMonster monster = listMonster[i];
                if (monster != null)
                {
                    if (userMonster.MasterMonster.Id == monster.MasterMonster.Id)
                        return true;
                }
            }
        }
        return false;
    }

    public bool CheckMasterMonsterInMypage(AppData.UserMonster userMonster)
    {
        // Compares species against the current team resolved through MonsterService rather than
        // against the loaded slots; load code uses it to tell whether a species' textures are
        // still needed.
        var userTeam = teamService.GetCurrentTeam();
        if (userTeam != null && userTeam.UserMonsterIdList != null && userMonster != null)
        {
            for (int i = 0; i < userTeam.UserMonsterIdList.Count; i++)
            {
                AppData.UserMonster monster = SF.Get<MonsterService>().GetUserMonsterById(userTeam.UserMonsterIdList[i]);
                if (monster != null)
                {
                    if (userMonster.MasterMonster.Id == monster.MasterMonster.Id)
                        return true;
                }
            }
        }
        return false;
    }

    public void RemoveMonster(AppData.UserMonster uMonster)
    {
        // Does nothing when the monster is not loaded in a slot; otherwise empties that slot and
        // forces a reload on the next show.
        if (listMonster.Contains(uMonster))
        {
            int idx = listMonster.IndexOf(uMonster);
            ClearEmptySlot(idx);
            lastTeamSerialize = "-1";
        }
    }

    private void Update()
    {
        if (isMoving)
        {
            // Each frame the holder moves a fraction SnapSpeed × deltaTime of the remaining
            // rotation toward targetSnap.
            var snapQuat = Quaternion.AngleAxis(targetSnap, Vector3.up);
            MonsterHolder.transform.rotation = Quaternion.Slerp(MonsterHolder.transform.rotation, snapQuat, SnapSpeed * Time.deltaTime);

            // Stops once the rounded yaw equals the target; at a target of 120, a yaw of 119.6
            // rounds to 120 and ends the snap.
            if (Mathf.Approximately(Mathf.RoundToInt(MonsterHolder.transform.rotation.eulerAngles.y), targetSnap))
            {
                isMoving = false;
            }
            // Billboarding and tint are refreshed each snapping frame because both depend on where
            // the holder now stands.
            OnFaceMonsterToCamera();
            OnTintColor();
        }
    }

    private void OnScaleShadow()
    {
        for (int i = 0; i < listMonster.Count; i++)
        {
            var userMonster = listMonster[i];
            if (userMonster != null)
            {
                 listShadow[i].localScale = listShadowTopRight[i].localPosition.x * shadowScaleFactor * listShadowTopRight[i].localScale;
            }
        }
    }

    private void OnTintColor()
    {
        for (int i = 0; i < MonsterPanel.Count; i++)
        {
            // Tints each panel's skeleton object by its current distance to the camera.
            var go = MonsterPanel[i].transform.GetChild(0).gameObject;
            OnTinMonsterAt(go);
        }
    }

    private void OnTinMonsterAt(GameObject go, bool isClone = false)
    {
        // The nearest panel gives ratio 1, and farther ones give less; with standardDistance 5 and
        // distance 10 the ratio is 0.5, halfway between startCol and endCol.
        float distance = Mathf.Abs(Vector3.Distance(cameraPosition.position, go.transform.position));
        float ratio = standardDistance / distance;

        MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
        SkeletonAnimation skeleton = go.GetComponent<SkeletonAnimation>();
        if (meshRenderer.enabled && skeleton.skeletonDataAsset != null)
        {
            // Capped at 1 so a panel closer than the measured nearest distance cannot go past
            // endCol.
            ratio = ratio > 1 ? 1 : ratio;
            Color col = Color.Lerp(startCol, endCol, ratio);
            if (!isClone)
            {
                // Only RGB is written, so the alpha tween from AlphaMonsterAt keeps running
                // alongside the tint.
                skeleton.skeleton.R = col.r;
                skeleton.skeleton.G = col.g;
                skeleton.skeleton.B = col.b;
            }
            else
            {
                // The clone branch paints the skeleton solid, opaque black in place of the
                // distance tint.
                skeleton.skeleton.SetColor(Color.black);
                skeleton.skeleton.A = 1f;
            }
        }
    }

    private float OnCheckNearestDiscance()
    {
        float min = float.MaxValue;
        for (int i = 0; i < MonsterPanel.Count; i++)
        {
            // Measures from cameraPosition, the same reference OnTinMonsterAt uses, so the ratios
            // line up.
            float distance = Mathf.Abs(Vector3.Distance(cameraPosition.transform.position, MonsterPanel[i].transform.position));
            if (distance < min)
                min = distance;
        }
        return min;
    }

    private void OnCheckNearestAngle(float touchSpeed)
    {

        float min = float.MaxValue;
        float curAngle = 0;
        int idx = 0;
        for (int i = 0; i < arrCoor.Length; i++)
        {
            // DeltaAngle handles the wrap, so a yaw of 350 is 10 degrees from an entry of 0, not
            // 350.
            curAngle = Mathf.Abs(Mathf.DeltaAngle(MonsterHolder.transform.eulerAngles.y, arrCoor[i]));
            if (min > curAngle)
            {
                min = curAngle;
                idx = i;
            }
        }
        swapMonster.Play();

        // With any positive release speed the choice moves one slot past the nearest in the drag
        // direction. At yaw 110 with arrCoor {0,120,240}, the nearest index is 1; a rightward drag
        // gives 0, and a leftward one gives 2.
        if (touchSpeed > 0f)
        {
            if (curLength > 0f)
            {
                TurnRight = false;
                idx = idx - 1;
                if (idx < 0)
                    idx = 2;
            }
            else if (curLength < 0f)
            {
                TurnRight = true;
                idx = idx + 1;
                if (idx > 2)
                    idx = 0;
            }
        }

        // The info panel slides only after real movement; its completion callback reads
        // monsterIndex 0.2 s later, after it has been set below.
        if (curLength != 0 && !float.IsInfinity(curLength) && !float.IsNaN(curLength))
        {
            SlideMonsterInfo();

        }

        // Update performs the actual rotation toward the chosen angle.
        monsterIndex = idx;
        targetSnap = arrCoor[idx];
        isMoving = true;
    }

    private void SlideMonsterInfo()
    {
        // The info panel moves 10 units against the turn direction while fading out over 0.2 s,
        // then SlideMonsterInfoEnd rebinds it.
        if (TurnRight)
        {
            LeanTween.moveLocalX(MonsterInfo, -10f, slideTime);
            LeanTween.value(gameObject, 1f, 0f, 0.2f).setOnUpdate(CanvasUpdate).setOnComplete(SlideMonsterInfoEnd);
        }
        else
        {
            LeanTween.moveLocalX(MonsterInfo, 10f, slideTime);
            LeanTween.value(gameObject, 1f, 0f, 0.2f).setOnUpdate(CanvasUpdate).setOnComplete(SlideMonsterInfoEnd);
        }
    }

    private void CanvasUpdate(float value)
    {
        canvasMonsterInfo.alpha = value;
    }

    public void SlideMonsterInfoEnd()
    {
        // Binds the new front monster while the panel is invisible, so the data swap is never
        // seen.
        SetShowingMonster(monsterIndex);
        // Stops any pending re-entry first, so quick successive swipes do not run two slides at
        // once.
        if (slideInfo != null)
        {
            StopCoroutine(slideInfo);
        }
        canvasMonsterInfo.alpha = 0f;
        slideInfo = DelaySlide();
        StartCoroutine(slideInfo);
    }

    IEnumerator DelaySlide()
    {
        yield return new WaitForSeconds(0.2f);
        if (TurnRight)
        {
            // The panel re-enters from the side opposite where it left, for example leaving toward
            // -10 and returning from +15, while fading back in over slideTime.
            MonsterInfo.GetComponent<RectTransform>().localPosition = new Vector3(15f, 0, 0);
            LeanTween.moveLocalX(MonsterInfo, 0, 0.1f);
        }
        else
        {
            MonsterInfo.GetComponent<RectTransform>().localPosition = new Vector3(-15f, 0, 0);
            LeanTween.moveLocalX(MonsterInfo, 0, 0.1f);
        }
        LeanTween.value(gameObject, 0f, 1, slideTime).setOnUpdate(CanvasUpdate);
    }

    public void OnFaceMonsterToCamera()
    {
		// Only direct children of the holder that carry CameraFacingBillBoard are turned, keeping
		// the flat skeletons facing the camera as the holder rotates.
		foreach(Transform monsterT in MonsterHolder.transform)
        {
			CameraFacingBillBoard camera = monsterT.GetComponent<CameraFacingBillBoard>();
			if(camera != null)
            {
				camera.FaceToCamera ();
			}
		}
    }

    public void MovingMonster(int rotateDirect)
    {
        // Only yaw is kept; pitch and roll are reset to zero on every call.
        MonsterHolder.transform.eulerAngles = new Vector3(0, MonsterHolder.transform.eulerAngles.y + DragSpeed * rotateDirect * Time.deltaTime, 0f);
        OnFaceMonsterToCamera();
        OnTintColor();
    }

    public IEnumerator LoadUserTeamData(AppData.UserTeam userT)
    {
        SceneManager.Instance.ShowLoading();
        List<string> tempId = new List<string>();
        // Team positions are mapped to panels as 0, 2, 1, so team slot 1 goes to panel 2. Only
        // teams with more than two ids fill tempId at all.
        if (userT.UserMonsterIdList.Count > 2)
        {
            tempId.Add(userT.UserMonsterIdList[0]);
            tempId.Add(userT.UserMonsterIdList[2]);
            tempId.Add(userT.UserMonsterIdList[1]);
        }
        Logger.Log("Loading monster mypage", "", "");
        for (int i = 0; i < tempId.Count; i++)
        {            
            // An id equal to string.Empty, or one that MonsterService cannot resolve, still counts
            // as loaded and empties the slot.
            if (tempId[i] != string.Empty)
            {
                AppData.UserMonster monsterObject = SF.Get<MonsterService>().GetUserMonsterById(tempId[i].ToString());
                if (monsterObject != null)
                {                    
                    var isLoad = true;

                    var isClearTexture = true;
                    // When the slot is occupied, the previous occupant's textures are kept if its
                    // species is still in the team; for an empty slot, the incoming monster's
                    // species is checked instead.
                    if (listMonster[i] != null)//for empty monster
                    {
                        if (CheckMasterMonsterInMypage(lastListMonster[i]))
                        {
                            //Keep current monster
                            isClearTexture = false;
                        }
                    }
                    else
                    {
                        if (CheckMasterMonsterInMypage(monsterObject))
                        {
                            //Keep exist monster => update to new monster
                            isClearTexture = false;
                        }
                    }

                    if (isLoad)
                    {
                        OnClearMonsterInMypage(i, isClearTexture);
                    }
                    // Replaces the slot in place, keeping the list at three entries.
                    listMonster.RemoveRange(i, 1);
                    listMonster.Insert(i, monsterObject);
                    if (isLoad)
                    {
                        // InitGameObjectMonster returns one frame after requesting the skeleton;
                        // its callback, not this yield, increments countLoadedMonster.
                        yield return StartCoroutine(InitGameObjectMonster(monsterObject, i));
                    }
                    else
                    {
                        countLoadedMonster++;
                    }
                }
                else
                {
                    countLoadedMonster++;
                    ClearEmptySlot(i);
                }

            }
            else
            {
                countLoadedMonster++;
                ClearEmptySlot(i);
            }
        }
        Logger.Log("Loading monster mypage completed", "", "");

        lastListMonster.Clear();
        // Snapshot used by the next ClearEmptySlot and load to decide whether textures can be
        // reused.
        lastListMonster.AddRange(listMonster);

        SceneManager.Instance.HideLoading();
        OnResetSkeletonShader();
        // Marks loading finished once the loop ends, while fade-in waits separately on
        // countLoadedMonster.
        isLoadedMonster = true;
    }

    private void ClearEmptySlot(int i)
    {
        bool isClearTexture = true;
        //Kiểm tra xem trước đó có quái hay không , có đổi lại không?
        //Nếu không đổi lại thì không cần xóa texture
        if (lastListMonster[i] != null)
        {
            isClearTexture = !CheckMasterMonsterInMypage(lastListMonster[i]);
        }
        // Textures are released only when the previous occupant's species has left the team.
        OnClearMonsterInMypage(i, isClearTexture);

        GameObject go = MonsterPanel[i].transform.GetChild(0).gameObject;

        // Hides the panel's skeleton even when its textures were kept.
        go.GetComponent<MeshRenderer>().enabled = false;

        listMonster.RemoveRange(i, 1);
        listMonster.Insert(i, null);

        // The shadow entry is nulled because OnClearMonsterInMypage has already released or
        // destroyed the clone.
        monsterShadow.RemoveRange(i, 1);
        monsterShadow.Insert(i, null);
    }



    public void RefreshDataMonster(AppData.UserMonster userMonster)
    {
        // Replaces the first slot whose monster has the same id; the panel is rebound only when
        // that slot is at the front.
        for (int i = 0; i < listMonster.Count; i++)
        {
            if (listMonster[i] != null && listMonster[i].Id == userMonster.Id)
            {
                listMonster[i] = userMonster;
                if (i == monsterIndex)
                {
                    PanelInfo.GetComponent<BindingContext>().DataInstance = userMonster;
                }
                break;
            }
        }
    }

    private IEnumerator WaitForLoadMonster()
    {
        yield return new WaitForEndOfFrame();
        // Polls once per frame by starting a fresh coroutine until all three slots report, then
        // fades them in.
        if (countLoadedMonster < 3)
            StartCoroutine(WaitForLoadMonster());
        else
            ShowMonster();
    }


    public IEnumerator InitGameObjectMonster(AppData.UserMonster userMonster, int idx)
	{
        Logger.Log("Loading monster ID:"+idx,"","");
        AssetBundleManager.Instance.LoadSkeleton(userMonster.MasterMonster.AnimationId, (SkeletonDataAsset skeletonAsset) =>
        {
            // Counted before the null check, so a failed load still lets WaitForLoadMonster
            // finish.
            countLoadedMonster++;
            if (skeletonAsset != null)
            {
                GameObject newMonster = MonsterPanel[idx].transform.GetChild(0).gameObject;
                SkeletonAnimation newAnimation = newMonster.GetComponent<SkeletonAnimation>();
                string AwakeEffect = SF.Get<AwakeService>().GetEffectAwake(userMonster);
                if (newAnimation != null)
                {
                    newAnimation.skeletonDataAsset = skeletonAsset;
                    // Reset rebuilds the skeleton from the new data, and alpha 0 keeps it hidden
                    // until ShowMonster fades it in.
                    newAnimation.Reset();
                    newAnimation.skeleton.A = 0;
                    newAnimation.customShaderName = "Spine/Skeleton";
                }

                newMonster.GetComponent<MeshRenderer>().enabled = true;

                OnTinMonsterAt(newMonster);

                // A separate shadow is built only when the monster has no awake effect.
                if (newAnimation != null && string.IsNullOrEmpty(AwakeEffect))
                {
                    Bone customShadow = newAnimation.Skeleton.FindBone("customshadow");

                    if (customShadow == null)
                    {
                        // Skeletons without a "customshadow" bone get a clone drawn with the
                        // shadow shader at 0.8 alpha, sorted three orders below the monster and
                        // laid 75 degrees flat beneath it, then hidden until ShowMonster.
                        GameObject shadow = Instantiate(newMonster, newMonster.transform.position, newMonster.transform.rotation);
                        shadow.GetComponent<SkeletonAnimation>().isClone = true;

						MeshRenderer meshRenderer = shadow.GetComponent<MeshRenderer>();
						if(meshRenderer != null && meshRenderer.materials != null)
                        {
							foreach(var materiall in meshRenderer.materials)
                            {
								materiall.shader = Shader.Find ("Cylefen/SkeletonShadow");
								materiall.SetColor ("_Color", new Color (0, 0, 0, 0.8f));
							}
						}
						if(meshRenderer != null)
                        {
							meshRenderer.sortingOrder = newMonster.GetComponent<MeshRenderer> ().sortingOrder - 3;
						}
                        shadow.transform.SetParent(newMonster.transform.parent);
                        shadow.transform.localPosition = new Vector3(0f, -2.3f, 2f);
                        shadow.transform.localEulerAngles = new Vector3(75, 0, 1);
                        shadow.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                        shadow.GetComponent<MeshRenderer>().enabled = false;

                        monsterShadow.RemoveRange(idx, 1);
                        monsterShadow.Insert(idx, shadow);
                    }
                    else
                    {
                        // Skeletons with their own shadow slot get that slot tinted to 0.8 alpha,
                        // and no clone is made.
                        Slot shadSlot = newAnimation.Skeleton.FindSlot("customshadow");

                        if (shadSlot != null)
                        {
                            shadSlot.SetColor(new Color(1, 1, 1, 0.8f));

                        }
                        monsterShadow.RemoveRange(idx, 1);
                        monsterShadow.Insert(idx, null);
                    }
                }
                else
                {
					if (newAnimation != null) {
						// With an awake effect, the skeleton's own shadow attachment is removed.
						Slot shadSlot = newAnimation.Skeleton.FindSlot ("customshadow");
						if(shadSlot != null){
							shadSlot.Attachment = null;
						}
					}
                }

                newMonster.SetActive(true);

                // Replaces or removes the slot's awake effect to match this monster.
                CheckEffectAwake(userMonster, idx, AwakeEffect);
            }
            else
            {
                Debug.LogError("Fail load skeletonAsset resource null " + userMonster.MasterMonster.AnimationId);
            }
        },true);
        yield return new WaitForEndOfFrame();
    }


    public void CheckEffectAwake(AppData.UserMonster userMonster, int idx, string AwakeEffect)
    {
        // Any previous effect in the slot is destroyed first, so at most one remains per panel.
        Transform child = AwakesPanel[idx].transform.childCount > 0 ? AwakesPanel[idx].transform.GetChild(0) : null;

        if (child != null)
        {
            Destroy(child.gameObject);
        }

        if (!string.IsNullOrEmpty(AwakeEffect))
        {
            AssetBundleManager.Instance.LoadPrefab(AwakeEffect, delegate (GameObject go) {

                if (go != null)
                {
                    // The loaded prefab is deactivated before copying, so the copy starts inactive
                    // until its particles are configured, then is activated below.
                    go.SetActive(false);
                    GameObject effect = Instantiate(go);
                    effect.SetLayer(5);
                    effect.name = userMonster.AttributeType.ToString();
                    effect.transform.SetParent(AwakesPanel[idx].transform);
                    effect.transform.localPosition = new Vector3(0, 0, 0);
                    effect.transform.localScale = new Vector3(1.2f, 1, 1);
                    effect.transform.eulerAngles = Vector3.zero;

                    ParticleSystem[] particles = effect.GetComponentsInChildren<ParticleSystem>();

                    for (int i = 0; i < particles.Length; i++)
                    {
                        // Each particle system gets ParticalScaling and sorting order 1.
                        particles[i].gameObject.AddComponent<ParticalScaling>();
                        var rend = particles[i].GetComponent<Renderer>();
                        rend.sortingOrder = 1;
                    }
                    effect.SetActive(true);
                }
            },null);
        }
    }

    /// <summary>
    /// Set current monster show
    /// </summary>
    public void SetShowingMonster(int index, bool isCheckDataInstance = false)
    {
		// Returns early for a repeat index unless isCheckDataInstance is set, and for any index
		// outside 0..Count-1. _lastIndex is updated before the slot is checked for null.
		if ((_lastIndex == index && !isCheckDataInstance) || index > listMonster.Count - 1 || index < 0)
			return;
		_lastIndex = index;
        if (listMonster[index] != null)
        {
            PanelInfo.GetComponent<Foundation.Databinding.View.BindingContext>().DataInstance = listMonster[index];

            // A hidden info panel is activated on the next frame, and its SHOW trigger plays.
            if (!PanelInfo.activeSelf)
            {
                StartCoroutine(OnActiveMonsterInfo(true));
            }
            // The background attribute changes only while the view is shown; ALMIGHTY monsters
            // hide the attribute instead.
            if (isShow)
            {
                if (listMonster[index].AttributeType != AttributeTypeEnum.ALMIGHTY)
                {
                    SceneManager.Instance.BackgroundHanler.OnChangeAttribute(listMonster[index].AttributeType);
                }
                else
                {
                    SceneManager.Instance.BackgroundHanler.OnHideAttribute();
                    SceneManager.Instance.BackgroundHanler.haveAttribute = false;
                }
            }
        }
        else
        {
            // An empty slot hides both the info panel and the background attribute.
            PanelInfo.SetActive(false);
            SceneManager.Instance.BackgroundHanler.OnHideAttribute();
            SceneManager.Instance.BackgroundHanler.haveAttribute = false;
        }

        monsterIndex = index;

        if (listMonster[monsterIndex] != null)
        {
            int starCount = (int)listMonster[monsterIndex].MasterMonster.RarityType;
            // Stars are re-notified only when rarity changes; going from one 4-star monster to
            // another sends nothing.
            if (_lastStarCount == starCount)
                return;
            _lastStarCount = starCount;
            NotifyProperty("GetStars", GetStars);
        }
    }

    private IEnumerator OnActiveMonsterInfo(bool isActive)
    {
        yield return new WaitForEndOfFrame();
        // The panel is toggled only when its state differs, then the Animator, if present, gets
        // SHOW or IDLE.
        if (PanelInfo.activeSelf != isActive)
        {
            PanelInfo.SetActive(isActive);
        }
        Animator anim = PanelInfo.GetComponent<Animator>();
        if(anim != null)
        {
            if (isActive)
            {
                anim.SetTrigger("SHOW");
            }
            else
            {
                anim.SetTrigger("IDLE");
            }
        }
    }
    public void OnHoldMonster()
    {
        // Opening team edit requires a finished tutorial and a DONE mission, whose id depends on
        // the push-mission version flag.
        if (TutorialManager.IsFinishTutorial)
        {
            AppData.UserMission currentMission;
            if (!VersionControl.IsApplyPushMissionV2)
            {
               currentMission = missionService.GetUserMission(GameDefine.MISSION_2);
            }
            else
            {
                currentMission = missionService.GetUserMission(GameDefine.MISSION_VER2_5);
            }
            if (currentMission != null && currentMission.StatusType == MissionStatusTypeEnum.DONE)
            {
                var myPage = (MypageViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE);
                if (myPage != null)
                {
                    // The hold is ignored while my-page is on any of these three mission ids.
                    if (myPage.MissionId == GameDefine.MISSION_VER2_10 || myPage.MissionId == GameDefine.MISSION_VER2_12 || myPage.MissionId == GameDefine.MISSION_VER2_13)
                    {
                        return;
                    }
                }

                // Passes the serialized monster GameObject list as the reference for the edit
                // scene.
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EDIT_TEAM_MONSTER, monster);
            }
        }

    }

    public List<int> GetStars
    {
        get
        {
			// Returns the same list instance each time, refilled with one entry per rarity step; a
			// rarity value of 3 gives [1, 1, 1].
			listStart.Clear();
			if (listMonster.Count > 0 && listMonster[monsterIndex] != null) {
                int starCount = (int)listMonster[monsterIndex].MasterMonster.RarityType;
				for (int i = 0; i < starCount; i++) {
					listStart.Add(1);
				}
			}
            return listStart;
        }
    }
    //This function is used for calculate for position monster to shadow 
    private void setMonsterPositionForShadow()
    {
        if (targetSnap == 0)
        {
            centerMonster = MonsterPanel[0];
            rightMonster = MonsterPanel[1];
            leftMonster = MonsterPanel[2];
        }
        else if (targetSnap == 240)
        {
            centerMonster = MonsterPanel[2];
            rightMonster = MonsterPanel[0];
            leftMonster = MonsterPanel[1];
        }
        else if (targetSnap == 120)
        {
            centerMonster = MonsterPanel[1];
            rightMonster = MonsterPanel[2];
            leftMonster = MonsterPanel[0];
        }
        if (rightMonster.transform.childCount >= 2)
        {
            rightMonster.transform.GetChild(1).localPosition = new Vector3(0.1f, -2.3f, 10);
        }

        if (leftMonster.transform.childCount >= 2)
        {
            leftMonster.transform.GetChild(1).localPosition = new Vector3(-0.1f, -2.3f, 10);
        }

        if (centerMonster.transform.childCount >= 2)
        {
            centerMonster.transform.GetChild(1).localPosition = new Vector3(0f, -2.4f, 10);

        }
    }

    public bool OnMonsterSlot()
    {
        // A negative monsterIndex is read as slot 0.
        return !(listMonster[monsterIndex < 0 ? 0 : monsterIndex] == null);
    }


    public void OnChartClick()
    {
        if (listMonster[monsterIndex] != null)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, listMonster[monsterIndex]);
        }
    }

    public void ShowEffortDialog()
    {
        AppData.UserMonster userMonster = listMonster[monsterIndex];
        // The monster is fetched again by id so the rental status is current; the dialog opens
        // only for non-rental monsters after the tutorial.
        AppData.UserMonster newUserMonster = SF.Get<MonsterService>().FindById(userMonster.Id);

        if (newUserMonster != null && newUserMonster.RentalStatusType == RentalStatusTypeEnum.NONE && TutorialManager.IsFinishTutorial)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_PANEL_EFFORT, null, listMonster[monsterIndex].Id);
        }
    }

    public void OnBeginDrag(PointerEventData data)
    {
        countTouchTime = 0;
        // Starts the drag timer and sets the reference X for the first OnDrag delta.
        preSlidePos = data.position.x;
    }

    public void OnDrag(PointerEventData data)
    {
        // Cancels any snap in progress so that Update does not fight the finger.
        isMoving = false;
        isUseDrag = true;
        // Pixels moved since the previous drag event; moving the finger right turns the holder in
        // the negative direction.
        curLength = data.position.x - preSlidePos;
        if (curLength > 0.0F)
        {
            MovingMonster(-1);
        }
        else if (curLength < 0.0F)
        {
            MovingMonster(1);

        }
        // Updated on every event, so each curLength is a per-event delta, not a total for the
        // drag.
        preSlidePos = data.position.x;
        countTouchTime += Time.deltaTime;
    }

    public void OnEndDrag(PointerEventData data)
    {
        isUseDrag = false;
		// preSlidePos holds the last OnDrag position, so this speed measures only movement after
		// the final drag event. A zero result, or NaN when countTouchTime is 0, fails the
		// touchSpeed > 0 test, and the choice stays on the nearest slot.
		float touchSpeed = Mathf.Abs (preSlidePos - data.position.x) / countTouchTime;
		if (curLength != 0) {
			OnCheckNearestAngle (touchSpeed);
		} else {
			// A drag whose last event had no horizontal movement replays the speed and direction
			// last passed to OnCheckLastTouch.
			OnCheckLastTouch (lastTouchSpeed,lastMoveDir);
		}
    }

    public void OnCheckLastTouch(float touchSpeed,float moveDir)
    {
        // Values are stored even while dragging, so OnEndDrag can replay them later.
        lastMoveDir = moveDir;
        lastTouchSpeed = touchSpeed;
        if (isUseDrag)
        {
            return;
        }
        // The sign of moveDir stands in for a drag delta, so a positive value steps to the
        // previous slot, as a rightward drag does.
        curLength = moveDir;
        OnCheckNearestAngle(touchSpeed);
    }

    public void ShowEffect(bool isShow)
    {
        if (AwakesPanel != null && AwakesPanel.Count > 0)
        {
            for (int i = 0; i < AwakesPanel.Count; i++)
            {
                // Shows or hides only the first child of each awake panel, where CheckEffectAwake
                // places the effect.
                if (AwakesPanel[i].transform.childCount != 0)
                {
                    Battle.Utils.ActiveObject(AwakesPanel[i].transform.GetChild(0).gameObject, isShow);
                }
            }
        }
    }
}
