// The scene's profile screen with the statistics, opened from the main menu; the small profile pop-up
// with its rank badges and friend buttons, opened by a tap on a player's name or seat in a match; and
// the top bar's sign-out.
using Assets.__ddNetVNext.Identity.IdentityManager;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Needs Menu/MainMenu and MainGameScreen/TurnOrder under the safe area and TopPanelManager on
    /// the canvas before it runs; Transform.Find gives null for a missing path, and the next member
    /// access then throws while building.
    /// </summary>
    private static void BuildProfile(GameObject canvas, GameObject safeArea, zfTransitionQueueManager queues)
    {
        var menuObject = safeArea.transform.Find("Menu").gameObject;
        // One tweener serves as the parent of the Profile button and as the sliding part of both
        // menu queues below.
        var mainSlide = menuObject.transform.Find("MainMenu").GetComponent<zfUGUITweener>();
        var panel = Child(menuObject, "Profile");
        var profileSlide = Slide(panel, false);
        var profile = panel.AddComponent<IXSProfileManager>();
        profile.NameText = Child<Text>(panel, "Name");
        profile.ProfileImage = Child<RawImage>(panel, "Picture");
        // Each name is the member handed to Set, and with "Text" removed it is the child's name:
        // "GamesWonText" pairs with a child "GamesWon", and "FriendlyGamesPlayedText" with
        // "FriendlyGamesPlayed".
        foreach (var field in new[] { "ELOText", "GamesWonText", "GamesLostText", "GamesPlayedText", "FriendlyGamesWonText", "FriendlyGamesLostText", "FriendlyGamesPlayedText" })
            Set(profile, field, Child<Text>(panel, field.Replace("Text", "")));
        var statistics = Child<IXSStatisticsManager>(panel, "Statistics");
        // These children are looked up under the Statistics object, not the panel. Names without
        // "Text", such as "HoardedGold", are used unchanged for both the member and the child.
        foreach (var field in new[] { "HighestELOText", "WonMatchesText", "LostMatchesText", "PlayedMatchesText", "PlaceMapTiles", "HoardedGold", "BoughtMapTiles", "LargestAreaBuilt" })
            Set(statistics, field, Child<Text>(statistics.gameObject, field.Replace("Text", "")));
        // The lambda runs only on a click, and by then the ProfileToMenu queue added below is in
        // the list.
        Button(panel, "BackButton", "Back", () => queues.Play("ProfileToMenu"));
        // The identity manager must already be in toActivate when this runs: Logout is bound as a
        // method group here, so the lookup happens at build time, and if no entry has that name,
        // Find gives null and GetComponent throws.
        Button(canvas.transform.Find("TopPanelManager").gameObject, "SignOutButton", "Sign out", toActivate.Find(g => g.name == "ddNetIdentityManagervNext").GetComponent<ddNetIdentityManagervNext>().Logout);
        Button(mainSlide.gameObject, "ProfileButton", "Profile", profile.ProfileClicked);
        // The two queues mirror each other: the tweener that exits in one enters in the other, so
        // both must name the same pair of slides.
        queues.Queues.Add(Queue("MenuToProfile", Group("MainOut", mainSlide, "Exit"), Group("ProfileIn", profileSlide, "Enter")));
        queues.Queues.Add(Queue("ProfileToMenu", Group("ProfileOut", profileSlide, "Exit"), Group("MainIn", mainSlide, "Enter")));

        var popup = Child(canvas, "SmallProfile");
        var popupSlide = Slide(popup, false, 1920f);
        var small = popup.AddComponent<IXSSmallProfile>();
        small.NameText = Child<Text>(popup, "Name");
        small.ProfileImage = Child<RawImage>(popup, "Picture");
        // The array length sets the loop bound. For i = 3 the child is "Rank3" with the label
        // "Rank 3". Every badge starts inactive, so none shows until other code turns one on.
        small.RankImages = new Image[10];
        for (int i = 0; i < small.RankImages.Length; i++)
        {
            small.RankImages[i] = Child<Image>(popup, "Rank" + i, "Rank " + i);
            small.RankImages[i].gameObject.SetActive(false);
        }
        // The pop-up gets only the four ranked-game counts; the friendly-game and statistics
        // fields are left to the full profile.
        foreach (var field in new[] { "ELOText", "GamesWonText", "GamesLostText", "GamesPlayedText" })
            Set(small, field, Child<Text>(popup, field.Replace("Text", "")));
        // Only the GameObjects of the three friend buttons are stored, while the Close button
        // below is not kept at all.
        small.FriendButton = Button(popup, "FriendButton", "Send a friend request", small.FriendRequestClicked).gameObject;
        small.AcceptFriendButton = Button(popup, "AcceptFriendButton", "Accept friend", small.AcceptFriendClicked).gameObject;
        small.RejectFriendButton = Button(popup, "RejectFriendButton", "Reject friend", small.RejectFriendClicked).gameObject;
        Button(popup, "CloseButton", "Close", small.CloseClicked);
        queues.Queues.Add(Queue("EnterSmallProfile", Group("SmallProfileIn", popupSlide, "Enter")));
        queues.Queues.Add(Queue("ExitSmallProfile", Group("SmallProfileOut", popupSlide, "Exit")));

        var screen = safeArea.transform.Find("MainGameScreen").GetComponent<MainGameScreenManager>();
        // Passing true includes inactive children, so seats that are hidden while the scene is
        // built still get their handlers; i is each panel's place in the returned array.
        var panels = safeArea.transform.Find("MainGameScreen/TurnOrder").GetComponentsInChildren<PlayerStatsController>(true);
        for (int i = 0; i < panels.Length; i++)
        {
            // The lambda needs a copy: a for loop shares one i, so with four panels every tap
            // would pass 4 to ShowSmallProfile.
            int index = i;
            // The shown name is itself the button. No label is given, and the Text added to the
            // button's own object becomes the panel's playerName, so a tap on the name opens the
            // pop-up for that seat.
            Set(panels[i], "playerName", Button(panels[i].gameObject, "playerName", null, () => screen.ShowSmallProfile(index)).gameObject.AddComponent<Text>());
            var seat = Child<SmallProfileClicked>(panels[i].gameObject, "Seat", "Profile");
            // An int value goes straight to the seat here, so this needs no copy of i.
            Set(seat, "playerIndex", i);
            seat.gameObject.AddComponent<Button>().onClick.AddListener(seat.OnClicked);
        }
    }
}
