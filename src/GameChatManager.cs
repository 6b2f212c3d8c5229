using System;
using UnityEngine;
using UnityEngine.UI;
using ddNet.BaseLogic.ddNetMessaging.Signals.Chat;

/// <summary>
/// The chat of an online match: the messages so far, and a badge that flags a new message while
/// the chat panel is closed.
/// </summary>
public class GameChatManager : zfMonoBehaviourSingleton<GameChatManager>
{
    [SerializeField] private Text messages;
    [SerializeField] private GameObject newMessageBadge;
    [SerializeField] private InputField input;

    private string ownName;
    private Guid gameId;
    private int ownIndex;
    private Guid ownId;

    public bool Shown { get; set; }

    /// <summary>
    /// Who this client writes as, kept for sending messages.
    /// </summary>
    public void Setup(string playerName, Guid gameId, int playerIndex, bool active, Guid playerId)
    {
        ownName = playerName;
        this.gameId = gameId;
        ownIndex = playerIndex;
        ownId = playerId;
    }

    public void Clear()
    {
        messages.text = "";
        HideAnims();
    }

    /// <summary>
    /// Adds a line; a new message (not one loaded from the history) flags the closed chat.
    /// </summary>
    public void AddChat(string message, int playerIndex, string senderName, bool isNew)
    {
        messages.text += (messages.text.Length > 0 ? "\n" : "") + senderName + ": " + message;
        if (isNew && !Shown)
            newMessageBadge.SetActive(true);
    }

    /// <summary>
    /// Sends the typed line to the game's chat on the server and adds it here.
    /// </summary>
    public void SendClicked()
    {
        if (string.IsNullOrEmpty(input.text))
            return;
        var text = input.text;
        input.text = "";
        MessageManager.GameHub.ChatInGame(new ChatInGameSignal { GameId = gameId, Message = text });
        AddChat(text, ownIndex, ownName, false);
    }

    public void HideAnims()
    {
        newMessageBadge.SetActive(false);
    }
}
