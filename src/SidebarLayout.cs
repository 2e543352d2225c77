/*
 * Works out where the sidebar columns fit around the crafting dialog. The screen corners and the
 * dialog's window rect are converted into the panel's local coordinates. The gaps between the
 * screen edges and the window, less a margin, become the left and right column spans. A too-narrow
 * left gap falls back to a fixed-width left column with no right one. Anchor gives a screen rect
 * that RecipeSidebar compares between frames to tell when the dialog has stopped moving.
 */
using System.Text;
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;

namespace RecipeHelper
{
    /// <summary>Free screen space around the crafting dialog, in the panel's local pixels.</summary>
    internal struct SidebarLayout
    {
        const float Margin = 12f;
        const float MinWidth = 160f;
        const float FallbackWidth = 360f;

        public float LeftX;
        public float LeftWidth;
        public float RightX;
        public float RightWidth;
        public float CenterY;
        public float Height;

        // Which rect was taken for the window, and every rect that was in the running.
        // Only computed with debug logging on.
        public string WindowName;
        public string Candidates;

        public static SidebarLayout Measure(RectTransform panelRect, CraftingPanel panel)
        {
            var canvas = panelRect.GetComponentInParent<Canvas>();
            // Overlay canvases take a null camera in the conversion calls; other render modes use
            // the root canvas's world camera.
            var camera = canvas && canvas.rootCanvas.renderMode != RenderMode.ScreenSpaceOverlay
                ? canvas.rootCanvas.worldCamera : null;

            Vector2 origin = ToLocal(panelRect, camera, Vector2.zero);
            Vector2 far = ToLocal(panelRect, camera, new Vector2(Screen.width, Screen.height));

            // The height spans the whole screen, less one margin at the top and one at the bottom.
            var layout = new SidebarLayout
            {
                CenterY = (origin.y + far.y) / 2f,
                Height = far.y - origin.y - Margin * 2,
            };

            var trace = RecipeHelperPlugin.Settings.DebugLogging.Value ? new StringBuilder() : null;
            RectTransform window = FindWindow(panelRect, panel, camera, trace);
            layout.Candidates = trace?.ToString();

            // Example with a centered pivot, a screen from -960 to 960 and a window from -400 to
            // 400: left x=-948 width 536, right x=412 width 536.
            if (window)
            {
                var corners = new Vector3[4];
                window.GetWorldCorners(corners);
                Vector2 windowMin = ToLocal(panelRect, camera, RectTransformUtility.WorldToScreenPoint(camera, corners[0]));
                Vector2 windowMax = ToLocal(panelRect, camera, RectTransformUtility.WorldToScreenPoint(camera, corners[2]));

                layout.WindowName = window.name;
                layout.LeftX = origin.x + Margin;
                layout.LeftWidth = windowMin.x - Margin - layout.LeftX;
                layout.RightX = windowMax.x + Margin;
                layout.RightWidth = far.x - Margin - layout.RightX;
            }

            // Too little room on the left: fall back to a fixed-width left column and
            // drop the right one. Too little room on the right: drop the right one.
            if (layout.LeftWidth < MinWidth)
            {
                layout.LeftX = origin.x + Margin;
                layout.LeftWidth = FallbackWidth;
                layout.RightWidth = 0f;
            }
            if (layout.RightWidth < MinWidth)
            {
                layout.RightWidth = 0f;
            }
            return layout;
        }

        /// <summary>The dialog's ingredient slots (or the panel itself when it has none),
        /// in screen pixels; watched to tell when the dialog has stopped moving.</summary>
        public static Rect Anchor(CraftingPanel panel, RectTransform panelRect)
        {
            var canvas = panelRect.GetComponentInParent<Canvas>();
            var camera = canvas && canvas.rootCanvas.renderMode != RenderMode.ScreenSpaceOverlay
                ? canvas.rootCanvas.worldCamera : null;
            // Falls back to the panel's own rect when there is no ingredient container.
            return ScreenRect(panel.ingredientContainer ? panel.ingredientContainer : panelRect, camera);
        }

        // The largest visible image that encloses the ingredient slots and spans the inventory's width
        static RectTransform FindWindow(RectTransform panelRect, CraftingPanel panel, Camera camera, StringBuilder trace)
        {
            // Without both containers there is nothing to match against, so no window is found and
            // Measure uses the fallback.
            if (!panel.ingredientContainer || !panel.inventoryContainer)
            {
                return null;
            }

            Rect ingredients = ScreenRect(panel.ingredientContainer, camera);
            Rect inventory = ScreenRect(panel.inventoryContainer, camera);

            RectTransform best = null;
            float bestArea = 0f;
            foreach (Image image in panelRect.GetComponentsInChildren<Image>())
            {
                // Disabled or fully transparent images are not counted as the visible window.
                if (!image.enabled || image.color.a <= 0f)
                {
                    continue;
                }
                var rect = image.rectTransform;

                Rect box = ScreenRect(rect, camera);
                // Rejects rects as wide as the screen, rects that don't enclose the ingredient
                // slots, and rects that don't reach both inventory edges, each test allowing 1 px
                // of slack.
                if (box.width >= Screen.width ||
                    !Encloses(box, ingredients) ||
                    box.xMin > inventory.xMin + 1f ||
                    box.xMax < inventory.xMax - 1f)
                {
                    continue;
                }

                trace?.Append($" {rect.name}={box.width:0}px");

                float area = box.width * box.height;
                // The largest area wins; on a tie the first image found is kept.
                if (area > bestArea)
                {
                    best = rect;
                    bestArea = area;
                }
            }

            return best;
        }

        /// <summary>
        /// True when outer contains inner, letting inner stick out by up to 1 px on each side.
        /// </summary>
        static bool Encloses(Rect outer, Rect inner)
        {
            return outer.xMin <= inner.xMin + 1f
                && outer.xMax >= inner.xMax - 1f
                && outer.yMin <= inner.yMin + 1f
                && outer.yMax >= inner.yMax - 1f;
        }

        static Rect ScreenRect(RectTransform rect, Camera camera)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            // GetWorldCorners lists the bottom-left corner first and the top-right third, so these
            // give the min and max corners.
            Vector2 min = RectTransformUtility.WorldToScreenPoint(camera, corners[0]);
            Vector2 max = RectTransformUtility.WorldToScreenPoint(camera, corners[2]);
            return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
        }

        static Vector2 ToLocal(RectTransform rect, Camera camera, Vector2 screenPoint)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPoint, camera, out Vector2 local);
            return local;
        }

        public override string ToString()
        {
            // Single-line summary for the debug log in RecipeSidebar.Render.
            return $"window='{WindowName ?? "not found"}'" +
                $" left x={LeftX:0} w={LeftWidth:0}, right x={RightX:0} w={RightWidth:0}, height={Height:0}; candidates:{Candidates}";
        }
    }
}
