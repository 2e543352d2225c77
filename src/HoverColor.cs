/*
 * Sets Target's color to Hover when the pointer enters and to Normal when it leaves; Target must
 * be assigned first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RecipeHelper {
	internal sealed class HoverColor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
		public Image Target;
		public Color Normal;
		public Color Hover;

		public void OnPointerEnter(PointerEventData eventData) => Target.color = Hover;
		public void OnPointerExit(PointerEventData eventData) => Target.color = Normal;
	}
}
