using UnityEngine;

public class RightHandController : MonoBehaviour
{
    /// <summary>
    /// Resolved in Start; a trigger event before Start has run finds it null.
    /// </summary>
    private CharacterController parent;

    // Start is called before the first frame update
    void Start()
    {
        // Get the parent script
        parent = GetComponentInParent<CharacterController>();
    }

    /// <summary>
    /// Runs on every physics step while the overlap lasts, so one touch reaches OnHit many times.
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
