// Stand-in for UnityEngine.UI and the canvas components: they hold their values, raise their events and print through `show`.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public RenderMode renderMode { get; set; }
        public static void ForceUpdateCanvases() { }
    }
    public abstract class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material { get; set; }
        public Material sharedMaterial { get; set; }
        /// <summary>
        /// True whenever the renderer is enabled; Unity reports true only while some camera sees
        /// it.
        /// </summary>
        public bool isVisible => enabled;
    }
    /// <summary>A world sprite; `show` lists it once a sprite is set, while it is enabled.</summary>
    public sealed class SpriteRenderer : Renderer, IShown
    {
        string IShown.Show() => sprite == null || !enabled ? null : $"sprite {name}: {sprite.name}";
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public Material material { get; set; }
        public RectTransform rectTransform => (RectTransform)transform;
        /// <summary>
        /// Sets the graphic's color alpha at once and ignores the duration; Unity tweens the
        /// CanvasRenderer's alpha over the duration and leaves color as it is.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => color = new Color(color.r, color.g, color.b, alpha);
        /// <summary>
        /// Also immediate here, where Unity tweens the CanvasRenderer color.
        /// </summary>
        public void CrossFadeColor(Color c, float duration, bool ignoreTimeScale, bool useAlpha) => color = c;
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
    }
    public abstract class MaskableGraphic : Graphic { public bool maskable { get; set; } = true; }

    public class Image : MaskableGraphic, IShown
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool preserveAspect { get; set; }
        /// <summary>
        /// Does nothing; Unity resizes the rect to the sprite's pixel size.
        /// </summary>
        public void SetNativeSize() { }
        /// <summary>An image shows its sprite's name once a sprite is set (a filled one, its fill too).</summary>
        string IShown.Show() => sprite == null ? null : $"image {name}: {sprite.name}" + (type == Type.Filled ? $" {fillAmount:0.00}" : "");
    }
    public class RawImage : MaskableGraphic { public Texture texture { get; set; } }

    public class Text : MaskableGraphic, IShown
    {
        public virtual string text { get; set; } = "";
        public int fontSize { get; set; }
        public string Show() => string.IsNullOrEmpty(text) ? null : $"text {name}: {text}";
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        /// <summary>Interactable and no CanvasGroup above it that blocks interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
                if (g != null && g.ignoreParentGroups) break;
            }
            return true;
        }
        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
        public Navigation navigation { get; set; }
    }
    public struct Navigation { public enum Mode { None, Horizontal, Vertical, Automatic, Explicit } public Mode mode { get; set; } }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler, IShown
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData e)
        {
            // The console message belongs to this stub; Unity ignores such a click silently.
            if (!IsActive() || !IsInteractable()) { Console.WriteLine($"[player] '{name}' is not interactable"); return; }
            onClick.Invoke();
        }
        public void OnSubmit(BaseEventData e) => OnPointerClick(null);
        public string Show() => $"button {name}{(IsInteractable() ? "" : " (disabled)")}";
    }

    public class Toggle : Selectable, IPointerClickHandler, IShown
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool _isOn;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public ToggleGroup group { get; set; }
        public bool isOn { get => _isOn; set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); } }
        public void SetIsOnWithoutNotify(bool v) => _isOn = v;
        public void OnPointerClick(PointerEventData e)
        {
            if (!IsActive() || !IsInteractable()) { Console.WriteLine($"[player] '{name}' is not interactable"); return; }
            isOn = !isOn;
        }
        public string Show() => $"toggle {name}: {(isOn ? "on" : "off")}{(IsInteractable() ? "" : " (disabled)")}";
    }
    /// <summary>
    /// Nothing is tracked here: AnyTogglesOn always gives false and turning a toggle on leaves the
    /// others on, whereas Unity's group switches the rest off.
    /// </summary>
    public class ToggleGroup : UIBehaviour { public bool allowSwitchOff { get; set; } public bool AnyTogglesOn() => false; public void SetAllTogglesOff(bool s = true) { } }

    public class Slider : Selectable, ISlidable, IShown
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float _value;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public float normalizedValue { get => Mathf.InverseLerp(minValue, maxValue, value); set => this.value = Mathf.Lerp(minValue, maxValue, value); }
        public float value
        {
            get => _value;
            set
            {
                var v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
                if (v == _value) return;
                _value = v; onValueChanged.Invoke(v);
            }
        }
        /// <summary>
        /// Clamps but does not round when wholeNumbers is set; Unity rounds here as in the value
        /// setter.
        /// </summary>
        public void SetValueWithoutNotify(float v) => _value = Mathf.Clamp(v, minValue, maxValue);
        void ISlidable.Slide(float v) => value = v;
        public string Show() => $"slider {name}: {value:0.##}";
    }
    public class Scrollbar : Selectable { public float value { get; set; } public float size { get; set; } }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1f;
        public float horizontalNormalizedPosition { get; set; }
        public Vector2 normalizedPosition { get; set; }
        public bool vertical { get; set; } = true;
        public bool horizontal { get; set; }
        public void StopMovement() { }
    }

    public class Dropdown : Selectable, IChoosable, IShown
    {
        [Serializable] public class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string text) { this.text = text; } }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        int _value;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public Text captionText { get; set; }
        /// <summary>
        /// Stores any index without clamping; Unity clamps it to the options' range.
        /// </summary>
        public int value { get => _value; set { if (_value == value) return; _value = value; onValueChanged.Invoke(value); } }
        public void AddOptions(List<string> o) => options.AddRange(o.Select(s => new OptionData(s)));
        public void AddOptions(List<OptionData> o) => options.AddRange(o);
        public void ClearOptions() { options.Clear(); _value = 0; }
        public void RefreshShownValue() { }
        public void SetValueWithoutNotify(int v) => _value = v;
        void IChoosable.Choose(int i) => value = i;
        public string Show() => $"dropdown {name}: {(value < options.Count ? options[value].text : "")} [{string.Join("|", options.Select(o => o.text))}]";
    }

    public class InputField : Selectable, ITypable, IShown
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        string _text = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public string text { get => _text; set { value ??= ""; if (_text == value) return; _text = value; onValueChanged.Invoke(value); } }
        public void ActivateInputField() { }
        void ITypable.Type(string t) { text = t; onEndEdit.Invoke(t); }
        public string Show() => $"input {name}: {text}";
    }

    public abstract class LayoutGroup : UIBehaviour { public int spacing { get; set; } }
    public class HorizontalLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : LayoutGroup { }
    public class GridLayoutGroup : LayoutGroup { public int constraintCount { get; set; } }
    public class ContentSizeFitter : UIBehaviour { }
    public class LayoutElement : UIBehaviour { public float preferredWidth { get; set; } public float preferredHeight { get; set; } public float minHeight { get; set; } }
    public class Mask : UIBehaviour { }
    public class CanvasScaler : UIBehaviour { }
    public class GraphicRaycaster : UIBehaviour { }
    /// <summary>
    /// Both rebuild calls do nothing, and no layout group here moves its children, unlike Unity.
    /// </summary>
    public static class LayoutRebuilder { public static void ForceRebuildLayoutImmediate(RectTransform r) { } public static void MarkLayoutForRebuild(RectTransform r) { } }
}
