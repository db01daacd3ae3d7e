// Small replacement for MoreMountains.Tools' on-screen joystick: while it is shown it reports its value every frame.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace MoreMountains.Tools
{
    public class MMTouchJoystick : MonoBehaviour
    {
        public class JoystickEvent : UnityEvent<Vector2>
        {
        }

        public JoystickEvent JoystickValue = new JoystickEvent();
        Vector2 value;

        // the host's finger holds the stick at x, y (-1..1)
        public void Hold(Vector2 position)
        {
            value = position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            value = new Vector2(0, 0);
        }

        void Update()
        {
            JoystickValue.Invoke(value);
        }
    }
}
