// Stand-in for the engine's Input: the host presses and releases the mouse button or touch.
namespace UnityEngine {
    public static class Input {
        private static bool pressed;
        private static bool down;
        private static bool up;

        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        /// <summary>Host call: the button goes down before the next frame.</summary>
        public static void Press() {
            pressed = down = true;
        }

        /// <summary>Host call: the button comes up before the next frame.</summary>
        public static void Release() {
            pressed = false;
            up = true;
        }

        internal static void EndFrame() {
            down = up = false;
        }
    }
}
