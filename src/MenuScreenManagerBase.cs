using System;
using System.Linq;
using Assets.Scripts.AIBehaveRuntime;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.MatchMaking;
using UnityEngine;
using UnityEngine.UI;
using _DDNetLibs;

/// <summary>
/// The main menu: it is shown when the intro or a game is left, and opens the menu panels through
/// the transition queues "EnterMenu", "MenuToPlay" and "MenuToRunning".
/// </summary>
public abstract class MenuScreenManagerBase<TGame, TPlayer, TStats> : zfMonoBehaviourSingleton<MenuScreenManagerBase<TGame, TPlayer, TStats>>
{
    public GameObject MenuMask;
    public Image[] SideBarsImages = new Image[0];
    public bool AutoMatchMake;

    /// <summary>
    /// The menu is back and takes input again; on a normal start the main menu enters, otherwise
    /// the caller opens the panel it wants.
    /// </summary>
    public void FullyLoaded(bool normalStart)
    {
        gameObject.SetActive(true);
        MenuMask.SetActive(false);
        AdditionalSetup();
        if (normalStart)
            zfTransitionQueueManager.Instance.Play("EnterMenu");
    }

    public void PlayClicked()
    {
        SoundManager.Instance.Play("Click");
        zfTransitionQueueManager.Instance.Play("MenuToPlay");
    }

    public void RunningClicked()
    {
        SoundManager.Instance.Play("Click");
        zfTransitionQueueManager.Instance.Play("MenuToRunning");
    }

    /// <summary>
    /// Leaves the menu for the loading screen to show the given game.
    /// </summary>
    public void ReloadGame(TGame game)
    {
        MenuMask.SetActive(true);
        zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () =>
        {
            gameObject.SetActive(false);
            MessageManager.Instance.DisplayReloadGame(((IBaseGameBase)game).Id);
        });
    }

    /// <summary>
    /// The lobby's start button: the players in the seats, in seat order (shuffled when the
    /// shuffle toggle is on; an empty seat is skipped), start a new local game with the AI levels
    /// of their cards. Fewer than two players start nothing.
    /// </summary>
    public void StartGameClicked()
    {
        var seated = NewGameManager._.Players.Where(p => p != null).ToList();
        if (seated.Count < 2)
        {
            Db.LogWarning("A game needs at least two players");
            return;
        }
        if (NewGameManager._.SuffleToggle.isOn)
            seated = seated.OrderBy(p => UnityEngine.Random.value).ToList();
        var players = seated.Select(p => new PlayerIdNamePic { Id = Guid.NewGuid(), Name = p.Name }).ToList();
        var ai = players.Where((p, i) => seated[i].AI).Select(p => p.Id).ToArray();
        var local = players.Where((p, i) => !seated[i].AI).Select(p => p.Id).ToArray();
        AIHolder.Instance.SelectedAIIndex = seated.Select(p => p.AIId).ToArray();
        var data = CreateAdditionalGameData(false);
        LocalOrCustomGameStartedAnalytics(data, GameType.Local);
        SoundManager.Instance.Play("Click");
        zfMonoBehaviourSingleton<MessageManager>.Instance.DisplayStartGame(true, GameType.Local, ai, players, local, Guid.NewGuid(), 0, data);
    }

    /// <summary>
    /// Opens the local game saved last, where it was left.
    /// </summary>
    public void ContinueLocalGameClicked()
    {
        var saved = UnifiedIO.Directory.GetFiles("/games").FirstOrDefault();
        if (saved == null)
            return;
        SoundManager.Instance.Play("Click");
        zfMonoBehaviourSingleton<MessageManager>.Instance.AddLocalGameForDebugging(Assets._DDNetLibs.Net.JsonHelper.Deserialize<ddNet.Logic.IXS.Model.Game>(UnifiedIO.File.ReadText(saved)));
    }

    public void UpdateGame(Guid gameId)
    {
        Db.Log("MenuScreenManagerBase::UpdateGame " + gameId);
    }

    protected virtual void AdditionalSetup()
    {
    }

    protected virtual IAdditionalGameData CreateAdditionalGameData(bool stripped)
    {
        return null;
    }

    protected virtual void LocalOrCustomGameStartedAnalytics(IAdditionalGameData addData, GameType gameType)
    {
    }
}
