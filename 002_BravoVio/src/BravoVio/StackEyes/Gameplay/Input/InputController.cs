using UnityEngine;
using UnityEngine.Events;

namespace BravoVio.StackEyes.Gameplay.Input
{
    /// <summary>
    /// Turns the mouse button or touch into press and release events.
    /// </summary>
    public class InputController : MonoBehaviour
    {
        public UnityAction OnPressedDown;
        public UnityAction OnPressedUp;

        public bool IsPressed
        {
            get { return UnityEngine.Input.GetMouseButton(0); }
        }

        private void Update()
        {
            if (UnityEngine.Input.GetMouseButtonDown(0) && OnPressedDown != null)
            {
                OnPressedDown();
            }

            if (UnityEngine.Input.GetMouseButtonUp(0) && OnPressedUp != null)
            {
                OnPressedUp();
            }
        }
    }
}
