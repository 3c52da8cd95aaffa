/*
 * Drives one selectable friend entry: a name label, an avatar downloaded from a URL, and a
 * checkbox whose changes are copied into IsSelected.
 */
using UnityEngine;
using System.Collections;

public class FriendSelectItem : MonoBehaviour
{
    UITexture _texture;
    UILabel _name;
    UICheckbox _cb;
    public bool IsSelected { get; private set; }
    [HideInInspector]
    public string FacebookId;

    void Start()
    {
    }

    /// <summary>
    /// Components are looked up on each enable, so SetName, SetAvatar and setSelect need the item
    /// to have been enabled first.
    /// </summary>
    private void OnEnable()
    {
        _texture = GetComponentInChildren<UITexture>();
        _name = GetComponentInChildren<UILabel>();
        _cb = GetComponent<UICheckbox>();
        if(_cb != null)
        {
            _cb.onStateChange += OnActivateDelegate;
        }
    }

    void Update()
    {
    }

    public void setSelect(bool state)
    {
        _cb.isChecked = state;
    }

    public void SetName(string name)
    {
        _name.text = name; 
    }

    public void SetAvatar(string url)
    {
        StartCoroutine(LoadingProfileImage (url));
    }

    System.Collections.IEnumerator LoadingProfileImage(string url)
    {
        WWW www = new WWW(url);
        // The texture is assigned only after the download finishes.
        yield return www;
        _texture.mainTexture = www.texture;
    }

    private void OnActivateDelegate(bool isActive)
    {
        IsSelected = isActive;
    }
}
