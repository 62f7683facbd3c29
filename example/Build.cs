// The host's part: what Unity loads from the scene files, built in code. No art: blank placeholders.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    public static GameObject Obj(string _name, Transform _parent = null, Vector3 _localPos = default(Vector3))
    {
        GameObject gm = new GameObject(_name);
        if (_parent != null)
        {
            gm.transform.parent = _parent;
        }
        gm.transform.localPosition = _localPos;
        return gm;
    }

    public static T Add<T>(string _name, Transform _parent = null, Vector3 _localPos = default(Vector3)) where T : Component
    {
        return Obj(_name, _parent, _localPos).AddComponent<T>();
    }

    // A solid box collider of the given size.
    public static BoxCollider Box(string _name, Transform _parent, Vector3 _localPos, Vector3 _size, bool _trigger = false)
    {
        BoxCollider col = Add<BoxCollider>(_name, _parent, _localPos);
        col.size = _size;
        col.isTrigger = _trigger;
        return col;
    }

    // Each named field gets an object of that name holding a component of the field's type (a GameObject
    // or Transform field gets the object itself); an InputField also gets its child Text.
    public static void Wire(object _target, Transform _parent, params string[] _fields)
    {
        foreach (string field in _fields)
        {
            FieldInfo fi = _target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            GameObject gm = Obj(field, _parent);
            object value = gm;
            if (fi.FieldType == typeof(Transform))
            {
                value = gm.transform;
            }
            else if (fi.FieldType != typeof(GameObject))
            {
                value = gm.AddComponent(fi.FieldType);
            }
            if (fi.FieldType == typeof(InputField))
            {
                Add<Text>(field + " Text", gm.transform);
            }
            fi.SetValue(_target, value);
        }
    }

    // An object that Unity would hold only as a prefab: a template that Instantiate clones.
    public static GameObject Prefab(string _name, params Type[] _components)
    {
        GameObject gm = Host.Prefab(_name);
        foreach (Type t in _components)
        {
            gm.AddComponent(t);
        }
        return gm;
    }
}
