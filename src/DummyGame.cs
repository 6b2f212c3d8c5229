using System;

/// <summary>
/// The id of a game saved as JSON, read without the rest of the game.
/// </summary>
public class DummyGame
{
    public Guid Id { get; set; }
}
