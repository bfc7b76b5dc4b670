/*
 * Spins the object each frame at rotation degrees per second, in the chosen space.
 */
using UnityEngine;

namespace H.Common.Utils {
    public class AutoRotate : MonoBehaviour {
        public Vector3 rotation;
        public Space space = Space.Self;

        void Update() {
            transform.Rotate(rotation * Time.deltaTime, space);
        }
    }
}
