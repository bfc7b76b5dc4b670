// Stand-in for the engine's renderers and animator: they keep what they are given, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class SpriteRenderer : Behaviour {
        public Sprite sprite { get; set; }
    }

    public class Animator : Behaviour {
        private readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetInteger(string name, int value) => integers[name] = value;
        public int GetInteger(string name) => integers.TryGetValue(name, out int value) ? value : 0;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : PropertyAttribute {
        public HeaderAttribute(string header) {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute {
    }

    public class UnityException : Exception {
        public UnityException(string message) : base(message) {
        }
    }
}

namespace DG.Tweening {
    // Stand-in for the DOTween library: only the delayed call, run by the engine stand-in's frame loop.
    public delegate void TweenCallback();

    public class Tween {
    }

    public static class DOVirtual {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) {
            UnityEngine.Host.Schedule(delay, () => callback());
            return new Tween();
        }
    }
}
