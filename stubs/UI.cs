// Stand-in for Unity's UI (UnityEngine.UI: Graphic, Text, Image, Button, Slider, Toggle) and its
// event system (UnityEngine.EventSystems: PointerEventData and the pointer handler interfaces).
// Slider and Toggle values are plain values; the host calls the scene's handler after a change.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class Graphic : MonoBehaviour {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic {
        public string text { get; set; } = string.Empty;
        public int fontSize { get; set; }
    }

    public class Image : Graphic {
        public Sprite sprite { get; set; }
    }

    public class Button : MonoBehaviour, IPointerClickHandler {
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData) { onClick.Invoke(); }

        public class ButtonClickedEvent {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) { listeners.Add(call); }
            public void Invoke() { foreach (Action a in listeners.ToArray()) a(); }
        }
    }

    public class Slider : MonoBehaviour {
        public float value { get; set; }
    }

    public class Toggle : MonoBehaviour {
        public bool isOn { get; set; }
    }
}

namespace UnityEngine.EventSystems {
    public class PointerEventData {
        public Vector2 position { get; set; }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}
