// Stand-in for the engine's Java bridge: logs each call it gets and hands back named objects.
using System.Linq;

namespace UnityEngine {
    public class AndroidJavaObject {
        private readonly string name;

        public AndroidJavaObject(string className, params object[] args) {
            name = className;
            Debug.Log("[Java] new " + className);
        }

        public T GetStatic<T>(string fieldName) {
            Debug.Log("[Java] " + name + "." + fieldName);
            return (T)(object)new AndroidJavaObject(name + "." + fieldName);
        }

        public void CallStatic(string methodName, params object[] args) {
            Debug.Log("[Java] " + name + "." + methodName + "(" + string.Join(", ", args.Select(a => a?.ToString())) + ")");
        }

        public override string ToString() {
            return name;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) {
        }
    }
}
