/*
 * Fills one row of a running-games list, either from a live game or from a pending two-player
 * invitation. The game overload of Init sets which buttons, labels and status text show, based on
 * game type and whether the game has ended. It then calls UpdateTime for non-tutorial games and
 * binds up to five player slots and the round counter. UpdateTime finds the player whose due time
 * comes first and shows either a countdown or an out-of-time state; in the out-of-time case it
 * clears updatetime and may swap surrender for victory. The invitation overload shows accept and
 * reject, hides the timing controls and loads the creator's picture asynchronously.
 */
using System;
using Assets.__ddNetVNext.Identity.IdentityManager;
using ddNet.BaseLogic.ddNetMessaging;
using ddNet.Logic.IXS.Model;
using I2.Loc;
using UnityEngine;

public class IXSRunningGame : RunningGameBase<Game, Player, Statistics>
{
    /// <summary>
    /// Player slot views, filled by index. Both Init overloads read indexes 0 to 4, so the array
    /// needs at least five entries.
    /// </summary>
    [SerializeField]
    RunningGamePlayer[] runningGamePlayers;
    public IXSRunningGame() { }

    /// <summary>
    /// Starts from a default layout with surrender, type and turn visible; the game-type branches
    /// below then hide or override parts of it. The infocus flag only toggles the Focus object.
    /// </summary>
    public override void Init(Game gameparam, bool infocus)
    {
        SetVisibilityAdditionalElements(true);
        updatetime = true;
        AcceptButton.gameObject.SetActive(false);
        RejectButton.gameObject.SetActive(false);
        SurrenderButton.gameObject.SetActive(true);
        VictoryButton.gameObject.SetActive(false);
        Gametype.gameObject.SetActive(true);
        Turn.gameObject.SetActive(true);
        Focus.SetActive(infocus);
        game = gameparam;

        // The game type's name is used as the localization term, so each type value needs a
        // matching term.
        Gametype.text = ScriptLocalization.Get(gameparam.MetaGameInfos.GameType.ToString());
        // A challenge shows only a fixed waiting message: timer, surrender, victory, type and turn
        // are all hidden, overriding the defaults set above.
        if (game.MetaGameInfos.GameType == ddNet.BaseLogic.BaseModel.GameType.Challenge)
        {
            TimeLeft.gameObject.SetActive(false);
            ActionPending.gameObject.SetActive(true);
            ActionPending.color = Color.cyan;
            ActionPending.text = ScriptLocalization.Get("Waiting for game to end");
            VictoryButton.gameObject.SetActive(false);
            SurrenderButton.gameObject.SetActive(false);
            Gametype.gameObject.SetActive(false);
            Turn.gameObject.SetActive(false);
        }
        else if (game.MetaGameInfos.GameType != ddNet.BaseLogic.BaseModel.GameType.Tutorial)
        {
            // For other non-tutorial games, the status text depends on whether the game has ended
            // and, if not, on whether the local identity is in the awaiting-input list.
            if (!game.MetaGameInfos.GameEnded)
            {
                TimeLeft.gameObject.SetActive(true);
                ActionPending.gameObject.SetActive(true);
                var waitingforaction = game.AwaitingInputFromPlayers.Contains(ddNetIdentityManagervNext.Instance.ddNetId); ;
                if (waitingforaction)
                {
                    ActionPending.text = ScriptLocalization.Get("Waiting for Action");
                    ActionPending.color = Color.green;
                }
                else
                {
                    ActionPending.text = ScriptLocalization.Get("Waiting for Opponent");
                    ActionPending.color = Color.white;
                }
            }
            else
            {
                TimeLeft.gameObject.SetActive(false);
                ActionPending.gameObject.SetActive(true);
                ActionPending.color = Color.cyan;
                ActionPending.text = ScriptLocalization.Get("Game Ended");
            }
        }
        else
        {
            // Tutorials show neither timer nor status.
            TimeLeft.gameObject.SetActive(false);
            ActionPending.gameObject.SetActive(false);
        }

        

        // Challenges still go through UpdateTime, which never shows surrender and never shows
        // victory for them, so their buttons stay hidden.
        if (game.MetaGameInfos.GameType != ddNet.BaseLogic.BaseModel.GameType.Tutorial)
        {
            UpdateTime();
        }

        // Slots are filled in PlayerGuidsSorted order, so slot i shows the player whose Guid is at
        // position i. Slots beyond the player count are hidden, and players past the fifth get no
        // slot.
        for (var i = 0; i < 5; i++)
        {
            if (game.Players.Count > i)
            {
                runningGamePlayers[i].gameObject.SetActive(true);
                runningGamePlayers[i].SetData(game.Players[game.PlayerGuidsSorted[i]], game);
            }
            else
            {
                runningGamePlayers[i].gameObject.SetActive(false);
            }
        }

        // CurrentRoundIndex is zero-based here, so index 2 of 10 rounds reads "3 / 10".
        Turn.text = (game.CurrentRoundIndex + 1) + " / " + game.Rounds.Count;
    }

    public override void UpdateTime()
    {
        // An ended game needs no countdown, so both end-of-game buttons are hidden and the timer
        // text is left unchanged.
        if(game.MetaGameInfos.GameEnded)
		{
            SurrenderButton.gameObject.SetActive(false);
            VictoryButton.gameObject.SetActive(false);
            return;
		}
        
        
        // Picks the earliest due time across all players, seeded with the first sorted player. The
        // strict comparison keeps the earlier player on a tie: for due times 12:00, 11:00 and
        // 11:00, the second player is chosen.
        DateTime ttofirstreach = game.MetaGameInfos.PlayerDueTimes[game.PlayerGuidsSorted[0]];
        Guid neededaction = game.PlayerGuidsSorted[0];
        for (int i = 1; i < game.PlayerGuidsSorted.Count; i++)
        {
            if (game.MetaGameInfos.PlayerDueTimes[game.PlayerGuidsSorted[i]] < ttofirstreach)
            {
                ttofirstreach = game.MetaGameInfos.PlayerDueTimes[game.PlayerGuidsSorted[i]];
                neededaction = game.PlayerGuidsSorted[i];
            }
        }
        // Remaining time is the due time converted to UTC minus the server clock, in ticks, so a
        // due time in the past gives a negative span.
        var timeComponents = new TimeSpan(ttofirstreach.ToUniversalTime().Ticks - ServerTimeHolder.Instance.Time.Ticks);
        // Once the deadline has passed, updatetime is cleared to stop further refreshes. The
        // victory button replaces surrender only when the overdue player is someone else, and
        // never on a challenge row, which shows only its waiting message.
        if (timeComponents.TotalMilliseconds<0)
		{
            TimeLeft.color = Color.red;
            updatetime = false;
            TimeLeft.text = ScriptLocalization.Get("Out of Time");
            if (neededaction != ddNetIdentityManagervNext.Instance.ddNetId && game.MetaGameInfos.GameType != ddNet.BaseLogic.BaseModel.GameType.Challenge)
            {
                SurrenderButton.gameObject.SetActive(false);
                VictoryButton.gameObject.SetActive(true);
            }

        }
        else
		{
            TimeLeft.color = Color.white;
            // Hours come from TotalHours truncated to int, so spans longer than a day keep
            // counting up: 1 day 2 h 5 min 3 s shows as 26:05:03.
            TimeLeft.text = ScriptLocalization.Get("Time Left") +" "+ ((int)timeComponents.TotalHours).ToString("00")+":"+timeComponents.Minutes.ToString("00")+":"+timeComponents.Seconds.ToString("00");
        }
	}

	/// <summary>
	/// Builds an invitation row: only the notification is stored, not a game, and accept and reject
	/// are the only actions shown.
	/// </summary>
	public override void Init(NotifyCustomTwoPlayerGameCreated invitenotification)
	{
        AcceptButton.gameObject.SetActive(true);
        RejectButton.gameObject.SetActive(true);
        VictoryButton.gameObject.SetActive(false);
        SurrenderButton.gameObject.SetActive(false);
        notification = invitenotification;
        // The type label always uses the ddNetVsIXS term, whatever the notification holds.
        Gametype.text = LocalizationManager.GetTermTranslation(ddNet.BaseLogic.BaseModel.GameType.ddNetVsIXS.ToString());
        ActionPending.text = ScriptLocalization.Get("Invited");
        ActionPending.color = Color.yellow;
        Focus.SetActive(false);
        // Slots follow the order of PlayerIdNamePics and show only the name and image URL, again
        // capped at five.
        for (var i = 0; i < 5; i++)
        {
            if (invitenotification.PlayerIdNamePics.Count > i)
            {
                runningGamePlayers[i].gameObject.SetActive(true);
                runningGamePlayers[i].SetData(invitenotification.PlayerIdNamePics[i].Name,invitenotification.PlayerIdNamePics[i].ImageUrl);
            }
            else
            {
                runningGamePlayers[i].gameObject.SetActive(false);
            }
        }

        // Turn is null-checked here, unlike in the game overload, so an invitation row can work
        // without a turn label.
        if (Turn != null)
            Turn.gameObject.SetActive(false);
        TimeLeft.gameObject.SetActive(false);
        SurrenderButton.gameObject.SetActive(false);
        VictoryButton.gameObject.SetActive(false);
        // Both calls reach the empty overrides below, so they change nothing for this game.
        SetVisibilityAdditionalElements(false);
        AddAdditionalInfo(invitenotification.AdditionalGameData);

        // The creator's picture loads asynchronously; OpponentRawImage is set only once the
        // callback runs.
        ProfileManagerBase.GetProfileImage(invitenotification.CreatorPicture).Done(texture =>
        {
            OpponentRawImage.texture = texture;
        });
    }

	protected override void AddAdditionalInfo(ddNet.BaseLogic.BaseModel.IAdditionalGameData additionalGameData)
	{
    }

    protected override void SetVisibilityAdditionalElements(bool visible)
    {
    }

    protected override void RemoveNotes()
    {
        // no addtional notes for this game
    }
}
