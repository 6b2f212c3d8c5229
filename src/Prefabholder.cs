using UnityEngine;

/// <summary>
/// The prefabs the board, the shops and the scoring cards spawn: one per tile id, one per scoring
/// card id, the gold and score tokens and the markers on a dragged tile.
/// </summary>
public class Prefabholder : zfMonoBehaviourSingleton<Prefabholder>
{
    public GameObject GoldToken;
    public GameObject ScoreToken;
    public GameObject NewTileMarker;
    public GameObject RotateMarker;
    public GameObject[] TilePrefabs;
    public GameObject[] ScoringTilePrefabs;

    public GameObject GetGoldToken()
    {
        return GoldToken;
    }

    public GameObject GetScoreToken()
    {
        return ScoreToken;
    }

    public GameObject GetNewTileMarker()
    {
        return NewTileMarker;
    }

    public GameObject GetRotateMarker()
    {
        return RotateMarker;
    }

    public GameObject GetTilePrefab(int tileId)
    {
        return TilePrefabs[tileId];
    }

    public GameObject GetScoringTilePrefab(int scoringId)
    {
        return ScoringTilePrefabs[scoringId];
    }
}
