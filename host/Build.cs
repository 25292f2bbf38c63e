// The host's one helper for building objects in code: sets serialized fields (private ones too) as the editor's inspector would.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using FMODUnity;
using MB_Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Host
{
    static class Build
    {
        public static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            if (parent) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        public static Image Img(Transform parent, string name) => Go(name, parent).Add<Image>();

        public static RectTransform Rect(Transform parent, string name) => Go(name, parent).GetComponent<RectTransform>();

        /// Adds a component (or takes the one already there) and sets the given fields: "name", value, ...
        public static T Add<T>(this GameObject go, params object[] fields) where T : Component
        {
            var c = go.GetComponent<T>() ?? go.AddComponent<T>();
            return c.Set(fields);
        }

        public static T Set<T>(this T target, params object[] fields)
        {
            for (int i = 0; i < fields.Length; i += 2) SetField(target, (string)fields[i], fields[i + 1]);
            return target;
        }

        static void SetField(object target, string name, object value)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, all) ?? t.GetField($"<{name}>k__BackingField", all);
                if (f != null) { f.SetValue(target, Fit(value, f.FieldType)); return; }
                if (t.GetProperty(name, all) is PropertyInfo p && p.CanWrite) { p.SetValue(target, Fit(value, p.PropertyType)); return; }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        // A GameObject given for a component field gives its component; an array given for a list (or another array type) is copied into one.
        static object Fit(object value, Type type)
        {
            if (value is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            if (value is string path && type == typeof(EventReference)) return new EventReference { Path = path };
            if (value is Array a && !type.IsArray && typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                var element = type.GetGenericArguments()[0];
                foreach (var item in a) list.Add(Fit(item, element));
                return list;
            }
            if (value is Array b && type.IsArray && b.GetType() != type)
            {
                var arr = Array.CreateInstance(type.GetElementType(), b.Length);
                for (int i = 0; i < b.Length; i++) arr.SetValue(Fit(b.GetValue(i), type.GetElementType()), i);
                return arr;
            }
            return value;
        }

        /// A text; term is its I2 term (the text stays as given without a translation).
        public static TextMeshProUGUI Text(Transform parent, string name, string text = "", string term = null)
        {
            var t = Go(name, parent).Add<TextMeshProUGUI>();
            t.text = text;
            if (term != null) t.gameObject.Add<I2.Loc.Localize>("mTerm", term);
            return t;
        }

        /// A text whose `backticked` words are typed; term is its I2 term (the text stays as given without a translation).
        public static TextWithWordObject Words(Transform parent, string name, string rawText, string term = null)
        {
            var go = Go(name, parent);
            var words = go.Add<TextWithWordObject>("text_ui", go.Add<TextMeshProUGUI>(), "_rawText", rawText);
            if (term != null) go.Add<I2.Loc.Localize>("mTerm", term);
            return words;
        }

        /// A key button: the key's label shows under the button's name.
        public static ButtonKeyObject Key(Transform parent, string name, Key key)
        {
            var go = Go(name, parent);
            var button = go.Add<ButtonKeyObject>("keyCode", key);
            go.Add<ButtonKeyView>("group", go.Add<CanvasGroup>(), "keyText", Text(go.transform, name));
            return button;
        }

        /// Reads a serialized field (private ones too).
        public static T Get<T>(this object target, string name)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return (T)f.GetValue(target);
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public static T Child<T>(this GameObject root, string name) where T : Component =>
            root.GetComponentsInChildren<T>(true).First(c => c.name == name);

        public static string Sfx(string path) => AudioManager2.SFX_EVENT_PATH + path;
    }
}
