using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TransitionTests
{
    private static GameObject Find(string path) { return Host.FindByPath(path, true); }

    [Fact]
    public void AQueuePlaysItsGroupsInOrderAndRequestsWaitTheirTurn()
    {
        Scene.Build();
        var manager = zfTransitionQueueManager.Instance;
        var menu = Find("Canvas/SafeArea/Menu");
        var local = Find("Canvas/SafeArea/LocalGame");
        var done = new List<string>();
        manager.Play("MenuToLocal", () => done.Add("MenuToLocal"));
        manager.Play("ToLoadingScreen", () => done.Add("ToLoadingScreen"));
        Host.Run(0.3f);
        Assert.True(menu.transform.localPosition.x < -100);
        Assert.Equal(1920f, local.transform.localPosition.x);
        Assert.Empty(done);
        Host.Run(0.8f);
        Assert.Equal(0f, local.transform.localPosition.x, 1);
        Assert.Equal(new[] { "MenuToLocal" }, done);
        Host.Run(0.6f);
        Assert.Equal(new[] { "MenuToLocal", "ToLoadingScreen" }, done);
        Assert.Equal(1f, Find("Canvas/LoadingScreen").GetComponent<CanvasGroup>().alpha);
        manager.Play("NoSuchQueue", () => done.Add("NoSuchQueue"));
        Assert.Equal("NoSuchQueue", done[2]);
    }

    [Fact]
    public void APanelBecomesClickThroughOnExitAndClickableOnEnter()
    {
        Scene.Build();
        var screen = StartTests.Type("click Canvas/SafeArea/Menu/LocalButton", "wait 1", "screen", "click Canvas/SafeArea/Menu/LocalButton");
        Assert.DoesNotContain("Menu \"Menu\"", screen);
        Assert.Contains("LocalGame \"Local game\"", screen);
        Assert.Contains("nothing clickable", screen);
        var menu = Find("Canvas/SafeArea/Menu").GetComponent<CanvasGroup>();
        Assert.False(menu.blocksRaycasts);
        StartTests.Type("click BackButton", "wait 1");
        Assert.True(menu.blocksRaycasts);
        Assert.Equal(1f, menu.alpha);
        Assert.Equal(0f, Find("Canvas/SafeArea/Menu").transform.localPosition.x, 1);
    }

    [Fact]
    public void ATransformMovesToItsSavedPoseAndShowsOnEnter()
    {
        Scene.Build();
        var board = Find("Board");
        Assert.False(board.activeSelf);
        StartTests.Type("click Menu/LocalButton", "wait 1", "click LocalGame/BoardButton", "wait 1");
        Assert.True(board.activeSelf);
        Assert.Equal(Vector3.zero, board.transform.localPosition);
    }

    [Fact]
    public void TheLayoutFollowsAScreenSizeChangeAndColoursCycle()
    {
        // Only the first tweener in a process runs; each test loads the scene anew.
        typeof(AutoMaterialTweener).GetField("instanceTaken", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
        Scene.Build();
        var canvas = Find("Canvas");
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(2560, 1080);
        StartTests.Type("resize 2560 1080");
        Assert.Equal(2560f / 1080f - 1.777f, canvas.GetComponent<CanvasScaler>().matchWidthOrHeight, 3);
        Assert.Equal(new Vector2(320, 0), ((RectTransform)Find("Canvas/SafeArea").transform).offsetMin);
        Assert.Equal(2560f / 1080f / 2.8f, Find("Canvas/Background").transform.localScale.x, 3);
        var tiles = Object.FindObjectOfType<AutoMaterialTweener>().TargetMaterials[0];
        StartTests.Type("wait 0.9");
        Assert.InRange(tiles.GetColor("_MultColor").r, 0.5f, 0.6f);
        StartTests.Type("wait 1");
        Assert.InRange(tiles.GetColor("_MultColor").r, 0.9f, 1f);
    }

    [Fact]
    public void AQueueMemberWithAnUnknownTransitionDoesNotHangTheQueue()
    {
        Scene.Build();
        var manager = zfTransitionQueueManager.Instance;
        manager.Queues[0].TransitionGroups[0].TransitionGroupMembers[0].TransitionName = "Hide";
        var done = 0;
        manager.Play("MenuToLocal", () => done++);
        manager.Play("ToLoadingScreen", () => done++);
        Host.Run(2f);
        Assert.Equal(2, done);
    }

    [Fact]
    public void FixAllReferencesFindsACanvasGroupTweener()
    {
        Scene.Build();
        var manager = zfTransitionQueueManager.Instance;
        var member = manager.Queues[2].TransitionGroups[0].TransitionGroupMembers[0];
        member.Tweener = null;
        manager.FixAllReferences();
        Assert.Equal(Find("Canvas/LoadingScreen").GetComponent<zfCanvasGroupTweener>(), member.Tweener);
    }
}
