/*
 * Runs a simple sum check before an action. Init stores the callback, shows two random numbers and
 * plays the entry transition. TryPass compares the typed sum with them. A right answer runs the
 * callback only after the exit transition ends, and can also switch the lock off. A wrong answer
 * or the close button just hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Promises;

public class ParentalLockManager : zfMonoBehaviourSingleton<ParentalLockManager>
{
    public Text LeftDigit;
    public Text RightDigit;
    private int answer;
    public InputField Input;
    private Action onPassAction;

    public void Init(Action onpassaction)
    {
        onPassAction = onpassaction;
        GetComponent<zfUGUITweener>().StartTransition("Enter");
        // The int overload of Random.Range leaves out its upper bound, so each number is 10 to 49
        // and the answer 20 to 98, for example 23 + 41 = 64.
        var left = UnityEngine.Random.Range(10, 50);
        var right = UnityEngine.Random.Range (10, 50);
        answer = left + right;
        LeftDigit.text = left.ToString();
        RightDigit.text = right.ToString();
        Input.text = String.Empty;
    }

    public void TryPass(bool disablealways)
    {
        if (Input.text.Length > 0 && Convert.ToInt32(Input.text) == answer)
        {
            if (disablealways)
                ParameterHolder.Instance.ParentalLockOn = false;
            // The callback waits for the promise from Hide, so it runs only once the exit
            // transition has finished.
            Hide().Done(() => onPassAction());
            zfMonoBehaviourSingleton<OptionsManager>.Instance.SetParentalLockColors();
        }
        else
        {
            Hide();
        }
    }

    public void HideClicked()
    {
        Hide();
    }

    private Promise Hide()
    {
        var def = new Deferred();
        GetComponent<zfUGUITweener>().StartTransition("Exit", () => def.Resolve());
        return def.Promise();
    }
}
