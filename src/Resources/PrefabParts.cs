using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The pieces the Resources registrations build prefabs from: named objects holding only the
/// components and values the scripts look up.
/// </summary>
public static class PrefabParts {
    public static GameObject Node(string name, Transform parent) {
        GameObject go = new GameObject(name);
        if (parent != null) {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    public static T Node<T>(string name, Transform parent) where T : Component {
        return Node(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// A UI object: a RectTransform in place of the plain Transform.
    /// </summary>
    public static GameObject UINode(string name, Transform parent) {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    public static Text Label(string name, Transform parent, string text = "") {
        Text label = UINode(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A button whose click calls the handler; a handler on a component of the same prefab is
    /// rebound to each clone.
    /// </summary>
    public static Button Button(string name, Transform parent, UnityAction onClick) {
        GameObject go = UINode(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        if (onClick != null) {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    /// <summary>
    /// A coin meter: the label showing the coins, counting up through its HudCoins.
    /// </summary>
    public static UICoinMeter CoinMeter(string name, string labelName) {
        UICoinMeter meter = UINode(name, null).AddComponent<UICoinMeter>();
        meter.label = Label(labelName, meter.transform, "0");
        meter.hudCoins = meter.label.gameObject.AddComponent<HudCoins>();
        return meter;
    }

    public static Animator Animator(string name, Transform parent) {
        return Node<Animator>(name, parent);
    }

    public static AudioSource Sound(string name, Transform parent) {
        AudioSource source = Node<AudioSource>(name, parent);
        source.clip = Clip(name);
        return source;
    }

    /// <summary>A blank, named clip: the sound's placeholder.</summary>
    public static AudioClip Clip(string name) {
        AudioClip clip = new AudioClip();
        clip.name = name;
        return clip;
    }
}
