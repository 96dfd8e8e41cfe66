// Stand-in for the Unity engine: UI components (no renderer or layout pass; they hold their values).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine {
	public sealed class CanvasGroup : Behaviour {
		public float alpha { get; set; } = 1;
	}
}

namespace UnityEngine.UI {
	public abstract class Graphic : MonoBehaviour {
		public virtual Color color { get; set; } = Color.white;
	}

	public abstract class MaskableGraphic : Graphic {}

	public class Image : MaskableGraphic {
		float fill = 1;
		public Sprite sprite { get; set; }
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
		public bool preserveAspect { get; set; }
	}

	public class RawImage : MaskableGraphic {
		public Texture texture { get; set; }
	}

	public class Text : MaskableGraphic {
		public virtual string text { get; set; } = "";
		public Font font { get; set; }
		public FontStyle fontStyle { get; set; }
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }
	}

	public class Selectable : MonoBehaviour {
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		public bool interactable { get; set; } = true;
		public Transition transition { get; set; } = Transition.ColorTint;
	}

	public class Button : Selectable, IPointerClickHandler {
		[Serializable] public class ButtonClickedEvent : UnityEvent {}
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		// A tap clicks only an active, enabled and interactable button.
		public virtual void OnPointerClick(PointerEventData eventData) {
			// The eventData argument is ignored and parent CanvasGroups are not consulted here,
			// whereas Unity's Button also requires the left button and lets a CanvasGroup with
			// interactable off block the click.
			if (isActiveAndEnabled && interactable) onClick.Invoke();
		}
	}

	public class Slider : Selectable {
		[Serializable] public class SliderEvent : UnityEvent<float> {}
		float min, max = 1, val;
		bool whole;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float minValue { get { return min; } set { if (min != value) { min = value; Set(val); } } }
		public float maxValue { get { return max; } set { if (max != value) { max = value; Set(val); } } }
		public bool wholeNumbers { get { return whole; } set { if (whole != value) { whole = value; Set(val); } } }
		public float value { get { return whole ? Mathf.Round(val) : val; } set { Set(value); } }
		// Clamped (and rounded for whole numbers); onValueChanged fires only when the stored value changes.
		void Set(float v) {
			v = Mathf.Clamp(v, min, max);
			if (whole) v = Mathf.Round(v);
			if (val == v) return;
			val = v;
			onValueChanged.Invoke(v);
		}
	}

	public class GridLayoutGroup : MonoBehaviour {
		public Vector2 spacing { get; set; }
		public Vector2 cellSize { get; set; } = new Vector2(100, 100);
	}

	public class AspectRatioFitter : MonoBehaviour {
		public float aspectRatio { get; set; } = 1;
	}

	public class LayoutElement : MonoBehaviour {
		public bool ignoreLayout { get; set; }
		public float minHeight { get; set; } = -1;
	}

	public class Shadow : MonoBehaviour {
		public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
		public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
	}

	public class Outline : Shadow {}
}
