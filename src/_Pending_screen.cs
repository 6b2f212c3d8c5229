// TEMPORARY (branch screen): the smallest declarations of outside members that the match-screen
// classes use, so they compile before the model and the other screens are merged. Delete at merge.
using System;
using System.Collections.Generic;
using ddNet.BaseLogic.BaseModel;
using ddNet.Logic.IXS.Model;

namespace ddNet.BaseLogic.BaseModel
{
    public interface IBasePlayerBase
    {
        string Name { get; }
    }
}

namespace ddNet.Logic.IXS.Model
{
    public class Game
    {
        public Guid Id;
        public Dictionary<Guid, Player> Players;
        public List<Guid> PlayerGuidsSorted;
        public List<Guid> PlayerOrder;
    }

    public class Player : IBasePlayerBase
    {
        public Guid Id;
        public string Name { get; set; }
        public int Gold;
        public int Score;
        public bool DroppedOut;
        public List<int> AvailableTiles;
        public List<int> TilePrices;
    }

    public class Statistics
    {
    }

    public enum GamePhase
    {
        SetPrice
    }
}

public class GameData<T, Q, R>
{
    public T Data;
    public bool IsLocal;
    public List<Guid> LocalPlayers;
}

public class GameHolderBase<T, Q, R> : zfMonoBehaviourSingleton<GameHolderBase<T, Q, R>>
{
    public GameData<T, Q, R> GetCurrentGameData() { return null; }
}

public class MainGameScreenManager : zfMonoBehaviourSingleton<MainGameScreenManager>
{
    public Guid ActiveLocalPlayer { get; set; }
    public void ToMainMenuClicked() { }
}

public class MessageManager : zfMonoBehaviourSingleton<MessageManager>
{
    public void InteractionAdvanceReplay() { }
}

public class ParameterHolder : zfMonoBehaviourSingleton<ParameterHolder>
{
    public float GUIMovementDuration = 0.3f;
}

public class SoundManager : MonoBehaviourSingleton<SoundManager>
{
    public void Play(string sound) { }
}

public enum DragTriggerDir
{
    None, Both, Horizontal, Vertical
}

public class TileDragController : UnityEngine.MonoBehaviour
{
    public static TileDragController draggedObject;
    public int TileID;
    public DragTriggerDir DragTriggerDir;
    public void Setup(int tileID, Guid playerID) { }
    public void SetSnap(TileDropController snap) { }
    public void ClearSnap(TileDropController snap) { }
    public int GetOrientation() { return 0; }
    public void SetOrientation(int orientation) { }
    public Promises.Promise DragSuccess(UnityEngine.RectTransform targetcontainer) { return null; }
    public void FinalDrop() { }
    public void PlaceTile(int xPos, int yPos) { }
}

public class TileSlotController : zfMonoBehaviourSingleton<TileSlotController>
{
    public void SetCurrentTile(UnityEngine.GameObject tile, TileDropController drop) { }
}

public class MapController : zfMonoBehaviourSingleton<MapController>
{
    public Promises.Promise SwitchAnimation(Player player, string origin, bool useData = false) { return null; }
}

public class DataHolder : zfMonoBehaviourSingleton<DataHolder>
{
    public void AddTileToSlots(Guid PlayerId, int tileId, int slotId = -1) { }
}

public class Prefabholder : zfMonoBehaviourSingleton<Prefabholder>
{
    public UnityEngine.GameObject GetTilePrefab(int tileId) { return null; }
    public UnityEngine.GameObject GetGoldToken() { return null; }
}

public static class TrashMan
{
    public static UnityEngine.GameObject spawn(UnityEngine.GameObject prefab, UnityEngine.Vector3 position = default, UnityEngine.Quaternion rotation = default) { return null; }
    public static void despawn(UnityEngine.GameObject go) { }
}

namespace ddNet.Logic.IXS.Controller
{
    public static class TileController
    {
        // Assumed rule entry: may tileId lie at board (x, y) turned orientation quarter turns?
        public static bool CanPlaceTile(Game game, Player player, int tileId, int x, int y, int orientation) { return true; }
    }
}
