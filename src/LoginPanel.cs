/*
 * Init stores the three callbacks, clears the error and shows the Register button only when a
 * register callback is given. Login and Register go through Submit. On bad input, Submit shows a
 * localized error and keeps the panel open. Otherwise it clears the password, closes the panel and
 * only then calls the callback with the e-mail and password. Close drops every callback, so each
 * Init is answered at most once.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The sign-in panel: e-mail and password, with Login, Register (when offered) and Cancel buttons.
/// Init opens it with what each button does; a button closes it.
/// </summary>
public class LoginPanel : zfMonoBehaviourSingleton<LoginPanel>
{
    public GameObject Panel;
    public InputField Email;
    public InputField Password;
    public Button RegisterButton;
    public Text ErrorText;

    private Action<string, string> onLogin;
    private Action onCancel;
    private Action<string, string> onRegister;

    public static bool IsEmail(string text)
    {
        return !string.IsNullOrEmpty(text) && Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }

    public void Init(Action<string, string> onLogin, Action onCancel, Action<string, string> onRegister = null)
    {
        this.onLogin = onLogin;
        this.onCancel = onCancel;
        this.onRegister = onRegister;
        ErrorText.text = string.Empty;
        RegisterButton.gameObject.SetActive(onRegister != null);
        Panel.SetActive(true);
    }

    public void LoginClicked()
    {
        Submit(onLogin);
    }

    public void RegisterClicked()
    {
        Submit(onRegister);
    }

    public void CancelClicked()
    {
        // The callback is copied first because Close sets onCancel to null.
        var cancel = onCancel;
        Close();
        if (cancel != null)
        {
            cancel();
        }
    }

    private void Submit(Action<string, string> action)
    {
        // When Register was not offered, onRegister is null and the click does nothing.
        if (action == null)
        {
            return;
        }
        if (!IsEmail(Email.text) || string.IsNullOrEmpty(Password.text))
        {
            ErrorText.text = I2.Loc.ScriptLocalization.Get("NotificationLoginError");
            return;
        }
        // The values are read before Close clears the panel state. The callback runs only after
        // the panel is closed, so it may call Init again to reopen it.
        var email = Email.text;
        var password = Password.text;
        Password.text = string.Empty;
        Close();
        action(email, password);
    }

    private void Close()
    {
        onLogin = onRegister = null;
        onCancel = null;
        Panel.SetActive(false);
    }
}
