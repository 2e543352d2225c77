/*
 * Turns plans into sidebar blocks: a hint first, then one block per plan grouped by step count,
 * whose Build delegate draws a clickable row. Each row shows the result with the amount the last
 * step drops, one line per craft, alternates for the first craft and a badge, and clicking it
 * hands the plan's first step to fill.
 */
using RoR2;
using RoR2.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RecipeHelper {
	// The list beside the crafting panel.
	internal static class ListView {
		public const string Hint = "Click a row to put its first craft in the slots.";

		private const float ResultSize = 44f;
		private const float CraftSize = 24f;
		private const int MaxAlternateNames = 3;
		private static readonly Color RowHover = new Color(1f, 1f, 1f, 0.09f);
		private static readonly Color RowInSlots = new Color32(143, 163, 199, 41);
		private static readonly Color BadgeInSlots = new Color32(195, 210, 238, 255);
		private static readonly Color BadgeDefault = new Color32(143, 163, 199, 38);
		private static readonly Color BadgeInSlotsText = new Color32(11, 14, 20, 255);
		private const float LaterStepAlpha = 0.55f;

		public static List<SidebarBlock> Blocks(List<CraftPlan> plans, InventorySnapshot start, Func<CraftStep, bool> inSlots, Action<CraftStep> fill) {
			var blocks = new List<SidebarBlock> {
				new SidebarBlock { Build = (RectTransform parent, float width) => Ui.Text(parent, Hint, 12f, Ui.Muted) }
			};
			foreach (CraftPlan plan in plans) {
				// The delegate captures plan, start, inSlots and fill, so StepDetail.Build and the
				// in-slots check run whenever the block is built, not when Blocks is called.
				blocks.Add(new SidebarBlock {
					Group = GroupLabel(plan.Steps.Count),
					Results = 1,
					Build = (RectTransform parent, float width) => Row(parent, plan, StepDetail.Build(start, plan), inSlots(plan.Steps[0]), fill)
				});
			}
			return blocks;
		}

		/// <summary>
		/// One step gives NOW and three give IN 3 CRAFTS.
		/// </summary>
		private static string GroupLabel(int steps) => steps == 1 ? "NOW" : "IN " + steps + " CRAFTS";

		private static void Row(RectTransform parent, CraftPlan plan, List<StepDetail> details, bool inSlots, Action<CraftStep> fill) {
			RectTransform row = Ui.Row(parent, "Recipe", 12f);
			Ui.Pad(row, 8);
			row.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleLeft;
			var background = row.gameObject.AddComponent<Image>();
			Color normal = inSlots ? RowInSlots : Ui.CardBackground;
			background.color = normal;
			Ui.Tile(row, plan.Result, ResultSize);
			RectTransform body = Ui.Stack(row, "Body", 5f);
			Ui.Flexible(body);
			// The last step makes the result, so its drop amount is shown; an amount of 2 appends
			// x2 and 1 appends nothing.
			int made = plan.Steps[plan.Steps.Count - 1].Amount;
			Ui.Text(body, Ui.Name(plan.Result) + (made > 1 ? " x" + made : ""), 16f, Ui.TierColor(plan.Result));
			for (int i = 0; i < details.Count; i++) {
				// Crafts are numbered only when there are several; 0 means no number label and no
				// fading.
				Craft(body, details[i], details.Count > 1 ? i + 1 : 0);
				// Alternates are listed only under the first craft, the one a click puts in the
				// slots.
				string alternates = i == 0 ? AlternateNames(details[0]) : null;
				if (alternates != null) {
					Ui.Text(body, alternates, 11f, Ui.Muted);
				}
			}
			// The text reads In slots, 1 craft, or for example 3 crafts.
			Badge(row, inSlots ? "In slots" : (plan.Steps.Count == 1 ? "1 craft" : plan.Steps.Count + " crafts"), inSlots);
			// The whole row is one button that fills the slots with its first craft.
			Button button = row.gameObject.AddComponent<Button>();
			button.targetGraphic = background;
			// With no transition the Button leaves the background color to HoverColor, and no
			// navigation keeps rows out of directional selection.
			button.transition = Selectable.Transition.None;
			button.navigation = new Navigation { mode = Navigation.Mode.None };
			// The first step is read once here so the listener always fills that step.
			CraftStep step = plan.Steps[0];
			button.onClick.AddListener(() => fill(step));
			HoverColor hover = row.gameObject.AddComponent<HoverColor>();
			hover.Target = background;
			hover.Normal = normal;
			// Already in the slots is already final; the hover tint is only for a row still worth clicking.
			hover.Hover = inSlots ? normal : RowHover;
		}

		// One craft on one line: `a + b → result`, with an ingredient an earlier step makes marked.
		private static void Craft(RectTransform body, StepDetail detail, int number) {
			RectTransform line = Ui.Row(body, "Craft", 4f);
			line.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleLeft;
			if (number > 0) {
				Ui.Size(Ui.Text(line, number + ".", 11f, Ui.Muted).rectTransform, 14f, CraftSize);
			}
			// Steps after the first are faded.
			if (number > 1) {
				line.gameObject.AddComponent<CanvasGroup>().alpha = LaterStepAlpha;
			}
			for (int i = 0; i < detail.Slots.Length; i++) {
				if (i > 0) {
					Ui.Glyph(line, "+", CraftSize);
				}
				// Tiles are joined by + glyphs, so three slots read a + b + c; a tile made by an
				// earlier step is flagged.
				Ui.Tile(line, detail.Slots[i].Chosen, CraftSize, detail.Slots[i].MadeByEarlierStep);
			}
			Ui.Glyph(line, "→", CraftSize);
			Ui.Tile(line, detail.Step.Result, CraftSize);
		}

		// The other pickups the slots of this craft accept.
		private static string AlternateNames(StepDetail detail) {
			var names = new List<string>();
			foreach (SlotDetail slot in detail.Slots) {
				foreach (PickupIndex pickup in slot.Alternates) {
					names.Add(Ui.Name(pickup));
				}
			}
			if (names.Count == 0) {
				return null;
			}
			// Names from all slots are pooled; with 5 names the line reads or A, B, C +2 more, and
			// a null result means no line is added.
			string listed = string.Join(", ", names.GetRange(0, Math.Min(names.Count, MaxAlternateNames)));
			return "or " + listed + (names.Count > MaxAlternateNames ? " +" + (names.Count - MaxAlternateNames) + " more" : "");
		}

		private static void Badge(RectTransform row, string text, bool inSlots) {
			RectTransform badge = Ui.Row(row, "Badge", 0f);
			badge.GetComponent<HorizontalLayoutGroup>().padding = new RectOffset(8, 8, 3, 3);
			Ui.Background(badge, inSlots ? BadgeInSlots : BadgeDefault);
			Ui.Text(badge, text, 11f, inSlots ? BadgeInSlotsText : Ui.Muted).enableWordWrapping = false;
		}
	}

}
