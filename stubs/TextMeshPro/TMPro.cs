// Stand-in for TextMeshPro: text, input field and dropdown components that hold their values, raise their events
// and print through the player's `show`.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { Left, Center, Right, TopLeft, Top, TopRight, Justified }
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4 }
    public class TMP_FontAsset : ScriptableObject { }
    public class TMP_SpriteAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic, IShown
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get; set; } = 36;
        public FontStyles fontStyle { get; set; }
        public TMP_FontAsset font { get; set; }
        public TMP_SpriteAsset spriteAsset { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public bool enableWordWrapping { get; set; } = true;
        public bool richText { get; set; } = true;
        public int maxVisibleCharacters { get; set; } = 99999;
        public float alpha { get => color.a; set => color = new Color(color.r, color.g, color.b, value); }
        public Color faceColor { get => color; set => color = value; }
        /// <summary>
        /// This is a fixed estimate of half the font size per character, tags included, unlike
        /// TextMeshPro, which measures the laid-out text. preferredHeight likewise assumes a single
        /// line.
        /// </summary>
        public float preferredWidth => text.Length * fontSize * 0.5f;
        public float preferredHeight => fontSize;
        /// <summary>
        /// Rebuilt from the text on every read. Its characterCount counts tag characters too,
        /// whereas TextMeshPro's comes from the last mesh generation and excludes rich-text tags.
        /// </summary>
        public TMP_TextInfo textInfo => new TMP_TextInfo(text);
        public void SetText(string t) => text = t;
        public void SetText(string format, float a) => text = string.Format(format.Replace("{0}", "{0:0.##}"), a);
        /// <summary>
        /// Does nothing, unlike TextMeshPro, which regenerates the text mesh and textInfo.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
        public string GetParsedText() => System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", "");
        public virtual string Show() => string.IsNullOrEmpty(text) ? null : $"text {name}: {text}";
    }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    /// <summary>Links are the &lt;link="id"&gt; tags of the text, in order.</summary>
    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo;
        public int linkCount => linkInfo.Length;
        public int characterCount;
        public TMP_TextInfo(string text)
        {
            characterCount = text.Length;
            linkInfo = System.Text.RegularExpressions.Regex.Matches(text, "<link=\"?([^\">]*)\"?>(.*?)</link>")
                .Select(m => new TMP_LinkInfo { id = m.Groups[1].Value, linkText = m.Groups[2].Value }).ToArray();
        }
    }
    public struct TMP_LinkInfo
    {
        internal string id, linkText;
        public string GetLinkID() => id;
        public string GetLinkText() => linkText;
    }
    public static class TMP_TextUtilities
    {
        /// <summary>Without a pointer on a screen, the link under it is the first link of the text.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) => text.textInfo.linkCount > 0 ? 0 : -1;
    }

    public class TMP_InputField : Selectable, ITypable, IShown
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        string _text = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public int characterLimit { get; set; }
        public bool readOnly { get; set; }
        public Graphic placeholder { get; set; }
        public TMP_Text textComponent { get; set; }
        public int caretPosition { get; set; }
        public bool isFocused { get; private set; }
        public string text
        {
            get => _text;
            set { value ??= ""; if (_text == value) return; _text = value; onValueChanged.Invoke(value); }
        }
        public void SetTextWithoutNotify(string t) => _text = t ?? "";
        public void ForceLabelUpdate() { }
        public void ActivateInputField() { isFocused = true; onSelect.Invoke(_text); }
        public void DeactivateInputField(bool clearSelection = false) => isFocused = false;
        public override void Select() { base.Select(); ActivateInputField(); }
        void ITypable.Type(string t) { text = t; onEndEdit.Invoke(t); }
        string IShown.Show() =>
            $"input {name}{(contentType == ContentType.Password ? " (password)" : "")}: {(contentType == ContentType.Password ? new string('*', text.Length) : text)}{(IsInteractable() ? "" : " (disabled)")}";
    }

    public class TMP_Dropdown : Selectable, IChoosable, IShown
    {
        [Serializable] public class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string text) { this.text = text; } public OptionData(string text, Sprite image) { this.text = text; this.image = image; } }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        int _value;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public TMP_Text captionText { get; set; }
        public RectTransform template { get; set; }
        public int value
        {
            get => _value;
            set { value = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1)); if (_value == value) return; _value = value; RefreshShownValue(); onValueChanged.Invoke(value); }
        }
        public void AddOptions(List<string> o) { options.AddRange(o.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> o) { options.AddRange(o); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); _value = 0; RefreshShownValue(); }
        public void RefreshShownValue() { if (captionText != null) captionText.text = _value < options.Count ? options[_value].text : ""; }
        /// <summary>
        /// Stores the index without clamping it, unlike TMP_Dropdown, which clamps to the option
        /// range even when not notifying.
        /// </summary>
        public void SetValueWithoutNotify(int v) { _value = v; RefreshShownValue(); }
        /// <summary>Opening and closing the option list changes nothing that the console shows.</summary>
        public void Show() { }
        public void Hide() { }
        void IChoosable.Choose(int i) => value = i;
        string IShown.Show() => $"dropdown {name}: {(_value < options.Count ? options[_value].text : "")} [{string.Join("|", options.Select(o => o.text))}]";
    }
}
