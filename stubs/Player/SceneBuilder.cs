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
            { "GameSceneView.imgCharacter", 10 }, { "PopupScreen.btnYesOkay", 2 }, { "DisplayChapter.imgChapters", 1 },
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
        };

        // The prefabs the Spawner keeps a cache of, with their component.
        static readonly string[][] Spawned =
        {
            new[] { "SeasonData", "DisplaySeason" }, new[] { "Chapter", "DisplayChapter" }, new[] { "InApp", "DisplayInApp" },
            new[] { "Lang1", "DisplayLanguage" }, new[] { "FAQ", "DisplayFAQQuestion" }, new[] { "OurGame", "DisplayOurGame" },
            new[] { "Picture", "DisplayPicture" }, new[] { "InGameAvatarElement", "" }, new[] { "InGameAvatarElement2", "" },
        };

        static Assembly game;
        static Transform prefabRoot;
        static readonly Dictionary<Type, Component> singletons = new Dictionary<Type, Component>();

        public static GameObject Canvas { get; private set; }

        /// <summary>Builds the scene afresh; the game keeps its files in dataDir and talks to the server at apiUrl.</summary>
        public static void Build(string dataDir, string apiUrl)
        {
            Loop.Reset();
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
            foreach (var t in SceneTypes()) Singleton(t, Canvas.transform);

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

            // Scene load: every object wakes, then the screens hide until the game shows them.
            Canvas.SetActive(true);
            foreach (var c in singletons.Values.ToArray())
                if (c.transform.parent == Canvas.transform && HasMethod(c, "EnableDisableObject")) c.gameObject.SetActive(false);
            spawnerGo.SetActive(true);
            loaderGo.SetActive(true);
        }

        static bool HasMethod(Component c, string name) { return c.GetType().GetMethod(name) != null; }

        // Screens and panels: the game's behaviours with a static instance field of their own type.
        static IEnumerable<Type> SceneTypes()
        {
            return game.GetTypes().Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(GameManager)
                && t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Any(f => f.FieldType == t && f.Name.ToLower().Contains("instance"))
                && t.GetProperty("SharedInstance", BindingFlags.Static | BindingFlags.Public) == null)
                .OrderBy(t => t == typeof(GamePlayScreen) ? 0 : 1).ThenBy(t => t.Name);
        }

        static Component Singleton(Type t, Transform parent)
        {
            if (singletons.TryGetValue(t, out var c)) return c;
            var go = new GameObject(t.Name);
            go.transform.SetParent(parent, false);
            c = go.AddComponent(t);
            singletons[t] = c;
            Fill(c, 0);
            return c;
        }

        static GameObject Prefab(string name, string component)
        {
            var go = new GameObject(name);
            go.transform.SetParent(prefabRoot, false);
            var type = string.IsNullOrEmpty(component) ? null : game.GetType(component) ?? typeof(Object).Assembly.GetType(component);
            if (type != null) Fill(go.AddComponent(type), 0);
            return go;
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
                    if (Prefabs.TryGetValue(key, out var comp)) { f.SetValue(c, Prefab(f.Name, comp)); continue; }
                    var ft = f.FieldType;
                    if (ft.IsArray)
                    {
                        ArraySizes.TryGetValue(key, out var n);
                        var arr = Array.CreateInstance(ft.GetElementType(), n);
                        for (int i = 0; i < n; i++) arr.SetValue(Make(ft.GetElementType(), c.transform, f.Name + i, depth), i);
                        f.SetValue(c, arr);
                    }
                    else { var m = Make(ft, c.transform, f.Name, depth); if (m != null) f.SetValue(c, m); }
                }
        }

        static object Make(Type ft, Transform parent, string name, int depth)
        {
            if (ft == typeof(Sprite)) return Blank(name);
            if (ft == typeof(Texture2D) || ft == typeof(Texture)) return Blank(name).texture;
            if (ft == typeof(Material)) return new Material((Shader)null);
            if (ft == typeof(AudioClip)) return new AudioClip { name = name };
            if (ft == typeof(string)) return "";
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) return null;
            if (ft == typeof(MonoBehaviour) || ft == typeof(Component) || ft == typeof(Behaviour) || ft.IsAbstract) return null;
            if (ft.Assembly == game && SceneTypes().Contains(ft)) return Singleton(ft, parent);
            if (depth > 3) return null;
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            if (ft == typeof(GameObject)) return go;
            if (typeof(Transform).IsAssignableFrom(ft)) return go.transform;
            var comp = go.AddComponent(ft);
            if (ft.Assembly == game) Fill(comp, depth + 1);
            return comp;
        }

        static Sprite Blank(string name)
        {
            var tex = new Texture2D(4, 4) { name = name };
            return Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        }
    }
}
