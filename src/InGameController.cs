using UnityEngine;

/// <summary>
/// Holds the scene's MainCameraController reference set in the inspector.
/// </summary>
public class InGameController : MonoBehaviour
{
    [SerializeField]  private MainCameraController mainCameraController;

    // Start is called before the first frame update
    void Start()
    {
    }
}
