// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject and the script attributes. The engine's messages (Awake, OnEnable, Start, ...) are
// called by name, as the engine does; the frame loop that drives them is in Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute {
        public readonly Type type;

        public RequireComponent(Type type) {
            this.type = type;
        }
    }

    public class Object {
        internal bool destroyed;

        public string name { get; set; }

        public static void Destroy(Object obj, float t = 0) {
            if (!IsNull(obj))
                Host.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target) {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Sets the flag on any GameObject, root or child, whereas Unity applies
            // DontDestroyOnLoad only to root objects and warns for others.
            go.keptOnLoad = true;
        }

        /// <summary>
        /// Clones the object, its children and their serialized fields; references into the
        /// original point into the clone. The clone wakes once it is placed under the parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object {
            var template = original as GameObject ?? ((Component)(object)original).gameObject;
            var clones = new Dictionary<Object, Object>();
            var root = CloneHierarchy(template, clones);
            foreach (var pair in clones.Where(p => p.Key is Component && !(p.Key is Transform)))
                CopyFields(pair.Key, pair.Value, pair.Key.GetType(), clones);
            root.transform.SetParent(parent, false);
            foreach (var go in root.transform.Hierarchy().Where(go => go.activeInHierarchy)) {
                foreach (var component in go.components.ToList())
                    component.Activate();
            }
            return (T)clones[original];
        }

        private static GameObject CloneHierarchy(GameObject template, Dictionary<Object, Object> clones) {
            // Only a template with no parent gets the (Clone) suffix, so instantiating a child
            // object keeps its name; Unity appends (Clone) to the new root whichever object it
            // copies.
            var clone = new GameObject(template.name + (template.transform.parent == null ? "(Clone)" : ""));
            clone.SetActive(false);
            clone.layer = template.layer;
            clone.transform.localPosition = template.transform.localPosition;
            clone.transform.localRotation = template.transform.localRotation;
            clone.transform.localScale = template.transform.localScale;
            clones[template] = clone;
            clones[template.transform] = clone.transform;
            foreach (var component in template.components.Where(c => !(c is Transform))) {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.gameObject = clone;
                copy.name = clone.name;
                if (component is Behaviour behaviour)
                    ((Behaviour)copy).enabledSelf = behaviour.enabled;
                clone.components.Add(copy);
                clones[component] = copy;
            }
            foreach (var child in template.transform.children)
                CloneHierarchy(child.gameObject, clones).transform.SetParent(clone.transform, false);
            clone.isActiveSelfValue = template.activeSelf;
            return clone;
        }

        /// <summary>The engine's own components keep all their state; scripts keep their serialized fields.</summary>
        private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> clones) {
            bool engineType = type.Assembly == typeof(Object).Assembly;
            for (; type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(object); type = type.BaseType) {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType);
                    if (engineType || serialized)
                        field.SetValue(to, CloneValue(field.GetValue(from), clones));
                }
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> clones) {
            switch (value) {
                case null:
                    return null;
                case Object obj:
                    return clones.TryGetValue(obj, out var clone) ? clone : obj;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        copy.SetValue(CloneValue(array.GetValue(i), clones), i);
                    return copy;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                        newList.Add(CloneValue(item, clones));
                    return newList;
            }
            var type = value.GetType();
            // Values of types without [Serializable] pass through unchanged, so the clone shares
            // the original's instance; Unity does not serialize such types and leaves the clone's
            // field as its own construction set it.
            if (type.IsPrimitive || type.IsEnum || value is string || !type.IsDefined(typeof(SerializableAttribute)) || type.IsValueType && type.Namespace == "UnityEngine")
                return value;
            var instance = Activator.CreateInstance(type, true);
            CopyFields(value, instance, type, clones);
            return instance;
        }

        internal static bool IsNull(Object obj) {
            return ReferenceEquals(obj, null) || obj.destroyed;
        }

        public static bool operator ==(Object a, Object b) {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        public static implicit operator bool(Object obj) {
            return !IsNull(obj);
        }

        public override bool Equals(object other) {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public override string ToString() {
            // Returns only the name, while Unity's Object.ToString adds the type in parentheses
            // after it.
            return name;
        }

        internal virtual void DestroyNow() {
            destroyed = true;
        }
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type) {
            // Names the instance after its type, whereas a ScriptableObject made by Unity's
            // CreateInstance has an empty name.
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = type.Name;
            Host.SendMessage(instance, "Awake");
            Host.SendMessage(instance, "OnEnable");
            return instance;
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        internal bool isPrefab;
        internal bool isActiveSelfValue = true;

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => isActiveSelfValue;
        public int layer { get; set; }
        public bool activeInHierarchy => isActiveSelfValue && !isPrefab && (transform?.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type) {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                if (GetComponent(required.type) == null)
                    AddComponent(required.type);
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            // The name is copied once here, so renaming the GameObject later leaves its
            // components' names behind; in Unity a component's name is always its GameObject's.
            component.name = name;
            components.Add(component);
            if (activeInHierarchy)
                component.Activate();
            return component;
        }

        public T GetComponent<T>() {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type) {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T[] GetComponents<T>() {
            return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var found = new List<T>();
            foreach (var go in transform.Hierarchy()) {
                if (includeInactive || go.activeInHierarchy)
                    found.AddRange(go.GetComponents<T>());
            }
            return found.ToArray();
        }

        public void SetActive(bool value) {
            if (value == isActiveSelfValue)
                return;
            var wasActive = transform.Hierarchy().ToDictionary(go => go, go => go.activeInHierarchy);
            isActiveSelfValue = value;
            foreach (var pair in wasActive) {
                if (pair.Key.activeInHierarchy == pair.Value)
                    continue;
                foreach (var component in pair.Key.components.ToList()) {
                    if (value)
                        component.Activate();
                    else
                        component.Deactivate();
                }
            }
        }

        internal override void DestroyNow() {
            if (destroyed)
                return;
            foreach (var child in transform.children.ToList())
                child.gameObject.DestroyNow();
            foreach (var component in components.ToList())
                component.DestroyNow();
            transform.SetParent(null);
            Host.objects.Remove(this);
            base.DestroyNow();
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>() {
            return gameObject.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        internal virtual void Activate() {
        }

        internal virtual void Deactivate() {
        }

        internal override void DestroyNow() {
            if (destroyed)
                return;
            if (gameObject.activeInHierarchy)
                Deactivate();
            gameObject.components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component {
        internal bool enabledSelf = true;
        internal bool awoken;
        internal bool started;
        internal bool isEnabledNow;

        public bool enabled {
            get { return enabledSelf; }
            set {
                enabledSelf = value;
                if (gameObject.activeInHierarchy) {
                    if (value)
                        Activate();
                    else
                        Disable();
                }
            }
        }

        public bool isActiveAndEnabled => isEnabledNow;

        internal override void Activate() {
            if (!awoken) {
                awoken = true;
                Host.SendMessage(this, "Awake");
            }
            if (enabledSelf && !isEnabledNow && !destroyed) {
                isEnabledNow = true;
                Host.SendMessage(this, "OnEnable");
            }
        }

        internal override void Deactivate() {
            Disable();
        }

        private void Disable() {
            if (!isEnabledNow)
                return;
            isEnabledNow = false;
            // Coroutines stop on enabled = false as well as on deactivation here; in Unity,
            // disabling a MonoBehaviour leaves its coroutines running, and only deactivating or
            // destroying it stops them.
            Host.StopCoroutines(this);
            Host.SendMessage(this, "OnDisable");
        }

        internal override void DestroyNow() {
            if (destroyed)
                return;
            base.DestroyNow();
            if (awoken)
                Host.SendMessage(this, "OnDestroy");
        }
    }

    public class MonoBehaviour : Behaviour {
        public Coroutine StartCoroutine(IEnumerator routine) {
            return Host.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines() {
            Host.StopCoroutines(this);
        }
    }

    public sealed class Coroutine {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        internal object waitFor;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            routines.Push(routine);
        }

        internal void Stop() {
            done = true;
        }
    }

    public sealed class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }
        public object Current => null;

        public bool MoveNext() {
            return keepWaiting;
        }

        public void Reset() {
        }
    }
}
