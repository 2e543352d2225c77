/*
 * Each creating helper makes one child GameObject with a RectTransform under the given parent,
 * adds the component that gives it its role and returns it; the others add padding, a background
 * or layout sizes to a rect made earlier. A tile shows a pickup's icon in a square, or a muted
 * arrow text in the same square when an earlier step makes that ingredient. Names and tier colours
 * come from the pickup catalog, falling back to an empty token and white when it returns no def.
 */
using RoR2;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RecipeHelper {
	// The pieces the sidebar is built from: texts, rows and stacks, backgrounds and pickup tiles.
	internal static class Ui {
		public static readonly Color Muted = new Color32(143, 163, 199, 255);
		public static readonly Color Body = new Color32(222, 228, 240, 255);
		public static readonly Color CardBackground = new Color32(143, 163, 199, 20);

		// Stands where an ingredient is made by the step above.
		private const string EarlierStepArrow = "↳";
		/// <summary>
		/// The glyph's text is 0.75 of the tile size inside a box of the full size: a 32-pixel tile
		/// gets a 24-point arrow in a 32x32 box, so arrows take the same room as icons.
		/// </summary>
		private const float GlyphScale = 0.75f;

		public static TextMeshProUGUI Text(Transform parent, string text, float size, Color color) {
			TextMeshProUGUI label = Child(parent, "Text").gameObject.AddComponent<TextMeshProUGUI>();
			label.text = text;
			label.fontSize = size;
			label.color = color;
			return label;
		}

		public static RectTransform Row(Transform parent, string name, float spacing) {
			RectTransform rect = Child(parent, name);
			rect.gameObject.AddComponent<HorizontalLayoutGroup>().spacing = spacing;
			return rect;
		}

		public static RectTransform Stack(Transform parent, string name, float spacing, TextAnchor alignment = TextAnchor.UpperLeft) {
			RectTransform rect = Child(parent, name);
			VerticalLayoutGroup group = rect.gameObject.AddComponent<VerticalLayoutGroup>();
			group.spacing = spacing;
			group.childAlignment = alignment;
			return rect;
		}

		public static void Pad(RectTransform rect, int pixels) {
			rect.GetComponent<LayoutGroup>().padding = new RectOffset(pixels, pixels, pixels, pixels);
		}

		public static void Background(RectTransform rect, Color color) {
			rect.gameObject.AddComponent<Image>().color = color;
		}

		public static void Flexible(RectTransform rect) {
			rect.gameObject.AddComponent<LayoutElement>().flexibleWidth = 1f;
		}

		/// <summary>
		/// Flexible and Size each add their own LayoutElement rather than reusing one, so calling
		/// both on one rect gives it two.
		/// </summary>
		public static void Size(RectTransform rect, float width, float height) {
			LayoutElement element = rect.gameObject.AddComponent<LayoutElement>();
			element.preferredWidth = width;
			element.preferredHeight = height;
		}

		// The pickup's icon, or an arrow where an earlier step of the plan makes it.
		public static void Tile(Transform parent, PickupIndex pickup, float size, bool madeByEarlierStep = false) {
			if (madeByEarlierStep) {
				Glyph(parent, EarlierStepArrow, size);
				return;
			}
			RectTransform tile = Child(parent, "Tile");
			// With no def the sprite is left null, but the tile still takes its size-by-size
			// place.
			tile.gameObject.AddComponent<Image>().sprite = PickupCatalog.GetPickupDef(pickup)?.iconSprite;
			Size(tile, size, size);
		}

		public static void Glyph(Transform parent, string text, float size) {
			Size(Text(parent, text, size * GlyphScale, Muted).rectTransform, size, size);
		}

		public static string Name(PickupIndex pickup) => Language.GetString(PickupCatalog.GetPickupDef(pickup)?.nameToken ?? "");

		public static Color TierColor(PickupIndex pickup) => PickupCatalog.GetPickupDef(pickup)?.baseColor ?? Color.white;

		private static RectTransform Child(Transform parent, string name) {
			var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
			rect.SetParent(parent, false);
			return rect;
		}
	}
}
