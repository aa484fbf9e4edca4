/*
 * Plays the animated gacha reveal between a gacha draw and its result screen. PassParams receives
 * the drawn monsters, skill jewels and materials, merges them into one list and works out the
 * rarity flags. BeforeShow then zooms in on a lever that the player drags with UpdateDrag and
 * EndDrag. Pulling the lever far enough starts a timed chain of coroutines (phases 1 to 4) that
 * ends with one item sprite flying out per drawn entry. The scene then switches to either the
 * new-monster scene or the result scene. Delayed callbacks are kept in runList so that
 * ForceDestroyScene can abort them, and a skip path can jump straight to the next scene at any
 * time after the pull.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[BasicView]
public class GachaAniViewModel : SceneContext
{
    public GachaAniViewModel() : base()
    {

    }

    /// <summary>
    /// Lever angles are in degrees around local Z: AngleLeft (0) is the rest position and
    /// AngleRight (-85) is fully pulled. MinAngle is compared against an offset computed from
    /// localEulerAngles, which Unity reports in 0..360, not against a signed angle.
    /// </summary>
    private const float MinAngle = 230f, AngleLeft = 0f, AngleRight = -85f;

    public Transform triggerRoot;

    public CleaverDragHandler dragger;
    /// <summary>
    /// Settled lever angle that drags are measured from; it changes only in TweenTarget and Reset,
    /// never while the player drags.
    /// </summary>
    private float rootAngle;
    private TriggerStatus triggerStatus;
    /// <summary>
    /// True while a lever rotate tween runs; ChangeTriggerStatus returns without effect during that
    /// time.
    /// </summary>
    private bool isTweening;

    private AniGachaType gachaType;

    public Camera uiCamera;

    public Animator animatorBackground, animatorCircle, animatorBrick1;

    public GameObject triggerHolder, brickGroup1Go, mainGachaGo, circleContainGo, circleHolderGo, arrowGo, line01Go, line06, rareLineGo, rareLineFloorGo, centerBgGo;
    public GameObject particleNormal, particleRainbow;

    public GameObject[] listRareTriggerGo;
    public GameObject[] listTriggerGo;
    public GameObject[] listBgTriggerGo;

    private bool isShowTitle;

    public Sprite monsterRare1, monsterRare2, monsterRare3;
    public Sprite skillRare1, skillRare2, skillRare3;
    public Sprite[] spriteListMaterial;

    public GameObject itemPrefab;
    public GameObject itemHolder;

    /// <summary>
    /// Both flags are set only by PassParams, from the drawn rarities, and decide whether a rare
    /// pattern may be rolled and whether the rainbow title may show.
    /// </summary>
    private bool isSuperRare;
    private bool isMaxRareLimit;
    /// <summary>
    /// Number of entries in listCombine, captured in phase 4 so the item loop knows where to stop.
    /// </summary>
    private int _numItem;

    public Camera lwfCam;
    private LWFObject normalGacha_ef_LWF;
    private LWFObject gachaText_LWF;
    public GameObject normalGacha_ef_GO;
    public GameObject gachaText_GO;
    private LWF.Movie mcText;
    private bool isRare;

    private LWF.Movie mcMain;
    private LWF.Movie mcColor1;
    private LWF.Movie mcColor2;

    private int indexRun = 0;

    public AudioSource sfx_97, sfx_98, sfx_99, sfx_100, sfx_106, sfx_107, sfx_111, sfx_114, sfx_116, sfx_120, sfx_124, sfx_129, sfx_201;

    /// <summary>
    /// The full parameter array from the last non-tutorial PassParams, passed unchanged to the
    /// result scene.
    /// </summary>
    object[] _args;

    public enum RareGachaPattern
    {
        None = 0, Pattern1 = 1, Pattern2 = 2, Pattern3 = 3
    }

    private bool canDrag = true;
    private RareGachaPattern rareGachaPattern = RareGachaPattern.Pattern1;

    private List<AppData.UserMonsterNew> listMonster = new List<AppData.UserMonsterNew>();
    private List<AppData.UserSkillJewelNew> listSkill = new List<AppData.UserSkillJewelNew>();
    private List<AppData.UserMaterial> listMaterial = new List<AppData.UserMaterial>();

    List<object> listCombine = new List<object>();

    float itemWidth = 380;

    private string resourcePath = "LWF/";
    private string gachaText = "gachaText/";

    /// <summary>
    /// Six slots, enough for the most Run.After calls one showing can make: one in AfterShow, two
    /// in showText, two in phase 1 and one in AfterHide. indexRun restarts at 0 in BeforeShow, and
    /// one more call would index past the list.
    /// </summary>
    private List<Run> runList = new List<Run>(6) { null, null, null, null, null, null };

    public float timeTween = 10;

    AppData.MasterGacha masterGacha;

    public SpriteRenderer Friend;
    public SpriteRenderer Monster;
    public SpriteRenderer Skill;
    public SpriteRenderer CircleHolderMonster;
    public SpriteRenderer CircleHolderSkill;

    GameObject cloneParticle;

    int stepCount = 0;
    bool isUnmuteBGM = false;

    SpriteRenderer spriteStone;

    private enum TriggerName
    {
        SHOW = 0,
        HIDE = 1,
        IDLE = 2,
        LIGHT_FLOOR = 3,
        SHOW_STONE = 4,
        ZOOM_IN = 5,
        ZOOM_OUT = 6,
        ROTATE = 7
    }

    public enum TriggerStatus
    {
        Left, Right
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.GACHA; }
    }

    /// <summary>
    /// Fills the item lists in the order monsters, skills, materials, which is the order the items
    /// later fly out.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        // Tutorial form: a single argument holding a user monster id, giving a monster reveal of
        // at most one monster.
        if (TutorialService.IsTutorial() && args != null && args.Length == 1)
        {
            listCombine.Clear();
            listMonster.Clear();
            listMaterial.Clear();

            gachaType = AniGachaType.MONSTER;

            var d = args[0] as string;
            var userMonsterId = d;
            var userMonster = SF.Get<MonsterService>().GetUserMonsterById(userMonsterId);
            if (userMonster != null)
            {
                AppData.UserMonsterNew userMonsterNew = new AppData.UserMonsterNew(userMonster, userMonster.IsNew);
                listMonster.Add(userMonsterNew);
            }

            var monsterObjects = new List<object>(listMonster.ConvertAll(x => (object)x));
            listCombine.AddRange(monsterObjects);
        }
        else
        {
            // Normal form: index 0 monsters, 1 skills, 4 gacha type, 5 master gacha, 6 materials.
            // The three lists and the type are read with casts, so a wrong layout fails here.
            if (args != null && args.Length > 0)
            {
                _args = args;

                listCombine.Clear();
                listMonster = args[0] as List<AppData.UserMonsterNew>;
                listSkill = args[1] as List<AppData.UserSkillJewelNew>;
                listMaterial = args[6] as List<AppData.UserMaterial>;
                gachaType = (AniGachaType)args[4];

                var monsterObjects = new List<object>(listMonster.ConvertAll(x => (object)x));
                var skillObjects = new List<object>(listSkill.ConvertAll(x => (object)x));
                var materialObjects = new List<object>(listMaterial.ConvertAll(x => (object)x));

                listCombine.AddRange(monsterObjects);
                listCombine.AddRange(skillObjects);
                listCombine.AddRange(materialObjects);

                masterGacha = (AppData.MasterGacha)args[5];


                isSuperRare = false;
                isMaxRareLimit = false;

                // Friend gachas never get a rare pattern. For others, any monster above rarity 4
                // marks super rare, and rarity 5 or more also marks the max limit and ends the
                // scan.
                if (gachaType == AniGachaType.FRIEND)
                {
                    rareGachaPattern = RareGachaPattern.None;
                }
                else
                {
                    for (int i = 0; i < listMonster.Count; i++)
                    {
                        var x = listMonster[i];
                        if (x.userMonster.Rarity > 4)
                        {
                            isSuperRare = true;

                            if (x.userMonster.Rarity >= 5)
                            {
                                isMaxRareLimit = true;
                                break;
                            }
                        }
                    }

                    // Skills are scanned only if no monster already hit the max limit; above FOUR
                    // is super rare and SIX is the max limit.
                    if (!isMaxRareLimit)
                    {
                        for (int i = 0; i < listSkill.Count; i++)
                        {
                            var x = listSkill[i];

                            if (x.userSkillJewel.RarityType > RarityTypeEnum.FOUR)
                            {
                                isSuperRare = true;

                                if (x.userSkillJewel.RarityType == RarityTypeEnum.SIX)
                                {
                                    isMaxRareLimit = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rolls the rare presentation. Half the time it is None; otherwise Range(1, 6) yields 1..5,
    /// where 1-2 gives Pattern1, 3-4 Pattern2 and 5 Pattern3. The overall odds are None 50%,
    /// Pattern1 20%, Pattern2 20% and Pattern3 10%.
    /// </summary>
    private void CalculateRare()
    {
        int rand = UnityEngine.Random.Range(0, 2);

        if (rand == 0)
        {
            rand = UnityEngine.Random.Range(1, 6);

            if (rand < 3)
            {
                rareGachaPattern = RareGachaPattern.Pattern1;
            }
            else if (rand >= 3 && rand <= 4)
            {
                rareGachaPattern = RareGachaPattern.Pattern2;
            }
            else
            {
                rareGachaPattern = RareGachaPattern.Pattern3;
            }
        }
        else
        {
            rareGachaPattern = RareGachaPattern.None;
        }
    }

    /// <summary>
    /// Returns the scene to its idle start state so the next showing starts with the lever up and
    /// no particle left over.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        this.uiCamera.enabled = false;
        Reset();
        this.animatorBackground.SetTrigger(TriggerName.IDLE.ToString());
        this.brickGroup1Go.SetActive(true);
        this.animatorBrick1.SetTrigger(TriggerName.IDLE.ToString());
        this.destroyLWF();

        // Set only when the result scene was chosen. Unmuting waits one transition time so the
        // background music does not return while the scene is still fading.
        if (isUnmuteBGM)
        {
            isUnmuteBGM = false;
            runList[indexRun++] = Run.After(GameDefine.TRANSITION_TIME, () =>
            {
                SoundManager._Instance.UnMute();
            });
        }

        // A skipped run is torn down fully instead of being kept for reuse.
        if (isSkip)
            SceneManager.Instance.ForceDestroySceneContext(ContextEnum.SCENE_ANIMATION_GACHA);
    }

    /// <summary>
    /// The gacha camera is switched on 0.1 s after showing and switched off again in AfterHide.
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();
        runList[indexRun++] = Run.After(0.1f, () =>
        {
            this.uiCamera.enabled = true;
        });
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        // Falls back to finding the camera by object name when the serialized reference is empty.
        if (this.uiCamera == null)
        {
            this.uiCamera = GameObject.Find("CameraGacha").GetComponent<Camera>();
        }
        // LOAD BẶC BỊNH
        TextureManager.Instance.LoadResourceToSprite("8334",
            (s) =>
            {
                // A failed load leaves the circle holder with whatever sprite it already had.
                if (s != null)
                {
                    CircleHolderMonster.sprite = s;
                }

            });
        TextureManager.Instance.LoadResourceToSprite("8335",
            (s) =>
            {
                if (s != null)
                {
                    CircleHolderSkill.sprite = s;
                }
            });
    }

    public override void AfterLoad()
    {
        base.AfterLoad();
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        // For non-ticket gachas, clears BackFromGachaResult; ticket gachas keep their value.
        if (masterGacha != null)
        {
            if (!masterGacha.IsForTicket)
            {
                CommonLogicManager.Instance.BackFromGachaResult = ContextEnum.NONE;
            }
        }


        IsShowSkip = false;
        isSkip = false;

        this.line06.SetActive(false);
        this.animatorCircle.gameObject.SetActive(false);
        // The brick animator stays off until phase 1, so the bricks hold still during the zoom-in.
        this.brickGroup1Go.GetComponent<Animator>().enabled = false;

        // Dragging is blocked until OnZoomInSceneComplete re-enables it about 2.45 s later.
        this.canDrag = false;
        this.OnInitAnimation();
        StartCoroutine(OnShowBackground());
        dragger.Init(this);

        SceneManager.Instance.HideLoading();
        UIIndicator.Hide();

        // Resets the runList cursor for this showing; the coroutines started above first yield, so
        // they register their runs after this reset.
        indexRun = 0;
    }

    /// <summary>
    /// Fades out the same cue phase 1 chose, using the same selection rules. After a skip, the new
    /// scene's sound handling is left alone.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        if (isSkip)
            return;
        AudioSource audio = new AudioSource();
        switch (gachaType)
        {
            case AniGachaType.FRIEND:
                {
                    audio = sfx_99;
                }
                break;
            case AniGachaType.SKILL:
                {
                    if (listSkill.Count == 1)
                    {
                        audio = sfx_107;
                    }
                    else if (listSkill.Count > 1)
                    {
                        if (isRare)
                            audio = sfx_116;
                        else
                            audio = sfx_111;
                    }
                }
                break;
            case AniGachaType.MONSTER:
                {
                    if (listMonster.Count == 1)
                    {
                        audio = sfx_120;
                    }
                    else if (listMonster.Count > 1)
                    {
                        if (isRare)
                            audio = sfx_129;
                        else
                            audio = sfx_124;
                    }
                }
                break;
        }
        SoundManager._Instance.FadeSound(audio, 0, GameDefine.TRANSITION_TIME, true);
    }

    public override List<ContextEnum> HideModules()
    {
        return new List<ContextEnum> { ContextEnum.MODULE_FOOTER, ContextEnum.MODULE_HEADER };
    }

    /// <summary>
    /// Loads the title LWF animation and reuses an existing LWFObject on the object when there is
    /// one. The first frame is skipped so the setup in BeforeShow has finished.
    /// </summary>
    private IEnumerator OnShowBackground()
    {
        yield return new WaitForEndOfFrame();

        if (gachaText_GO.GetComponent<LWFObject>() == null)
            gachaText_LWF = gachaText_GO.AddComponent<LWFObject>();
        else gachaText_LWF = gachaText_GO.GetComponent<LWFObject>();
        // Both the animation path and the texture prefix resolve to "LWF/gachaText/", and the
        // camera is lwfCam.
        gachaText_LWF.Load(resourcePath + gachaText + "gachaText", resourcePath + this.gachaText, string.Empty, 0.0f, 1.0f, 0, lwfCam);
        gachaText_LWF.lwf.rootMovie.GotoAndStop(0);
        gachaText_GO.SetActive(false);
        // isShowTitle was decided by OnInitAnimation during BeforeShow, so it is valid here.
        if (isShowTitle)
            showText();

        PlaySFX(sfx_97, false, 0.5f);
    }

    /// <summary>
    /// Plays the title from frame 1. The monster or skill cue sounds at 1.5 s and the title freezes
    /// at 2.5 s; each timer takes one runList slot.
    /// </summary>
    private void showText()
    {
        gachaText_LWF.lwf.rootMovie.GotoAndPlay(1);
        gachaText_GO.SetActive(true);
        runList[indexRun++] = Run.After(1.5f, () =>
        {
            if (gachaType == AniGachaType.MONSTER || gachaType == AniGachaType.SKILL)
                PlaySFX(sfx_114, false, 0.5f);

        });
        runList[indexRun++] = Run.After(2.5f, () =>
        {
            gachaText_LWF.lwf.rootMovie.Stop();
        });
    }

    /// <summary>
    /// Advances the "mcTextEnd" movie inside the title by one frame and plays it. It does nothing
    /// if the movie instance is not found.
    /// </summary>
    private void moveEndText()
    {
        mcText = gachaText_LWF.lwf.SearchMovieInstance("mcTextEnd");
        if (mcText != null)
        {
            mcText.NextFrame();
            mcText.Play();
        }
    }

    /// <summary>
    /// Unloads the LWF loader, components and shared caches, then asks Unity to release unused
    /// assets. OnShowBackground reloads the title on the next showing.
    /// </summary>
    private void destroyLWF()
    {
        LWFObject.SetLoader(null, null, null);
        GameObject.DestroyObject(normalGacha_ef_LWF);
        GameObject.DestroyObject(gachaText_LWF);
        LWF.UnityRenderer.ResourceCache.SharedInstance().UnloadAll();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Decides the rare pattern, picks the friend, monster or skill trigger set and starts the
    /// zoom-in. The skill branch overrides the title and rare-line choices that OnSetGachaPattern
    /// made.
    /// </summary>
    private void OnInitAnimation()
    {
        if (isSuperRare)
            CalculateRare();
        else rareGachaPattern = RareGachaPattern.None;

        OnSetGachaPattern(rareGachaPattern);

        // Tutorial showings start with no title; the skill branch below can still set it again.
        if (TutorialService.IsTutorial())
            isShowTitle = false;

        switch (gachaType)
        {
            case AniGachaType.FRIEND:
                {
                    OnActiveTriggerAt(0, listTriggerGo);
                    OnActiveTriggerAt(0, listBgTriggerGo);
                    break;
                }
            case AniGachaType.MONSTER:
                {
                    OnActiveTriggerAt(1, listTriggerGo);
                    OnActiveTriggerAt(1, listBgTriggerGo);
                    break;
                }
            case AniGachaType.SKILL:
                {
                    OnActiveTriggerAt(2, listTriggerGo);
                    OnActiveTriggerAt(2, listBgTriggerGo);

                    // This local hides the field until it is written back below. With the max
                    // limit reached and a multi or rare skill gacha, the title shows on a coin
                    // flip; other gacha types keep it; without the limit or without a master gacha
                    // it is off.
                    bool isShowTitle = isMaxRareLimit;

                    if (isShowTitle && masterGacha != null)
                    {
                        if (masterGacha.GachaType == GachaTypeEnum.MULTI_SKILL_GACHA ||
                            masterGacha.GachaType == GachaTypeEnum.RARE_SKILL_GACHA)
                        {
                            isShowTitle = (UnityEngine.Random.Range(0, 2) == 0);
                        }
                    }
                    else
                    {
                        isShowTitle = false;
                    }

                    this.isShowTitle = isShowTitle;

                    // Rare triggers and both rare lines follow the skill title decision, whatever
                    // pattern was rolled.
                    for (int i = 0; i < this.listRareTriggerGo.Length; i++)
                    {
                        this.listRareTriggerGo[i].SetActive(isShowTitle);
                    }

                    this.rareLineGo.SetActive(isShowTitle);
                    this.rareLineFloorGo.SetActive(isShowTitle);
                }
                break;
        }

        if (this.arrowGo.activeSelf)
            this.arrowGo.SetActive(false);

        StartCoroutine(this.OnZoomInScene());
    }

    /// <summary>
    /// Maps a pattern to visuals. Patterns 2 and 3 light the rare lines, patterns 1 and 3 enable
    /// the rare triggers and, at the max limit, the title. Every pattern except None sets isRare,
    /// which selects the rare multi-draw sound cues.
    /// </summary>
    private void OnSetGachaPattern(RareGachaPattern pattern)
    {
        isRare = true;
        switch (pattern)
        {
            case RareGachaPattern.Pattern1:
                {
                    rareLineGo.SetActive(false);
                    rareLineFloorGo.SetActive(false);

                    if (isMaxRareLimit)
                        isShowTitle = true;

                    for (int i = 0; i < listRareTriggerGo.Length; i++)
                    {
                        listRareTriggerGo[i].SetActive(true);
                    }

                    OnSetRareTrigger(true);
                }
                break;
            case RareGachaPattern.Pattern2:
                {
                    rareLineGo.SetActive(true);
                    rareLineFloorGo.SetActive(true);
                    isShowTitle = false;

                    for (int i = 0; i < listRareTriggerGo.Length; i++)
                    {
                        listRareTriggerGo[i].SetActive(false);
                    }

                    OnSetRareTrigger(false);
                }
                break;
            case RareGachaPattern.Pattern3:
                {
                    rareLineGo.SetActive(true);
                    rareLineFloorGo.SetActive(true);

                    if (isMaxRareLimit)
                        isShowTitle = true;

                    for (int i = 0; i < listRareTriggerGo.Length; i++)
                    {
                        listRareTriggerGo[i].SetActive(true);
                    }

                    OnSetRareTrigger(true);
                }
                break;
            case RareGachaPattern.None:
                {
                    rareLineGo.SetActive(false);
                    rareLineFloorGo.SetActive(false);
                    isShowTitle = false;

                    isRare = false;

                    OnSetRareTrigger(false);
                    break;
                }
        }
    }

    private void OnSetRareTrigger(bool isActive)
    {
        for (int i = 0; i < listRareTriggerGo.Length; i++)
        {
            listRareTriggerGo[i].SetActive(isActive);
        }
    }

    /// <summary>
    /// Enables only the element at index and disables all others; an index outside the array
    /// disables every element.
    /// </summary>
    private void OnActiveTriggerAt(int index, GameObject[] arr)
    {
        for (int i = 0; i < arr.Length; i++)
        {
            if (i == index)
            {
                arr[i].SetActive(true);
            }
            else arr[i].SetActive(false);
        }
    }

    /// <summary>
    /// Waits 1 s, then zooms the main group to 2.1x and 400 units down over 1.4 s so the lever
    /// fills the view.
    /// </summary>
    private IEnumerator OnZoomInScene()
    {
        yield return new WaitForSeconds(1f);
        this.animatorBackground.SetTrigger(TriggerName.SHOW_STONE.ToString());
        LeanTween.scale(this.mainGachaGo, new Vector3(2.1f, 2.1f, 2.1f), 1.4f);
        LeanTween.moveLocal(this.mainGachaGo, new Vector3(0f, -400f, 0f), 1.4f);

        StartCoroutine(OnZoomInSceneComplete());
    }

    /// <summary>
    /// The 1.45 s wait outlasts the 1.4 s zoom tweens by a little, so the arrow and dragging appear
    /// only once the camera has settled.
    /// </summary>
    private IEnumerator OnZoomInSceneComplete()
    {
        yield return new WaitForSeconds(1.45f);
        this.arrowGo.SetActive(true);
        this.canDrag = true;
    }

    /// <summary>
    /// Starts after a successful pull and chooses the draw cue. Friend uses one cue; a single skill
    /// or monster has its own cue; multi-draws use the rare or normal cue depending on isRare. A
    /// list count of zero leaves the placeholder source in place.
    /// </summary>
    private IEnumerator OnActiveGachaPhase1()
    {
        yield return new WaitForEndOfFrame();

        AudioSource audio = new AudioSource();
        switch (gachaType)
        {
            case AniGachaType.FRIEND:
                {
                    audio = sfx_99;
                }
                break;
            case AniGachaType.SKILL:
                {
                    if (listSkill.Count == 1)
                    {
                        audio = sfx_107;
                    }
                    else if (listSkill.Count > 1)
                    {
                        if (isRare)
                            audio = sfx_116;
                        else
                            audio = sfx_111;
                    }
                }
                break;
            case AniGachaType.MONSTER:
                {
                    if (listMonster.Count == 1)
                    {
                        audio = sfx_120;
                    }
                    else if (listMonster.Count > 1)
                    {
                        if (isRare)
                            audio = sfx_129;
                        else
                            audio = sfx_124;
                    }
                }
                break;
        }
        // Background music is muted here and unmuted only from AfterHide when the result scene
        // follows.
        SoundManager._Instance.Mute(true, false);
        PlaySFX(audio, true, 0.5f);
        PlaySFX(sfx_201, true, 0.5f);

        this.brickGroup1Go.GetComponent<Animator>().enabled = true;
        this.animatorBrick1.SetTrigger(TriggerName.SHOW.ToString());
        this.animatorCircle.gameObject.SetActive(true);

        yield return null;
        // Zooms back to normal scale over 3.66 s; line06 appears only when the move finishes.
        LeanTween.scale(this.mainGachaGo, new Vector3(1f, 1f, 1f), 3.66f);
        LeanTween.moveLocal(this.mainGachaGo, new Vector3(0f, 0f, 0f), 3.66f).setOnComplete(() =>
            {
                this.line06.SetActive(true);
            });

        // -3600 degrees spins the circle ten full turns in 5 s, speeding up via easeInCirc. Its
        // rotation is reset afterwards so the next showing starts level.
        LeanTween.rotateLocal(circleHolderGo, new Vector3(0f, 0f, -3600f), 5f).setEase(LeanTweenType.easeInCirc).setOnComplete(() =>
            {
                circleHolderGo.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
            });

        // The circle hides at 4 s and the bricks at 4.66 s, both counted from this point.
        runList[indexRun++] = Run.After(4f, () =>
        {
            this.animatorCircle.gameObject.SetActive(false);
        });

        runList[indexRun++] = Run.After(4.66f, () =>
        {
            this.brickGroup1Go.SetActive(false);
        });

        // Phase 2 starts one frame into phase 1 and waits 3 s, so the floor lights while the
        // zoom-out and spin are still running.
        StartCoroutine(this.OnActiveGachaPhase2());
    }

    private IEnumerator OnActiveGachaPhase2()
    {
        yield return new WaitForSeconds(3f);
        this.animatorBackground.SetTrigger(TriggerName.LIGHT_FLOOR.ToString());
        StartCoroutine(this.OnActiveGachaPhase3());
    }

    /// <summary>
    /// After 0.8 s more, hides the center and the lever. It spawns the normal particle, or the
    /// rainbow one when the title shows, as a child of this scene at a fixed local position.
    /// </summary>
    private IEnumerator OnActiveGachaPhase3()
    {
        yield return new WaitForSeconds(0.8f);
        this.centerBgGo.SetActive(false);
        this.triggerHolder.SetActive(false);
        this.cloneParticle = null;
        if (!this.isShowTitle)
        {
            this.cloneParticle = GameObject.Instantiate(this.particleNormal);
            GameUtil.FixMaterialShader(cloneParticle, true);
        }
        else
        {
            this.cloneParticle = GameObject.Instantiate(this.particleRainbow);
        }
        if (this.cloneParticle != null)
        {
            this.cloneParticle.transform.SetParent(this.transform);
            this.cloneParticle.transform.localScale = Vector3.one;
            this.cloneParticle.transform.localPosition = new Vector3(-4.7f, 79.6f, 0f);
            this.cloneParticle.SetActive(true);
        }
        StartCoroutine(OnActiveGachaPhase4());
    }

    /// <summary>
    /// After 1.5 s more, starts the item loop from the first entry of listCombine.
    /// </summary>
    private IEnumerator OnActiveGachaPhase4()
    {
        yield return new WaitForSeconds(1.5f);

        stepCount = 0;
        _numItem = listCombine.Count;
        OnHandlePickItem();
    }

    /// <summary>
    /// One step of the item loop. Each item's tween completion increments stepCount and calls back
    /// here, so items play strictly one after another. When stepCount passes the last index, or the
    /// list is empty, the loop ends.
    /// </summary>
    private void OnHandlePickItem()
    {
        if (stepCount > _numItem - 1)
        {
            OnTweenItemComplete();
        }
        else
        {
            Sprite _sprite;

            var item = listCombine[this.stepCount];
            // Types are compared exactly, so only these two concrete types match; anything else is
            // treated as a material.
            if (item.GetType() == new AppData.UserMonsterNew().GetType())
            {
                var m = (AppData.UserMonsterNew)item;
                // Monster rarity below 3 uses the first sprite, above 3 the third, and exactly 3
                // the second. Skills follow the same rule using RarityTypeEnum.THREE.
                if (m.userMonster.Rarity < 3)
                {
                    _sprite = monsterRare1;
                }
                else if (m.userMonster.Rarity > 3)
                {
                    _sprite = monsterRare3;
                }
                else
                {
                    _sprite = monsterRare2;
                }
            }
            else if (item.GetType() == new AppData.UserSkillJewelNew().GetType())
            {
                var s = (AppData.UserSkillJewelNew)item;
                if (s.userSkillJewel.RarityType < RarityTypeEnum.THREE)
                {
                    _sprite = skillRare1;
                }
                else if (s.userSkillJewel.RarityType > RarityTypeEnum.THREE)
                {
                    _sprite = skillRare3;
                }
                else
                {
                    _sprite = skillRare2;
                }
            }
            else
            {
                var m = (AppData.UserMaterial)item;
                // Material sprites are indexed by Id minus one, so Id 1 picks element 0; Id must
                // convert to a 16-bit integer inside the array range.
                _sprite = spriteListMaterial[Convert.ToInt16(m.Id) - 1];
            }

            PlaySFX(sfx_100, false, 0.5f);
            StartCoroutine(OnTweenItem(_sprite));
        }
    }

    /// <summary>
    /// Routes to the next scene once every item has played. A single monster from a monster gacha
    /// gets the new-monster scene; the tutorial version passes only the index and monster.
    /// </summary>
    private void OnTweenItemComplete()
    {
        // After a skip, SkipAnimationGacha has already switched scenes, so this returns without a
        // second switch.
        if (isSkip)
            return;
        isUnmuteBGM = false;
        if (gachaType == AniGachaType.MONSTER && listMonster.Count == 1)
        {
            if (!TutorialService.IsTutorial())
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_NEW_MONSTER, new object[] { 0, listMonster[0].userMonster, true, masterGacha });
            }
            else
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_NEW_MONSTER, new object[] { 0, listMonster[0].userMonster });
            }
        }
        else
        {
            // Every other case goes to the result scene with the original parameters and asks
            // AfterHide to unmute the music.
            isUnmuteBGM = true;
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHA_RESULT, _args);
        }
    }

    /// <summary>
    /// Shows the stone sprite at (0, 80) and flies it to a target while scaling it up. When the
    /// scale tween completes, it hides the stone, resets it to scale 20 and advances the loop.
    /// </summary>
    private IEnumerator OnTweenItem(Sprite _sprite)
    {
        yield return new WaitForEndOfFrame();

        this.itemPrefab.SetActive(true);
        this.itemPrefab.GetComponent<SpriteRenderer>().sprite = _sprite;
        this.itemPrefab.transform.localPosition = new Vector3(0, 80, 0);

        // Picks a random point inside this scene's rect, inset by half itemWidth on each side. For
        // example, a width of 1080 gives x between -350 and 350.
        float xRange = UnityEngine.Random.Range(-RectTransform.rect.width * 0.5f + itemWidth * 0.5f, RectTransform.rect.width * 0.5f - itemWidth * 0.5f);
        float yRange = UnityEngine.Random.Range(-RectTransform.rect.height * 0.5f + itemWidth * 0.5f, RectTransform.rect.height * 0.5f - itemWidth * 0.5f);

        // A single draw always flies to (0, 80) over 1 s; multi-draws use the random point over
        // 0.5 s each.
        bool isSingleGacha = (listCombine.Count == 1);
        Vector2 vecTarget = new Vector2((isSingleGacha ? 0 : xRange), (isSingleGacha ? 80 : yRange));

        if (isSingleGacha)
            timeTween = 1;
        else timeTween = 0.5f;

        //Spriter Renderer trong itemPrefab
        if (spriteStone == null)
            spriteStone = itemPrefab.GetComponent<SpriteRenderer>();


        // The scale tween carries the loop; the move tween has the same duration and easing, so
        // both end together.
        LeanTween.scale(itemPrefab, new Vector3(200, 200, 0), timeTween).setEase(LeanTweenType.easeInCirc).setOnComplete(() =>
            {
                this.itemPrefab.SetActive(false);
                this.itemPrefab.transform.localScale = new Vector3(20, 20);
                stepCount++;
                OnHandlePickItem();
            });

        LeanTween.moveLocal(this.itemPrefab, vecTarget, timeTween).setEase(LeanTweenType.easeInCirc);

    }

    /// <summary>
    /// Plays the lever-pull sound: one cue for friend gachas, another for the rest.
    /// </summary>
    public void OnSoundPullTrigger()
    {
        if (gachaType == AniGachaType.FRIEND)
            PlaySFX(sfx_98, false, 0.5f);
        else
            PlaySFX(sfx_106, false, 0.5f);
    }

    /// <summary>
    /// Rotates the lever to follow the pointer around the lever pivot's screen position. The turn
    /// is the angle between the start and current pointer vectors, taken from the drag start rather
    /// than the last frame.
    /// </summary>
    public void UpdateDrag(Vector2 startPosition, Vector2 curPosition)
    {
        if (!canDrag)
            return;

        if (arrowGo.activeSelf)
            arrowGo.SetActive(false);

        Vector3 v3Pos = uiCamera.WorldToScreenPoint(triggerRoot.position);
        Vector2 lcur_world_pos = new Vector2(v3Pos.x, v3Pos.y);

        Vector2 lvec_start = startPosition - lcur_world_pos;
        Vector2 lvec_pos = curPosition - lcur_world_pos;


        // A positive cross-product Z (a counterclockwise turn on screen) is negated, so clockwise
        // drags move the lever toward AngleRight. For example, from rest, a 50 degree clockwise
        // drag gives 0 - 50 = -50.
        float lrotate_angle = Vector2.Angle(lvec_start, lvec_pos);
        float lz = Vector3.Cross(lvec_start, lvec_pos).z;
        if (lz > 0)
            lrotate_angle = -lrotate_angle;
        UpdateAngle(rootAngle - lrotate_angle);

    }

    /// <summary>
    /// Clamps to between -85 and 0 before writing Euler Z, so the lever cannot pass either end.
    /// </summary>
    private void UpdateAngle(float z)
    {
        float _z = Mathf.Clamp(z, AngleRight, AngleLeft);
        var euler = this.triggerRoot.localEulerAngles;
        euler.z = _z;
        this.triggerRoot.localEulerAngles = euler;
    }

    /// <summary>
    /// On release, decides whether the pull counts. Because of the clamp, Unity reads the angle
    /// back as 0 or 275..360.
    /// </summary>
    public void EndDrag()
    {
        if (!canDrag)
            return;
        float lCurZ = triggerRoot.localEulerAngles.z;
        if (triggerStatus == TriggerStatus.Left)
        {
            // The offset is the Euler Z minus 85, truncated to int, and the pull counts when it is
            // above 85 and at most 230. -60 reads as 300, giving 215, which fires; -30 reads as
            // 330, giving 245, which snaps back; rest reads as 0, giving 85, which also snaps
            // back.
            float _z = Mathf.Abs(lCurZ - Mathf.Abs(AngleRight));
            if ((int)_z <= MinAngle && (int)_z > Mathf.Abs(-85)) // Vuot qua gia tri = Min
            {
                ChangeTriggerStatus(TriggerStatus.Right);
                StartCoroutine(OnActiveGachaPhase1());

                IsShowSkip = true;

                if (isShowTitle)
                {
                    moveEndText();
                }
                canDrag = false;
            }
            else
            {
                TweenTarget(AngleLeft);
                if (!arrowGo.activeSelf)
                    arrowGo.SetActive(true);
            }
        }
        else
        {
            // From the right position, a read angle within 230 of 0 returns the lever to the left;
            // otherwise it eases back to AngleRight.
            if (Mathf.Abs(lCurZ - Mathf.Abs(AngleLeft)) <= MinAngle)
            {
                ChangeTriggerStatus(TriggerStatus.Left);
            }
            else
            {
                TweenTarget(AngleRight);
            }
        }
    }

    /// <summary>
    /// Sets rootAngle to the target at once, so a drag started mid-tween is measured from the
    /// target, then eases the lever there.
    /// </summary>
    private void TweenTarget(float z, bool shake = false, float time = 0.3f)
    {
        isTweening = true;

        rootAngle = z;

        LeanTween.rotateZ(triggerRoot.gameObject, z, time).setOnComplete(
            () =>
            {
                isTweening = false;
            }).setEase(LeanTweenType.easeOutQuart);
    }

    /// <summary>
    /// Changes the status only when it differs and no tween is running, and animates the lever to
    /// the matching end; the pull to the right takes 0.4 s.
    /// </summary>
    private void ChangeTriggerStatus(TriggerStatus status)
    {
        if (isTweening) return;

        if (triggerStatus != status)
        {
            triggerStatus = status;
            switch (status)
            {
                case TriggerStatus.Left:
                    TweenTarget(AngleLeft, true);
                    break;
                case TriggerStatus.Right:
                    TweenTarget(AngleRight, true, 0.4f);
                    break;
            }
        }
    }

    /// <summary>
    /// Puts the lever at rest on the left with its status matching, re-enables the objects the
    /// phases hid, and destroys any spawned particle.
    /// </summary>
    private void Reset()
    {
        triggerStatus = TriggerStatus.Left;
        rootAngle = AngleLeft;

        UpdateAngle(AngleLeft);

        itemPrefab.SetActive(false);
        this.brickGroup1Go.SetActive(true);
        this.triggerHolder.SetActive(true);

        this.centerBgGo.SetActive(true);

        if (this.cloneParticle != null)
            GameUtil.DestroyObj(cloneParticle, false);
        this.cloneParticle = null;
    }

    /// <summary>
    /// A null source is ignored; otherwise playback is deferred to a coroutine.
    /// </summary>
    private void PlaySFX(AudioSource audioSource, bool isDucking = false, float value = 0.5f)
    {
        if (audioSource != null)
            StartCoroutine(WaitPlaySFX(audioSource, isDucking, value));
    }

    private IEnumerator WaitPlaySFX(AudioSource audioSource, bool isDucking = false, float value = 0.5f)
    {
        // Checks once per frame until the source has a clip, then plays it through SoundManager
        // with the ducking setting.
        while (audioSource.clip == null)
        {
            yield return null;
        }
        SoundManager._Instance.PlayWithDucking(audioSource, isDucking, value);
    }

    /// <summary>
    /// When leaving for the new-monster scene, fades to black in 0.25 s; every other exit uses the
    /// default fade out.
    /// </summary>
    protected override IEnumerator HideTransition()
    {
        yield return null;

        if (SceneManager.Instance.NextState == ContextEnum.SCENE_ANIMATION_NEW_MONSTER)
        {
            yield return StartCoroutine(FadeOutBlack(null, transitionTime: 0.25f));
        }
        else
        {
            yield return StartCoroutine(FadeOut());
        }
    }

    protected override IEnumerator ShowTransition()
    {
        yield return null;
        yield return StartCoroutine(FadeIn());
    }

    /// <summary>
    /// Aborts every pending delayed callback so none fires on a destroyed scene.
    /// </summary>
    public override void ForceDestroyScene()
    {
        base.ForceDestroyScene();
        foreach (var i in runList)
        {
            if (i != null)
                i.Abort();
        }
    }

    #region Skip

    bool _isShowSkip = false;

    /// <summary>
    /// Setting this notifies the bound view. It becomes true once the lever pull succeeds and false
    /// again in BeforeShow.
    /// </summary>
    public bool IsShowSkip
    {
        get
        {
            return _isShowSkip;
        }
        set
        {
            _isShowSkip = value;
            NotifyProperty("IsShowSkip", value);
        }
    }

    bool isSkip = false;

    /// <summary>
    /// Jumps to the next scene using the same routing as OnTweenItemComplete. isSkip makes repeat
    /// calls do nothing, stops that method from switching again, and makes AfterHide force-destroy
    /// this scene.
    /// </summary>
    public void SkipAnimationGacha()
    {
        if (isSkip)
            return;
        isSkip = true;
        isUnmuteBGM = false;
        if (gachaType == AniGachaType.MONSTER && listMonster.Count == 1)
        {
            if (!TutorialService.IsTutorial())
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_NEW_MONSTER, new object[] { 0, listMonster[0].userMonster, true, masterGacha });
            }
            else
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_NEW_MONSTER, new object[] { 0, listMonster[0].userMonster });
            }
        }
        else
        {
            isUnmuteBGM = true;
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHA_RESULT, _args);
        }
    }

    #endregion
}
