/*
 * A login popup that clears its login and password inputs each time it is shown, then hands
 * display to the base Popup.
 */
using RentaBex.Common.Plugin.UI;
using UnityEngine.UI;
using System;

namespace RentaBex.AccountManagement.Samples.UI
{
    public class PopupChooseALogin : Popup
    {
        public UIPopupChooseALogin uiPopupChooseALogin;

        [Serializable]
        public class UIPopupChooseALogin
        {
            public InputField Login;
            public InputField Password;
            public Text ErrorMessage;
        }

        public override void Show()
        {
            // Both fields are cleared before base.Show, so no earlier entry is visible when the
            // popup opens.
            this.uiPopupChooseALogin.Login.text = string.Empty;
            this.uiPopupChooseALogin.Password.text = string.Empty;

            base.Show();
        }
    }
}
