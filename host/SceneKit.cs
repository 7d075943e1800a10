// Small builders for the host's scenes and prefabs: objects, labels, buttons and the other NGUI widgets.
using System;
using UnityEngine;

public static class SceneKit
{
    /// <summary>
    /// The GameObject constructor adds the components. With a null parent the object stays at the
    /// root.
    /// </summary>
    public static GameObject Go(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent != null) go.transform.parent = parent;
        return go;
    }

    /// <summary>
    /// T is among the added components, so GetComponent&lt;T&gt; finds the one just made.
    /// </summary>
    public static T Add<T>(string name, Transform parent) where T : Component { return Go(name, parent, typeof(T)).GetComponent<T>(); }

    /// <summary>
    /// A null shader is passed, so the material only carries its name.
    /// </summary>
    public static Material Mat(string name) { return new Material((Shader)null) { name = name }; }

    // The seven skins (0..6) players and model previews choose from.
    public static Material[] Skins(string prefix)
    {
        Material[] skins = new Material[7];
        // Skins("") names them Skin0 to Skin6, and a prefix such as Enemy gives EnemySkin0 to
        // EnemySkin6.
        for (int i = 0; i < skins.Length; i++) skins[i] = Mat(prefix + "Skin" + i);
        return skins;
    }

    public static UILabel Label(Transform parent, string name, string text)
    {
        UILabel label = Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    public static UIButton Button(Transform parent, string name, string text, GameObject target, string function)
    {
        UIButton button = Add<UIButton>(name, parent);
        button.target = target;
        button.functionName = function;
        // The caption lives in a child object named Label, not on the button object itself.
        Label(button.transform, "Label", text);
        return button;
    }
}
