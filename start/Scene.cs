// The scene, as the engine would load it: the game's singletons, one GameObject each named after its
// class, the canvas with the intro, the menu, the lobby, the profile and the match screen, and the
// saved transitions, queues, prefabs and button wiring that the scene file would hold.
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.Shared;
using Assets.__ddNetVNext.Identity.IdentityManager;
using Assets._DDNetSharedScripts.Amplitude;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Builds the whole scene in code. Build resets the host and creates each manager singleton on
    /// its own inactive root. It then assembles the canvas screens through the Build helpers and
    /// wires the transition queues, then activates every root and runs one frame. Root collects
    /// those roots in toActivate, which BuildReplay also searches by name. StartServer runs once,
    /// when the class is first used, and points HTTP and SignalR at the in-process server, whose
    /// clock also advances with the frames. Set writes serialized fields by reflection, as a loaded
    /// scene would have them.
    /// </summary>
    private static readonly List<GameObject> toActivate = new List<GameObject>();

    /// <summary>The servers' stand-in, started once; every HTTP request and hub call goes to it.</summary>
    public static readonly Server.GameServer Server = StartServer();
    private static Camera camera;

    /// <summary>Empties the engine and loads the scene; its objects wake up as they are activated.</summary>
    public static void Build()
    {
        Host.Reset();
        Host.SceneLoader = Build;
        PlayerPrefs.Reload();
        // Without this, a second Build would also activate the previous build's roots at the end.
        toActivate.Clear();
        new GameObject("EventSystem", typeof(EventSystem));
        camera = Root("Camera").AddComponent<Camera>();
        foreach (var type in new[] { typeof(ServerTimeHolder), typeof(SteamStatsAndAchievements), typeof(SoundManager), typeof(ParameterHolder), typeof(MenuBackroundSingleton), typeof(GameHolder), typeof(DataHolder), typeof(MessageManager), typeof(LPManager),
            typeof(ddNetIdentityManagervNext), typeof(SRManager), typeof(SRCoreManager), typeof(WebServiceHelper), typeof(AccountInformationHolder), typeof(AchievementsManager), typeof(AmplitudeManager), typeof(GoToNextGameManager),
            typeof(IXSOnlinePlayManager), typeof(ProfileRepo), typeof(ProfilePicsRepo), typeof(ChatThreadsManager), typeof(ReplayManager) })
        {
            var component = Root(type.Name).AddComponent(type);
            // Every web request the parameters drive is pointed at the in-process server's base
            // URL.
            if (component is ParameterHolder parameters)
            {
                parameters.IsddNetVNext = false;
                parameters.BaseUrl = Server.BaseUrl;
            }
        }

        var canvas = Root("Canvas");
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
        var manager = canvas.AddComponent<zfTransitionQueueManager>();
        var safeArea = Child(canvas, "SafeArea");
        Set(canvas.AddComponent<WideScreenHelper>(), "scaleHelperContainer", safeArea.transform);
        Child(canvas, "Background").AddComponent<FullScreenUI>();
        Child(canvas, "BoardLayer").AddComponent<FullScreenUILayer>();

        // The match and loading tweeners are built first because BuildMenu takes them as
        // arguments.
        var match = BuildMatch(safeArea);
        var loading = Fade(Child(canvas, "LoadingScreen", "Loading"), false);
        BuildMenu(safeArea, manager, match, loading);
        Child(canvas, "MovementLayer").AddComponent<MovementLayerManager>();
        BuildDialogs(canvas);
        BuildPlatform(canvas);
        BuildTutorial(safeArea, manager);
        BuildOnline(canvas, safeArea, manager);
        BuildProfile(canvas, safeArea, manager);
        var endGame = BuildEndGameScreen(canvas);
        BuildReplay(safeArea);
        BuildIntro(canvas);

        // Each Group pairs a tweener with a transition name. Here the loading screen's Enter and
        // the end-game screen's Exit play together in one group.
        manager.Queues.Add(Queue("ToLoadingScreen", Group("LoadingIn", loading, "Enter", endGame, "Exit")));
        // The two groups are listed in order: loading out, then match in.
        manager.Queues.Add(Queue("PlayStart", Group("LoadingOut", loading, "Exit"), Group("MatchIn", match, "Enter")));

        var materials = Root("Materials");
        var colours = materials.AddComponent<AutoMaterialTweener>();
        // Each MultColors and AddColors entry lines up by index. Entry 0 is white with nothing
        // added; entry 1 is gray plus a small red and green offset.
        colours.TargetMaterials = new[] { new Material { name = "Tiles" } };
        colours.MultColors = new[] { Color.white, Color.gray };
        colours.AddColors = new[] { new Color(0, 0, 0, 0), new Color(0.1f, 0.1f, 0, 0) };

        // Roots are activated only after the whole hierarchy exists, so Awake runs once everything
        // is wired. A singleton's Awake therefore registers an instance whose references are
        // already set.
        foreach (var g in toActivate)
            g.SetActive(true);
        // One frame lets the freshly activated components take their first update.
        Host.RunFrame();
    }

    private static Server.GameServer StartServer()
    {
        var server = new Server.GameServer();
        server.Start();
        BestHTTP.HTTPManager.RedirectBase = server.BaseUrl;
        BestHTTP.SignalR.Connection.Server = server;
        // The server's clock runs with the frames as well, so waiting for an AI opponent takes game time.
        var ahead = 0.0;
        server.Clock = () => DateTime.UtcNow.AddSeconds(ahead);
        Host.FrameUpdate += () =>
        {
            // ahead sums frame time on top of real time. For example, ten frames of 0.5 s unscaled
            // delta put the server clock 5 s ahead of UtcNow, and Tick then runs with that clock.
            ahead += Time.unscaledDeltaTime;
            server.Tick();
        };
        return server;
    }

    /// <summary>A root object, inactive until the whole scene is built, as a scene loads.</summary>
    private static GameObject Root(string name)
    {
        var g = new GameObject(name);
        // Inactive roots keep Awake from running on a half-built scene; Build activates them all
        // at its end.
        g.SetActive(false);
        toActivate.Add(g);
        return g;
    }

    private static GameObject Child(GameObject parent, string name, string text = null)
    {
        var g = new GameObject(name);
        // With worldPositionStays false, the child keeps its local coordinates under the parent
        // instead of being moved to hold a world position.
        g.transform.SetParent(parent.transform, false);
        if (text != null)
            g.AddComponent<Text>().text = text;
        return g;
    }

    private static T Child<T>(GameObject parent, string name, string text = null) where T : Component
    {
        return Child(parent, name, text).AddComponent<T>();
    }

    private static Button Button(GameObject parent, string name, string label, Action onClick)
    {
        var button = Child<Button>(parent, name, label);
        // The listener is created from onClick's Target and Method, so the button calls that same
        // method. For a multicast delegate, Method names only the last method.
        button.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), onClick.Target, onClick.Method));
        return button;
    }

    /// <summary>A panel that slides between a shown and a hidden pose, starting in the given one.</summary>
    private static zfUGUITweener Slide(GameObject panel, bool shown, float hiddenX = -1920f)
    {
        var tweener = panel.AddComponent<zfUGUITweener>();
        var rect = (RectTransform)panel.transform;
        // The default hiddenX of -1920 equals the canvas width, so a hidden panel sits a full
        // screen to the left.
        rect.localPosition = shown ? Vector3.zero : new Vector3(hiddenX, 0, 0);
        tweener.Transitions.Add(Pose("Enter", rect, Vector3.zero));
        tweener.Transitions.Add(Pose("Exit", rect, new Vector3(hiddenX, 0, 0)));
        // The recorded current transition must match the pose just set, so the first opposite
        // transition actually moves the panel.
        Set(tweener, "currentTransition", shown ? "Enter" : "Exit");
        return tweener;
    }

    private static zfRectTransformTransitionHolder Pose(string name, RectTransform rect, Vector3 position)
    {
        var pose = new zfRectTransformTransitionHolder { TransitionName = name, EaseType = GoEaseType.QuadInOut };
        // SaveData copies the rect's other values; only the two positions are then replaced by the
        // pose's target.
        pose.SaveData(rect);
        pose.LocalPosition = position;
        pose.AnchoredPosition = new Vector2(position.x, position.y);
        return pose;
    }

    /// <summary>A panel that fades in and out.</summary>
    private static zfCanvasGroupTweener Fade(GameObject panel, bool shown)
    {
        var tweener = panel.AddComponent<zfCanvasGroupTweener>();
        var group = panel.GetComponent<CanvasGroup>();
        group.alpha = shown ? 1f : 0f;
        tweener.Transitions.Add(new zfCanvasGroupData { TransitionName = "Enter", Alpha = 1f });
        tweener.Transitions.Add(new zfCanvasGroupData { TransitionName = "Exit", Alpha = 0f });
        Set(tweener, "currentTransition", shown ? "Enter" : "Exit");
        return tweener;
    }

    private static zfTransitionQueue Queue(string name, params zfTransitionGroup[] groups)
    {
        return new zfTransitionQueue { Name = name, TransitionGroups = new List<zfTransitionGroup>(groups) };
    }

    /// <summary>A group of members played together, given as tweener, transition name pairs.</summary>
    private static zfTransitionGroup Group(string name, params object[] members)
    {
        var group = new zfTransitionGroup { Name = name };
        // members alternate tweener, name. For example, Group("MatchIn", match, "Enter") yields
        // one member. An odd count throws on members[i + 1], and a wrong type throws on the cast.
        for (int i = 0; i < members.Length; i += 2)
        {
            var tweener = (ITweener)members[i];
            group.TransitionGroupMembers.Add(new zfTransitionGroupMember { Tweener = tweener, TransitionName = (string)members[i + 1], ObjectName = tweener.gameObject.name });
        }
        return group;
    }

    /// <summary>Sets a serialized field, public or private, as the scene file does.</summary>
    private static void Set(object target, string field, object value)
    {
        // DeclaredOnly with a walk up BaseType is needed because GetField on a derived type does
        // not return a base class's private field. The declaration nearest the runtime type wins,
        // and if none is found a MissingFieldException names the type and field.
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
