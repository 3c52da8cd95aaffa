// Stands in for NGUI 2.x buttons: UIButtonMessage, UIButtonSound, UIImageButton, UICheckbox.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    /// <summary>
    /// Only clicks send here; NGUI's UIButtonMessage can also be set to fire on press, release or
    /// double click.
    /// </summary>
    void OnClick()
    {
        if (enabled) Send();
    }

    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        if (target == null) target = gameObject;
        target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>
/// Empty here, unlike NGUI, where this plays its audio clip on click.
/// </summary>
public class UIButtonSound : MonoBehaviour
{
}

public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string disabledSprite;

    void OnEnable() { UpdateImage(); }
    void OnDisable() { UpdateImage(); }

    public void SetEnabled(bool state)
    {
        enabled = state;
        UpdateImage();
    }

    void UpdateImage()
    {
        if (target == null) target = GetComponentInChildren<UISprite>();
        string name = enabled ? normalSprite : disabledSprite;
        if (target != null && !string.IsNullOrEmpty(name)) target.spriteName = name;
    }
}

public class UICheckbox : MonoBehaviour
{
    public delegate void OnStateChange(bool state);

    public UISprite checkSprite;
    public bool startsChecked = true;
    public OnStateChange onStateChange;
    [SerializeField] bool mChecked = true;
    bool mStarted;

    public bool isChecked { get { return mChecked; } set { Set(value); } }

    void Start()
    {
        mChecked = !startsChecked;
        mStarted = true;
        Set(startsChecked);
    }

    void OnClick()
    {
        if (enabled) isChecked = !isChecked;
    }

    void Set(bool state)
    {
        if (!mStarted)
        {
            mChecked = startsChecked = state;
            ShowCheck();
            return;
        }
        if (mChecked == state) return;
        mChecked = state;
        ShowCheck();
        if (onStateChange != null) onStateChange(mChecked);
    }

    void ShowCheck()
    {
        if (checkSprite == null) return;
        Color c = checkSprite.color;
        c.a = mChecked ? 1f : 0f;
        checkSprite.color = c;
    }
}
