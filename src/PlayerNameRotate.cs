/*
 * Keeps a name label facing the view by copying the camera's rotation every frame.
 */
using UnityEngine;

public class PlayerNameRotate : MonoBehaviour
{
    void Update()
    {
        transform.rotation = GameObject.FindWithTag("MainCamera").transform.rotation;
    }
}
