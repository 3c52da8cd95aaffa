/*
 * Holds sound, music and vibration settings behind one shared static instance.
 */
using UnityEngine;

[System.Serializable]
public class Options
{
    public static string FILE_NAME = "options";
    public static Options options;

    public bool vibrate;
    public bool music = true;
    public bool sound = true;
}
