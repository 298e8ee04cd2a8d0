// Stands in for the game's scene file: builds the scene in code. A root UICanvas with one object per screen and
// panel, the UI camera, the Loader with the GameManager prefab, the Spawner with its caches, the prefabs that
// Resources.Load asks for, and the wiring a scene file would hold. Unset serialized references are filled with
// child objects named after the field.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RedBlueGames.Tools.TextTyper;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public static class SceneBuilder
    {
        // Arrays the code indexes, sized as the code needs.
        static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int>
        {
            { "GamePlayPhoneSMS.objAnswers", 5 }, { "GamePlayPhoneSMS.objSeparators", 5 }, { "GamePlayPhoneSMS.objAnswersText", 5 },
            { "GamePlayScreen.answerObj", 8 }, { "GamePlayScreen.answerObjText", 8 },
            { "GameSceneView.imgCharacter", 10 }, { "GameSceneWeather.snow", 1 }, { "GameSceneWeather.rain", 1 }, { "PopupScreen.btnYesOkay", 2 }, { "DisplayChapter.imgChapters", 1 },
        };

        // Prefab fields (assets, not scene objects) and the component each prefab carries.
        static readonly Dictionary<string, string> Prefabs = new Dictionary<string, string>
        {
            { "FreeApScreen.rewardPrefab", "RandomRewardView" },
            { "FreeApScreen.calendarRewardNormalPrefab", "CalendarRewardView" },
            { "FreeApScreen.calendarRewardGrayPrefab", "CalendarRewardView" },
            { "GamePlayPhoneSMS.incomingSMSView", "SMSView" },
            { "GamePlayPhoneSMS.outcomingSMSView", "SMSView" },
            { "Loader.gameManager", "GameManager" },
            { "Loader.soundManager", "" },
            { "DressUpScreen.categoryPrefab", "DressUpCategory" },
            { "DressUpScreen.itemPrefab", "DressUpItem" },
        };

        // What the scene holds beside a field's own component: other components on its object ("X", "X X" for two),
        // on containers above it ("^X", "^^X"; "^" alone is a plain container), N nested children ("+N"), the field on
        // another field's object ("@field"), or its object inside another field's object (">field"; an array's
        // elements each inside the element of the same index).
        static readonly Dictionary<string, string> Extras = new Dictionary<string, string>
        {
            { "DisplayInApp", "Image CustomizeUI" }, { "DisplayInApp.btnPurchase", "Image CustomizeUI" }, { "DisplayInApp.imgBanner", "CustomizeUI" },
            { "DisplayInApp.txtName", "CustomizeUI" }, { "DisplayInApp.txtAmount", "CustomizeUI" }, { "DisplayInApp.txtPurchaseAmount", "CustomizeUI" },
            { "DisplayInApp.txtBanner", "CustomizeUI" }, { "DisplayInApp.txtBtnPurchase", "CustomizeUI" }, { "DisplayFAQQuestion.txtDescription", "CustomizeUI" },
            { "ChapterScreen.logo", "AspectRatioFitter" }, { "SignupWelsanoAccount.imgLogo", "AspectRatioFitter" },
            { "AlreadyHaveWelsanoAccount.imgLogo", "AspectRatioFitter" }, { "FreeApScreen.calendarBg", "AspectRatioFitter" },
            { "ChapterScreen.chapterObjectParent", "VerticalLayoutGroup ^VerticalLayoutGroup ^^ScrollRectEx" },
            { "DisplaySeason.chapterObjectParent", "^ScrollRectEx" }, { "ChapterScreen.chestAnimation", "+2" },
            { "GamePlayPhoneSMS.container", "VerticalLayoutGroup" }, { "GamePlayPhoneSMS.containerAll", "VerticalLayoutGroup" },
            { "GamePlayScreen.mePanelText", ">mePanel ^VerticalLayoutGroup" }, { "GamePlayScreen.mePanelThoughtsText", ">mePanelThoughts ^VerticalLayoutGroup" },
            { "GamePlayScreen.textNPCMiddleTextTyper", "@textNPCMiddle" }, { "GamePlayScreen.textNarrativeTextTyper", "@textNarrative" },
            { "GamePlayScreen.mePanelTextTyper", "@mePanelText" }, { "GamePlayScreen.mePanelThoughtsTextTyper", "@mePanelThoughtsText" },
            { "GameSceneView.imgCharacter", "SpriteRenderer" }, { "GameSceneView.imgBackground", "SpriteRenderer" },
            { "GameSceneView.imgBackgroundBlurred", "SpriteRenderer" },
            { "NativeAdViewAdmob.adChoicesLogo", "RawImage BoxCollider" }, { "NativeAdViewAdmob.iconTexture", "RawImage BoxCollider" },
            { "NativeAdViewAdmob.callToActionText", "Text BoxCollider" }, { "NativeAdViewAdmob.headlineText", "Text BoxCollider" },
            { "NativeAdViewAdmob.bodyText", "Text BoxCollider" },
            { "SupportSubScreen.btnSend", "Button" }, { "UpdatePopup.btnLater", "Button" },
            { "FreeApScreen.txtCalendarRewardBonus", "^^" },
            { "MyAccountScreen.mergeAccountSection", "Button" },
            { "GameSceneView.camera", "ColorCorrectionCurves ColorCorrectionCurves" }, { "GamePlayScreen.textNarrative", ">narrativePanel" },
            { "GamePlayScreen.textNPCMiddle", ">npcPanel" }, { "GamePlayScreen.textNPCHeader", ">npcPanel" },
            { "GamePlayScreen.imageNPCHeaderBackground", ">npcPanel" }, { "GamePlayScreen.imageNPCVoiceTriangle", ">npcPanel" },
            { "GamePlayScreen.mePanelHeaderBackground", ">mePanel" }, { "GamePlayScreen.mePanelHeaderText", ">mePanel" },
            { "GamePlayScreen.mePanelThoughtsHeaderBackground", ">mePanelThoughts" }, { "GamePlayScreen.mePanelThoughtsHeaderText", ">mePanelThoughts" },
            { "GamePlayScreen.answerObj", ">answersPanel" }, { "GamePlayScreen.answerObjText", ">answerObj" },
            { "GamePlayScreen.textAskDialogInputPlaceholder", ">textAskDialogInputField" }, { "GamePlayScreen.inputBoxPanel", "@textAskDialogInputField" },
            { "EndOfChapter.btnNextChapter", "Button" }, { "GamePlayPhoneSMS.objAnswersText", ">objAnswers" },
        };

        // The prefabs the Spawner keeps a cache of, with their component.
        static readonly string[][] Spawned =
        {
            new[] { "SeasonData", "DisplaySeason" }, new[] { "Chapter", "DisplayChapter" }, new[] { "InApp", "DisplayInApp" },
            new[] { "Lang1", "DisplayLanguage" }, new[] { "FAQ", "DisplayFAQQuestion" }, new[] { "OurGame", "DisplayOurGame" },
            new[] { "Picture", "DisplayPicture" }, new[] { "InGameAvatarElement", "UnityEngine.UI.Image" }, new[] { "InGameAvatarElement2", "UnityEngine.SpriteRenderer" },
        };

        static Assembly game;
        static List<Type> sceneTypes = new List<Type>();
        static Transform prefabRoot;
        static readonly Dictionary<Type, Component> singletons = new Dictionary<Type, Component>();

        public static GameObject Canvas { get; private set; }

        /// <summary>Builds the scene afresh; the game keeps its files in dataDir and talks to the server at apiUrl.</summary>
        public static void Build(string dataDir, string apiUrl)
        {
            Loop.Reset();
            FreshStatics();
            singletons.Clear();
            Directory.CreateDirectory(dataDir);
            Application.persistentDataPath = dataDir;
            game = typeof(GameManager).Assembly;

            var camera = new GameObject("UICamera") { tag = "UICamera" };
            camera.AddComponent<Camera>();
            prefabRoot = new GameObject("Prefabs").transform;
            prefabRoot.gameObject.SetActive(false);

            Canvas = new GameObject("UICanvas") { tag = "UICanvas" };
            Canvas.SetActive(false);
            Canvas.AddComponent<Canvas>();
            Canvas.AddComponent<CanvasScaler>();
            sceneTypes = SceneTypes().ToList();
            foreach (var t in sceneTypes) Singleton(t, Canvas.transform);

            var spawnerGo = new GameObject("Spawner");
            spawnerGo.SetActive(false);
            var spawner = spawnerGo.AddComponent<Spawner>();
            spawner.caches = Spawned.Select(p => new ObjectCache { prefab = Prefab(p[0], p[1]), cacheSize = 20 }).ToArray();

            Resources.Register("Prefabs/NativeAds/NativeAd-FreePA", Prefab("NativeAd-FreePA", "ThirdParty.Mediation.NativeAdView"));
            var npcs = new HashSet<string> { "NpcAnim_Britney" };
            foreach (var name in npcs) Resources.Register("NpcAnimations/" + name, Prefab(name, "Spine.Unity.SkeletonAnimation"));

            var loaderGo = new GameObject("Loader");
            loaderGo.SetActive(false);
            var loader = loaderGo.AddComponent<Loader>();
            Fill(loader, 0);
            var config = Resources.Load<TextAsset>("config").text;
            config = System.Text.RegularExpressions.Regex.Replace(config, "\"gameApi\"\\s*:\\s*\"[^\"]*\"", "\"gameApi\": \"" + apiUrl + "\"");
            loader.gameManager.GetComponent<GameManager>().configJSON = new TextAsset(config) { name = "config" };

            // Each TextTyper reports a finished text to the gameplay screen.
            var gameplay = singletons.Values.OfType<GamePlayScreen>().First();
            foreach (var typer in Canvas.GetComponentsInChildren<TextTyper>(true))
                typer.PrintCompleted.AddListener(gameplay.OnTypeTextCompleted);

            // What the scene file holds hidden or off until the game shows it: the picture viewer, the chest notice, and
            // the filters' image effects and blood sprite.
            ((PicturePageScreen)singletons[typeof(PicturePageScreen)]).imageView.transform.parent.gameObject.SetActive(false);
            ((ChapterScreen)singletons[typeof(ChapterScreen)]).chestAnimation.SetActive(false);
            var view = (GameSceneView)singletons[typeof(GameSceneView)];
            foreach (var curves in view.camera.GetComponents<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>()) curves.enabled = false;
            view.cameraGrayscale.enabled = view.cameraSepiaTone.enabled = view.cameraBlurOptimized.enabled = view.sprBlood.enabled = false;

            // Scene load: every object wakes (the gameplay screen last: its Awake uses the other panels), then the
            // screens hide until the game shows them.
            gameplay.transform.SetAsLastSibling();
            Canvas.SetActive(true);
            foreach (var c in singletons.Values.ToArray())
                if (c.transform.parent == Canvas.transform && (HasMethod(c, "EnableDisableObject") || HasMethod(c, "EnableDisable"))) c.gameObject.SetActive(false);
            foreach (var n in Nested) singletons[FindType(n.Key)].transform.SetParent(singletons[FindType(n.Value)].transform, false);
            spawnerGo.SetActive(true);
            loaderGo.SetActive(true);
        }

        // A new scene starts as a new process would: the game's and the SDK stand-ins' static state (instances,
        // event handlers, caches) goes back to its first value; the engine's own state is reset by Loop.Reset.
        // The runtime runs a type initializer once only, so the first values are kept from the first scene.
        static readonly Dictionary<FieldInfo, object> firstValues = new Dictionary<FieldInfo, object>();
        static void FreshStatics()
        {
            var engine = typeof(Object).Assembly;
            var types = typeof(GameManager).Assembly.GetTypes().Concat(engine.GetTypes().Where(t => t.Namespace != null
                && !t.Namespace.StartsWith("UnityEngine") && !t.Namespace.StartsWith("DG") && t.Namespace != "RSG" && t.Namespace != "Proyecto26"))
                .Concat(engine.GetTypes().Where(t => t.Namespace == "UnityEngine.Purchasing"));
            foreach (var t in types.Where(t => !t.ContainsGenericParameters))
            {
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsLiteral)
                    {
                        if (!firstValues.ContainsKey(f)) firstValues[f] = f.GetValue(null);
                        f.SetValue(null, firstValues[f]);
                    }
            }
        }

        static bool HasMethod(Component c, string name) { return c.GetType().GetMethod(name) != null; }

        // Panels that sit inside another screen (moved there once the scene has woken).
        static readonly Dictionary<string, string> Nested = new Dictionary<string, string>
        {
            { "PromoteGame", "ChapterScreen" },
        };

        // Services that make their own object on first use, or that GameManager adds to itself.
        static readonly string[] SelfMade = { "GameManager", "AssetCache", "AudioManager", "LocalizationManager", "OneSignalManager", "AdjustManager",
            "FBAnalyticsManager", "AnalyticsManager", "FBManager", "MediationManager", "IAPManager" };

        // Screens and panels: the game's behaviours with a static instance field of their own type.
        static IEnumerable<Type> SceneTypes()
        {
            return game.GetTypes().Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !SelfMade.Contains(t.Name)
                && t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Any(f => f.FieldType == t && f.Name.ToLower().Contains("instance")))
                .OrderBy(t => t == typeof(GamePlayScreen) ? 1 : 0).ThenBy(t => t.Name);
        }

        static Component Singleton(Type t, Transform parent)
        {
            if (singletons.TryGetValue(t, out var c)) return c;
            var go = new GameObject(t.Name);
            go.transform.SetParent(Canvas.transform, false);
            c = go.AddComponent(t);
            singletons[t] = c;
            Fill(c, 0);
            return c;
        }

        static GameObject Prefab(string name, string component)
        {
            var go = new GameObject(name);
            go.transform.SetParent(prefabRoot, false);
            var type = FindType(component);
            if (type == null) return go;
            var c = go.AddComponent(type);
            if (Extras.TryGetValue(type.Name, out var extra)) AddExtras(go, extra);
            if (type.Assembly == game) Fill(c, 0);
            return go;
        }

        static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            return game.GetType(name) ?? typeof(Object).Assembly.GetType(name) ?? game.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
                ?? typeof(Object).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
        }

        static void AddExtras(GameObject go, string spec)
        {
            var tokens = spec.Split(' ').Where(x => x.Length > 0 && x[0] != '^' && x[0] != '@' && x[0] != '>').ToList();
            foreach (var token in tokens)
            {
                if (token[0] == '+')
                {
                    var p = go.transform;
                    for (int i = 0; i < int.Parse(token.Substring(1)); i++) p = Container(p, go.name + "Child" + i, true);
                    continue;
                }
                var t = FindType(token);
                if (go.GetComponents<Component>().Count(t.IsInstanceOfType) < tokens.Count(x => x == token)) go.AddComponent(t);
            }
            // A CustomizeUI colours the graphic its object holds.
            var css = go.GetComponent<CustomizeUI>();
            if (css != null)
                typeof(CustomizeUI).GetField("componentType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(css,
                    go.GetComponent<Text>() != null ? ComponentType.Text : go.GetComponent<RawImage>() != null ? ComponentType.RawImage
                    : go.GetComponent<SpriteRenderer>() != null ? ComponentType.SpriteRenderer : ComponentType.Image);
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsDefined(typeof(HideInInspector), false);
        }

        /// <summary>Gives each unset serialized reference of c what the scene would hold.</summary>
        static void Fill(Component c, int depth)
        {
            var owner = c.GetType();
            for (var t = owner; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(Serialized))
                {
                    var v = f.GetValue(c);
                    if (v is Object o ? o : v != null && !(v is Array a && a.Length == 0)) continue;
                    string key = owner.Name + "." + f.Name;
                    if (Prefabs.TryGetValue(key, out var comp)) { var pf = Prefab(f.Name, comp); f.SetValue(c, f.FieldType == typeof(GameObject) ? pf : pf.GetComponent(f.FieldType)); continue; }
                    Extras.TryGetValue(key, out var extra);
                    var ft = f.FieldType;
                    if (ft.IsArray)
                    {
                        ArraySizes.TryGetValue(key, out var n);
                        var arr = Array.CreateInstance(ft.GetElementType(), n);
                        var holder = Container(c.transform, f.Name, n > 0 && typeof(Object).IsAssignableFrom(ft.GetElementType()));
                        for (int i = 0; i < n; i++) arr.SetValue(Make(ft.GetElementType(), Inside(c, extra, i) ?? holder, f.Name + i, depth, extra), i);
                        f.SetValue(c, arr);
                        continue;
                    }
                    var place = Inside(c, extra, 0) ?? c.transform;
                    if (extra != null && extra.StartsWith("@"))
                    {
                        var other = owner.GetField(extra.Substring(1)).GetValue(c) as Component;
                        var m = other.GetComponent(ft) ?? other.gameObject.AddComponent(ft);
                        f.SetValue(c, m);
                        continue;
                    }
                    // Each field's object sits in a container of its own, as the code walks to its parent now and then.
                    int levels = extra == null ? 1 : Math.Max(1, extra.Split(' ').Max(x => x.TakeWhile(ch => ch == '^').Count()));
                    bool sceneObject = (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)) && !ft.IsAbstract && !sceneTypes.Contains(ft);
                    for (int l = sceneObject ? levels : 0; l > 0; l--)
                    {
                        place = Container(place, f.Name + "Parent" + l, true);
                        if (extra != null) AddExtras(place.gameObject, string.Join(" ", extra.Split(' ').Where(x => x.TakeWhile(ch => ch == '^').Count() == l).Select(x => x.TrimStart('^'))));
                    }
                    var made = Make(ft, place, f.Name, depth, extra);
                    if (made != null) f.SetValue(c, made);
                }
        }

        // ">field": the object of that field of c (its element i for an array), which this field's object sits in.
        static Transform Inside(Component c, string extra, int i)
        {
            var token = extra?.Split(' ').FirstOrDefault(x => x.StartsWith(">"));
            if (token == null) return null;
            var v = c.GetType().GetField(token.Substring(1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(c);
            if (v is Array a) v = a.GetValue(i);
            return v is GameObject g ? g.transform : ((Component)v).transform;
        }

        static Transform Container(Transform parent, string name, bool make)
        {
            if (!make) return parent;
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        static object Make(Type ft, Transform parent, string name, int depth, string extra)
        {
            if (ft == typeof(Sprite)) return Blank(name);
            if (ft == typeof(Texture2D) || ft == typeof(Texture)) return Blank(name).texture;
            if (ft == typeof(Material)) return new Material((Shader)null);
            if (ft == typeof(AudioClip)) return new AudioClip { name = name };
            if (ft == typeof(string)) return "";
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) return null;
            if (ft == typeof(MonoBehaviour) || ft == typeof(Component) || ft == typeof(Behaviour) || ft.IsAbstract) return null;
            if (sceneTypes.Contains(ft)) return Singleton(ft, parent);
            if (depth > 3) return null;
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            Component comp = null;
            if (ft != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(ft)) comp = go.AddComponent(ft);
            if (extra != null) AddExtras(go, extra);
            if (comp != null && ft.Assembly == game) Fill(comp, depth + 1);
            if (ft == typeof(GameObject)) return go;
            if (typeof(Transform).IsAssignableFrom(ft)) return go.transform;
            return comp;
        }

        static Sprite Blank(string name)
        {
            var tex = new Texture2D(4, 4) { name = name };
            return Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        }
    }
}
