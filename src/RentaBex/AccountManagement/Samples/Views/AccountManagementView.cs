using Promises;
using RentaBex.AccountManagement.Samples.UI;
using UnityEngine.UI;

namespace RentaBex.AccountManagement.Samples.Views
{
    /// <summary>
    /// The account screen: Login() opens the welcome popup and resolves with the e-mail address
    /// confirmed there, or rejects when the player cancels.
    /// </summary>
    public class AccountManagementView : zfMonoBehaviourSingleton<AccountManagementView>
    {
        public InputField Email;
        public Toggle SubscribeNewsletter;
        public Toggle IxmetiaNewsletterToggle;
        public PopupWelcome Welcome;

        private Deferred<string> login;

        public Promise<string> Login()
        {
            login = new Deferred<string>();
            Welcome.Show();
            return login.Promise();
        }

        public void ConfirmClicked()
        {
            if (!LoginPanel.IsEmail(Email.text))
            {
                Welcome.uiPopupWelcome.ErrorMessage.gameObject.SetActive(true);
                return;
            }
            Welcome.Hide();
            login?.Resolve(Email.text);
        }

        public void CancelClicked()
        {
            Welcome.Hide();
            login?.Reject("Login cancelled");
        }
    }
}
