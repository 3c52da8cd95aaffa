// Stands in for NGUI 2.x UIRoot: the height the UI is laid out for.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}
