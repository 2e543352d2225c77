/*
 * Holds the plugin's config entries, bound once from BepInEx's ConfigFile, and a RecipePlanner
 * cached per run. Reading Planner compares the cached run with Run.instance and rebuilds from the
 * full recipe catalog whenever they differ, so starting or leaving a run yields a fresh planner.
 */
using BepInEx.Configuration;
using RoR2;
using System.Collections.Generic;
using UnityEngine;

namespace RecipeHelper {
	internal sealed class PluginConfig {
		public readonly ConfigEntry<bool> Enabled;
		public readonly ConfigEntry<int> MaxChainSteps;
		public readonly ConfigEntry<bool> DebugLogging;
		public readonly ConfigEntry<bool> DebugAlwaysShow;
		public readonly ConfigEntry<KeyboardShortcut> DumpKey;

		public PluginConfig(ConfigFile config) {
			Enabled = config.Bind("Sidebar", "Enabled", true,
				"Show the list of craftable items beside the Wandering CHEF's crafting dialog.");
			// The range keeps MaxChainSteps between 1 and 5, which bounds the planner's search
			// depth.
			MaxChainSteps = config.Bind("Sidebar", "MaxChainSteps", 3, new ConfigDescription(
				"The most crafts in a row to look ahead, counting crafts whose results are used as ingredients in later ones.",
				new AcceptableValueRange<int>(1, 5)));
			DebugLogging = config.Bind("Debug", "DebugLogging", false,
				"Enable the dump key, which logs the recipe catalog size and the plan for your inventory.");
			DebugAlwaysShow = config.Bind("Debug", "DebugAlwaysShow", false,
				"List every recipe regardless of your inventory, for testing the layout.");
			DumpKey = config.Bind("Debug", "DumpKey", new KeyboardShortcut(KeyCode.F8),
				"With DebugLogging on, press to log the recipe catalog size and the plan for your inventory.");
		}
	}

	// One planner per run, rebuilt when the run changes.
	internal static class RecipeBook {
		private static Run builtFor;
		private static RecipePlanner planner;

		// Inside a run, only the recipes its entitlements allow.
		public static RecipePlanner Planner {
			get {
				// If a planner was built outside a run and Run.instance is still null, the cached
				// unfiltered planner is reused.
				if (planner == null || builtFor != Run.instance) {
					CraftableCatalog.RecipeEntry[] entries = CraftableCatalog.GetAllRecipes();
					if (Run.instance) {
						CraftableCatalog.FilterByEntitlement(ref entries);
					}
					planner = new RecipePlanner(entries);
					builtFor = Run.instance;
				}
				return planner;
			}
		}
	}

}
