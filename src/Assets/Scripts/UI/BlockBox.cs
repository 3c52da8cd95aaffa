/*
 * Declares a component with empty Start and Update and no behaviour of its own.
 */
using UnityEngine;

public class BlockBox : MonoBehaviour
{


    void Start()
    {

    }

    void Update()
    {

    }
}
