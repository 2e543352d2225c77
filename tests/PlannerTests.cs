/*
 * Checks the search rules of RecipePlanner and InventorySnapshot directly against the example's
 * full catalog, outside any run. The constructor refills the static catalogs before each test, and
 * the assembly attribute turns off parallel runs because every test shares those catalogs.
 * Inventories are written as "Name=n" strings and turned into snapshots keyed by pickup.
 */
using System.Collections.Generic;
using System.Linq;
using RecipeHelper.Example;
using RoR2;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RecipeHelper.Tests {
	// The rules that planning rests on, over the example's catalog (every recipe, as outside a run).
	public class PlannerTests {
		/// <summary>
		/// A state budget large enough for these inventories. StateBudgetStopsTheSearch checks that
		/// HitBudget stays false at this value.
		/// </summary>
		private const int Budget = 20000;

		public PlannerTests() {
			World.FillCatalogs();
		}

		private static RecipePlanner Planner() => new RecipePlanner(CraftableCatalog.GetAllRecipes());

		/// <summary>
		/// "Tooth=3" gives three and "Tooth" gives one. A name given twice would make ToDictionary
		/// throw.
		/// </summary>
		private static InventorySnapshot Snapshot(params string[] pickups) => new InventorySnapshot(pickups.Select(entry => entry.Split('='))
			.ToDictionary(parts => World.Pickup(parts[0]), parts => parts.Length > 1 ? int.Parse(parts[1]) : 1));

		private static List<string> Results(List<CraftPlan> plans) => plans.Select(plan => World.Name(plan.Result)).ToList();

		[Fact]
		public void ChainGoesThroughAnIntermediateResult() {
			CraftPlan behemoth = Planner().Plan(Snapshot("Tooth", "Syringe=2"), 3, Budget).Single(plan => plan.Result == World.Pickup("Behemoth"));

			Assert.Equal(new[] { "Ukulele", "Brilliant Behemoth" }, behemoth.Steps.Select(step => World.Name(step.Result)));
			Assert.Contains(World.Pickup("Ukulele"), behemoth.Steps[1].Ingredients);
		}

		[Fact]
		public void TwoSlotsOfTheSameItemNeedTwoOfIt() {
			// The Scythe recipe takes Tooth in both slots, so one Tooth is not enough and two are.
			Assert.DoesNotContain("Harvester's Scythe", Results(Planner().Plan(Snapshot("Tooth"), 3, Budget)));
			Assert.Contains("Harvester's Scythe", Results(Planner().Plan(Snapshot("Tooth=2"), 3, Budget)));
		}

		[Fact]
		public void EquipmentResultReplacesTheEquipmentHeld() {
			InventorySnapshot start = Snapshot("Fuel", "Glasses", "Crowbar");
			CraftStep preon = Planner().EnumerateCrafts(start).Single(step => step.Result == World.Pickup("Preon"));

			// Applying Preon uses up Glasses and Crowbar. Because Preon is equipment, it also
			// replaces the Fuel held.
			InventorySnapshot after = start.Apply(preon);

			Assert.Equal(0, after.Count(World.Pickup("Fuel")));
			Assert.Equal(1, after.Count(World.Pickup("Preon")));
			Assert.Equal(0, after.Count(World.Pickup("Glasses")));
		}

		[Fact]
		public void NothingPastMaxChainSteps() {
			Assert.DoesNotContain("Brilliant Behemoth", Results(Planner().Plan(Snapshot("Tooth", "Syringe=2"), 1, Budget)));
		}

		[Fact]
		public void StateBudgetStopsTheSearch() {
			RecipePlanner planner = Planner();
			InventorySnapshot start = Snapshot("Tooth=3", "Syringe=2", "Glasses", "Crowbar");

			// A budget of one state ends the search during the first craft: HitBudget turns true
			// and no plan has more than one step.
			List<CraftPlan> cut = planner.Plan(start, 3, 1);
			Assert.True(planner.HitBudget);
			Assert.All(cut, plan => Assert.Single(plan.Steps));

			planner.Plan(start, 3, Budget);
			Assert.False(planner.HitBudget);
		}

		[Fact]
		public void FromInventoryKeepsWhatRecipesCanTake() {
			var player = new GameObject("Player");
			Inventory inventory = player.AddComponent<Inventory>();
			// ExtraLifeConsumed is given but counts zero in the snapshot, while WatchBroken keeps
			// its count. A null inventory gives an empty snapshot.
			foreach (string item in new[] { "Tooth", "Tooth", "WatchBroken", "ExtraLifeConsumed" }) {
				inventory.GiveItem(PickupCatalog.GetPickupDef(World.Pickup(item)).itemIndex);
			}
			inventory.SetEquipmentIndex(PickupCatalog.GetPickupDef(World.Pickup("Fuel")).equipmentIndex);

			InventorySnapshot snapshot = InventorySnapshot.FromInventory(inventory);

			Assert.Equal(2, snapshot.Count(World.Pickup("Tooth")));
			Assert.Equal(1, snapshot.Count(World.Pickup("WatchBroken")));
			Assert.Equal(0, snapshot.Count(World.Pickup("ExtraLifeConsumed")));
			Assert.Equal(1, snapshot.Count(World.Pickup("Fuel")));
			Assert.True(InventorySnapshot.FromInventory(null).IsEmpty);
		}

		[Fact]
		public void PlansAreOrderedByCraftsThenRarityThenName() {
			// Preon, Scythe and Ukulele come before the rest by rarity and then name. Brilliant
			// Behemoth comes last as the only two-craft plan.
			List<CraftPlan> plans = Planner().Plan(Snapshot("Tooth=3", "Syringe=2", "Glasses", "Crowbar", "WatchBroken"), 3, Budget);

			Assert.Equal(new[] { "Preon Accumulator", "Harvester's Scythe", "Ukulele", "Delicate Watch", "Needletick", "Tougher Times", "Brilliant Behemoth" }, Results(plans));
		}
	}
}
