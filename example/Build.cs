using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers the scene and prefab builders share: they make the objects a scene holds in the engine.
/// A scene is built under inactive roots and activated at the end, so every Awake finds its children.
/// </summary>
public static class Build {

    /// <summary>A plain object under a parent (null: the scene root), inactive when active is false.</summary>
    public static GameObject Obj(string name, Transform parent = null, bool active = true) {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(active);
        if (parent != null) gameObject.transform.SetParent(parent, false);
        return gameObject;
    }

    /// <summary>A UI object with a RectTransform.</summary>
    public static GameObject UI(string name, Transform parent = null, bool active = true) {
        GameObject gameObject = new GameObject(name, typeof(RectTransform));
        gameObject.SetActive(active);
        if (parent != null) gameObject.transform.SetParent(parent, false);
        return gameObject;
    }

    public static Text Text(string name, Transform parent, string text = "") {
        Text textComponent = UI(name, parent).AddComponent<Text>();
        textComponent.text = text;
        return textComponent;
    }

    public static Image Image(string name, Transform parent) {
        return UI(name, parent).AddComponent<Image>();
    }

    public static RawImage RawImage(string name, Transform parent) {
        return UI(name, parent).AddComponent<RawImage>();
    }

    /// <summary>A UI object with a child "Text" holding the given text, as the windows' rows are.</summary>
    public static GameObject Row(string name, Transform parent, params string[] imageChildren) {
        GameObject row = UI(name, parent);
        Text("Text", row.transform);
        foreach (string child in imageChildren) Image(child, row.transform);
        return row;
    }

    /// <summary>
    /// A prefab template: an active object under an inactive holder, so it gets no messages and stays off
    /// the screen, while Instantiate gives active copies. Build its children and components on it.
    /// </summary>
    public static GameObject Prefab(string name) {
        GameObject holder = Obj("Prefab " + name, null, false);
        return Obj(name, holder.transform);
    }

}
