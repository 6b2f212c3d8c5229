/*
 * Exposes a PcSprite field that can be assigned in the Unity inspector.
 */
using UnityEngine;

public class ChangeImageForStandalone : MonoBehaviour {

    public Sprite PcSprite;

    void Start ()
    {
    }

}
