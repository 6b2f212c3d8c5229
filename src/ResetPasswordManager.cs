/*
 * Runs a two-step password reset panel. Init clears the fields and stores the cancel callback.
 * RequestCode checks the joined email address and asks the server for a reset code; on success it
 * shows step two through Step2Tweener. ResetPassword sends the code and new password for the same
 * address and brings in the login panel on success. While each request runs, a loading blocker
 * covers the screen, and on failure it doubles as a message box whose Ok button either cancels or
 * reopens step two.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ddNet.BaseLogic.ddNetApiCommands.Replys;
using ddNet.Logic.Base.ddNetApiCommands;

/// <summary>
/// Manages the ResetPassword Panel
/// </summary>
public class ResetPasswordManager : zfMonoBehaviourSingleton<ResetPasswordManager> {

    [SerializeField]
    private Text EmailLabel;
    [SerializeField]
    private Text CodeLabel;
    [SerializeField]
    private Text PasswordLabel;
    [SerializeField]
    private Text RepeatLabel;
    [SerializeField]
    private InputField EmailTextField1;
    [SerializeField]
    private InputField EmailTextField2;
    [SerializeField]
    private InputField EmailTextField3;
    [SerializeField]
    private InputField CodeTextField;
    [SerializeField]
    private InputField PasswordTextField;
    [SerializeField]
    private InputField RepeatTextField;
    [SerializeField]
    private zfUGUITweener Step2Tweener;
    /// <summary>
    /// Set only by Init, and called by Cancel and by the failure paths of RequestCode, so Init must
    /// have run before those or the call throws on null.
    /// </summary>
    System.Action CancelAction;

    public void Start()
    {
        
    }

    void ResetPasswordSubmit(string arg0)
    {
        ResetPassword();
    }
    void RequestCodeSubmit(string arg0)
    {
        RequestCode();
    }

    public void Init(System.Action cancelAction)
    {
        // Init is the only place the labels return to white, so labels turned red by a failed
        // check stay red until the panel is opened again.
        EmailLabel.color = RepeatLabel.color = PasswordLabel.color = CodeLabel.color = Color.white;
        EmailTextField3.text = EmailTextField2.text = EmailTextField1.text = string.Empty;
        CodeTextField.text = string.Empty;
        PasswordTextField.text = string.Empty;
        RepeatTextField.text = string.Empty;
        GetComponent<zfUGUITweener>().StartTransition("Enter");
        CancelAction = cancelAction;
    }

    public void RequestCode()
    {
        var mail = EmailTextField1.text + "@" + EmailTextField2.text + "." + EmailTextField3.text;

        if (!LoginPanel.IsEmail(mail))
        {
            EmailLabel.color = Color.red;
            return;
        }

        // The first step leaves before the request is sent, and no path in this method brings it
        // back; after a refusal, Ok runs CancelAction.
        GetComponent<zfUGUITweener>().StartTransition("Exit");


        zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Sending reset code..."));

        var sendRequest = new CreatePasswordResetTokenApiCommand();
        sendRequest.Email = mail;
        zfMonoBehaviourSingleton<WebServiceHelper>.Instance.ApiCall<ResetPasswordApiReply, CreatePasswordResetTokenApiCommand>(sendRequest, false).Done(reply =>
        {
            if (reply.Reply.Done)
            {
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                Step2Tweener.StartTransition("Enter");
            }
            else
            {
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(reply.Reply.ResetPasswordError, I2.Loc.ScriptLocalization.Get("Ok"), () =>
                {
                    CancelAction();
                }, 0f, true);
            }
        })
        .Fail(err =>
        {
            // A transport failure shows the error, then returns through CancelAction like a refusal.
            MonoBehaviourSingleton<SoundManager>.Instance.Play("Error");
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(err.ErrorVNext, I2.Loc.ScriptLocalization.Get("Ok"), () =>
            {
                CancelAction();
            }, 0f, true);
        });
    }

    public void ResetPassword()
    {
        var mail = EmailTextField1.text + "@" + EmailTextField2.text + "." + EmailTextField3.text;

        var code = CodeTextField.text;
        var password = PasswordTextField.text;
        var repeat = RepeatTextField.text;
        bool valid = true;
        // All three checks run even after one fails, so every faulty field is marked at once. An
        // empty password marks both the password and the repeat label, while a filled password
        // with a different repeat marks only the repeat label.
        if(code == string.Empty)
        {
            CodeLabel.color = Color.red;
            valid = false;
        }
        if(password == string.Empty)
        {
            PasswordLabel.color = Color.red;
            valid = false;
        }
        if(password == string.Empty || repeat != password)
        {
            RepeatLabel.color = Color.red;
            valid = false;
        }

        if(valid)
        {
            Step2Tweener.StartTransition("Exit");
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Resetting password..."));

            var sendRequest = new ResetPasswordApiCommand();
            sendRequest.Email = mail;
            sendRequest.NewPassword = password;
            sendRequest.Token = code;
            // On a refused reset or a transport failure the step is shown again after the message
            // so the user can retry.
            zfMonoBehaviourSingleton<WebServiceHelper>.Instance.ApiCall<ResetPasswordApiReply, ResetPasswordApiCommand>(sendRequest, false).Done(reply =>
            {
                if (reply.Reply.Done)
                {
                    zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                    // The first step already left in RequestCode and step two left above, so only
                    // the login panel needs to enter.
                    zfMonoBehaviourSingleton<LoginPanel>.Instance.GetComponent<zfUGUITweener>().StartTransition("Enter");
                }
                else
                {
                    MonoBehaviourSingleton<SoundManager>.Instance.Play("Error");
                    zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(reply.Reply.ResetPasswordError, I2.Loc.ScriptLocalization.Get("Ok"), () =>
                    {
                        Step2Tweener.StartTransition("Enter");
                    }, 0f, true);
                }


            })
            .Fail(error =>
            {
                MonoBehaviourSingleton<SoundManager>.Instance.Play("Error");
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(error.ErrorVNext, I2.Loc.ScriptLocalization.Get("Ok"), () =>
                {
                    Step2Tweener.StartTransition("Enter");
                }, 0f, true);
            });
        }
    }

    /// <summary>
    /// Both steps are told to exit, whichever one is showing, and CancelAction then runs at once
    /// without waiting for the transitions.
    /// </summary>
    public void Cancel()
    {
        GetComponent<zfUGUITweener>().StartTransition("Exit");
        Step2Tweener.StartTransition("Exit");
        CancelAction();
    }
}
