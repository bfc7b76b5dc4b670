// Stand-in for the engine's JsonUtility: serializes the fields the engine would (public or
// [SerializeField], not [NonSerialized]) of serializable classes, structs, lists and arrays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine {
    public static class JsonUtility {
        public static string ToJson(object obj) {
            return Write(obj).ToJsonString();
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite) {
            Overwrite(JsonNode.Parse(json).AsObject(), objectToOverwrite);
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type) {
            for (; type != null && type != typeof(object); type = type.BaseType) {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    // Fields that hold engine objects are left out here, both on write and on
                    // overwrite, whereas Unity writes them as instance ID references.
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized && !typeof(Object).IsAssignableFrom(field.FieldType))
                        yield return field;
                }
            }
        }

        private static JsonNode Write(object value) {
            switch (value) {
                case null:
                    return null;
                // Only these primitive types become JSON values; byte, short, char and the like
                // fall through to the object path here, while Unity writes them as numbers.
                case string or bool or int or long or float or double:
                    return JsonValue.Create(value);
                case Enum e:
                    return JsonValue.Create(Convert.ToInt32(e));
                case IList list:
                    return new JsonArray(list.Cast<object>().Select(Write).ToArray());
            }
            var node = new JsonObject();
            foreach (var field in SerializedFields(value.GetType()))
                node[field.Name] = Write(field.GetValue(value));
            return node;
        }

        private static void Overwrite(JsonObject node, object target) {
            foreach (var field in SerializedFields(target.GetType())) {
                if (node.TryGetPropertyValue(field.Name, out var value))
                    field.SetValue(target, Read(value, field.FieldType));
            }
        }

        private static object Read(JsonNode node, Type type) {
            if (node == null)
                return null;
            if (type.IsEnum)
                return Enum.ToObject(type, node.GetValue<int>());
            if (type.IsPrimitive || type == typeof(string))
                return node.Deserialize(type);
            if (type.IsArray) {
                var items = node.AsArray().Select(n => Read(n, type.GetElementType())).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type)) {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in node.AsArray())
                    list.Add(Read(item, type.GetGenericArguments()[0]));
                return list;
            }
            var obj = Activator.CreateInstance(type, true);
            Overwrite(node.AsObject(), obj);
            return obj;
        }
    }
}
