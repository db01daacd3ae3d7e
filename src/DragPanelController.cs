/*
 * Turns left-button drags on this panel into orbit input for the main camera: horizontal mouse
 * movement is added to currentX and vertical movement subtracted from currentY.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragPanelController : MonoBehaviour, IDragHandler
{
    private const float Y_ANGLE_MIN = -5.0f;
    private const float Y_ANGLE_MAX = 10.0f;
    [SerializeField]  private MainCameraController mainCamera;
    
    public void OnDrag(PointerEventData eventData)
    {
        if (Input.GetMouseButton(0))
        {   
            mainCamera.currentX += Input.GetAxis("Mouse X");
            mainCamera.currentY -= Input.GetAxis("Mouse Y");
            // Keeps currentY within -5 to 10 after every step.
            mainCamera.currentY = Mathf.Clamp(mainCamera.currentY, Y_ANGLE_MIN, Y_ANGLE_MAX);
        }
    }
}
