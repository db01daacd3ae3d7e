using UnityEngine;

public class WindmillController : MonoBehaviour 
{
    public int speed = 5;
    // Update is called once per frame
    void Update () {
        // Spins about local z at speed degrees per second. At 5, one full turn takes 72 s.
        transform.Rotate(0, 0, Time.deltaTime * speed);
	}

}
