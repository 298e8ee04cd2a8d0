// Stand-in for the Unity engine's UI (UnityEngine.UI), events (UnityEngine.Events) and event system
// (UnityEngine.EventSystems): data holders the scripts set and read, and events that call their listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public abstract class UnityEventBase
    {
        internal List<Delegate> listeners = new List<Delegate>();

        internal UnityEventBase CloneRemapped(Func<Delegate, Delegate> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = listeners.Select(remap).ToList();
            return copy;
        }

        protected void Fire(params object[] args) { foreach (var d in listeners.ToArray()) d.DynamicInvoke(args); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { Fire(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0) { Fire(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public Material material;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        /// <summary>
        /// Sets the alpha at once and ignores duration and ignoreTimeScale; Unity fades the alpha
        /// over the given duration.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public int fontSize = 14;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public Sprite sprite;
        /// <summary>
        /// Reads and writes sprite itself; in Unity overrideSprite is separate, and setting it
        /// leaves sprite unchanged while the getter falls back to sprite when no override is set.
        /// </summary>
        public Sprite overrideSprite { get { return sprite; } set { sprite = value; } }
        public Type type;
        public float fillAmount = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;
        ToggleGroup toggleGroup;
        bool value;

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set { toggleGroup = value; if (value != null && this.value) value.NotifyOn(this); }
        }

        public bool isOn
        {
            get { return value; }
            set
            {
                if (this.value == value) return;
                if (!value && toggleGroup != null && !toggleGroup.allowSwitchOff && toggleGroup.ActiveToggles().All(t => t == this)) return;
                this.value = value;
                if (value && toggleGroup != null) toggleGroup.NotifyOn(this);
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        Toggle[] Members() { return Object.FindObjectsOfType<Toggle>().Concat(GameObject.all.SelectMany(g => g.GetComponents<Toggle>())).Distinct().Where(t => t.group == this).ToArray(); }

        internal void NotifyOn(Toggle on)
        {
            foreach (var t in Members()) if (t != on && t.isOn) { allowSwitchOffOnce(t); }
        }

        void allowSwitchOffOnce(Toggle t)
        {
            bool keep = allowSwitchOff;
            allowSwitchOff = true;
            t.isOn = false;
            allowSwitchOff = keep;
        }

        public IEnumerable<Toggle> ActiveToggles() { return Members().Where(t => t.isOn); }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        string value = "";
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Graphic placeholder;
        public Text textComponent;

        public string text
        {
            get { return value; }
            set { this.value = value ?? ""; if (textComponent != null) textComponent.text = this.value; onValueChanged.Invoke(this.value); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal, vertical = true;
        public float verticalNormalizedPosition = 1f;
        public float horizontalNormalizedPosition;
        public Vector2 normalizedPosition { get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); } set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; } }
        public Vector2 velocity;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        /// <summary>
        /// These layout hooks do nothing, so no child sizes or positions are ever computed; Unity's
        /// layout groups arrange their children here.
        /// </summary>
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public bool childControlHeight, childControlWidth, childForceExpandHeight, childForceExpandWidth;
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None = 0, WidthControlsHeight = 1, HeightControlsWidth = 2, FitInParent = 3, EnvelopeParent = 4 }
        public AspectMode aspectMode;
        public float aspectRatio = 1f;
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight;
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Both calls do nothing here; Unity marks or recomputes the layout of the given
        /// RectTransform.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { }
        public static void ForceRebuildLayoutImmediate(RectTransform rect) { }
    }
}
