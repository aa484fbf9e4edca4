/*
 * Plays the reveal sequence for a newly obtained monster and then routes the player onward.
 * PassParams stores the caller's index, monster and optional gacha data and starts loading the
 * Spine skeleton, and BeforeShow starts OnShowBackground. That coroutine attaches LWF players to
 * the effect objects and chains them through named LWF events (StartAnimation,
 * showef1_round_white, showNewMonster, showNewMonef1, showRareLevel, showef1_round_white_1), each
 * handler loading or starting the next layer. The monster's Rarity selects the particle prefab,
 * sound, title trigger and star display, and an evolved-form image may follow the monster's
 * scale-in. A flag set five seconds after showRareLevel gates the tap that leaves the scene, and
 * AfterHide releases the LWF players, skeleton caches and particles.
 */
#define LOGGER

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LWF;

[BasicView]
public class NewMonsterAniViewModel : SceneContext {
    //Variable Init
    public Image newMonsterImg;
    public Animator animatorMonster;
    public Animator animatorTitle;
    public Animator animatorRarity;
    public GameObject superRareParticle;
    public GameObject rareParticle;
    public GameObject normalParticle;
    public Image imageFade;
    public GameObject MainMonster;
    public GameObject NewTitle;

    public SkeletonAnimation skeleton;
    public Camera lwfCam;

    /// <summary>
    /// LWF players assigned in OnShowBackground from the LWFObject component on the matching *_GO
    /// object, added there if absent; destroyLWF destroys these components so the next show adds
    /// fresh ones.
    /// </summary>
    private LWFObject bg_LWF;
    private LWFObject newmon_ef1_LWF;
    private LWFObject ef1_round_white_LWF;
    private LWFObject ef1_round_white_1_LWF;
    private LWFObject ef1_round_yellow_LWF;

    public GameObject bg_Go;
    public GameObject newmon_ef1_GO;
    public GameObject ef1_round_white_GO;
    public GameObject ef1_round_white_1_GO;
    public GameObject ef1_round_yellow_GO;

    /// <summary>
    /// Each load path is resourcePath + folder + file name, e.g. "LWF/" + "bg/" + "bg" gives
    /// "LWF/bg/bg", with the folder path "LWF/bg/" passed as the second Load argument.
    /// </summary>
    private string resourcePath = "LWF/";
    private string bg = "bg/";
    private string newmon_ef1 = "newmon_ef1/";
    private string ef1_round_white = "ef1_round_white/";
    private string ef1_round_white_1 = "ef1_round_white_1/";
    private string ef1_round_yellow = "ef1_round_yellow/";
    private string ef1_round_yellow_1 = "ef1_round_yellow_1/";

    private bool isSuperRare = false;
    /// <summary>
    /// False until five seconds after showRareLevel; OnClickMonster ignores taps while it is false.
    /// </summary>
    private bool isEndFrame = false;
    private bool isOneMonsterRare = false;
    /// <summary>
    /// Compared with GameDefine index constants to choose the exit route in OnClickMonster and
    /// whether skeleton caches are kept in AfterHide.
    /// </summary>
    private int _index;
    /// <summary>
    /// Reset to 1 in PassParams and set to the monster's Rarity in OnShowMonster; OnClickMonster
    /// treats a value of 5 as max star.
    /// </summary>
    private int _numMonsterStar;
    /// <summary>
    /// Large image id of the evolved form shown in OnCheckNextMonster; AfterHide clears it from the
    /// TextureManager cache when it is not empty.
    /// </summary>
    private string _nextMonsterId = string.Empty;

    private AppData.UserMonster _userMonster;
    private AppData.MasterGacha masterGacha;

    public AudioSource sfx_93;
    public AudioSource sfx_94;
    public AudioSource sfx_96;

    /// <summary>
    /// Particle instance created by rarity in OnShowBackground and destroyed in AfterHide.
    /// </summary>
    private GameObject cloneParticle;

    public NewMonsterAniViewModel() { }

    /// <summary>
    /// Expected args: [0] int index, [1] UserMonster, and when more than two are passed, [2] bool
    /// one-rare flag and [3] MasterGacha. Null or empty args leave the previous index and monster
    /// in place. The skeleton load starts here, before the scene is shown.
    /// </summary>
    public override void PassParams(params object[] args) {
        _numMonsterStar = 1;
        if (args != null && args.Length > 0) {
            _index = (int) args[0];
            UserMonster = (AppData.UserMonster) args[1];
            if (args.Length > 2) {
                isOneMonsterRare = (bool) args[2];
                masterGacha = (AppData.MasterGacha) args[3];
            } else {
                isOneMonsterRare = false;
            }

            OnLoadMonsterSkeleton(UserMonster.MasterMonster.AnimationId);
        }
    }

    protected override FooterButtonType ActiveFooterButton {
        get { return FooterButtonType.MONSTER; }
    }

    public override void BeforeLoad() {
        base.BeforeLoad();
    }

    public override void AfterLoad() {
        base.AfterLoad();
        Logger.Log("AfterLoad NewMonster");
    }

    public override void AfterShow() {
        base.AfterShow();

        // When returning from a gacha result for a ticket gacha, the shared screen fader is made
        // fully transparent so it does not cover this scene.
        if (CommonLogicManager.Instance.BackFromGachaResult != ContextEnum.NONE && masterGacha != null && masterGacha.IsForTicket) {
            if (SceneManager.Instance.ScreenFaderImg != null) {
                Color c = SceneManager.Instance.ScreenFaderImg.color;
                c.a = 0f;
                SceneManager.Instance.ScreenFaderImg.color = c;
            }
        }
    }

    public override void BeforeShow() {
        base.BeforeShow();
        // The monster and evolved image stay hidden until the LWF event chain reveals them, and
        // taps stay blocked until the new run ends.
        MainMonster.SetActive(false);
        newMonsterImg.gameObject.SetActive(false);
        isEndFrame = false;
        StartCoroutine(OnShowBackground());

        skeleton.gameObject.SetActive(true);
    }

    public override void BeforeHide() {
        base.BeforeHide();
        // Fades the skeleton from opaque, and the evolved image from its 0.7 display alpha, to
        // zero over the transition time.
        AlphaMonsterAt(skeleton.gameObject, 1f, 0f, GameDefine.TRANSITION_TIME);
        AlphaImageMonsterAt(newMonsterImg.gameObject, 0.7f, 0f, GameDefine.TRANSITION_TIME);
    }

    public override void AfterHide() {
        base.AfterHide();
        // LWF players go first, then skeleton caches, the evolved image cache, the fade image and
        // the particle, and the skeleton object is deactivated last.
        destroyLWF();
        animatorRarity.gameObject.SetActive(false);
        animatorTitle.gameObject.SetActive(false);

        // Skeleton textures and cache are kept only when this is not a quest result and the MyPage
        // scene reference reports the monster in the team; in every other case they are cleared.
        if(_index != GameDefine.INDEX_FOR_QUEST_RESULT) {
            MypageViewModel mypage = SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE, null, RefContextPositon.FORWARD) as MypageViewModel;
            if(mypage != null) {
                if (!mypage.UiTeamView.CheckMasterMonsterInTeam(UserMonster)) {
                    AssetBundleManager.Instance.ClearTextureSkeleton(skeleton.gameObject, false);
                    AssetBundleManager.Instance.ClearCacheById(UserMonster.MasterMonster.AnimationId);
                } else {
                    skeleton.customShaderName = "Spine/Skeleton";
                }
            } else {
                AssetBundleManager.Instance.ClearTextureSkeleton(skeleton.gameObject, false);
                AssetBundleManager.Instance.ClearCacheById(UserMonster.MasterMonster.AnimationId);
            }
        } else {
            AssetBundleManager.Instance.ClearTextureSkeleton(skeleton.gameObject, false);
            AssetBundleManager.Instance.ClearCacheById(UserMonster.MasterMonster.AnimationId);
        }

        // Detaching the data asset makes AlphaMonsterAt skip its tween until PassParams loads a
        // skeleton again.
        skeleton.skeletonDataAsset = null;

        if (!string.IsNullOrEmpty(_nextMonsterId)) {
            TextureManager.Instance.ClearCacheById(_nextMonsterId);
        }

        imageFade.gameObject.SetActive(false);

        if(cloneParticle != null) {
            GameUtil.DestroyObj(cloneParticle);
        }
        cloneParticle = null;

        // On a low-memory device, cached normal gacha data is also cleared.
        if (!DeviceHelper.IsDeviceMemoryOK()) {
            SceneManager.Instance.ClearNormalGacha();
        }

        skeleton.gameObject.SetActive(false);
    }

    public override List<ContextEnum> HideModules() {
        return new List<ContextEnum>(){ ContextEnum.MODULE_FOOTER, ContextEnum.MODULE_HEADER };
    }

    /// <summary>
    /// Waits for the end of the frame, then reuses or adds each LWFObject component. Event handlers
    /// are registered inside load callbacks so they attach to the loaded lwf instance.
    /// </summary>
    private IEnumerator OnShowBackground() {
        yield return new WaitForEndOfFrame();

        //Load background
        if (bg_Go.GetComponent<LWFObject>() == null) {
            bg_LWF = bg_Go.AddComponent<LWFObject>();
        } else {
            bg_LWF = bg_Go.GetComponent<LWFObject>();
        }

        if (newmon_ef1_GO.GetComponent<LWFObject>() == null) {
            newmon_ef1_LWF = newmon_ef1_GO.AddComponent<LWFObject>();
        } else {
            newmon_ef1_LWF = newmon_ef1_GO.GetComponent<LWFObject>();
        }

        if (ef1_round_white_GO.GetComponent<LWFObject>() == null) {
            ef1_round_white_LWF = ef1_round_white_GO.AddComponent<LWFObject>();
        } else {
            ef1_round_white_LWF = ef1_round_white_GO.GetComponent<LWFObject>();
        }

        if (ef1_round_white_1_GO.GetComponent<LWFObject>() == null) {
            ef1_round_white_1_LWF = ef1_round_white_1_GO.AddComponent<LWFObject>();
        } else {
            ef1_round_white_1_LWF = ef1_round_white_1_GO.GetComponent<LWFObject>();
        }

        bg_LWF.Load(resourcePath + bg + "bg", resourcePath + bg, string.Empty, 0f, 1f, 0, lwfCam);
        bg_LWF.AddLoadCallback((l) => {
            bg_LWF.lwf.AddEventHandler("StartAnimation", startAnimation);
        });

        newmon_ef1_LWF.Load(resourcePath + newmon_ef1 + "newmon_ef1", resourcePath + newmon_ef1, string.Empty, 0f, 1f, 0, lwfCam);
        // newmon_ef1 is stopped and hidden right after loading; showNewMonef1 later plays it and
        // shows it.
        newmon_ef1_LWF.lwf.rootMovie.Stop();
        newmon_ef1_GO.SetActive(false);
        newmon_ef1_LWF.AddLoadCallback((l) => {
            newmon_ef1_LWF.lwf.AddEventHandler("showRareLevel", showRareLevel);
            newmon_ef1_LWF.lwf.AddEventHandler("showef1_round_white_1", showef1_round_white_1);
        });

        // One second in, rarity picks the particle: 3 or lower normal, 4 rare, otherwise super
        // rare. For rarity 3 or lower the white image tweens 0 to 0 over 0 seconds, so no flash
        // shows. Otherwise, e.g. rarity 5, the image appears at full alpha at 1.7 s, is held for
        // 0.7 s, and ActiveFade then fades it out over 0.5 s.
        Run.After(1f, () => {
            float timeDelayWhiteImg = 0.7f;
            if(UserMonster.Rarity <= 3) {
                timeDelayWhiteImg = 0f;
                cloneParticle = GameObject.Instantiate(normalParticle) as GameObject;
            }
            else if(UserMonster.Rarity == 4) {
                cloneParticle = GameObject.Instantiate(rareParticle) as GameObject;
            }
            else {
                cloneParticle = GameObject.Instantiate(superRareParticle) as GameObject;
            }

            if(cloneParticle != null) {
                cloneParticle.transform.SetParent(this.transform);
                cloneParticle.transform.localScale = Vector3.one;
                SkeletonAnimation ski = skeleton.GetComponent<SkeletonAnimation>();
                if (ski.Skeleton != null) {
                    MonsterHeight = ski.Skeleton.Data.Height * 0.85f;
                }
                cloneParticle.transform.localPosition = new Vector3(0f, 130, 0f);
                cloneParticle.SetActive(true);
            }

            Run.After(timeDelayWhiteImg, () => {
                LeanTween.alpha((imageFade.GetComponent<RectTransform> ()), timeDelayWhiteImg == 0f ? 0f : 1f, timeDelayWhiteImg).setFrom(timeDelayWhiteImg == 0f ? 0f : 1f).setOnComplete(ActiveFade);
                imageFade.gameObject.SetActive(true);
            });
        });
    }

    /// <summary>
    /// Fired by the background LWF. It hides the mcYellow instance and registers the
    /// showef1_round_white handler, which loads the white ring, or the yellow one when isSuperRare
    /// is set, and plays sfx_93.
    /// </summary>
    private void startAnimation(LWF.Movie m, LWF.Button b) {
        if(m.SearchMovieInstance("mcYellow", true) != null) {
            m.SearchMovieInstance("mcYellow", true).SetVisible(false);
        }

        bg_LWF.lwf.SetEventHandler("showef1_round_white", (movie, button) => {
            if (isSuperRare == false) {
                ef1_round_white_LWF.Load(resourcePath + ef1_round_white + "ef1_round_white", resourcePath + ef1_round_white, string.Empty, 0f, 1f, 0, lwfCam);
            } else {
                ef1_round_white_LWF.Load(resourcePath + ef1_round_yellow_1 + "ef1_round_yellow_1", resourcePath + ef1_round_yellow_1, string.Empty, 0f, 1f, 0, lwfCam);
            }
            PlaySFX(sfx_93);
        });

        // Registered before the ring is loaded by the event above, so its showNewMonster and
        // showNewMonef1 handlers attach once that load completes.
        ef1_round_white_LWF.AddLoadCallback((l) => {
            ef1_round_white_LWF.lwf.AddEventHandler("showNewMonster", showNewMonster);
            ef1_round_white_LWF.lwf.AddEventHandler("showNewMonef1", showNewMonef1);
        });
    }

    private void showNewMonster(LWF.Movie m, LWF.Button b) {
        OnShowMonster();
    }

    /// <summary>
    /// Resumes the newmon_ef1 movie stopped in OnShowBackground; its events showRareLevel and
    /// showef1_round_white_1 continue the chain.
    /// </summary>
    private void showNewMonef1(LWF.Movie m, LWF.Button b) {
        newmon_ef1_LWF.lwf.rootMovie.Play();
        newmon_ef1_GO.SetActive(true);

        if (isSuperRare) {
            ef1_round_yellow_LWF.Load(resourcePath + ef1_round_yellow + "ef1_round_yellow", resourcePath + ef1_round_yellow, string.Empty, 0f, 1f, 0, lwfCam);
        }
    }

    /// <summary>
    /// Title display and the tap-enable timer run as two independent coroutines, at 2 s and 5 s
    /// after this event.
    /// </summary>
    private void showRareLevel(LWF.Movie m, LWF.Button b) {
        StartCoroutine(OnShowTitle());
        StartCoroutine(OnEndOfFrame());
    }

    private void showef1_round_white_1(LWF.Movie m, LWF.Button b) {
        ef1_round_white_1_LWF.Load(resourcePath + ef1_round_white_1 + "ef1_round_white_1", resourcePath + ef1_round_white_1, string.Empty, 0f, 1f, 0, lwfCam);
    }

    /// <summary>
    /// Clears the LWF loader, destroys the LWFObject components rather than their GameObjects, then
    /// unloads the LWF resource cache and unused Unity assets.
    /// </summary>
    private void destroyLWF() {
        LWFObject.SetLoader(null, null, null);
        UnityEngine.Object.DestroyObject(bg_LWF);
        UnityEngine.Object.DestroyObject(newmon_ef1_LWF);
        UnityEngine.Object.DestroyObject(ef1_round_white_LWF);
        UnityEngine.Object.DestroyObject(ef1_round_white_1_LWF);
        UnityEngine.Object.DestroyObject(ef1_round_yellow_LWF);
        LWF.UnityRenderer.ResourceCache.SharedInstance().UnloadAll();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Second half of the white flash: fades the image from its current alpha to 0 over 0.5 s.
    /// </summary>
    private void ActiveFade() {
        LeanTween.alpha((imageFade.GetComponent<RectTransform> ()), 0f, 0.5f);
    }

    private float MonsterHeight = 0f;
    /// <summary>
    /// Places the rare particle prefab at one third of 85% of the skeleton height, e.g. height 300
    /// gives 255 and a y of 85.
    /// </summary>
    private void TransNewAnim() {
        MonsterHeight = skeleton.GetComponent<SkeletonAnimation>().Skeleton.Data.Height * 0.85f;
        float vtranV = (MonsterHeight / 3f);
        rareParticle.transform.localPosition = new Vector3(0f, vtranV, 0f);
    }

    /// <summary>
    /// The monster appears 0.5 s after the ring event. Rarity 3 plays sfx_94 and rarity 4 or higher
    /// plays sfx_96, both with the music muted and ducking on. The music unmutes 4.7 s later, while
    /// rarity 2 or lower plays no sound and does not mute.
    /// </summary>
    private void OnShowMonster() {
        Run.After(0.5f, () => {
            MainMonster.SetActive(true);
            OnTweenShowMonster();
        });

        //Play SFX
        if(UserMonster.Rarity == 3) {
            SoundManager._Instance.Mute(true);
            PlaySFX(sfx_94, true);
        } else if(UserMonster.Rarity > 3) {
            SoundManager._Instance.Mute(true);
            PlaySFX(sfx_96, true);
        }

        _numMonsterStar = UserMonster.Rarity;
        if(UserMonster.Rarity >= 3) {
            Run.After(4.7f, () => {
                SoundManager._Instance.UnMute();
            });
        }
    }

    /// <summary>
    /// Pops the skeleton to 1.2 over 0.22 s with easeOutExpo, then the completion handler settles
    /// it at 1.0 over 0.7 s with easeOutBack and moves on to the evolved-form check.
    /// </summary>
    private void OnTweenShowMonster() {
        LTDescr des = LeanTween.scale(skeleton.gameObject, new Vector3(1.2f, 1.2f, 1.2f), 0.22f);
        des.setOnComplete(OnTweenShowMonsterComplete);
        des.setEase(LeanTweenType.easeOutExpo);
    }

    private void OnTweenShowMonsterComplete() {
        LeanTween.scale(skeleton.gameObject, new Vector3(1f, 1f, 1f), 0.7f).setEase(LeanTweenType.easeOutBack).setOnComplete(OnCheckNextMonster);
    }

    /// <summary>
    /// Two seconds after the monster settles, an evolved form is shown only if NewMonsterObj has a
    /// non-empty id that resolves to a master record. Position is (X, Y + 150) and scale is Scale,
    /// or 0.3 when Scale is 0; e.g. X 10, Y 20, Scale 0 gives (10, 170) at 0.3.
    /// </summary>
    private void OnCheckNextMonster() {
        Run.After(2f, () => {
            if (UserMonster.MasterMonster.NewMonsterObj != null) {
                if (UserMonster.MasterMonster.NewMonsterObj.NewMonsterId != string.Empty) {
                    _nextMonsterId = string.Empty;

                    AppData.MasterMonster.NewMonster newMon = UserMonster.MasterMonster.NewMonsterObj;
                    AppData.MasterMonster nextMon = CRUDFactory.GetCRUDByModel<AppData.MasterMonster>().FindById(newMon.NewMonsterId);
                    if (nextMon != null) {
                        //Show new image
                        float offsetHeight = 150f;
                        float zoomImg = (float) newMon.Scale;
                        if(newMon.Scale == 0) {
                            zoomImg = 0.3f;
                        }

                        newMonsterImg.gameObject.transform.localPosition = new Vector3((float) newMon.X, (float) newMon.Y + offsetHeight, 0f);
                        newMonsterImg.gameObject.transform.localScale = new Vector3(zoomImg, zoomImg, zoomImg);
                        _nextMonsterId = nextMon.LargeImageId;

                        OnLoadNewMonsterImage(nextMon.LargeImageId);
                    }
                }
            }
        });
    }

    /// <summary>
    /// Two seconds after showRareLevel, both animators are activated. The title trigger is set only
    /// for rarity 3, 4 or above, so rarity 2 or lower gets no title trigger.
    /// </summary>
    private IEnumerator OnShowTitle() {
        yield return new WaitForSeconds(2f);
        animatorTitle.gameObject.SetActive(true);
        animatorRarity.gameObject.SetActive(true);

        if(UserMonster.Rarity > 2) {
            if (UserMonster.Rarity == 3) {
                animatorTitle.SetTrigger("NORMAL_MONSTER");
            } else if (UserMonster.Rarity == 4) {
                animatorTitle.SetTrigger("RARE_MONSTER");
            } else {
                animatorTitle.SetTrigger("SUPER_RARE_MONSTER");
            }
        }

        // The star trigger is "SHOW_" + rarity, and the x offset is |rarity − 5| × 50, e.g. rarity
        // 3 gives 100 and rarity 5 gives 0.
        if (animatorRarity.isInitialized) {
            animatorRarity.SetTrigger("SHOW_" + UserMonster.Rarity);
            //Update position Animator
            int xAlign = 0;
            xAlign = (Mathf.Abs(UserMonster.Rarity - 5) * 50);
            animatorRarity.gameObject.transform.localPosition = new Vector3(xAlign, -25, 0);
        }
    }

    private IEnumerator OnEndOfFrame() {
        yield return new WaitForSeconds(5f);
        isEndFrame = true;
    }

    public void OnClickMonster() {
        Logger.Log("OnClickMonster NewMonster");
        // The flag is cleared first so repeated taps cannot trigger a second scene switch.
        if (isEndFrame) {
            isEndFrame = false;

            // A quest result returns to the previous state and a ticket result goes to presents.
            // In the tutorial, the tutorial event is notified and goes to detail. Otherwise a
            // single rare pull opens monster detail and any other case opens the gacha result with
            // the same index.
            if (_index == GameDefine.INDEX_FOR_QUEST_RESULT) {
                SceneManager.Instance.SwitchBackState();
            } else if (_index == GameDefine.INDEX_FOR_SELECT_TICKET_RESULT) {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_PRESENT);
            } else {
                //For tutorial, redirect to monster Detail
                if(TutorialService.IsTutorial()) {
                    EventNotifier<TutorialEvent>.Inst.Notify<Action>("TAP_NEW_MONSTER_ANIM", () => {
                        Logger.Log("tutorial change to monsterdetail");
                        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, new object[]{ UserMonster, masterGacha, MonsterDetailView.DetailType.RARE, false });
                    });
                    return;
                }

                if (isOneMonsterRare) {
                    bool isMaxStar = _numMonsterStar == 5 ? true : false;
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, new object[] { UserMonster, masterGacha, MonsterDetailView.DetailType.RARE, isMaxStar });
                } else {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GACHA_RESULT, new object[] { _index });
                }
            }
        }
    }

    #region ANIM UTIL
    /// <summary>
    /// Tweens only when the renderer is enabled and a skeleton asset is attached, writing each
    /// value to the skeleton's alpha. The local skeleton variable hides the field of the same name.
    /// </summary>
    private void AlphaMonsterAt(GameObject go, float from, float to, float time) {
        MeshRenderer r = go.GetComponent<MeshRenderer>();
        SkeletonAnimation skeleton = go.GetComponent<SkeletonAnimation>();
        if (r.enabled && skeleton.skeletonDataAsset != null) {
            LeanTween.value(go, from, to, time).setOnUpdate((float newVal) => {
                float vColor = System.Convert.ToSingle(newVal);
                skeleton.skeleton.A = vColor;
            });
        }
    }

    /// <summary>
    /// Keeps the image's RGB and changes only its alpha on each tween update.
    /// </summary>
    private void AlphaImageMonsterAt(GameObject go, float from, float to, float time) {
        Image img = go.GetComponent<Image>();
        if(img != null) {
            LeanTween.value(go, from, to, time).setOnUpdate((float newVal) => {
                float vColor = System.Convert.ToSingle(newVal);
                img.color = new Color(img.color.r, img.color.g, img.color.b, vColor);
            });
        }
    }
    #endregion

    /// <summary>
    /// Once the asset arrives, it is assigned and reset and made opaque. The "customshadow" slot
    /// attachment is removed, the shader name is set, and MainMonster is scaled. A null asset
    /// leaves the skeleton unchanged.
    /// </summary>
    private void OnLoadMonsterSkeleton(string id) {
        AssetBundleManager.Instance.LoadSkeleton(id, (SkeletonDataAsset skeletonAsset) => {
            if (skeletonAsset != null) {
                skeleton.skeletonDataAsset = skeletonAsset;
                skeleton.Reset();
                skeleton.Skeleton.A = 1f;

                //Remove shadow spine
                Spine.Slot shadow = skeleton.Skeleton.FindSlot("customshadow");
                if(shadow != null) {
                    shadow.Attachment = null;
                }
                skeleton.customShaderName = "Spine/Skeleton";
                CheckScaleMonster();
            }
        });
    }

    private void OnLoadNewMonsterImage(string id) {
        TextureManager.Instance.LoadResourceToSprite(id, (Sprite sprite) => {
            OnSpriteLoaded(newMonsterImg, sprite);
        });
    }

    /// <summary>
    /// Shows the evolved image fading from 0 to 0.7 alpha over 0.6 s while the skeleton eases down
    /// to 0.9 scale; a null image or sprite does nothing.
    /// </summary>
    public void OnSpriteLoaded(Image img, Sprite sprite) {
        if(img != null && sprite != null) {
            img.sprite = sprite;
            newMonsterImg.gameObject.SetActive(true);
            AlphaImageMonsterAt(newMonsterImg.gameObject, 0f, 0.7f, 0.6f);
            LeanTween.scale(skeleton.gameObject, new Vector3(0.9f, 0.9f, 0.9f), 1f).setEase(LeanTweenType.easeOutBack);
        }
    }

    private void CheckScaleMonster() {
        MainMonster.transform.localScale = new Vector3(77f, 77f, 0f);
    }

    public AppData.UserMonster UserMonster {
        get { return _userMonster; }
        set { _userMonster = value; }
    }

    /// <summary>
    /// Skips a null source; by default there is no ducking and the value is 0.5.
    /// </summary>
    private void PlaySFX(AudioSource audioSource, bool isDucking = false, float value = 0.5f) {
        if(audioSource != null) {
            SoundManager._Instance.PlayWithDucking(audioSource, isDucking, value);
        }
    }

    /// <summary>
    /// Waits one frame before running the fade-out.
    /// </summary>
    protected override IEnumerator HideTransition() {
        yield return null;

        yield return StartCoroutine(FadeOut());
    }

    protected override IEnumerator ShowTransition() {
        Logger.Log("ShowTransition NewMonster");
        yield return null;

        // A black fade-in is used when there is no previous state or the previous scene is gacha
        // or MyPage; any other origin uses the normal fade-in.
        if (SceneManager.Instance.GetLastState() == null || SceneManager.Instance.GetLastState().ContextEnum == ContextEnum.SCENE_GACHA || SceneManager.Instance.GetLastState().ContextEnum == ContextEnum.SCENE_MYPAGE) {
            Logger.Log("ShowTransition FadeInBlack");
            yield return StartCoroutine(FadeInBlack());
            Logger.Log("ShowTransition FadeInBlack finish");
        } else {
            yield return StartCoroutine(FadeIn());
        }
    }
}
