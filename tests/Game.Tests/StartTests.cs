using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    /// <summary>Runs typed commands through the start and returns what it printed.</summary>
    public static string Type(params string[] lines)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            foreach (var line in lines)
                Program.Command(line);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>Loads the scene with saved data in a fresh folder of its own.</summary>
    public static void Load()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString()));
        UnityEngine.Random.InitState(1);
        // The chosen language is the plugin's own static state; each test starts in the first one.
        I2.Loc.LocalizationManager.CurrentLanguage = "English";
        Scene.Build();
    }

    /// <summary>Plays the intro through to the main menu.</summary>
    public static void ToMenu()
    {
        Load();
        Type("wait 4", "click Intro", "wait 2");
    }

    [Fact]
    public void TheProgramStartsShowsItsScreenAndQuits()
    {
        Load();
        var screen = Type("screen");
        Assert.Contains("StudioLogo \"Studio\"", screen);
        Assert.False(Program.Command("quit"));
    }
}
