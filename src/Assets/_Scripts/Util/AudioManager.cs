/*
 * Applies the saved options to audio. UpdateMusic enables the AudioSource only when music is on,
 * and UpdateSound sets every UIButtonSound under this object, inactive ones included, to the sound
 * flag. Both settings fall back to off when Options.options is null. Sound is applied 0.1 seconds
 * after Start through a coroutine, and music is applied immediately.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class AudioManager : MonoBehaviour
{
    public static Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();
    public static Dictionary<string, int> audioPlaying = new Dictionary<string, int>();
    // Use this for initialization
    void Start()
    {
        StartCoroutine(UpdateSoundManager());
        UpdateMusic();
    }

    IEnumerator UpdateSoundManager()
    {
        yield return new WaitForSeconds(0.1f);
        UpdateSound();
    }
    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateSound()
    {
        UIButtonSound[] buttonList = GetComponentsInChildren<UIButtonSound>(true);
        bool sound = false;
        if (Options.options != null)
        {
            sound = Options.options.sound;
        }
        foreach (UIButtonSound button in buttonList)
        {
            button.enabled = sound;
        }
    }
    public void UpdateMusic()
    {
        bool music = false;
        if (Options.options != null)
        {
            music = Options.options.music;
        }
        GetComponent<AudioSource>().enabled = music;
    }
}
