/*
 * Each toggle carries one language name. Switching it on brightens it and makes that language
 * current if the localization manager has it; switching it off dims it to grey.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;


public class SetLanguage : MonoBehaviour
{
    public string Language;

    /// <summary>
    /// Init only ever turns the toggle on; a toggle for another language is left as it is.
    /// </summary>
    public void Init()
    {
        if (LocalizationManager.CurrentLanguage == Language)
        {
            GetComponent<Toggle>().isOn = true;
        }
    }

    public void ApplyLanguage(bool value)
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");

        Toggle t = GetComponent<Toggle>();
        if (value)
        {
            t.colors = new ColorBlock { normalColor = new Color(1, 1, 1, 1), highlightedColor = t.colors.highlightedColor, pressedColor = t.colors.pressedColor, colorMultiplier = 1, fadeDuration = 0.1f };
            if (LocalizationManager.HasLanguage(Language))
            {
                LocalizationManager.CurrentLanguage = Language;
            }
        }
        else
        {
            t.colors = new ColorBlock { normalColor = new Color(0.3f, 0.3f, 0.3f, 1), highlightedColor = t.colors.highlightedColor, pressedColor = t.colors.pressedColor, colorMultiplier = 1, fadeDuration = 0.1f };
        }
    }
}
