// The platform services' part of the scene: achievements display and notices, the DLC shop, push
// notifications, the reset-password panel, the account popups and merge key, and the developer tools
// (connection overlay, bug report, game downloader, road tester), as the scene file would hold them.
using System.Linq;
using Assets.Scripts.UIScripts;
using RentaBex.AccountManagement.Samples.UI;
using RentaBex.AccountManagement.Samples.Views;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// One constant serves as both the DLC's product id and the Buy argument, so both always name
    /// the same product.
    /// </summary>
    public const string DlcProduct = "ixs_dlc_1";

    /// <summary>
    /// Adds the push-notification and DLC objects, the achievement and notification displays, the
    /// shop, the password reset, the account popups and the developer tools.
    /// </summary>
    private static void BuildPlatform(GameObject canvas)
    {
        Root(nameof(OneSignalInit)).AddComponent<OneSignalInit>();
        // Single throws unless exactly one object in toActivate has that name.
        toActivate.Single(g => g.name == nameof(SRManager)).GetComponent<SRManager>().ShowDebugGui = true;

        var achievements = Child(canvas, "Achievements");
        achievements.AddComponent<AchievementsDisplayManager>();
        foreach (var name in new[] { "Noob", "DavidGoliath", "ClanLegend", "Chieftain", "Landlord" })
            Child(achievements, name, name).SetActive(false);
        var notices = Child<NotificationsManager>(canvas, "Notifications");
        notices.NotificationText = Child<Text>(notices.gameObject, "NotificationText");
        Child<Button>(notices.NotificationText.gameObject, "Tap").onClick.AddListener(notices.NotificationClicked);

        var dlcs = Root(nameof(IXSDLCManager)).AddComponent<IXSDLCManager>();
        Child<IXSDLC>(dlcs.gameObject, "Dlc1").ProductId = DlcProduct;
        var shop = Child(canvas, "Shop");
        var list = Child<Text>(shop, "ShopList");
        // show rebuilds the shop text from Available and Owned. Shop passes it to Done after Init,
        // while Buy and Restore pass it to Always.
        System.Action show = () => list.text = "On sale: " + string.Join(", ", dlcs.Available) + " / owned: " + string.Join(", ", dlcs.Owned);
        Button(shop, "ShopButton", "Shop", () => dlcs.Init().Done(show));
        Button(shop, "BuyButton", "Buy", () => dlcs.Buy(DlcProduct).Always(show));
        Button(shop, "RestoreButton", "Restore purchases", () => dlcs.Restore().Always(show));

        // Passing true also finds the login if it is inactive. The slide is added here, so the
        // dialogs must already be built.
        var login = canvas.GetComponentInChildren<LoginPanel>(true);
        var loginSlide = Slide(login.gameObject, true, 1920f);
        var reset = Child(canvas, "ResetPassword");
        Slide(reset, false, 1920f);
        var resetManager = reset.AddComponent<ResetPasswordManager>();
        var step2 = Child(canvas, "ResetPasswordStep2");
        Set(resetManager, "Step2Tweener", Slide(step2, false, 1920f));
        Set(resetManager, "EmailLabel", Child<Text>(reset, "EmailLabel", "E-mail"));
        foreach (var field in new[] { "EmailTextField1", "EmailTextField2", "EmailTextField3" })
            Set(resetManager, field, Child<InputField>(reset, field));
        Button(reset, "RequestCodeButton", "Send code", resetManager.RequestCode);
        Button(reset, "CancelButton", "Cancel", resetManager.Cancel);
        Set(resetManager, "CodeLabel", Child<Text>(step2, "CodeLabel", "Code"));
        Set(resetManager, "CodeTextField", Child<InputField>(step2, "CodeTextField"));
        Set(resetManager, "PasswordLabel", Child<Text>(step2, "PasswordLabel", "New password"));
        Set(resetManager, "PasswordTextField", Child<InputField>(step2, "PasswordTextField"));
        Set(resetManager, "RepeatLabel", Child<Text>(step2, "RepeatLabel", "Repeat"));
        Set(resetManager, "RepeatTextField", Child<InputField>(step2, "RepeatTextField"));
        Button(step2, "ResetButton", "Reset password", resetManager.ResetPassword);
        // The login slides out. Init receives a callback that slides the login back in.
        Button(login.Panel, "ForgotPasswordButton", "Forgot password", () =>
        {
            loginSlide.StartTransition("Exit");
            resetManager.Init(() => loginSlide.StartTransition("Enter"));
        });

        var account = Child(canvas, "Account");
        Button(account, "MergeKeyButton", "Account merge key", Child<AccountMerger>(account, "AccountMerger").Clicked);
        var view = Child<AccountManagementView>(account, "AccountManagementView");
        view.Welcome = Child<PopupWelcome>(view.gameObject, "PopupWelcome");
        view.Email = Child<InputField>(view.Welcome.gameObject, "Email");
        view.SubscribeNewsletter = Child<Toggle>(view.Welcome.gameObject, "Newsletter", "Newsletter");
        view.IxmetiaNewsletterToggle = Child<Toggle>(view.Welcome.gameObject, "PublisherNewsletter", "Publisher newsletter");
        view.Welcome.uiPopupWelcome = new PopupWelcome.UIPopupWelcome { ErrorMessage = Child<Text>(view.Welcome.gameObject, "ErrorMessage", "Enter a valid e-mail address") };
        Button(view.Welcome.gameObject, "ConfirmButton", "Confirm", view.ConfirmClicked);
        Button(view.Welcome.gameObject, "CancelButton", "Cancel", view.CancelClicked);
        var choose = Child<PopupChooseALogin>(view.gameObject, "PopupChooseALogin");
        choose.uiPopupChooseALogin = new PopupChooseALogin.UIPopupChooseALogin
        {
            Login = Child<InputField>(choose.gameObject, "Login"), Password = Child<InputField>(choose.gameObject, "Password"), ErrorMessage = Child<Text>(choose.gameObject, "ErrorMessage"),
        };
        Button(choose.gameObject, "CloseButton", "Close", choose.Hide);
        var input = Child<PopupInputField>(view.gameObject, "PopupInputField");
        input.uiPopupInputField = new PopupInputField.UIPopupInputField { InputField = Child<InputField>(input.gameObject, "InputField"), ErrorMessage = Child<Text>(input.gameObject, "ErrorMessage", "Not valid") };
        Button(input.gameObject, "CloseButton", "Close", input.Hide);
        // All three popups start inactive until their buttons call Show or Login.
        foreach (var popup in new[] { view.Welcome.gameObject, choose.gameObject, input.gameObject })
            popup.SetActive(false);
        Button(account, "SignInPopupButton", "Publisher account", () => view.Login());
        Button(account, "ChooseLoginButton", "Choose a login", choose.Show);
        Button(account, "InputFieldButton", "Enter a name", input.Show);

        var tools = Child(canvas, "DeveloperTools");
        Button(tools, "AchievementTestButton", "Achievement test", () => AchievementsManager.Instance.SteamAchievementTest());
        var bug = Child<ReportBugManager>(tools, "ReportBug");
        bug.Panel = Child(bug.gameObject, "Panel");
        bug.InfoText = Child<Text>(bug.Panel, "Info");
        Button(bug.Panel, "CloseButton", "Close", bug.CloseClicked);
        // The bug panel is deactivated only after its children are built.
        bug.Panel.SetActive(false);
        Root(nameof(GameDownloader)).AddComponent<GameDownloader>();
        Root(nameof(TileRoadTester)).AddComponent<TileRoadTester>();
    }
}
