/*
 * Fills one player row with a profile picture, a name and a score. Both SetData overloads first
 * replace the image key of an AI player with "AI_" plus that AI's index in ParameterHolder's name
 * list, then load the picture asynchronously into the RawImage.
 */
using System.Linq;
using ddNet.Logic.IXS.Model;
using UnityEngine;
using UnityEngine.UI;

public class RunningGamePlayer : MonoBehaviour
{
    [SerializeField]
    RawImage profileImage;

    [SerializeField]
    Text playerName;

    [SerializeField]
    Text score;

    public void SetData(Player player, Game game)
    {
        // Only names containing "(" are checked against the AI list, and only if the trimmed name
        // matches an entry exactly.
        if (player.Name.Contains("("))
        {
            var aiName = ParameterHolder.TrimAIName(player.Name);
            if (ParameterHolder._.AINames.Contains(aiName))
            {
                var index = System.Array.IndexOf(ParameterHolder._.AINames, aiName);
                // This overload writes the key onto the Player object itself, not onto a local
                // copy.
                player.ImageUrl = "AI_" + index;
            }
        }

        ProfilePicsRepo.Instance.GetProfilePic(player.ImageUrl).Done(
            tuple =>
            {
                profileImage.texture = tuple.Item2;
            }
        );
        playerName.text = player.Name;
        score.text = player.Score + string.Empty;
        // Red marks a player the game is still waiting on; green marks everyone else.
        playerName.color = game.AwaitingInputFromPlayers.Contains(player.Id) ? Color.red : Color.green;
    }

    public void SetData(string playername, string imageurl)
    {
        if (playername.Contains("("))
        {
            var aiName = ParameterHolder.TrimAIName(playername);
            if (ParameterHolder._.AINames.Contains(aiName))
            {
                var index = System.Array.IndexOf(ParameterHolder._.AINames, aiName);
                imageurl = "AI_" + index;
            }
        }

        ProfilePicsRepo.Instance.GetProfilePic(imageurl).Done(
            tuple =>
            {
                profileImage.texture = tuple.Item2;
            }
        );
        playerName.text = playername;
        // This overload has no game state, so the name stays white and the score stays blank.
        playerName.color = Color.white;
        score.text = string.Empty;
    }
}
