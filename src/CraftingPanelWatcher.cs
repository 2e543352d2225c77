/*
 * Polls the HUD's main container every frame and, whenever its direct child count changes, gives
 * each crafting panel beneath it, inactive ones included, a RecipeSidebar set up with this HUD.
 */
using BepInEx;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;

namespace RecipeHelper {
	internal sealed class CraftingPanelWatcher : MonoBehaviour {
		private HUD hud;
		private int lastChildCount;

		private void Awake() {
			hud = GetComponent<HUD>();
			Log($"watching HUD '{name}'");
		}

		private static void Log(string message) {
			if (RecipeHelperPlugin.Settings.DebugLogging.Value) {
				RecipeHelperPlugin.Log.LogInfo($"Watcher: {message}");
			}
		}

		private void Update() {
			Transform container = hud ? hud.mainContainer.transform : null;
			// Comparing child counts keeps the scan off most frames; lastChildCount starts at 0,
			// so an empty container is never scanned.
			if (!container || container.childCount == lastChildCount) {
				return;
			}
			lastChildCount = container.childCount;
			foreach (CraftingPanel panel in container.GetComponentsInChildren<CraftingPanel>(true)) {
				Log($"found CraftingPanel '{panel.name}' active={panel.gameObject.activeInHierarchy} sidebar={(bool)panel.GetComponent<RecipeSidebar>()}");
				if (!panel.GetComponent<RecipeSidebar>()) {
					panel.gameObject.AddComponent<RecipeSidebar>().Init(hud);
				}
			}
		}
	}

}
