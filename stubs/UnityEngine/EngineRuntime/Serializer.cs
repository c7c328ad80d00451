// Part of the stand-in for Unity: the serializer's rules (which fields are serialized), Instantiate's deep clone, and the defaults and placeholders of a loaded prefab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UObject = UnityEngine.Object;

namespace EngineRuntime
{
    internal static class Serializer
    {
        internal const int PlaceholderDepth = 2;
        const int MaxClassDepth = 10;

        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // Public or [SerializeField], not static/const/readonly/[NonSerialized], of a type the serializer keeps.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(UObject) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) list.Add(f);
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        internal static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t.IsEnum || t == typeof(string) || typeof(UObject).IsAssignableFrom(t)) return true;
            if (t.IsArray || IsList(t))
            {
                if (t.IsArray && t.GetArrayRank() != 1) return false;
                Type e = ElementType(t);
                return !e.IsArray && !IsList(e) && IsSerializableType(e);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // A [Serializable] class instance made as the serializer makes it: its constructor runs when it has one without parameters.
        internal static object New(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- Instantiate ----

        internal static T Instantiate<T>(T original) where T : UObject
        {
            if (UObject.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<UObject, UObject> map = new Dictionary<UObject, UObject>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original is Component c ? c.m_GameObject : null);
            if ((object)source == null)
            {
                UObject copy = original.CloneAsset();
                copy.m_IsAsset = false;
                copy.m_Placeholder = false;
                copy.m_ObjectName = original.m_ObjectName + "(Clone)";
                return (T)copy;
            }
            Vector3 position = source.m_Transform.position;
            Quaternion rotation = source.m_Transform.rotation;
            GameObject clone = Build(source, map);
            foreach (KeyValuePair<UObject, UObject> pair in map.ToArray())
                if (pair.Key is Component from) CopyFields(from, pair.Value, map, 0);
            clone.m_ObjectName = source.m_ObjectName + "(Clone)";
            clone.m_Transform.localPosition = position;
            clone.m_Transform.localRotation = rotation;
            Loop.s_Roots.Add(clone);
            Loop.Refresh(clone);
            return (T)map[original];
        }

        static GameObject Build(GameObject source, Dictionary<UObject, UObject> map)
        {
            GameObject g = new GameObject(source.m_ObjectName, source.m_Transform is RectTransform, false);
            g.m_Scene = true;
            g.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = g;
            map[source.m_Transform] = g.m_Transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = g;
                g.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                GameObject cg = Build(child.m_GameObject, map);
                cg.m_Transform.m_Parent = g.m_Transform;
                g.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<UObject, UObject> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
        }

        static object CopyValue(object value, Type t, Dictionary<UObject, UObject> map, int depth)
        {
            if (typeof(UObject).IsAssignableFrom(t))
            {
                UObject o = value as UObject;
                if ((object)o == null) return null;
                UObject mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (t == typeof(string)) return value ?? "";
            if (t.IsValueType) return value;
            if (t.IsArray || IsList(t))
            {
                Type e = ElementType(t);
                IList items = value as IList;
                int n = items == null ? 0 : items.Count;
                if (t.IsArray)
                {
                    Array array = Array.CreateInstance(e, n);
                    for (int i = 0; i < n; i++) array.SetValue(CopyValue(items[i], e, map, depth), i);
                    return array;
                }
                IList list = (IList)Activator.CreateInstance(t);
                for (int i = 0; i < n; i++) list.Add(CopyValue(items[i], e, map, depth));
                return list;
            }
            if (depth >= MaxClassDepth) return null;
            object instance = New(t);
            if (value != null) CopyFields(value, instance, map, depth + 1);
            return instance;
        }

        // ---- a loaded prefab's defaults ----

        // Unset strings become "", lists and arrays empty, [Serializable] classes new; unset Object fields get a
        // placeholder while level < PlaceholderDepth (a prefab's own components are level 0, their placeholders 1…).
        internal static void FillDefaults(object obj, int level, Func<object, FieldInfo, bool> explicitNull, int depth = 0)
        {
            if (depth > MaxClassDepth) return;
            if (obj is Component component) component.EngineLoaded();
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                Type t = f.FieldType;
                object v = f.GetValue(obj);
                if (t == typeof(string)) { if (v == null) f.SetValue(obj, ""); }
                else if (typeof(UObject).IsAssignableFrom(t))
                {
                    // In Unity an object reference left unassigned in a loaded prefab stays null,
                    // but this stub fills it with a placeholder object. It skips fields marked
                    // NoPlaceholder, fields that explicitNull reports, and levels from
                    // PlaceholderDepth on. With PlaceholderDepth 2, a prefab's own components
                    // (level 0) and their placeholders (level 1) get placeholders, but the
                    // placeholders' placeholders do not.
                    if (v == null && level < PlaceholderDepth && !f.IsDefined(typeof(NoPlaceholderAttribute), false) && !explicitNull(obj, f))
                        f.SetValue(obj, Placeholder(t, f.Name, level + 1, explicitNull));
                }
                else if (t.IsArray || IsList(t))
                {
                    Type e = ElementType(t);
                    if (v == null) { v = t.IsArray ? (object)Array.CreateInstance(e, 0) : Activator.CreateInstance(t); f.SetValue(obj, v); }
                    if (e.IsClass && e != typeof(string) && !typeof(UObject).IsAssignableFrom(e))
                    {
                        IList items = (IList)v;
                        for (int i = 0; i < items.Count; i++)
                        {
                            if (items[i] == null) items[i] = New(e);
                            FillDefaults(items[i], level, explicitNull, depth + 1);
                        }
                    }
                }
                else if (t.IsClass)
                {
                    if (v == null) { v = New(t); f.SetValue(obj, v); }
                    FillDefaults(v, level, explicitNull, depth + 1);
                }
            }
        }

        internal static UObject Placeholder(Type t, string name, int level, Func<object, FieldInfo, bool> explicitNull)
        {
            if (t == typeof(GameObject)) return new GameObject(name, false, false) { m_Placeholder = true };
            Type concrete = Concrete(t);
            if (concrete == null) return null;
            if (typeof(Component).IsAssignableFrom(concrete))
            {
                bool rect = typeof(RectTransform).IsAssignableFrom(concrete) || typeof(UIBehaviour).IsAssignableFrom(concrete);
                GameObject go = new GameObject(name, rect, false) { m_ActiveSelf = false, m_Placeholder = true };
                if (typeof(Transform).IsAssignableFrom(concrete)) { go.m_Transform.m_Placeholder = true; return go.m_Transform; }
                Component c = Loop.AddComponent(go, concrete);
                foreach (Component each in go.m_Components) each.m_Placeholder = true;
                foreach (Component each in go.m_Components) if (!(each is Transform)) FillDefaults(each, level, explicitNull);
                return c;
            }
            UObject o = (UObject)Activator.CreateInstance(concrete, true);
            o.m_ObjectName = name;
            o.m_Placeholder = true;
            FillDefaults(o, level, explicitNull);
            return o;
        }

        // Abstract engine types get the concrete engine type a real object would have; others their first concrete subclass.
        internal static Type Concrete(Type t)
        {
            if (t == typeof(Texture)) return typeof(Texture2D);
            if (!t.IsAbstract && !t.IsInterface) return t;
            if (typeof(TMP_Text).IsAssignableFrom(t)) return typeof(TextMeshProUGUI);
            if (t.IsAssignableFrom(typeof(Image))) return typeof(Image);
            if (t.IsAssignableFrom(typeof(HorizontalLayoutGroup))) return typeof(HorizontalLayoutGroup);
            Type[] types;
            try { types = t.Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(x => x != null).ToArray(); }
            return types.Where(x => !x.IsAbstract && !x.IsInterface && t.IsAssignableFrom(x)).OrderBy(x => x.FullName, StringComparer.Ordinal).FirstOrDefault();
        }
    }
}
