using UnityEngine;

/// <summary>
/// Has no state and no behaviour of its own.
/// </summary>
public class EnemyButton : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
    }
}
