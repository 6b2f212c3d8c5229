using UnityEngine;

/// <summary>
/// The prefabs the board, the shops and the scoring cards spawn: one per tile id, one per scoring
/// card id, and the gold token.
/// </summary>
public class Prefabholder : zfMonoBehaviourSingleton<Prefabholder>
{
    public GameObject GoldToken;
    public GameObject[] TilePrefabs;
    public GameObject[] ScoringTilePrefabs;

    public GameObject GetGoldToken()
    {
        return GoldToken;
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
