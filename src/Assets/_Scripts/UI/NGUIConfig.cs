/*
 * Gives the UI width at a fixed 640 height, in integer math: a 2048×1536 screen gives 853.
 */
using UnityEngine;

public class NGUIConfig
{
    public const int SCREEN_HEIGHT = 640;

    public static int SCREEN_WIDTH
    {
        get { return Screen.width * SCREEN_HEIGHT / Screen.height; }
    }
}
