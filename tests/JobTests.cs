/*
 * Runs the plug-in's features through the example's World. Each test writes a cfg, starts a world
 * with an inventory, and then checks the sidebar's text lines, the Risk of Options registration,
 * the components that were attached or the console log. Each world is disposed by its using
 * statement.
 */
using System.Collections.Generic;
using System.Linq;
using RecipeHelper.Example;
using RiskOfOptions;
using RoR2;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace RecipeHelper.Tests {
	// Each job through the plug-in as the example's host joins it: loaded, given a HUD target and a crafting dialog.
	public class JobTests {
		/// <summary>
		/// A cfg prefix that turns on debug logging; tests add more keys under the same section, as
		/// in "DebugAlwaysShow = true".
		/// </summary>
		private const string Debug = "[Debug]\nDebugLogging = true\n";
		/// <summary>
		/// Entries read "Name=n" for n of an item and a bare name for one. At the default screen
		/// height this inventory needs a second column.
		/// </summary>
		private static readonly string[] Rich = { "Tooth=3", "Syringe=2", "Glasses", "Crowbar", "Fuel", "WatchBroken" };

		[Fact]
		public void CfgValuesTakeEffect() {
			using (World world = Host.Start("", "Tooth", "Syringe=2")) {
				Assert.Contains("IN 2 CRAFTS", world.Lines());
			}
			using (World world = Host.Start("[Sidebar]\nMaxChainSteps = 1\n", "Tooth", "Syringe=2")) {
				Assert.DoesNotContain("IN 2 CRAFTS", world.Lines());
			}
		}

		[Fact]
		public void OptionsMenuGetsDescriptionIconAndFiveOptions() {
			using World world = Host.Start("", "Tooth");

			Assert.Equal("Shows what you can craft at the Wandering CHEF.", ModSettingsManager.Description);
			Assert.Equal(64, ModSettingsManager.Icon.texture.width);
			Assert.Equal(new[] { "Sidebar.Enabled", "Sidebar.MaxChainSteps", "Debug.DebugLogging", "Debug.DebugAlwaysShow", "Debug.DumpKey" },
				ModSettingsManager.Options.Select(option => option.Entry.Definition.ToString()));
		}

		[Fact]
		public void WithoutRiskOfOptionsNothingIsRegistered() {
			// Starts the world as if the options mod were absent, so nothing should reach
			// ModSettingsManager.
			using var world = new World(new[] { "Tooth" }, riskOfOptions: false);

			Assert.Null(ModSettingsManager.Description);
			Assert.Empty(ModSettingsManager.Options);
		}

		[Fact]
		public void HudTargetAttachesOneWatcherAndOneSidebar() {
			using World world = Host.Start("", "Tooth");
			// Sets the target again and adds another panel under the HUD's main container, then
			// plays two frames. Neither step may add a second watcher or sidebar.
			world.Hud.targetMaster = world.Player;
			new GameObject("OtherPanel", typeof(RectTransform)).transform.SetParent(world.Hud.mainContainer.transform);
			World.PlayFrames(2);

			Assert.Single(world.Hud.GetComponentsInChildren<CraftingPanelWatcher>());
			Assert.Single(world.Panel.GetComponentsInChildren<RecipeSidebar>());
		}

		[Fact]
		public void EnabledOffAttachesNothing() {
			using World world = Host.Start("[Sidebar]\nEnabled = false\n", "Tooth=2");

			Assert.Empty(world.Hud.GetComponentsInChildren<CraftingPanelWatcher>());
			// Tooth=2 would make Scythe craftable, so an empty column list shows that Enabled =
			// false stops the sidebar itself.
			Assert.Empty(world.Columns());
		}

		[Fact]
		public void ListShowsGroupedRowsWithCraftsAlternatesAndBadges() {
			using World world = Host.Start("", 1080, "Tooth=2", "Syringe", "Glasses", "Crowbar", "Fuel", "Bear");

			// Within a row, parts are joined by " | " and its inner lines by " / ". In the
			// two-step row, ↳ stands for the first step's result, which PlannerTests checks is an
			// ingredient of step two.
			Assert.Equal(new[] {
				"You can craft",
				ListView.Hint,
				"NOW",
				"[Preon Accumulator] | Preon Accumulator / [Lens-Maker's Glasses] + [Crowbar] → [Preon Accumulator] | 1 craft",
				"[Harvester's Scythe] | Harvester's Scythe / [Monster Tooth] + [Monster Tooth] → [Harvester's Scythe] | 1 craft",
				"[Ukulele] | Ukulele / [Soldier's Syringe] + [Monster Tooth] → [Ukulele] / or Lens-Maker's Glasses, Crowbar, Fuel Array +1 more | 1 craft",
				"[Tougher Times] | Tougher Times x2 / [Soldier's Syringe] + [Lens-Maker's Glasses] → [Tougher Times] | 1 craft",
				"IN 2 CRAFTS",
				"[Brilliant Behemoth] | Brilliant Behemoth / 1. [Lens-Maker's Glasses] + [Monster Tooth] → [Ukulele] / or Soldier's Syringe, Crowbar, Fuel Array +1 more / 2. ↳ + [Soldier's Syringe] → [Brilliant Behemoth] | 2 crafts",
			}, world.Lines());
		}

		[Fact]
		public void EmptyInventoryShowsNothingUntilTheInventoryChanges() {
			using World world = Host.Start("");
			// The list changes right after Give, with no frames played in between.
			Assert.Equal(new[] { "Nothing to craft" }, world.Lines());

			world.Give("Tooth", 2);

			Assert.Contains(world.Lines(), line => line.StartsWith("[Harvester's Scythe]"));
		}

		[Fact]
		public void RecipeBehindAnEntitlementIsNotListedInARun() {
			using World world = Host.Start("", "Crowbar", "Tooth");

			// The planner, given the raw catalog, can make Needletick from Crowbar and Tooth, yet
			// the sidebar leaves it out. That recipe is the one behind an entitlement.
			Assert.Contains(World.Pickup("Needletick"), new RecipePlanner(CraftableCatalog.GetAllRecipes())
				.Plan(InventorySnapshot.FromInventory(world.Player.inventory), 1, 20000).Select(plan => plan.Result));
			Assert.DoesNotContain(world.Lines(), line => line.Contains("Needletick"));
		}

		[Fact]
		public void PastTheStateBudgetTheListSaysSo() {
			// The cfg is written before the World is built so it is read at start. Host.Start
			// isn't used because the recipes are replaced afterwards.
			Host.Configure("[Sidebar]\nMaxChainSteps = 5\n");
			using var world = new World(new[] { "Tooth=2", "Syringe=2", "Glasses=2", "Crowbar=2", "Scythe=2", "Ukulele=2", "Behemoth=2", "Bear=2", "Needletick=2", "Watch=2" }, screenHeight: 2000);
			PickupIndex[] items = PickupCatalog.allPickups.Where(pickup => pickup.itemIndex != ItemIndex.None).Select(pickup => pickup.pickupIndex).ToArray();
			// Makes one recipe for each pair of items (a before b), with result items[(2i + j + 1)
			// % n]. For example, i = 0, j = 0 pairs items[0] with items[1] and gives items[1]. i =
			// 1, j = 0 pairs items[1] with items[2] and gives items[3].
			CraftableCatalog.SetRecipes(items.SelectMany((a, i) => items.Skip(i + 1).Select((b, j) => new CraftableCatalog.RecipeEntry {
				result = items[(2 * i + j + 1) % items.Length],
				possibleIngredients = new[] { new CraftableCatalog.IngredientSlotEntry { pickups = new[] { a } }, new CraftableCatalog.IngredientSlotEntry { pickups = new[] { b } } },
			})).ToArray());

			// Plays again so the sidebar renders from the replaced recipes.
			world.PlayUntilSettled();

			Assert.Equal("Longer chains not searched.", world.Lines().Last());
		}

		[Fact]
		public void LongListContinuesInTheRightColumnBesideTheWindow() {
			using World world = Host.Start("", Rich);
			List<List<string>> columns = world.Columns();
			RectTransform[] shown = world.Shown().ToArray();
			var column = new Vector3[4];
			var window = new Vector3[4];
			// GetWorldCorners gives bottom-left, top-left, top-right, bottom-right. The check
			// therefore means the first shown column's right edge lies left of the window's left
			// edge.
			shown[0].GetWorldCorners(column);
			world.Window.GetWorldCorners(window);

			Assert.Equal(2, columns.Count);
			Assert.Equal("You can craft (continued)", columns[1][0]);
			Assert.True(column[2].x < window[0].x);
		}

		[Fact]
		public void ListTallerThanBothColumnsEndsWithHowManyMore() {
			using World world = Host.Start("", 300, Rich);

			// At a 300-high screen even two columns cannot hold this list, so the last line counts
			// the rows left out.
			Assert.Matches(@"^and \d+ more$", world.Columns().Last().Last());
		}

		[Fact]
		public void WithTooLittleRoomOnTheLeftOneFixedWidthColumnShowsOnceTheDialogStandsStill() {
			using World world = Host.Start("", Rich);
			// Moving the window to x = -200 leaves too little room. In the frame right after the
			// move, no column is shown.
			world.Window.anchoredPosition = new Vector2(-200f, 0f);
			MonoBehaviour.PlayFrame();
			Assert.Empty(world.Shown());

			world.PlayUntilSettled();

			// Once the dialog is still, a single column 360 wide appears.
			Assert.Equal(360f, Assert.Single(world.Shown()).sizeDelta.x);
		}

		[Fact]
		public void ClickFillsTheSlotsAndTheRowShowsInSlots() {
			using World world = Host.Start("", "Tooth=2", "Syringe");

			Assert.True(world.Click(1));
			World.PlayFrames(1);

			Assert.Equal("Monster Tooth, Monster Tooth", world.Slots());
			Assert.EndsWith("| In slots", world.Lines()[3]);
			Assert.EndsWith("| 1 craft", world.Lines()[4]);
		}

		[Fact]
		public void ClickOnAnIngredientTheDialogDoesNotOfferLeavesTheSlots() {
			using World world = Host.Start(Debug + "DebugAlwaysShow = true\n", 1080, "Tooth=2");
			world.Click(3);
			World.PlayFrames(1);

			string log = Host.Logged(() => world.Click(1));
			World.PlayFrames(1);

			Assert.Contains("doesn't offer every ingredient of Brilliant Behemoth", log);
			Assert.Equal("Monster Tooth, Monster Tooth", world.Slots());
		}

		[Fact]
		public void PointingTintsARowButNotOneInTheSlots() {
			using World world = Host.Start("", "Tooth=2", "Syringe");
			world.Click(1);
			World.PlayFrames(1);
			// Each row's tint is the Image behind its Button. After Click(1) the row in the slots
			// is rows[0], and pointing at it must not change its colour.
			Image[] rows = world.Panel.GetComponentsInChildren<Button>().Select(button => (Image)button.targetGraphic).ToArray();
			Color[] before = rows.Select(row => row.color).ToArray();

			foreach (Image row in rows) {
				row.GetComponent<IPointerEnterHandler>().OnPointerEnter(new PointerEventData());
			}

			Assert.Equal(before[0], rows[0].color);
			Assert.NotEqual(before[1], rows[1].color);
		}

		[Fact]
		public void DumpKeyLogsRecipesInventoryAndPlansOnlyWithDebugLogging() {
			using (World world = Host.Start("", "Tooth=2")) {
				// Without DebugLogging, F8 writes nothing at all. With it, the dump names the
				// recipe count, the inventory and each plan in a short form.
				Assert.Empty(Host.Logged(() => World.Press(KeyCode.F8)));
			}
			using (World world = Host.Start(Debug, "Tooth=2")) {
				string log = Host.Logged(() => World.Press(KeyCode.F8));

				Assert.Contains("Recipe dump: 7 recipes, inventory: Tooth x2", log);
				Assert.Contains("Scythe in 1: Tooth+Tooth->Scythe", log);
			}
		}

		[Fact]
		public void DebugAlwaysShowListsEveryRecipeOneCraftDeep() {
			using World world = Host.Start("[Debug]\nDebugAlwaysShow = true\n", 1080);

			// Six one-craft rows is one fewer than the seven recipes the dump counts, which fits
			// the entitlement recipe being left out.
			Assert.Equal(6, world.Lines().Count(line => line.EndsWith("| 1 craft")));
			Assert.DoesNotContain("IN 2 CRAFTS", world.Lines());
		}

		[Fact]
		public void DebugLoggingLogsTheWatcherTheSidebarAndEachRender() {
			// Start and Dispose both run inside Logged, so messages from start-up and teardown are
			// captured.
			string log = Host.Logged(() => Host.Start(Debug, "Tooth=2").Dispose());

			Assert.Contains("Watcher: watching HUD 'HUD'", log);
			Assert.Contains("Watcher: found CraftingPanel 'CraftingPanel'", log);
			Assert.Contains("Sidebar: built on 'CraftingPanel'", log);
			Assert.Contains("Sidebar: 1 results, inventory=yes; window='Window'", log);
		}
	}
}
