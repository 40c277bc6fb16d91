/*
 * Component look-ups that accept a GameObject, a Component or null and answer null where the
 * engine would throw; GetComponentUnlikely is used where the object usually lacks the component.
 * NullOutObjectReferences clears a destroyed component's references to engine objects so they can
 * be collected, and CopyComponent adds a copy of a component, with its fields, to another object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class ComponentUtils {
    private static readonly Dictionary<Type, FieldInfo[]> s_referenceFields = new Dictionary<Type, FieldInfo[]>();

    public static GameObject GetGameObject(this object obj) {
        GameObject go = obj as GameObject;
        if (go != null)
            return go;
        Component component = obj as Component;
        return component != null ? component.gameObject : null;
    }

    public static T GetComponent<T>(object obj) {
        GameObject go = GetGameObject(obj);
        return go != null ? go.GetComponent<T>() : default(T);
    }

    public static T GetComponentUnlikely<T>(this object obj) {
        return GetComponent<T>(obj);
    }

    public static T CopyComponent<T>(T source, GameObject target) where T : Component {
        Type type = source.GetType();
        Component copy = target.AddComponent(type);
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                field.SetValue(copy, field.GetValue(source));
        return (T)copy;
    }

    public static void NullOutObjectReferences(this object obj) {
        if (obj == null)
            return;
        Type type = obj.GetType();
        FieldInfo[] fields;
        if (!s_referenceFields.TryGetValue(type, out fields)) {
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Object).IsAssignableFrom(field.FieldType) && !field.IsInitOnly)
                        list.Add(field);
            fields = list.ToArray();
            s_referenceFields[type] = fields;
        }
        foreach (FieldInfo field in fields)
            field.SetValue(obj, null);
    }

    public static void Cleanup() {
        s_referenceFields.Clear();
    }
}
