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

    [Fact]
    public void TheProgramStartsShowsItsScreenAndQuits()
    {
        Scene.Build();
        var screen = Type("screen");
        Assert.Contains("Menu \"Menu\"", screen);
        Assert.Contains("LocalButton \"Local game\"", screen);
        Assert.DoesNotContain("Loading", screen);
        Assert.False(Program.Command("quit"));
    }
}
