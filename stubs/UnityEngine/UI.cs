// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events, Canvas and CanvasGroup):
// the components as plain state holders; a Button's onClick runs its listeners when the host clicks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float planeDistance { get; set; } = 100f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.Events
{
    public class UnityEventBase
    {
        protected List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() { listeners.Clear(); }

        /// <summary>A listener that throws is logged, and the others still run, as in the engine.</summary>
        protected static void Run(System.Action listener)
        {
            try { listener(); }
            catch (System.Exception e) { Debug.LogException(e); }
        }

        /// <summary>True where a listener is the handler Class.Method (for the host's "click Class.Method").</summary>
        public bool Handles(string className, string methodName)
        {
            return listeners.Any(d => d.Method.Name == methodName && (d.Target?.GetType().Name == className || d.Method.DeclaringType?.Name == className)
                || methodName == null && d.Method.Name == className);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { foreach (UnityAction l in listeners.ToList()) Run(() => l()); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg) { foreach (UnityAction<T0> l in listeners.ToList()) Run(() => l(arg)); }
    }

    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);
}

namespace UnityEngine.UI
{
    public class UIBehaviour : MonoBehaviour { }

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Image : Graphic
    {
        private static readonly Material defaultMaterial = new Material { name = "Default UI Material" };
        private Material ownMaterial;
        /// <summary>The default UI material until one is set, as the engine hands out.</summary>
        public Material material { get { return ownMaterial ?? defaultMaterial; } set { ownMaterial = value; } }
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor;
        public float colorMultiplier, fadeDuration;
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition
        {
            None, ColorTint
        }

        public Transition transition { get; set; } = Transition.ColorTint;

        /// <summary>The active, enabled selectables, in the order they were enabled.</summary>
        public static List<Selectable> allSelectables = new List<Selectable>();

        private void OnEnable() { allSelectables.Add(this); }

        private void OnDisable() { allSelectables.Remove(this); }

        public Selectable FindSelectableOnLeft() { return FindSelectable(-Vector3.right); }
        public Selectable FindSelectableOnRight() { return FindSelectable(Vector3.right); }
        public Selectable FindSelectableOnUp() { return FindSelectable(Vector3.up); }
        public Selectable FindSelectableOnDown() { return FindSelectable(-Vector3.up); }

        /// <summary>The nearest selectable that lies in the given direction from this one.</summary>
        private Selectable FindSelectable(Vector3 dir)
        {
            Selectable best = null;
            float bestScore = 0f;
            foreach (var other in allSelectables)
            {
                if (other == this || !other.interactable) continue;
                var delta = other.transform.position - transform.position;
                float dot = delta.x * dir.x + delta.y * dir.y + delta.z * dir.z;
                if (dot <= 0f) continue;
                float score = dot / (delta.magnitude * delta.magnitude);
                if (score > bestScore)
                {
                    bestScore = score;
                    best = other;
                }
            }
            return best;
        }

        public bool interactable { get; set; } = true;
        /// <summary>
        /// Without a set this is an all-zero block with colorMultiplier 0; Unity's Selectable
        /// starts from ColorBlock.defaultColorBlock.
        /// </summary>
        public ColorBlock colors { get; set; }
        public virtual void Select() { EventSystems.EventSystem.current?.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        private bool on;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>Of the toggles in a group, turning one on turns the others off, and the one on stays on.</summary>
        public ToggleGroup group { get; set; }

        public bool isOn
        {
            get { return on; }
            set
            {
                var others = group == null ? new List<Toggle>() : Host.AllObjects().SelectMany(g => g.GetComponents<Toggle>()).Where(t => t != this && t.group == group && t.on).ToList();
                if (on == value || !value && group != null && others.Count == 0) return;
                on = value;
                if (value)
                    foreach (var other in others)
                    {
                        other.on = false;
                        other.onValueChanged.Invoke(false);
                    }
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : UIBehaviour { }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        public class SubmitEvent : UnityEvent<string> { }

        private string value = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public string text
        {
            get { return value; }
            set
            {
                if (this.value == (value ?? "")) return;
                this.value = value ?? "";
                onValueChanged.Invoke(this.value);
            }
        }

        public int selectionAnchorPosition { get; set; }

        public void MoveTextEnd(bool shift) { if (!shift) selectionAnchorPosition = value.Length; }

        /// <summary>
        /// True as soon as the field is the selected object; in Unity, isFocused turns true only
        /// once ActivateInputField takes effect on a later update.
        /// </summary>
        public bool isFocused { get { return EventSystems.EventSystem.current?.currentSelectedGameObject == gameObject; } }

        public void ActivateInputField() { Select(); }
    }

    /// <summary>A drag on an enabled scroll view reports the move to onValueChanged; it does not move the content (panning is the engine's).</summary>
    public class ScrollRect : UIBehaviour, EventSystems.IBeginDragHandler, EventSystems.IDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public void OnBeginDrag(EventSystems.PointerEventData eventData) { }
        /// <summary>
        /// Listeners get the pointer's drag delta here; Unity's ScrollRect passes its normalized
        /// scroll position whenever the content moves.
        /// </summary>
        public void OnDrag(EventSystems.PointerEventData eventData) { if (enabled) onValueChanged.Invoke(eventData.delta); }

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public RectTransform content { get; set; }
        /// <summary>
        /// A plain value here: setting it moves no content, while Unity's setter scrolls the
        /// content to that position.
        /// </summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    /// <summary>Scales with the screen size: the scale factor lies between the width and height ratios by matchWidthOrHeight, in log space, and the canvas takes the screen's size over it.</summary>
    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// Defaults to 1920 by 1080 and always scales with the screen; Unity's CanvasScaler
        /// defaults to 800 by 600 in constant pixel size mode.
        /// </summary>
        public Vector2 referenceResolution { get; set; } = new Vector2(1920, 1080);
        public float matchWidthOrHeight { get; set; }

        private void Update()
        {
            // Only the rect's size is written and the Canvas's scaleFactor stays as it is, whereas
            // Unity's scaler sets the scale factor on the canvas.
            var scale = (float)Math.Pow(2, Mathf.Lerp((float)Math.Log(Screen.width / referenceResolution.x, 2), (float)Math.Log(Screen.height / referenceResolution.y, 2), matchWidthOrHeight));
            ((RectTransform)transform).sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
        }
    }
}
