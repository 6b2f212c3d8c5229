using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The options screen: the language toggles, the parental lock state and the game speed, which is
/// kept in PlayerPrefs.
/// </summary>
public class OptionsManager : zfMonoBehaviourSingleton<OptionsManager>
{
    public Image ParentalLockOnImage;
    public Image ParentalLockOffImage;
    public float[] Speeds = { 1f, 1.5f, 2f };
    protected bool initialized;

    public virtual void Init()
    {
        foreach (var language in GetComponentsInChildren<SetLanguage>(true))
            language.Init();
        SetParentalLockColors();
        initialized = true;
    }

    /// <summary>
    /// The image of the current lock state is shown bright, the other dimmed.
    /// </summary>
    public void SetParentalLockColors()
    {
        var on = ParameterHolder.Instance.ParentalLockOn;
        ParentalLockOnImage.color = on ? Color.white : new Color(0.3f, 0.3f, 0.3f, 1);
        ParentalLockOffImage.color = on ? new Color(0.3f, 0.3f, 0.3f, 1) : Color.white;
    }

    /// <summary>
    /// Stores and applies the speed with that index; -1 applies the stored one.
    /// </summary>
    public void SetSpeed(int index)
    {
        if (index < 0)
            index = PlayerPrefs.GetInt("Speed", 0);
        PlayerPrefs.SetInt("Speed", index);
        Time.timeScale = Speeds[index];
    }
}
