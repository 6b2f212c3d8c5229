using System;
using ddNet.BaseLogic.BaseModel;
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
