/*
 * Builds a scene on the stubs for RecipeHelper to run in, then drives frames and reads back what
 * the sidebar shows. The constructor fills the static catalogs, resets the static plug-in and
 * options registries, adds the plug-in, gives the player the inventory, and builds the HUD, the
 * crafting controller and the panel. Frame and input helpers act as engine and player, while
 * Shown, Columns and Describe turn the active sidebar objects into text lines. Catalogs and
 * registries are static and outlive a World, and Dispose destroys only what Root made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Bootstrap;
using RiskOfOptions;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RecipeHelper.Example {
	// The host's part, played on the stand-in in stubs/: the game's catalogs, BepInEx loading the plug-in, a run
	// with one player, the HUD, and the Wandering CHEF's crafting dialog under it.
	public sealed class World : IDisposable {
		public const int ScreenWidth = 1024;
		public const int ScreenHeight = 576;
		public const int MaxFrames = 10;
		public const string RiskOfOptionsGUID = "com.rune580.riskofoptions";

		/// <summary>
		/// Name is what arguments and recipes refer to (matched ignoring case in Pickup) and
		/// Display is what Name returns; the two NoTier rows get canRemove false in FillCatalogs.
		/// </summary>
		private static readonly (string Name, string Display, ItemTier Tier)[] ItemTable = {
			("Tooth", "Monster Tooth", ItemTier.Tier1), ("Syringe", "Soldier's Syringe", ItemTier.Tier1),
			("Glasses", "Lens-Maker's Glasses", ItemTier.Tier1), ("Crowbar", "Crowbar", ItemTier.Tier1),
			("Scythe", "Harvester's Scythe", ItemTier.Tier2), ("Ukulele", "Ukulele", ItemTier.Tier2),
			("Behemoth", "Brilliant Behemoth", ItemTier.Tier3), ("Bear", "Tougher Times", ItemTier.Tier1),
			("Needletick", "Needletick", ItemTier.VoidTier1), ("Watch", "Delicate Watch", ItemTier.Tier1),
			("WatchBroken", "Delicate Watch (Broken)", ItemTier.NoTier), ("ExtraLifeConsumed", "Dio's Best Friend (Consumed)", ItemTier.NoTier),
		};
		private static readonly (string Name, string Display)[] EquipmentTable = { ("Fuel", "Fuel Array"), ("Preon", "Preon Accumulator") };
		private const ItemTag AcceptedByRecipes = (ItemTag)30;

		public readonly HUD Hud;
		public readonly CharacterMaster Player;
		public readonly CraftingPanel Panel;
		public readonly CraftingController Controller;
		public readonly RectTransform Window;
		private readonly List<GameObject> roots = new List<GameObject>();

		// Loads the plug-in, starts a run whose player holds the inventory ("Tooth=2", "Syringe", ...), sets the
		// HUD's target and opens the crafting dialog. Settings come from BepInEx/config under the working folder.
		public World(IEnumerable<string> inventory, bool riskOfOptions = true, int screenHeight = ScreenHeight) {
			FillCatalogs();
			Screen.SetResolution(ScreenWidth, screenHeight, true);

			// These static registries outlive a World, so they are reset before the plug-in is
			// added; the stub's AddComponent runs Awake at once, so whatever the plug-in's Awake
			// reads or registers belongs to this World.
			Chainloader.PluginInfos.Clear();
			if (riskOfOptions) {
				Chainloader.PluginInfos[RiskOfOptionsGUID] = new BepInEx.PluginInfo();
			}
			ModSettingsManager.Options.Clear();
			ModSettingsManager.Description = null;
			ModSettingsManager.Icon = null;
			Root("BepInEx_Manager").AddComponent<RecipeHelperPlugin>();

			Root("Run").AddComponent<Run>();
			GameObject player = Root("PlayerMaster");
			Inventory items = player.AddComponent<Inventory>();
			Player = player.AddComponent<CharacterMaster>();
			foreach (string argument in inventory) {
				// "Tooth=2" gives two Monster Tooth and "Syringe" gives one; an unknown name
				// throws ArgumentException out of the constructor, and a repeated name is given
				// again.
				string[] parts = argument.Split('=');
				Give(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 1);
			}
			LocalUserManager.localUser = new LocalUser { cachedMaster = Player };

			GameObject hud = Root("HUD", typeof(RectTransform), typeof(Canvas));
			Hud = hud.AddComponent<HUD>();
			Hud.mainContainer = Rect("MainContainer", hud.transform, Vector2.zero, new Vector2(1f, 1f)).gameObject;
			Hud.targetMaster = Player;

			RectTransform dialog = Rect("CraftingPanel", Hud.mainContainer.transform, Vector2.zero, new Vector2(1f, 1f));
			Controller = Root("CraftingStation").AddComponent<CraftingController>();
			Controller.networkUIPromptController = new NetworkUIPromptController { currentParticipantMaster = Player };
			// One option per item in acquisition order, then the equipment; any pickup that maps
			// to PickupIndex.none is dropped, and the panel's picker gets this same array.
			Controller.options = items.itemAcquisitionOrder.Select(PickupCatalog.FindPickupIndex)
				.Append(PickupCatalog.FindPickupIndex(items.GetEquipmentIndex())).Where(pickup => pickup != PickupIndex.none)
				.Select(pickup => new PickupPickerPanel.Option { pickup = new UniquePickup { pickupIndex = pickup } }).ToArray();
			dialog.gameObject.AddComponent<PickupPickerPanel>().pickupOptions = Controller.options;

			// Centred 600x480: on the default 1024x576 screen the anchor point is (512, 288), so
			// with the centre pivot the window spans x 212..812 and y 48..528.
			Window = Rect("Window", dialog, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(600f, 480f));
			Window.gameObject.AddComponent<Image>();
			Panel = dialog.gameObject.AddComponent<CraftingPanel>();
			Panel.craftingController = Controller;
			// At the default height the ingredient box hangs 100 pixels below the window's top
			// edge at y 528, centring it at y 428 (y 368..488); the inventory box sits on the
			// bottom edge raised 120 pixels (y 68..268).
			Panel.ingredientContainer = Rect("Ingredients", Window, new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), new Vector2(260f, 120f), new Vector2(0f, -100f));
			Panel.inventoryContainer = Rect("Inventory", Window, new Vector2(0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(560f, 200f), new Vector2(0f, 120f));
		}

		// The game's catalogs, as it fills them at start-up: items, equipment, their names and icons, and recipes.
		public static void FillCatalogs() {
			// All icons share one texture, but each def gets its own Sprite object, so Describe
			// can tell pickups apart by sprite reference.
			var icon = new Texture2D(64, 64, TextureFormat.RGBA32, false);
			ItemCatalog.SetItemDefs(ItemTable.Select(row => new ItemDef {
				name = row.Name, nameToken = Token(row.Name, row.Display), tier = row.Tier, canRemove = row.Tier != ItemTier.NoTier,
				tags = row.Name == "WatchBroken" ? new[] { AcceptedByRecipes } : new ItemTag[0],
				pickupIconSprite = Sprite.Create(icon, new UnityEngine.Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f)),
			}).ToArray());
			EquipmentCatalog.SetEquipmentDefs(EquipmentTable.Select(row => new EquipmentDef {
				name = row.Name, nameToken = Token(row.Name, row.Display),
				pickupIconSprite = Sprite.Create(icon, new UnityEngine.Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f)),
			}).ToArray());
			// Pickup entries must exist before the recipes are built, because Recipe and Slots
			// resolve every name through Pickup, which searches PickupCatalog.allPickups.
			PickupCatalog.SetEntries();
			// Each string after the amount is one ingredient slot; Ukulele's first slot accepts
			// any of five pickups, the Fuel equipment among them, and Bear drops two.
			CraftableCatalog.SetRecipes(new[] {
				Recipe("Scythe", 1, "Tooth", "Tooth"),
				Recipe("Ukulele", 1, "Syringe|Glasses|Crowbar|Fuel|Bear", "Tooth"),
				Recipe("Behemoth", 1, "Ukulele", "Syringe"),
				Recipe("Preon", 1, "Glasses", "Crowbar"),
				Recipe("Bear", 2, "Syringe", "Glasses"),
				Recipe("Watch", 1, "WatchBroken", "Tooth"),
			}.Append(new CraftableCatalog.RecipeEntry {
				result = Pickup("Needletick"), possibleIngredients = Slots("Crowbar", "Tooth"), requiredEntitlement = new EntitlementDef { name = "DLC1" },
			}).ToArray());
		}

		public static PickupIndex Pickup(string name) {
			// Matching ignores case, so "tooth" finds Tooth; a name that matches nothing throws
			// ArgumentException listing every known internal name.
			PickupDef def = PickupCatalog.allPickups.FirstOrDefault(pickup => string.Equals(pickup.internalName, name, StringComparison.OrdinalIgnoreCase));
			return def?.pickupIndex ?? throw new ArgumentException($"unknown item or equipment '{name}'; known: {string.Join(", ", PickupCatalog.allPickups.Select(pickup => pickup.internalName))}");
		}

		public static string Name(PickupIndex pickup) => Language.GetString(PickupCatalog.GetPickupDef(pickup).nameToken);

		// Gives the player an item, or sets their equipment.
		public void Give(string name, int count = 1) {
			PickupDef def = PickupCatalog.GetPickupDef(Pickup(name));
			if (def.equipmentIndex != EquipmentIndex.None) {
				Player.inventory.SetEquipmentIndex(def.equipmentIndex);
			} else {
				Player.inventory.GiveItem(def.itemIndex, count);
			}
		}

		public static void PlayFrames(int frames) {
			for (int i = 0; i < frames; i++) {
				MonoBehaviour.PlayFrame();
			}
		}

		// Plays frames until the list has its heading, or MaxFrames have passed.
		public void PlayUntilSettled() {
			// The condition reads the left column's first line: no column yet, an empty column or
			// an empty first line all keep the loop going, for at most MaxFrames frames.
			for (int i = 0; i < MaxFrames && string.IsNullOrEmpty(Columns().FirstOrDefault()?.FirstOrDefault()); i++) {
				MonoBehaviour.PlayFrame();
			}
		}

		// The sidebar's shown columns, left first.
		public IEnumerable<RectTransform> Shown() =>
			Panel.GetComponentsInChildren<RectTransform>().Where(rect => rect.name.StartsWith("RecipeHelperSidebar"));

		// Each shown column as lines: one line for each entry, icons as the pickup's name in brackets.
		public List<List<string>> Columns() => Shown().Select(column =>
			Enumerable.Range(0, column.childCount).Select(i => column.GetChild(i)).Where(child => child.gameObject.activeSelf).Select(Describe).ToList()).ToList();

		// Rows read left to right, stacks top to bottom (" / "); a recipe row's parts are set apart by " | ".
		private static string Describe(Transform part) {
			if (part.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI text) {
				return text.text;
			}
			if (part.GetComponent<Image>() is Image image && image.sprite) {
				return "[" + Name(PickupCatalog.allPickups.First(pickup => pickup.iconSprite == image.sprite).pickupIndex) + "]";
			}
			string separator = part.name == "Recipe" ? " | " : part.GetComponent<VerticalLayoutGroup>() ? " / " : " ";
			return string.Join(separator, Enumerable.Range(0, part.childCount).Select(i => part.GetChild(i)).Where(child => child.gameObject.activeSelf).Select(Describe));
		}

		// Clicks the nth recipe row (from 1), as the player would.
		public bool Click(int row) {
			// Buttons are numbered in depth-first order over active objects; 0, negatives and
			// numbers past the count return false without clicking anything.
			Button[] rows = Panel.GetComponentsInChildren<Button>();
			if (row < 1 || row > rows.Length) {
				return false;
			}
			rows[row - 1].onClick.Invoke();
			return true;
		}

		public string Slots() => string.Join(", ", Controller.ingredients.Select(pickup => pickup == PickupIndex.none ? "(empty)" : Name(pickup)));

		// Presses a key for one frame.
		public static void Press(KeyCode key) {
			// PlayFrame clears Input.pressed after its Update calls, so the key reads as down for
			// exactly this one frame.
			Input.Press(key);
			MonoBehaviour.PlayFrame();
		}

		public void Dispose() {
			// Each root is detached and its whole subtree released at once, with OnDestroy called
			// on every behaviour.
			foreach (GameObject root in roots) {
				UnityEngine.Object.Destroy(root);
			}
		}

		private GameObject Root(string name, params Type[] components) {
			var root = new GameObject(name, components);
			roots.Add(root);
			return root;
		}

		private static RectTransform Rect(string name, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 size = default, Vector2 position = default) {
			var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
			rect.SetParent(parent, false);
			rect.anchorMin = anchorMin;
			rect.anchorMax = anchorMax;
			rect.sizeDelta = size;
			rect.anchoredPosition = position;
			return rect;
		}

		private static string Token(string name, string display) {
			string token = "ITEM_" + name.ToUpperInvariant() + "_NAME";
			Language.strings[token] = display;
			return token;
		}

		private static CraftableCatalog.RecipeEntry Recipe(string result, int amount, params string[] slots) =>
			new CraftableCatalog.RecipeEntry { result = Pickup(result), amountToDrop = amount, possibleIngredients = Slots(slots) };

		// Each slot takes any of the pickups named, separated by '|'.
		private static CraftableCatalog.IngredientSlotEntry[] Slots(params string[] slots) => slots.Select(slot =>
			new CraftableCatalog.IngredientSlotEntry { pickups = slot.Split('|').Select(Pickup).ToArray() }).ToArray();
	}
}
