/*
 * Hides its game object on start. OnClick asks for a localized confirmation, quitting the
 * application on yes and doing nothing on no.
 */
using UnityEngine;

public class ExitGameButton : MonoBehaviour {

    // Use this for initialization
    void Start ()
    {
        gameObject.SetActive(false);
    }

    public void OnClick()
    {
        zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(I2.Loc.ScriptLocalization.Get("Really quit"), Application.Quit, () => { });
    }

}
