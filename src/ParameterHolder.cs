using UnityEngine;

/// <summary>
/// The app's settings, set in the scene; the parental lock switch is kept in PlayerPrefs so that
/// switching it off lasts.
/// </summary>
public class ParameterHolder : zfMonoBehaviourSingleton<ParameterHolder>
{
    public string Prefix = "ixs";
    public string[] AINames = { "Easy AI", "Medium AI", "Hard AI" };
    public float GUIMovementDuration = 0.3f;
    public float DragTriggerDist = 20f;
    public bool UseParentalLock = true;
    public bool IsddNetVNext = true;
    public bool IsAsmodee = false;
    public string BaseUrl = "http://localhost:5000/";
    public string TokenEndpoint = "connect/token";
    public string ClientId = "game";
    public string ClientSecret = "secret";
    public string GameApi = "gameapi";

    public bool ParentalLockOn
    {
        get { return PlayerPrefs.GetInt("ParentalLockOn", 1) == 1; }
        set { PlayerPrefs.SetInt("ParentalLockOn", value ? 1 : 0); }
    }

    /// <summary>
    /// An AI seat is shown as "Name (n)"; this returns the name before the bracket.
    /// </summary>
    public static string TrimAIName(string displayName)
    {
        var bracket = displayName.IndexOf('(');
        return (bracket < 0 ? displayName : displayName.Substring(0, bracket)).Trim();
    }
}
