/*
 * BepInEx entry point: Awake stores the logger and settings in statics the other classes read,
 * registers options when RiskOfOptionsCompat reports itself enabled, and subscribes to the global
 * HUD target event, unsubscribing on destroy. Each HUD passed to that event gets a
 * CraftingPanelWatcher. A debug key logs the catalog size and every plan for the first local
 * user's inventory.
 */
using BepInEx;
using BepInEx.Logging;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;

namespace RecipeHelper {
	[BepInPlugin(PluginGUID, PluginName, PluginVersion)]
	[BepInDependency(RiskOfOptionsCompat.GUID, BepInDependency.DependencyFlags.SoftDependency)]
	public class RecipeHelperPlugin : BaseUnityPlugin {
		public const string PluginGUID = "lanrizo.RecipeHelper";
		public const string PluginName = "RecipeHelper";
		public const string PluginVersion = "1.0.0";
		/// <summary>
		/// Caps new search states per Plan call; past it the planner stops and returns what it has
		/// found.
		/// </summary>
		internal const int StateBudget = 20000;

		internal static ManualLogSource Log;
		internal static PluginConfig Settings;

		private void Awake() {
			Log = Logger;
			Settings = new PluginConfig(Config);
			if (RiskOfOptionsCompat.Enabled) {
				RiskOfOptionsCompat.Register(Settings);
			}
			HUD.onHudTargetChangedGlobal += OnHudTargetChanged;
		}

		private void OnDestroy() {
			HUD.onHudTargetChangedGlobal -= OnHudTargetChanged;
		}

		// The crafting panel is created later, so the HUD gets a watcher that looks for it.
		private static void OnHudTargetChanged(HUD hud) {
			// Checking for an existing watcher stops a retargeted HUD from getting a second one;
			// with Enabled off no new watcher is added.
			if (Settings.Enabled.Value && hud && !hud.GetComponent<CraftingPanelWatcher>()) {
				hud.gameObject.AddComponent<CraftingPanelWatcher>();
			}
		}

		private void Update() {
			if (Settings.DebugLogging.Value && Settings.DumpKey.Value.IsDown()) {
				Dump();
			}
		}

		private static void Dump() {
			Inventory inventory = LocalUserManager.GetFirstLocalUser()?.cachedMaster ? LocalUserManager.GetFirstLocalUser().cachedMaster.inventory : null;
			InventorySnapshot state = InventorySnapshot.FromInventory(inventory);
			Log.LogInfo($"Recipe dump: {CraftableCatalog.GetAllRecipes().Length} recipes, inventory: {state}");
			foreach (CraftPlan plan in RecipeBook.Planner.Plan(state, Settings.MaxChainSteps.Value, StateBudget)) {
				Log.LogInfo($"  {PickupCatalog.GetPickupDef(plan.Result)?.internalName} in {plan.Steps.Count}: {string.Join(" ; ", plan.Steps.ConvertAll(s => string.Join("+", System.Array.ConvertAll(s.Ingredients, i => PickupCatalog.GetPickupDef(i)?.internalName)) + "->" + PickupCatalog.GetPickupDef(s.Result)?.internalName))}");
			}
		}
	}
}
