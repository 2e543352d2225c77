/*
 * Builds and manages one sidebar column: a vertical, padded stack on a translucent background
 * whose height follows its content, topped by a header text. Place positions it, and Show and Hide
 * reset it. The Add methods append items that are tracked in content so they can be removed or
 * cleared; the header is never in that list. Height forces a layout pass, so a caller can test at
 * once whether the last item made the column too tall.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RecipeHelper
{
    /// <summary>
    /// One column of the sidebar, placed beside the crafting dialog in the
    /// dialog's own local pixels.
    /// </summary>
    internal sealed class SidebarColumn
    {
        const int Padding = 12;
        const float Spacing = 10f;
        const float HeaderFontSize = 24f;
        const float LabelFontSize = 13f;
        static readonly Color BackgroundColor = new Color(0f, 0f, 0f, 0.62f);

        public readonly GameObject Root;
        public readonly RectTransform Rect;

        readonly TextMeshProUGUI header;
        readonly List<GameObject> content = new List<GameObject>();

        public SidebarColumn(Transform parent, string name)
        {
            Rect = Ui.Stack(parent, name, Spacing, TextAnchor.UpperLeft);
            Root = Rect.gameObject;
            Rect.SetAsLastSibling();
            Ui.Pad(Rect, Padding);
            Ui.Background(Rect, BackgroundColor);
            // Lets the column's height follow its children, which is what Height reads.
            Root.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            header = Ui.Text(Rect, "", HeaderFontSize, Color.white);
        }

        /// <summary>
        /// The usable width inside the padding; a width of 360 gives 336.
        /// </summary>
        public float InnerWidth => Rect.sizeDelta.x - Padding * 2;
        public int Count => content.Count;

        public void Place(float x, float y, float width)
        {
            // Anchors sit at the parent's pivot and the column's own pivot at its left middle. So
            // x is the left edge and y the vertical center, both measured from the parent's pivot.
            Rect.anchorMin = Rect.anchorMax = ((RectTransform)Rect.parent).pivot;
            Rect.pivot = new Vector2(0f, 0.5f);
            Rect.anchoredPosition = new Vector2(x, y);
            // Only the width is set; the height is left to the size fitter.
            Rect.sizeDelta = new Vector2(width, Rect.sizeDelta.y);
        }

        public void Show(string title)
        {
            Clear();
            Root.SetActive(true);
            header.text = title;
        }

        public void Hide()
        {
            Clear();
            Root.SetActive(false);
        }

        public GameObject AddLabel(string text)
        {
            GameObject go = Ui.Text(Rect, text, LabelFontSize, Ui.Muted).gameObject;
            content.Add(go);
            return go;
        }

        public GameObject AddText(string text)
        {
            GameObject go = Ui.Text(Rect, text, LabelFontSize, Ui.Body).gameObject;
            content.Add(go);
            return go;
        }

        /// <summary>
        /// Relies on Build appending exactly one child at the end, and takes that last child as the
        /// new item.
        /// </summary>
        public GameObject Add(SidebarBlock block)
        {
            block.Build(Rect, InnerWidth);
            GameObject go = Rect.GetChild(Rect.childCount - 1).gameObject;
            content.Add(go);
            return go;
        }

        // The layout group skips inactive children, so Height() no longer counts this
        public void Remove(GameObject item)
        {
            if (!item)
            {
                return;
            }
            content.Remove(item);
            // Deactivated first because Destroy only takes effect later in the frame.
            item.SetActive(false);
            Object.Destroy(item);
        }

        public float Height()
        {
            // Rebuilds now, so an item added in the same frame counts toward the height.
            LayoutRebuilder.ForceRebuildLayoutImmediate(Rect);
            return LayoutUtility.GetPreferredHeight(Rect);
        }

        void Clear()
        {
            // Iterates over a copy because Remove takes items out of content.
            foreach (GameObject item in content.ToArray())
            {
                Remove(item);
            }
        }
    }
}
