// The game's scenes, built in code: there are no scene files, so each of the six real scenes (RealSceneDefine) is
// registered with the engine stand-in (UnityEngine.SceneRegistry) with a function that makes the root objects the
// scene holds (shared/analysis/flow.md 1.4). START_GAME is registered first (Application.LoadLevel(0)) and also makes,
// once, the DontDestroyOnLoad managers the code reads through Instance getters that only return the kept instance
// (BriteLix.Singleton<T>.mInstance, set through the public Singleton<T>.Instance setter before any Awake runs).
// Objects are made inactive, wired, given blank placeholders for their other references (as a prefab copy gets), and
// only then activated, so every Awake sees its references set.
using System;
using System.Collections.Generic;
using BriteLix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Scenes
    {
        /// <summary>Registers the six scenes, START_GAME first.</summary>
        public static void RegisterAll()
        {
            SceneRegistry.Register(RealSceneDefine.START_GAME, BuildStartGame);
            SceneRegistry.Register(RealSceneDefine.TITLE, BuildTitle);
            SceneRegistry.Register(RealSceneDefine.LOADING, BuildLoading);
            SceneRegistry.Register(RealSceneDefine.SYNC, BuildSync);
            SceneRegistry.Register(RealSceneDefine.MY_PAGE, BuildMyPage);
            SceneRegistry.Register(RealSceneDefine.RESET_GAME, BuildResetGame);
        }

        static void BuildStartGame()
        {
            MakeManagers();
            GameObject root = SceneCanvas<StartGameRealScene>();
            StartGameRealScene scene = root.GetComponent<StartGameRealScene>();
            scene.LogoGameObject = Child(root, "LogoGameObject");
            scene.LogoGameObject.SetActive(false);
            Child(root, "ModuleDialog");
            Activate(root);
        }

        static void BuildTitle()
        {
            GameObject root = SceneCanvas<TitleRealScene>();
            Child(root, "SceneContext");
            TitleContentHandle handle = Child(root, "TitleContentHandle").AddComponent<TitleContentHandle>();
            AniGameTitle title = Child(root, "AniGameTitle").AddComponent<AniGameTitle>();
            TermsAndConditionsViewModel terms = Child(root, "TermsAndConditionsViewModel").AddComponent<TermsAndConditionsViewModel>();
            handle.aniGameTitle = title;
            handle.TermAndCondition = terms;
            title.titleContent = handle;
            terms.titleContent = handle;
            terms.camUI = Camera.main;
            Child(root, "ModuleDialog");
            Activate(root);
        }

        static void BuildLoading()
        {
            Activate(SceneCanvas<LoadingRealScene>());
        }

        static void BuildSync()
        {
            GameObject root = SceneCanvas<SyncRealScene>();
            Child(root, "SceneContext");
            GameObject sync = Child(root, "SyncViewModel");
            sync.AddComponent<SyncViewModel>();
            GameObject intro = Child(sync, "tipsIntroThisGame");
            intro.SetActive(false);
            intro.AddComponent<TipsIntroThisGameViewModel>();
            Child(root, "ModuleDialog");
            Activate(root);
        }

        static void BuildMyPage()
        {
            GameObject root = SceneCanvas<MyPageRealScene>();
            Child(root, "SceneContext");
            Child(root, "ModuleDialog");
            // The guild chat: its floating button and its log belong to the scene's one chat module.
            ModuleFlyChatViewModel chat = Child(root, "FlyController").AddComponent<ModuleFlyChatViewModel>();
            root.GetComponent<MyPageRealScene>().FlyController = chat;
            (chat.FlyControl = Child(chat.gameObject, "FlyControl").AddComponent<FlyController>()).mainController = chat;
            (chat.ChatScroll = Child(chat.gameObject, "ChatScroll").AddComponent<FlyChatScroll>()).mainController = chat;
            // Its guild battle banner, hidden (y 85) until the guild's socket tells of a battle a member hosts.
            GameObject battle = Child(chat.gameObject, "GuildBattleNotify");
            battle.AddComponent<MultiGuildBattleOrEvrarioNotifyViewModel>();
            ((RectTransform)battle.transform).anchoredPosition = new Vector2(0f, 85f);
            // The black overlay of screen fades (SceneManager.ScreenFaderImg), clear and off until a fade or a battle's
            // loading tip, which is shown on it, uses it.
            GameObject fader = Child(root, "ScreenFader");
            fader.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            fader.AddComponent<Canvas>().enabled = false;
            // The server data sync every 15 s, for as long as the scene of the screens it checks (all but a battle) is loaded.
            Child(root, "SyncDataInterval").AddComponent<SyncDataInterval>();
            Activate(root);
        }

        static void BuildResetGame()
        {
            GameObject root = SceneCanvas<ResetGameRealScene>();
            Child(root, "ModuleDialog");
            Activate(root);
        }

        /// <summary>The managers kept across scenes (made once: they survive the reload of START_GAME).</summary>
        static void MakeManagers()
        {
            List<GameObject> made = new List<GameObject>();
            if (Camera.main == null)
            {
                GameObject cam = Kept("Main Camera", made);
                cam.tag = "MainCamera";
                cam.AddComponent<Camera>();
            }
            if (EventSystem.current == null)
            {
                Kept("EventSystem", made).AddComponent<EventSystem>();
            }
            if (SceneManager.Instance == null)
            {
                Manager<SceneManager>(made);
                Manager<CommonLogicManager>(made);
                Manager<TutorialManager>(made);
                Manager<Tutorial2>(made);
                Manager<MultiManager>(made);
                Manager<MultiGuildService>(made);
                Manager<TextureManager>(made);
                Manager<AssetBundleManager>(made);
                GameObject ga = Kept("GoogleAnalyticHelper", made);
                ga.AddComponent<GoogleAnalyticsV4>();
                Singleton<GoogleAnalyticHelper>.Instance = ga.AddComponent<GoogleAnalyticHelper>();
                SoundManager sound = Manager<SoundManager>(made);
                sound.bgmAudioSource = sound.gameObject.AddComponent<AudioSource>();
                Manager<PowerManager>(made);
                // Also read through mInstance-only getters and made nowhere in src: title, banners, gacha, battle.
                Manager<StreamingTextureManager>(made);
                Manager<TextureTipManager>(made);
                Manager<TextureGachaManager>(made);
                Manager<StageTutorial>(made);
            }
            foreach (GameObject g in made) g.SetActive(true);
            Loom.Initialize();
        }

        static T Manager<T>(List<GameObject> made) where T : MonoBehaviour
        {
            T c = Kept(typeof(T).Name, made).AddComponent<T>();
            Singleton<T>.Instance = c;
            return c;
        }

        static GameObject Kept(string name, List<GameObject> made)
        {
            GameObject g = new GameObject(name);
            g.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(g);
            made.Add(g);
            return g;
        }

        /// <summary>The scene's canvas (inactive), holding its real-scene script and the CanvasScaler it reads.</summary>
        static GameObject SceneCanvas<T>() where T : BaseRealScene
        {
            GameObject root = new GameObject(typeof(T).Name, typeof(RectTransform));
            root.SetActive(false);
            root.AddComponent<Canvas>();
            root.AddComponent<CanvasScaler>();
            root.AddComponent<T>();
            return root;
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject g = new GameObject(name, typeof(RectTransform));
            g.transform.SetParent(parent.transform, false);
            return g;
        }

        static void Activate(GameObject root)
        {
            Placeholders.Fill(root);
            root.SetActive(true);
        }
    }
}
