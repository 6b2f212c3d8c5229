using _DDNetLibs;

/// <summary>
/// Plays the named sounds and the menu and game music; without audio output each one is logged.
/// </summary>
public class SoundManager : MonoBehaviourSingleton<SoundManager>
{
    public string GameMusic = "GameMusic";

    public void Play(string name)
    {
        Db.Log("Sound: " + name);
    }

    public void Stop(string name)
    {
        Db.Log("Sound stopped: " + name);
    }

    public void StartPlayingGameMusic()
    {
        Play(GameMusic);
    }

    public void StopPlayingGameMusic()
    {
        Stop(GameMusic);
    }

    public void StopAllSounds()
    {
        Db.Log("Sound: all stopped");
    }
}
