// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): canvas, rect transform and UI components; they hold their values and nothing is drawn.
// Values a prefab sets live in [SerializeField] fields so that Instantiate copies them.
using UnityEngine.Events;

namespace UnityEngine {
    public class Canvas : Behaviour {
    }

    public class RectTransform : Transform {
        [SerializeField] private Vector2 _anchoredPosition;
        [SerializeField] private Vector2 _sizeDelta;

        public Vector2 anchoredPosition { get { return _anchoredPosition; } set { _anchoredPosition = value; } }
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }
    }
}

namespace UnityEngine.UI {
    public class Graphic : Behaviour {
        [SerializeField] private Color _color = Color.white;

        public Color color { get { return _color; } set { _color = value; } }
    }

    public class MaskableGraphic : Graphic {
    }

    public class Text : MaskableGraphic {
        [SerializeField] private string _text;

        public string text { get { return _text; } set { _text = value; } }
    }

    public class Image : MaskableGraphic {
    }

    public class Mask : Behaviour {
    }

    public class GraphicRaycaster : Behaviour {
    }

    public class Selectable : Behaviour {
        [SerializeField] private bool _interactable = true;

        public bool interactable { get { return _interactable; } set { _interactable = value; } }
    }

    /// <summary>The host presses a button by invoking onClick.</summary>
    public class Button : Selectable {
        public class ButtonClickedEvent : UnityEvent {
        }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return _onClick; } set { _onClick = value; } }
    }
}
