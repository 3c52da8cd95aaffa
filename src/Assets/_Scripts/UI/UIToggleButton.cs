/*
 * Swaps a target sprite between normal and active names; SetEnabled shows the active one when
 * disabled, and an empty name leaves the sprite as it is.
 */
using UnityEngine;

public class UIToggleButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string activeSprite;

    public void SetEnabled (bool isEnabled)
    {
        enabled = isEnabled;
        SetActive (!isEnabled);
    }

    public void SetActive (bool isActive)
    {
        string name = isActive ? activeSprite : normalSprite;
        if (target != null && !string.IsNullOrEmpty (name))
        {
            target.spriteName = name;
            target.MakePixelPerfect ();
        }
    }
}
