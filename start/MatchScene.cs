// The scene's match screen: the board, the player panels, the commerce and tile slots, the shops,
// the scoring cards and round track, the dialogs of a game, and the prefabs they spawn.
using System;
using System.Reflection;
using Assets.Scripts.AIBehaveRuntime;
using ddNet.Logic.IXS.Model;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Builds the match screen under the safe area and sets each controller's references by name.
    /// It builds the prefabs last and returns the screen's fade tweener; the slides made inside
    /// stay with their own controllers.
    /// </summary>
    private static zfCanvasGroupTweener BuildMatch(GameObject safeArea)
    {
        var match = Child(safeArea, "MainGameScreen");
        var screen = match.AddComponent<MainGameScreenManager>();
        var matchFade = Fade(match, false);

        var menu = Child(match, "GameMenu");
        // The menu and chat panels move with tweeners kept on the screen manager. Its ToMenuView
        // and ChatClicked handlers are bound to the two buttons that open them.
        screen.MenuTweener = Slide(menu, false, 1920f);
        Button(match, "MenuButton", "Menu", screen.ToMenuView);
        Button(menu, "ToMainMenuButton", "To the main menu", screen.ToMainMenuClicked);
        Button(menu, "ToRunningGamesButton", "To the running games", screen.ToRunningGamesClicked);
        Button(menu, "SurrenderButton", "Surrender", screen.SurrenderClicked);
        var chat = Child(match, "Chat");
        screen.ChatTweener = Slide(chat, false, 1920f);
        chat.AddComponent<GameChatManager>();
        Button(match, "ChatButton", "Chat", screen.ChatClicked);

        var turnOrder = Child<TurnOrderController>(match, "TurnOrder");
        // Five panels, PlayerPanel1 to PlayerPanel5, each get their own Board button bound to that
        // panel's Clicked. The array goes to the turn order in seat order.
        var panels = new PlayerStatsController[5];
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i] = Child<PlayerStatsController>(turnOrder.gameObject, "PlayerPanel" + (i + 1));
            Set(panels[i], "button", Button(panels[i].gameObject, "ShowBoard", "Board", panels[i].Clicked));
        }
        Set(turnOrder, "playerInfos", panels);

        var commerce = Child<CommerceController>(match, "Commerce");
        // There are three price counters. Each one gets a canvas group, an image and a button
        // before its DragCounterController. Its plus and minus buttons carry the images that
        // become the counter's markers.
        var pricing = new DragCounterController[3];
        for (int i = 0; i < pricing.Length; i++)
        {
            var price = Child(commerce.gameObject, "Price" + (i + 1));
            price.AddComponent<CanvasGroup>();
            price.AddComponent<Image>();
            price.AddComponent<Button>();
            pricing[i] = price.AddComponent<DragCounterController>();
            // The lambdas capture this per-iteration local. Capturing i instead would read 3 on
            // any later click and index past the array.
            var counter = pricing[i];
            Set(counter, "plusMarker", Button(price, "Plus", "+", () => counter.OnValueChangeClicked(true)).gameObject.AddComponent<Image>());
            Set(counter, "minusMarker", Button(price, "Minus", "-", () => counter.OnValueChangeClicked(false)).gameObject.AddComponent<Image>());
        }
        Set(commerce, "pricingController", pricing);
        // coinVisuals and coinStages are parallel: Coins1 pairs with 1, Coins5 with 5, Coins10
        // with 10. Both arrays must keep the same length and order.
        Set(commerce, "coinVisuals", new[] { Child<Image>(commerce.gameObject, "Coins1"), Child<Image>(commerce.gameObject, "Coins5"), Child<Image>(commerce.gameObject, "Coins10") });
        Set(commerce, "coinStages", new[] { 1, 5, 10 });
        // Five indicator sprite slots are left null, and there are five colors, one per seat index
        // like the five player panels.
        Set(commerce, "playerIndicatorSprites", new Sprite[5]);
        Set(commerce, "playerColor", new[] { Color.red, Color.green, Color.yellow, Color.cyan, Color.white });
        // The commerce controller keeps the dialog's slide tweener. The dialog's Yes and No
        // buttons call DontBuyConfirm and DontBuyCancel.
        var dontBuy = Child(commerce.gameObject, "DontBuyDialog", "Buy no tile?");
        Set(commerce, "dontBuyDialog", Slide(dontBuy, false, 1920f));
        Button(dontBuy, "DontBuyYes", "Yes", commerce.DontBuyConfirm);
        Button(dontBuy, "DontBuyNo", "No", commerce.DontBuyCancel);

        var tileSlots = Child<TileSlotController>(match, "TileSlots");
        // slots and confirm are parallel: confirm[i] is the Confirm canvas group inside slot i.
        // Each slot also gets a TileShopDropController.
        var slots = new Transform[3];
        var confirm = new CanvasGroup[3];
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = Child<Image>(tileSlots.gameObject, "Slot" + (i + 1)).transform;
            slots[i].gameObject.AddComponent<TileShopDropController>();
            confirm[i] = Child<CanvasGroup>(slots[i].gameObject, "Confirm");
        }
        Set(tileSlots, "slots", slots);
        Set(tileSlots, "constructionConfirm", confirm);

        var map = Child<MapController>(match, "Map");
        // The fog object comes from Host.Prefab and not from the match tree. It gets an image and
        // a TileDropController before the map receives it as FogPrefab.
        var fog = Host.Prefab("Fog");
        fog.AddComponent<Image>();
        fog.AddComponent<TileDropController>();
        Set(map, "FogPrefab", fog);
        var zoom = Child<MapZoom>(match, "MapZoom");
        // A linear curve from (0,0) to (1,1) maps animation progress one to one. Both zoom speeds
        // are 0.5 and the lowest zoom is 0.3.
        Set(zoom, "zoomAnimation", AnimationCurve.Linear(0, 0, 1, 1));
        Set(zoom, "zoomSpeed", 0.5f);
        Set(zoom, "pinchZoomSpeed", 0.5f);
        Set(zoom, "minZoom", 0.3f);
        // The camera controller is added to camera's object, which lies outside the match
        // hierarchy.
        Set(zoom, "cameraControl", camera.gameObject.AddComponent<OrthographicCameraController>());

        var scoring = Child<ScoringController>(match, "Scoring");
        Slide(scoring.gameObject, true);
        // There are four scoring cards. Index i of scoringSlots, infos and frames describes the
        // same card. Each info has Score and Rule texts and starts interactable but inactive.
        var scoringSlots = new Transform[4];
        var infos = new ScoringInfo[4];
        var frames = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            scoringSlots[i] = Child(scoring.gameObject, "ScoringCard" + (i + 1)).transform;
            infos[i] = Child<ScoringInfo>(scoring.gameObject, "ScoringInfo" + (i + 1));
            Set(infos[i], "scoreText", Child<Text>(infos[i].gameObject, "Score"));
            Set(infos[i], "scoreInfoText", Child<Text>(infos[i].gameObject, "Rule"));
            infos[i].Interactable = true;
            infos[i].gameObject.SetActive(false);
            frames[i] = Child(scoringSlots[i].gameObject, "Frame");
        }
        Set(scoring, "ScoringSlots", scoringSlots);
        Set(scoring, "ScoringInfos", infos);
        Set(scoring, "ScoringFrames", frames);
        // Four scoring colors, one per card index, matching the four slots.
        Set(scoring, "scoringColors", new[] { Color.red, Color.green, Color.yellow, Color.cyan });
        Set(scoring, "roundTween", Slide(Child(scoring.gameObject, "Rounds"), true));
        // Both round tracks are built and kept, one with six rounds and one with five.
        Set(scoring, "roundDisplay", RoundTrack(scoring.gameObject, "RoundTrack6", 6));
        Set(scoring, "roundDisplay5", RoundTrack(scoring.gameObject, "RoundTrack5", 5));

        var scrollInfo = Child<ScrollInfoController>(match, "ScrollInfo");
        // Seven resource sprite slots are left null; only the scroll panel's count and points
        // texts are built.
        Set(scrollInfo, "ressourceSprites", new Sprite[7]);
        var scrollPanel = Child(scrollInfo.gameObject, "Scroll");
        Set(scrollInfo, "scroll", (RectTransform)scrollPanel.transform);
        Set(scrollInfo, "ressourceCount", Child<Text>(scrollPanel, "Count"));
        Set(scrollInfo, "score", Child<Text>(scrollPanel, "Points"));
        // The input block is a button with no label whose click calls HideInfo. Its added image is
        // stored as the controller's inputBlock.
        Set(scrollInfo, "inputBlock", Button(scrollInfo.gameObject, "InputBlock", null, scrollInfo.HideInfo).gameObject.AddComponent<Image>());
        var seaMonster = Child<SeaMonsterController>(match, "SeaMonster");
        Set(seaMonster, "Fins", new[] { Child(seaMonster.gameObject, "Fin1").transform, Child(seaMonster.gameObject, "Fin2").transform });
        var endTurn = Child<EndTurnButton>(match, "EndTurnButton");
        Set(endTurn, "button", Button(match, "EndTurn", "End turn", endTurn.EndTurn));

        var shops = Child<PlayerShopController>(match, "PlayerShops");
        // Five shops, Shop1 to Shop5, each with Offer1 to Offer3. Only components are created
        // here; no references are set on them.
        for (int i = 0; i < 5; i++)
        {
            var shop = Child<TileShopController>(shops.gameObject, "Shop" + (i + 1));
            for (int j = 0; j < 3; j++)
                Child<TilePurchaseController>(shop.gameObject, "Offer" + (j + 1));
        }

        var tutorial = Child<Image>(match, "Tutorial").gameObject.AddComponent<TutorialHelper>();
        // Each corner string forms two field names, so "topLeft" fills topLeftTween and
        // topLeftText. TutorialHelper's fields must match these strings.
        foreach (var corner in new[] { "topLeft", "botLeft", "topRight", "botRight" })
        {
            var dialog = Child(tutorial.gameObject, corner + "Dialog");
            Set(tutorial, corner + "Tween", Slide(dialog, false));
            Set(tutorial, corner + "Text", Child<Text>(dialog, "Text"));
        }

        var hotSeat = Child<HotSeatBlend>(match, "HotSeatBlend");
        // A button added to the blend object makes a tap anywhere on it call BlendClicked.
        hotSeat.gameObject.AddComponent<Button>().onClick.AddListener(hotSeat.BlendClicked);
        var gameOver = Child<GameOverScreen>(match, "GameOver");
        var gameOverPanel = Child(gameOver.gameObject, "Panel");
        Set(gameOver, "panel", gameOverPanel);
        Set(gameOver, "title", Child<Text>(gameOverPanel, "title"));
        Set(gameOver, "ranking", Child<Text>(gameOverPanel, "ranking"));
        Button(gameOverPanel, "ExitButton", "To the menu", gameOver.ExitClicked);
        var bagPanel = Child<CanvasGroup>(match, "TileBagInfoController");
        // The tile bag panel starts fully transparent. Its Show and Hide are bound to the TileBag
        // and Close buttons.
        bagPanel.alpha = 0f;
        var bag = bagPanel.gameObject.AddComponent<TileBagInfoController>();
        Button(match, "TileBag", "Tile bag", bag.Show);
        Button(bag.gameObject, "CloseButton", "Close", bag.Hide);
        var scoringPanel = Child<ScoringInfoPanelManager>(match, "ScoringInfoPanel");
        Slide(scoringPanel.gameObject, false);
        scoringPanel.ScoringCards = new RectTransform[4];
        for (int i = 0; i < 4; i++)
        {
            // card is a per-iteration copy, so each listener passes its own index 0 to 3.
            // Capturing i would pass 4 for every card.
            int card = i;
            scoringPanel.ScoringCards[i] = (RectTransform)Child<Button>(scoringPanel.gameObject, "Card" + (i + 1)).transform;
            scoringPanel.ScoringCards[i].GetComponent<Button>().onClick.AddListener(() => scoringPanel.ScoringCardClicked(card));
        }
        scoringPanel.InfoText = Child<Text>(scoringPanel.gameObject, "InfoText");
        Button(match, "ScoringInfoButton", "Scorings", scoringPanel.ToggleShow);
        var overlays = Child<GameOverlaysManager>(match, "GameOverlaysManager");
        var intro = Child<CanvasGroup>(overlays.gameObject, "PlayersIntro");
        Set(overlays, "intro", intro);
        Set(overlays, "introText", Child<Text>(intro.gameObject, "Players"));
        // Each listed type gets an empty child named after the type with that component added.
        foreach (var type in new[] { typeof(TileViewController), typeof(TileAnimationHelper), typeof(TokenAnimationHelper), typeof(ActionPromptController), typeof(InputBlock), typeof(KrakenController), typeof(HelpLayer), typeof(ScoringHistoryController), typeof(ScoresManager) })
            Child(match, type.Name).AddComponent(type);
        // The prompt's group holds its text, so hiding the prompt hides the text.
        var prompt = match.GetComponentInChildren<ActionPromptController>(true);
        Set(prompt, "prompt", prompt.gameObject.AddComponent<CanvasGroup>());

        // The prefabs are built after every match object exists.
        BuildPrefabs();
        return matchFade;
    }

    /// <summary>
    /// Builds a track of the given number of rounds. With rounds = 6 it makes Round1 to Round6,
    /// labelled "Round 1" to "Round 6", each holding an Income marker. The panel and marker arrays
    /// are parallel.
    /// </summary>
    private static RoundDisplay RoundTrack(GameObject parent, string name, int rounds)
    {
        var track = Child<RoundDisplay>(parent, name);
        var panels = new Image[rounds];
        var markers = new RectTransform[rounds];
        for (int i = 0; i < rounds; i++)
        {
            panels[i] = Child<Image>(track.gameObject, "Round" + (i + 1), "Round " + (i + 1));
            markers[i] = (RectTransform)Child(panels[i].gameObject, "Income").transform;
        }
        Set(track, "roundPanels", panels);
        Set(track, "incomeMarker", markers);
        return track;
    }

    /// <summary>
    /// The prefabs: one per tile of the catalogue, one per scoring card, the tokens and markers, and
    /// one AI object per AI level.
    /// </summary>
    private static void BuildPrefabs()
    {
        // TilePrefabs follows the catalogue's order: catalogue entry i becomes prefab "Tile" + i
        // at index i.
        var holder = Root("Prefabholder").AddComponent<Prefabholder>();
        var tiles = TileCatalogue.Load();
        holder.TilePrefabs = new GameObject[tiles.Count];
        for (int i = 0; i < tiles.Count; i++)
        {
            var tile = Prefab("Tile" + i, "Tile " + i);
            tile.AddComponent<Image>();
            tile.AddComponent<Button>();
            tile.AddComponent<TileDragController>();
            // Only objects whose type comes at or before Whiskey in the enum get an icon; later
            // types are skipped.
            foreach (var o in tiles[i].Objects)
                if (o.Type <= LandscapeObjectType.Whiskey)
                    Icon(tile, o.Type, o.Field, false);
            // BonusScore is nullable. When it is set, the tile gets one more icon as a scroll on
            // field 4.
            if (tiles[i].BonusScore != null)
                Icon(tile, tiles[i].BonusScore.Value, 4, true);
            holder.TilePrefabs[i] = tile;
        }
        // Sixteen scoring card prefabs, matching the sixteen scoring entries in the lobby's list.
        holder.ScoringTilePrefabs = new GameObject[16];
        for (int i = 0; i < 16; i++)
            holder.ScoringTilePrefabs[i] = Prefab("ScoringCard" + i, "Scoring card " + i);
        // The tokens get an empty label, which still creates a Label child. The two markers also
        // get a canvas group.
        holder.GoldToken = Prefab("GoldToken", "");
        holder.ScoreToken = Prefab("ScoreToken", "");
        holder.NewTileMarker = Prefab("NewTileMarker", "new");
        holder.NewTileMarker.AddComponent<CanvasGroup>();
        holder.RotateMarker = Prefab("RotateMarker", "tap to turn");
        holder.RotateMarker.AddComponent<CanvasGroup>();

        var ai = Root("AIHolder").AddComponent<AIHolder>();
        // Five AI prefabs get the level Math.Min(i, 2). Prefabs 0, 1 and 2 get levels 0, 1 and 2,
        // and prefabs 3 and 4 both stay at level 2.
        ai.AIPrefabs = new GameObject[5];
        for (int i = 0; i < ai.AIPrefabs.Length; i++)
        {
            ai.AIPrefabs[i] = Prefab("AI" + i, null);
            ai.AIPrefabs[i].AddComponent<IXSAIObject>().Level = Math.Min(i, 2);
        }
    }

    /// <summary>An object or the scroll on a tile's field, the icon MapController shows and counts.</summary>
    private static void Icon(GameObject tile, LandscapeObjectType type, int field, bool scroll)
    {
        // The child is named Scroll or Icon. A scroll's label is prefixed, so a bonus of type T
        // reads "scroll: T". The icon kind comes from GetIconFromRessource, and region takes the
        // field number.
        var icon = Child<MapIcon>(tile, scroll ? "Scroll" : "Icon");
        Child(icon.gameObject, "Label", (scroll ? "scroll: " : "") + type);
        icon.gameObject.AddComponent<Image>();
        icon.type = MapIcon.GetIconFromRessource(type);
        icon.isScroll = scroll;
        icon.region = field;
    }

    /// <summary>An inactive object to clone, with a label its clones show.</summary>
    private static GameObject Prefab(string name, string label)
    {
        var prefab = Host.Prefab(name);
        // A null label skips the Label child, as with the AI prefabs. An empty string still
        // creates one.
        if (label != null)
            Child(prefab, "Label", label);
        return prefab;
    }
}
