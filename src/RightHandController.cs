using UnityEngine;

public class RightHandController : MonoBehaviour
{
    /// <summary>
    /// Resolved in Awake, so a trigger event before Start finds it.
    /// </summary>
    private CharacterController parent;

    // Awake is called when the object is created
    void Awake()
    {
        // Get the parent script
        parent = GetComponentInParent<CharacterController>();
    }

    /// <summary>
    /// Runs on every physics step while the overlap lasts; OnHit kills only a character that isn't dead yet.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        parent.OnHit(other);
    }

    public void SetLayer(int layer)
    {
        // Set layer to given layer
        gameObject.layer = layer;
    }
}
