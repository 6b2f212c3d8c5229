/*
 * A welcome popup that resets form controls held on the AccountManagementView singleton and hides
 * its own error label before the base Popup displays it.
 */
using RentaBex.AccountManagement.Samples.Views;
using RentaBex.Common.Plugin.UI;
using UnityEngine.UI;
using System;

namespace RentaBex.AccountManagement.Samples.UI
{
    public class PopupWelcome : Popup
    {
        public UIPopupWelcome uiPopupWelcome;

        [Serializable]
        public class UIPopupWelcome
        {
            public Text ErrorMessage;
        }

        public override void Show()
        {
            // The email field lives on the shared view, not in this popup's UI block.
            AccountManagementView.Instance.Email.text = string.Empty;
            this.uiPopupWelcome.ErrorMessage.gameObject.SetActive(false);
            // Both newsletter toggles are switched back on at every show, so an earlier opt-out
            // does not carry over.
            AccountManagementView.Instance.SubscribeNewsletter.isOn = true;
            AccountManagementView.Instance.IxmetiaNewsletterToggle.isOn = true;

            base.Show();
        }
    }
}
