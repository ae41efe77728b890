// Stand-in for the Unity engine (UI, events, event system): UI components keep their values and raise
// their events as Unity's do (Slider clamps its value, Toggle and Slider call onValueChanged on a
// change, Button.onClick is invoked by whoever presses it); nothing is drawn. The layout components
// run a plain vertical layout at the end of each frame; the overlay Canvas covers the host's screen.
// EventSystem answers pointer-over-UI from the host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction c in calls.ToList()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in calls.ToList()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    // UI components live on RectTransforms (the event system itself does not).
    public class UIBehaviour : MonoBehaviour
    {
        internal override void OnAdded() { if (!(this is EventSystem)) go.AddComponent<RectTransform>(); }
    }

    // current is the enabled EventSystem in the scene, or a built-in one when the scene has none.
    public class EventSystem : UIBehaviour
    {
        static readonly EventSystem fallback = new EventSystem();
        public static EventSystem current => World.LiveComponents().OfType<EventSystem>().FirstOrDefault(e => e.isActiveAndEnabled) ?? fallback;
        public bool IsPointerOverGameObject(int pointerId) => UnityHost.PointerOverUI;
    }
}

namespace UnityEngine
{
    // A root overlay canvas covers the screen: its rectangle is the screen size, centred on it.
    public class Canvas : Behaviour
    {
        bool IsRoot { get { for (Transform t = transform.parentT; t != null; t = t.parentT) if (t.go.GetComponent(typeof(Canvas)) != null) return false; return true; } }
        internal override void OnAdded() { go.AddComponent<RectTransform>(); FitScreen(); }
        internal void FitScreen()
        {
            if (!IsRoot || !(transform is RectTransform rt)) return;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }
    }

    // The end-of-frame layout pass: enabled VerticalLayoutGroups stack their active children from the
    // top, each at its own height.
    static class Layout
    {
        internal static void Run()
        {
            foreach (VerticalLayoutGroup g in World.LiveComponents().OfType<VerticalLayoutGroup>().Where(x => x.isActiveAndEnabled).ToList())
                g.Arrange();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1f;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float min, max = 1f, current;
        // The value stays between minValue and maxValue; a change calls onValueChanged.
        public float minValue { get => min; set { min = value; Set(current); } }
        public float maxValue { get => max; set { max = value; Set(current); } }
        public float value { get => current; set => Set(value); }
        void Set(float v)
        {
            v = Mathf.Clamp(v, Math.Min(min, max), Math.Max(min, max));
            if (v == current) return;
            current = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on = true;
        public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
    }

    public class Shadow : EventSystems.UIBehaviour { }

    public class LayoutElement : EventSystems.UIBehaviour { }

    public class ContentSizeFitter : EventSystems.UIBehaviour { }

    public class VerticalLayoutGroup : EventSystems.UIBehaviour
    {
        internal void Arrange()
        {
            if (!(transform is RectTransform rt)) return;
            Rect r = rt.rect;
            float y = r.yMax;
            foreach (RectTransform c in rt.children.OfType<RectTransform>().Where(c => c.go.activeSelf))
            {
                c.localPosition = new Vector3(r.center.x + (c.pivot.x - 0.5f) * c.sizeDelta.x, y - (1 - c.pivot.y) * c.sizeDelta.y, c.localPosition.z);
                y -= c.sizeDelta.y;
            }
        }
    }
}
