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
			this.hud = base.GetComponent<HUD>();
			CraftingPanelWatcher.Log($"watching HUD '{base.name}'");
		}

		private static void Log(string message) {
			if (RecipeHelperPlugin.Settings.DebugLogging.Value) {
				RecipeHelperPlugin.Log.LogInfo($"Watcher: {message}");
			}
		}

		private void Update() {
			Transform transform = hud ? hud.mainContainer.transform : null;
			if (!transform || transform.childCount == lastChildCount) {
				return;
			}
			lastChildCount = transform.childCount;
			foreach (CraftingPanel panel in transform.GetComponentsInChildren<CraftingPanel>(true)) {
				Log($"found CraftingPanel '{panel.name}' active={panel.gameObject.activeInHierarchy} sidebar={(bool)panel.GetComponent<RecipeSidebar>()}");
				if (!panel.GetComponent<RecipeSidebar>()) {
					panel.gameObject.AddComponent<RecipeSidebar>().Init(hud);
				}
			}
		}
	}

}
