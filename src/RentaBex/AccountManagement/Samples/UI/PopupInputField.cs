/*
 * A single-input popup: Show clears the text and hides the error label before the base Popup
 * displays it, and focus moves into the field whenever Unity enables the component.
 * SelectInputFieldContent can be called separately to highlight the current text.
 */
using RentaBex.Common.Plugin.UI;
using UnityEngine.UI;
using System;

namespace RentaBex.AccountManagement.Samples.UI
{
    public class PopupInputField : Popup
    {
        public UIPopupInputField uiPopupInputField;

        [Serializable]
        public class UIPopupInputField
        {
            public InputField InputField;
            public Text ErrorMessage;
        }

        public override void Show()
        {
            this.uiPopupInputField.InputField.text = string.Empty;
            this.uiPopupInputField.ErrorMessage.gameObject.SetActive(false);

            base.Show();
        }

        private void OnEnable()
        {
            // Select followed by ActivateInputField gives the field keyboard focus, so typing
            // starts without a click.
            this.uiPopupInputField.InputField.Select();
            this.uiPopupInputField.InputField.ActivateInputField();
        }

        public void SelectInputFieldContent()
        {
            this.uiPopupInputField.InputField.Select();
            this.uiPopupInputField.InputField.ActivateInputField();
            // Anchoring at 0 and then MoveTextEnd(true) extends the selection to the end,
            // selecting all text. For example, "hello" gets characters 0 through 5 highlighted.
            this.uiPopupInputField.InputField.selectionAnchorPosition = 0;
            this.uiPopupInputField.InputField.MoveTextEnd(true);
        }
    }
}
