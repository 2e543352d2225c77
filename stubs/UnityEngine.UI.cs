// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and TextMeshPro, which
// only run inside the game: the members RecipeHelper and its example call. Layout is not performed; the preferred
// heights that the sidebar measures are worked out on demand by LayoutUtility.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);

		public void Invoke() {
			foreach (UnityAction listener in listeners.ToArray()) {
				listener();
			}
		}
	}
}

namespace UnityEngine.EventSystems {
	public class PointerEventData {
	}

	public interface IPointerEnterHandler {
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler {
		void OnPointerExit(PointerEventData eventData);
	}
}

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public Color color = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class Image : Graphic {
		public Sprite sprite;
	}

	public struct Navigation {
		public enum Mode { None = 0 }

		public Mode mode;
	}

	public class Selectable : Behaviour {
		public enum Transition { None = 0 }

		public Graphic targetGraphic;
		public Transition transition;
		public Navigation navigation;
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent {
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public abstract class LayoutGroup : Behaviour {
		public RectOffset padding = new RectOffset(0, 0, 0, 0);
		public TextAnchor childAlignment;
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup {
		public float spacing;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup {
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup {
	}

	public class LayoutElement : Behaviour {
		public float preferredWidth = -1f;
		public float preferredHeight = -1f;
		public float flexibleWidth = -1f;
	}

	public class ContentSizeFitter : Behaviour {
		public enum FitMode { Unconstrained, MinSize, PreferredSize }

		public FitMode verticalFit;
	}

	public static class LayoutRebuilder {
		// Nothing is laid out ahead: LayoutUtility measures the current children when asked.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) {
		}
	}

	public static class LayoutUtility {
		// A layout element's preferred height, else a text's font size per line, else a layout group's padding
		// plus its active children: summed with spacing when vertical, the tallest when horizontal.
		public static float GetPreferredHeight(RectTransform rect) {
			LayoutElement element = rect.GetComponent<LayoutElement>();
			if (element && element.preferredHeight >= 0f) {
				return element.preferredHeight;
			}
			TMPro.TextMeshProUGUI text = rect.GetComponent<TMPro.TextMeshProUGUI>();
			if (text) {
				return text.fontSize * text.text.Split('\n').Length;
			}
			HorizontalOrVerticalLayoutGroup group = rect.GetComponent<HorizontalOrVerticalLayoutGroup>();
			if (!group) {
				return 0f;
			}
			var heights = new List<float>();
			for (int i = 0; i < rect.childCount; i++) {
				if (rect.GetChild(i).gameObject.activeSelf) {
					heights.Add(GetPreferredHeight((RectTransform)rect.GetChild(i)));
				}
			}
			float inner = group is VerticalLayoutGroup
				? heights.Sum() + group.spacing * Math.Max(0, heights.Count - 1)
				: heights.DefaultIfEmpty(0f).Max();
			return group.padding.vertical + inner;
		}
	}
}

namespace TMPro {
	public class TextMeshProUGUI : UnityEngine.UI.Graphic {
		public string text = "";
		public float fontSize = 36f;
		public bool enableWordWrapping = true;
	}
}
