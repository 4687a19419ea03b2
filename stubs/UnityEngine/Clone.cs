// Stand-in for the Unity engine (UnityEngine): Instantiate — clones an object with its children and components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

    public partial class Object
    {
        internal Object ShallowCopy()
        {
            Object o = (Object)MemberwiseClone();
            o.m_id = s_nextId++;
            o.m_destroyed = false;
            return o;
        }
    }

    internal static class Cloner
    {
        static Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                // Unity's Instantiate of an asset such as a Material gives an independent copy.
                // MemberwiseClone copies only the top level, so reference fields are shared: a
                // cloned Material shares its float dictionary with the source, and SetFloat on
                // either one changes both.
                Object copy = original.ShallowCopy();
                copy.m_name = original.m_name + "(Clone)";
                return copy;
            }
            if (go == null) go = comp.m_gameObject;

            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject clone = CloneTree(go, map);
            clone.m_template = true;               // no life cycle while wiring
            foreach (KeyValuePair<object, object> p in map)
                if (p.Key is Component && !(p.Key is Transform)) CopyFields((Component)p.Key, (Component)p.Value, map);
            clone.m_name = go.m_name + "(Clone)";
            if (parent != null) clone.m_transform.SetParent(parent, worldStays);
            if (position.HasValue) clone.m_transform.position = position.Value;
            if (rotation.HasValue) clone.m_transform.rotation = rotation.Value;
            clone.m_template = false;
            Engine.Refresh(clone);
            return comp != null ? (Object)map[comp] : clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.m_name);
            dst.m_template = true;
            dst.m_activeSelf = src.m_activeSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.m_transform.CopyLocal(src.m_transform);
            map[src] = dst;
            map[src.m_transform] = dst.m_transform;
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_gameObject = dst;
                if (c is Behaviour) ((Behaviour)n).m_enabled = ((Behaviour)c).m_enabled;
                dst.m_components.Add(n);
                map[c] = n;
            }
            foreach (Transform t in src.m_transform.m_children)
            {
                GameObject child = CloneTree(t.m_gameObject, map);
                child.m_transform.m_parent = dst.m_transform;
                dst.m_transform.m_children.Add(child.m_transform);
                child.m_template = false;
            }
            return dst;
        }

        /// Fields Unity serializes: public or [SerializeField], not [NonSerialized]; also public auto-properties' backing fields.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            if (s_fields.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    bool ser = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!ser && f.Name.StartsWith("<") && f.Name.EndsWith(">k__BackingField"))
                    {
                        PropertyInfo p = t.GetProperty(f.Name.Substring(1, f.Name.IndexOf('>') - 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                        ser = p != null;
                    }
                    if (ser && Serializable(f.FieldType)) list.Add(f);
                }
            }
            result = list.ToArray();
            s_fields[type] = result;
            return result;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (t.IsArray)
            {
                Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)v, n = (IList)Activator.CreateInstance(t);
                foreach (object e in l) n.Add(CopyValue(e, map, depth + 1));
                return n;
            }
            if (depth > 6 || !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            object copy = s_memberwiseClone.Invoke(v, null);
            // Unity serializes only public or [SerializeField] fields of a [Serializable] class,
            // so in Unity a clone's other private fields get their defaults. Here every instance
            // field not marked [NonSerialized] is copied, private ones included.
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }
}
