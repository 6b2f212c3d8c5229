/*
 * Shows a single shared yes/no dialog. Init stores wrapped callbacks and slides the panel in;
 * DoAction1 or DoAction2 slide it out and pass the chosen wrapper as the Exit transition's
 * callback. An exclusive Init locks the panel, so later Init calls are logged and dropped until a
 * button, Hide or ToggleVisibility releases it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class YesNoActionPanelManager : zfMonoBehaviourSingleton<YesNoActionPanelManager> {

    public Text ContentText;
    private Action Action1;
    private Action Action2;

    private bool currentlyInExclusiveMode = false;

    [SerializeField]
	private Button HideYesNoButton;
    private bool shown = false;
    public bool Active = false;

    public void Init(string content, Action yes, Action no, bool exclusive = false, bool disableyes = false, bool disableno = false, bool hideyesno = false)
    {
        if (!currentlyInExclusiveMode)
        {
            currentlyInExclusiveMode = exclusive;
            ContentText.text = content;
            // With disableyes the yes button runs the no callback, and with disableno the no
            // button runs yes, so whichever callback ends up called must not be null.
            Action1 = () =>
            {
                Active = false;
                currentlyInExclusiveMode = false;
                if (disableyes)
                {
                    no();
                }
                else
                {
                    yes();
                }
            };
            Action2 = () =>
            {
                Active = false;
                currentlyInExclusiveMode = false;
                if (disableno)
                {
                    yes();
                }
                else
                {
                    no();
                }
            };
            GetComponent<zfUGUITweener>().StartTransition("Enter");
			if (HideYesNoButton != null) {
				HideYesNoButton.gameObject.SetActive(hideyesno);
			}
            shown = true;
            GetComponent<Image>().raycastTarget = true;
            Active = true;
        }
        else
        {
            _DDNetLibs.Db.Log("Use of YesNoPanel, but panel taken exclusively with this content: " + ContentText.text + Environment.NewLine + " Not shown content: " + content);
        }
    }

    public void DoAction1()
    {
        GetComponent<zfUGUITweener>().StartTransition("Exit", () =>
        {
            Action1();
        });
        // The lock is released at once, before the transition finishes and before Action1 runs.
        currentlyInExclusiveMode = false;
    }

    public void DoAction2()
    {
        GetComponent<zfUGUITweener>().StartTransition("Exit", () =>
        {
            Action2();
        });
        currentlyInExclusiveMode = false;
    }

    public void Hide()
    {
        GetComponent<zfUGUITweener>().StartTransition("Exit");
        currentlyInExclusiveMode = false;
        Active = false;
    }

    public void ToggleVisibility()
    {
        // Hiding by toggle uses a Hide transition, turns off raycasts so clicks reach what is
        // behind, and releases the lock without running either callback.
        if (!shown)
        {
            shown = true;
            GetComponent<Image>().raycastTarget = true;
            GetComponent<zfUGUITweener>().StartTransition("Enter");
        }
        else
        {
            shown = false;
            GetComponent<Image>().raycastTarget = false;
            currentlyInExclusiveMode = false;
            GetComponent<zfUGUITweener>().StartTransition("Hide");
        }
    }
}
