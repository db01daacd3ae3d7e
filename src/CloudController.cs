/*
 * Drifts the object along world x at speed units per second.
 */
using UnityEngine;

public class CloudController : MonoBehaviour 
{
    public int speed = 1;
	void Update () {
        transform.position += new Vector3(1, 0, 0) * speed * Time.deltaTime;
	}
}
