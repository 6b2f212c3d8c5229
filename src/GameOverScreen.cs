using System;
using System.Collections.Generic;
using ddNet.Logic.IXS.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end of a match: every player ranked, highest first, with score and gold.
/// </summary>
public class GameOverScreen : zfMonoBehaviourSingleton<GameOverScreen>
{
    [SerializeField] private GameObject panel;
    [SerializeField] private Text title;
    [SerializeField] private Text ranking;

    protected override void Awake()
    {
        base.Awake();
        panel.SetActive(false);
    }

    public void GameOver(List<Guid> rankedPlayerIds)
    {
        var players = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data.Players;
        title.text = players[rankedPlayerIds[0]].Name + " wins!";
        var lines = new List<string>();
        for (int i = 0; i < rankedPlayerIds.Count; i++)
        {
            var player = players[rankedPlayerIds[i]];
            // DisplayEndGame sets the score of a player who dropped out to -1.
            lines.Add((i + 1) + ". " + player.Name + (player.DroppedOut ? "  dropped out" : "  " + player.Score + " points, " + player.Gold + " gold"));
        }
        ranking.text = string.Join("\n", lines);
        panel.SetActive(true);
        SoundManager.Instance.Play("Win");
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    public void ExitClicked()
    {
        Hide();
        MainGameScreenManager.Instance.ToMainMenuClicked();
    }
}
