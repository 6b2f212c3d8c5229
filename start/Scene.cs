// The scene, as the engine would load it: the game's singletons, one GameObject each named after its
// class, the canvas with its panels and the saved transitions, queues and button wiring that the
// scene file would hold.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>Empties the engine and loads the scene; its objects wake up as they are activated.</summary>
    public static void Build()
    {
        Host.Reset();
        PlayerPrefs.Reload();
        new GameObject("EventSystem", typeof(EventSystem));
        Singleton<ServerTimeHolder>();
        Singleton<SteamStatsAndAchievements>();

        var canvas = new GameObject("Canvas");
        canvas.SetActive(false);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
        var manager = canvas.AddComponent<zfTransitionQueueManager>();
        var safeArea = Child(canvas, "SafeArea");
        canvas.AddComponent<WideScreenHelper>();
        Set(canvas.GetComponent<WideScreenHelper>(), "scaleHelperContainer", safeArea.transform);

        var menu = Child(safeArea, "Menu", "Menu");
        var menuTweener = Slide(menu, new Vector3(0, 0, 0), new Vector3(-1920, 0, 0), "Enter");
        var local = Child(safeArea, "LocalGame", "Local game");
        var localTweener = Slide(local, new Vector3(0, 0, 0), new Vector3(1920, 0, 0), "Exit");
        var loading = Child(canvas, "LoadingScreen", "Loading");
        var loadingTweener = loading.AddComponent<zfCanvasGroupTweener>();
        loading.GetComponent<CanvasGroup>().alpha = 0f;
        loadingTweener.Transitions.Add(new zfCanvasGroupData { TransitionName = "Enter", Alpha = 1f });
        loadingTweener.Transitions.Add(new zfCanvasGroupData { TransitionName = "Exit", Alpha = 0f });
        Child(canvas, "Background").AddComponent<FullScreenUI>();
        Child(canvas, "BoardLayer").AddComponent<FullScreenUILayer>();

        manager.Queues.Add(Queue("MenuToLocal", Group("MenuOut", menuTweener, "Exit"), Group("LocalIn", localTweener, "Enter")));
        manager.Queues.Add(Queue("LocalToMenu", Group("LocalOut", localTweener, "Exit"), Group("MenuIn", menuTweener, "Enter")));
        manager.Queues.Add(Queue("ToLoadingScreen", Group("LoadingIn", loadingTweener, "Enter")));
        Button(menu, "LocalButton", "Local game", () => manager.Play("MenuToLocal"));
        Button(local, "BackButton", "Back", () => manager.Play("LocalToMenu"));
        Button(local, "StartButton", "Start", () => manager.Play("ToLoadingScreen"));

        var board = new GameObject("Board");
        board.SetActive(false);
        var boardTweener = board.AddComponent<zfTransformTweener>();
        boardTweener.Transitions.Add(new zfTransformData { TransitionName = "Enter", LocalRotation = Quaternion.identity, LocalPosition = Vector3.zero, LocalScale = Vector3.one });
        boardTweener.Transitions.Add(new zfTransformData { TransitionName = "Exit", LocalRotation = Quaternion.identity, LocalPosition = new Vector3(0, -10, 0), LocalScale = Vector3.one });
        Set(boardTweener, "currentTransition", "Exit");
        Button(local, "BoardButton", "Board", () => boardTweener.StartTransition("Enter"));

        var materials = new GameObject("Materials");
        materials.SetActive(false);
        var colours = materials.AddComponent<AutoMaterialTweener>();
        colours.TargetMaterials = new[] { new Material { name = "Tiles" } };
        colours.MultColors = new[] { Color.white, Color.gray };
        colours.AddColors = new[] { new Color(0, 0, 0, 0), new Color(0.1f, 0.1f, 0, 0) };

        canvas.SetActive(true);
        board.SetActive(true);
        materials.SetActive(true);
        Host.RunFrame();
    }

    private static T Singleton<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    private static GameObject Child(GameObject parent, string name, string text = null)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent.transform, false);
        if (text != null)
            g.AddComponent<Text>().text = text;
        return g;
    }

    private static void Button(GameObject parent, string name, string label, Action onClick)
    {
        var g = Child(parent, name, label);
        g.AddComponent<Button>().onClick.AddListener(() => onClick());
    }

    /// <summary>A panel that slides between a shown and a hidden pose, starting in the given one.</summary>
    private static zfUGUITweener Slide(GameObject panel, Vector3 shown, Vector3 hidden, string start)
    {
        var tweener = panel.AddComponent<zfUGUITweener>();
        var rect = (RectTransform)panel.transform;
        rect.localPosition = start == "Enter" ? shown : hidden;
        tweener.Transitions.Add(Pose("Enter", rect, shown));
        tweener.Transitions.Add(Pose("Exit", rect, hidden));
        Set(tweener, "currentTransition", start);
        return tweener;
    }

    private static zfRectTransformTransitionHolder Pose(string name, RectTransform rect, Vector3 position)
    {
        var pose = new zfRectTransformTransitionHolder { TransitionName = name, EaseType = GoEaseType.QuadInOut };
        pose.SaveData(rect);
        pose.LocalPosition = position;
        pose.AnchoredPosition = new Vector2(position.x, position.y);
        return pose;
    }

    private static zfTransitionQueue Queue(string name, params zfTransitionGroup[] groups)
    {
        return new zfTransitionQueue { Name = name, TransitionGroups = new List<zfTransitionGroup>(groups) };
    }

    private static zfTransitionGroup Group(string name, ITweener tweener, string transition)
    {
        var group = new zfTransitionGroup { Name = name };
        group.TransitionGroupMembers.Add(new zfTransitionGroupMember { Tweener = tweener, TransitionName = transition, ObjectName = tweener.gameObject.name });
        return group;
    }

    /// <summary>Sets a serialized private field, as the scene file does.</summary>
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
    }
}
