/*
 * Tests of the transition system. zfTransitionQueueManager plays named queues of transition groups
 * one after another and calls each queue's callback when it is done, while the zfTransformTweener
 * and zfCanvasGroupTweener components move objects, fade them and set whether they can be clicked.
 * Time is advanced with Host.Run, and objects are found by scene path through Find. The tests
 * check the queue's order and timing, that a queue never hangs on an unknown name or an
 * interrupted transition, layout scaling after a resize, and the repair of tweener references.
 */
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
        StartTests.ToMenu();
        var manager = zfTransitionQueueManager.Instance;
        var main = Find("Menu/MainMenu");
        var play = Find("Menu/PlayMenu");
        var done = new List<string>();
        // The second Play call waits until the first queue is done and does not run alongside it.
        manager.Play("MenuToPlay", () => done.Add("MenuToPlay"));
        manager.Play("ToLoadingScreen", () => done.Add("ToLoadingScreen"));
        Host.Run(0.3f);
        Assert.True(main.transform.localPosition.x < -100);
        // At 0.3 s the main menu is already sliding left, while the play menu still waits at -1920
        // for its group's turn.
        Assert.Equal(-1920f, play.transform.localPosition.x);
        Host.Run(0.8f);
        Assert.Equal(0f, play.transform.localPosition.x, 1);
        // At 1.1 s the first queue is done and the play menu sits at 0, but the second queue has
        // not finished yet.
        Assert.Equal(new[] { "MenuToPlay" }, done);
        Host.Run(0.6f);
        Assert.Equal(new[] { "MenuToPlay", "ToLoadingScreen" }, done);
        // By 1.7 s the second queue is done too, and the loading screen is fully shown.
        Assert.Equal(1f, Find("Canvas/LoadingScreen").GetComponent<CanvasGroup>().alpha);
        manager.Play("NoSuchQueue", () => done.Add("NoSuchQueue"));
        // An unknown queue name calls its callback at once, with no time run.
        Assert.Equal("NoSuchQueue", done[2]);
    }

    [Fact]
    public void APanelBecomesClickThroughOnExitAndClickableOnEnter()
    {
        StartTests.ToMenu();
        // After leaving the main menu, a click by path on its Play button reports that nothing
        // there is clickable.
        var screen = StartTests.Type("click PlayButton", "wait 1.5", "screen", "click Menu/MainMenu/PlayButton");
        Assert.DoesNotContain("PlayButton \"Play\"", screen);
        Assert.Contains("LocalButton \"Local game\"", screen);
        Assert.Contains("nothing clickable", screen);
        var menu = Find("Menu/MainMenu").GetComponent<CanvasGroup>();
        // An exiting panel stops blocking raycasts, so clicks pass through it.
        Assert.False(menu.blocksRaycasts);
        // Playing EnterMenu makes the panel clickable again and fully opaque.
        zfTransitionQueueManager.Instance.Play("EnterMenu");
        Host.Run(1f);
        Assert.True(menu.blocksRaycasts);
        Assert.Equal(1f, menu.alpha);
    }

    [Fact]
    public void ATransformMovesToItsSavedPoseAndShowsOnEnter()
    {
        StartTests.Load();
        var board = new GameObject("Board");
        // The object is kept inactive while its transitions are added and is then activated, so
        // the tweener starts with both transitions in place.
        board.SetActive(false);
        var tweener = board.AddComponent<zfTransformTweener>();
        // The Enter pose moves the object to (0, 10, 0). The Exit pose sets no position.
        tweener.Transitions.Add(new zfTransformData { TransitionName = "Enter", LocalRotation = Quaternion.identity, LocalPosition = new Vector3(0, 10, 0), LocalScale = Vector3.one });
        tweener.Transitions.Add(new zfTransformData { TransitionName = "Exit", LocalRotation = Quaternion.identity, LocalScale = Vector3.one });
        board.SetActive(true);
        var done = false;
        // The callback runs once the Enter tween is done.
        tweener.StartTransition("Enter", () => done = true);
        Host.Run(1f);
        Assert.True(done);
        Assert.Equal(new Vector3(0, 10, 0), board.transform.localPosition);
        // An Enter started while an Exit still runs leaves the object shown.
        tweener.StartTransition("Exit");
        Host.Run(0.1f);
        tweener.StartTransition("Enter");
        Host.Run(1f);
        Assert.True(board.activeSelf);
    }

    [Fact]
    public void TheLayoutFollowsAScreenSizeChangeAndColoursCycle()
    {
        // Only the first tweener in a process runs; each test loads the scene anew.
        typeof(AutoMaterialTweener).GetField("instanceTaken", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
        // The scene is loaded after the static flag is reset, so this load's tweener is the one
        // that runs.
        StartTests.Load();
        var canvas = Find("Canvas");
        StartTests.Type("resize 2560 1080");
        // At 2560x1080 the match is 2560 / 1080 - 1.777, about 2.370 - 1.777 = 0.593.
        Assert.Equal(2560f / 1080f - 1.777f, canvas.GetComponent<CanvasScaler>().matchWidthOrHeight, 3);
        // The background's x scale is the aspect ratio divided by 2.8: 2.370 / 2.8 is about 0.847.
        Assert.Equal(2560f / 1080f / 2.8f, Find("Canvas/Background").transform.localScale.x, 3);
        // The first target material of the one active tweener, whose colour is read as it cycles.
        var tiles = Object.FindObjectOfType<AutoMaterialTweener>().TargetMaterials[0];
        StartTests.Type("wait 0.9");
        // The scaler matches between width and height by the helper's match, so the canvas is 2277 wide.
        Assert.Equal(178.7f, ((RectTransform)Find("Canvas/SafeArea").transform).offsetMin.x, 1);
        // The material's red value is between 0.5 and 0.6 at 0.9 s and between 0.9 and 1 one
        // second later.
        Assert.InRange(tiles.GetColor("_MultColor").r, 0.5f, 0.6f);
        StartTests.Type("wait 1");
        Assert.InRange(tiles.GetColor("_MultColor").r, 0.9f, 1f);
        // Upright, the match is 0: the canvas keeps the reference width.
        StartTests.Type("resize 1080 1920");
        // After the switch to portrait, polling goes on until the canvas is 1920 wide.
        PlatformTests.Until(() => Mathf.Abs(((RectTransform)canvas.transform).sizeDelta.x - 1920f) < 0.1f);
    }

    [Fact]
    public void AQueueMemberWithAnUnknownTransitionDoesNotHangTheQueue()
    {
        StartTests.ToMenu();
        var manager = zfTransitionQueueManager.Instance;
        // The first member of the first group is given the transition name "Hide", a name used
        // only here.
        manager.Queues.Find(q => q.Name == "MenuToPlay").TransitionGroups[0].TransitionGroupMembers[0].TransitionName = "Hide";
        var done = 0;
        manager.Play("MenuToPlay", () => done++);
        manager.Play("ToLoadingScreen", () => done++);
        Host.Run(2f);
        // Both callbacks must run within two seconds. The second can only run if the first queue
        // finished despite the unknown name.
        Assert.Equal(2, done);
    }

    [Fact]
    public void ContinueTappedWhileTheLobbySlidesInDoesNotHangTheQueue()
    {
        MenuTests.ToLobby();
        // A local game against an Easy AI is played and left, and then a new local game is opened.
        // Continue is tapped 0.7 s after LocalClicked, while the lobby is still sliding in.
        StartTests.Type("drag \"Easy AI\" Seat2", "wait 1", "click ScoringSelectionController.Continue", "wait 1", "click MenuManager.StartGameClicked", "wait 10",
            "click MenuButton", "wait 0.3", "click ToMainMenuButton", "wait 3", "click MenuManager.PlayClicked", "wait 1.5",
            "click IXSNewGameManager.LocalClicked", "wait 0.7", "click ScoringSelectionController.Continue");
        var done = false;
        // If the earlier taps had left the queue stuck, this callback would never run.
        zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () => done = true);
        Host.Run(2f);
        Assert.True(done);
    }

    [Fact]
    public void FixAllReferencesFindsACanvasGroupTweener()
    {
        StartTests.Load();
        var manager = zfTransitionQueueManager.Instance;
        var member = manager.Queues.Find(q => q.Name == "ToLoadingScreen").TransitionGroups[0].TransitionGroupMembers[0];
        // The reference is cleared so that only FixAllReferences can set it again.
        member.Tweener = null;
        manager.FixAllReferences();
        // FixAllReferences finds the zfCanvasGroupTweener on the loading screen and assigns it
        // back to the member.
        Assert.Equal(Find("Canvas/LoadingScreen").GetComponent<zfCanvasGroupTweener>(), member.Tweener);
    }
}
