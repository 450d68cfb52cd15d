// Stand-in for the game's ships, HUD and menus: Ship, MessageHud (prints each message), TextInput (the
// host hands it the typed text), Minimap (pins, each shown by a UI Image of its icon), ButtonSfx, ZSFX,
// AudioMan, Localization (the selected language and $key words) and Menu (Escape opens it).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Splatform;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>Sits on a ship's root, which carries the deck colliders and a child named mast.</summary>
public class Ship : MonoBehaviour { }

public class MessageHud : MonoBehaviour
{
    public enum MessageType { Center = 2 }
    public static MessageHud instance;
    private void Awake() { instance = this; }
    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null, bool fixAtlas = false) =>
        Console.WriteLine("message: " + Localization.instance.Localize(text));
}

public class TextInput : MonoBehaviour
{
    public static TextInput instance;
    private TextReceiver m_queuedSign;
    private int m_charLimit;
    private void Awake() { instance = this; }
    public void RequestText(TextReceiver sign, string topic, int charLimit)
    {
        m_queuedSign = sign; m_charLimit = charLimit;
        Console.WriteLine("text input: " + Localization.instance.Localize(topic) + " (" + charLimit + " characters)");
    }
    /// <summary>The host's part: the player typed the text and pressed Enter.</summary>
    public bool OnEnter(string text)
    {
        if (m_queuedSign == null) return false;
        TextReceiver receiver = m_queuedSign; m_queuedSign = null;
        receiver.SetText(text.Length > m_charLimit ? text.Substring(0, m_charLimit) : text);
        return true;
    }
}

public class Minimap : MonoBehaviour
{
    public enum PinType { Icon0 }

    public class PinData
    {
        public Sprite m_icon;
        public Vector3 m_pos;
        public Image m_iconElement;
    }

    public static Minimap instance;
    public readonly List<PinData> m_pins = new List<PinData>();
    private void Awake() { instance = this; }
    public PinData AddPin(Vector3 pos, PinType type, string name, bool save, bool isChecked, long ownerID, PlatformUserID author)
    {
        var pin = new PinData { m_pos = pos };
        m_pins.Add(pin);
        return pin;
    }
    public void RemovePin(PinData pin) { if (m_pins.Remove(pin) && pin.m_iconElement) Destroy(pin.m_iconElement.gameObject); }
    /// <summary>Each pin gets a UI Image under the map, showing its icon at its place.</summary>
    private void Update()
    {
        foreach (PinData pin in m_pins) {
            if (!pin.m_iconElement) {
                GameObject element = new GameObject("pin", typeof(RectTransform), typeof(Image));
                element.transform.SetParent(transform, false);
                pin.m_iconElement = element.GetComponent<Image>();
            }
            pin.m_iconElement.sprite = pin.m_icon;
            pin.m_iconElement.rectTransform.localPosition = new Vector3(pin.m_pos.x, pin.m_pos.z, 0f);
        }
    }
}

public class ButtonSfx : MonoBehaviour { public GameObject m_sfxPrefab; }

public class ZSFX : MonoBehaviour
{
    public AudioClip[] m_audioClips;
    public float m_minVol = 1f, m_maxVol = 1f;
}

public class AudioMan : MonoBehaviour
{
    public static AudioMan instance;
    public AudioMixerGroup m_guiMixer;
    private void Awake() { instance = this; }
}

public class Localization
{
    private static Localization m_instance;
    private readonly Dictionary<string, string> m_words = new Dictionary<string, string>();
    private string m_language = "English";
    public static Localization instance => m_instance ?? (m_instance = new Localization());
    public string GetSelectedLanguage() => m_language;
    public void SetLanguage(string language) => m_language = language;
    public void AddWord(string key, string text) => m_words[key] = text;
    /// <summary>Replaces each $key that has a word; other text stays as it is.</summary>
    public string Localize(string text) => Regex.Replace(text ?? "", @"\$(\w+)", match => m_words.TryGetValue(match.Groups[1].Value, out string word) ? word : match.Value);
}

public class Menu : MonoBehaviour
{
    public static Menu instance;
    private bool m_open;
    private void Awake() { instance = this; }
    public static bool IsVisible() => instance && instance.m_open;
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        if (!Input.GetKeyDown(KeyCode.Escape)) return;
        m_open = !m_open;
        Console.WriteLine(m_open ? "game menu: open" : "game menu: closed");
    }
}
