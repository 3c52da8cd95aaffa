/*
 * Fades the screen to black over fadeTime seconds of game time, then loads the scene picked by
 * nextPanelId: 8 loads the loading scene with defence as its next scene, and 2 loads the menu.
 * Awake registers the static instance and hides the group until FadeIn shows it.
 */
using UnityEngine;
using System.Collections;

public class LoadingGroup : MonoBehaviour
{
    public static LoadingGroup instance;
    public static int nextPanelId;

    public UISprite background;
    public float fadeTime = 0.5f;

    void Awake ()
    {
        instance = this;
        gameObject.SetActive (false);
    }

    public void FadeIn ()
    {
        NGUITools.SetActive (gameObject, true);
        StartCoroutine (Fade ());
    }

    IEnumerator Fade ()
    {
        float time = 0;
        while (time < fadeTime)
        {
            if (background != null)
            {
                background.color = new Color (0, 0, 0, time / fadeTime);
            }
            yield return null;
            // Time grows only after the yield, so the first frame draws alpha 0.
            time += Time.deltaTime;
        }
        if (nextPanelId == 8)
        {
            Loading.nextScene = "defence";
            Application.LoadLevel ("Loading");
        }
        if (nextPanelId == 2)
        {
            Application.LoadLevel ("menu");
        }
    }
}
