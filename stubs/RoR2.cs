// Stand-in for Risk of Rain 2's own code (Assembly-CSharp), which only runs inside the game: the catalogs, the
// run, the player's inventory, the HUD and the Wandering CHEF's crafting dialog, with the members that
// RecipeHelper and its example call. The host (the example) fills the catalogs as the game does at start-up.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2.UI;
using UnityEngine;

namespace RoR2 {
	public record struct PickupIndex(int value) {
		public static readonly PickupIndex none = new PickupIndex(-1);
	}

	public enum ItemIndex { None = -1 }

	public enum EquipmentIndex { None = -1 }

	public enum ItemTier { Tier1, Tier2, Tier3, Lunar, Boss, NoTier, VoidTier1, VoidTier2, VoidTier3, VoidBoss }

	public enum ItemTag { Any }

	public class ItemDef : ScriptableObject {
		public ItemIndex itemIndex = ItemIndex.None;
		public string nameToken;
		public ItemTier tier;
		public ItemTag[] tags = Array.Empty<ItemTag>();
		public bool canRemove = true;
		public bool hidden;
		public Sprite pickupIconSprite;

		public bool ContainsTag(ItemTag tag) => Array.IndexOf(tags, tag) >= 0;
	}

	public class EquipmentDef : ScriptableObject {
		public EquipmentIndex equipmentIndex = EquipmentIndex.None;
		public string nameToken;
		public bool isBoss;
		public bool isLunar;
		public Sprite pickupIconSprite;
	}

	public class PickupDef {
		public PickupIndex pickupIndex;
		public string internalName;
		public string nameToken;
		public ItemIndex itemIndex = ItemIndex.None;
		public EquipmentIndex equipmentIndex = EquipmentIndex.None;
		public Sprite iconSprite;
		public Color baseColor;
	}

	public static class ItemCatalog {
		public static ItemDef[] allItemDefs { get; private set; } = Array.Empty<ItemDef>();

		public static void SetItemDefs(ItemDef[] newItemDefs) {
			allItemDefs = newItemDefs;
			for (int i = 0; i < newItemDefs.Length; i++) {
				newItemDefs[i].itemIndex = (ItemIndex)i;
			}
		}

		public static ItemDef GetItemDef(ItemIndex itemIndex) => (uint)itemIndex < allItemDefs.Length ? allItemDefs[(int)itemIndex] : null;
	}

	public static class EquipmentCatalog {
		public static EquipmentDef[] equipmentDefs { get; private set; } = Array.Empty<EquipmentDef>();

		public static void SetEquipmentDefs(EquipmentDef[] newEquipmentDefs) {
			equipmentDefs = newEquipmentDefs;
			for (int i = 0; i < newEquipmentDefs.Length; i++) {
				newEquipmentDefs[i].equipmentIndex = (EquipmentIndex)i;
			}
		}

		public static EquipmentDef GetEquipmentDef(EquipmentIndex equipmentIndex) => (uint)equipmentIndex < equipmentDefs.Length ? equipmentDefs[(int)equipmentIndex] : null;
	}

	public static class PickupCatalog {
		// Tier1, Tier2, Tier3, Lunar, Boss, NoTier, then the four void tiers; equipment is orange.
		private static readonly Color[] TierColors = {
			new Color32(255, 255, 255, 255), new Color32(119, 255, 23, 255), new Color32(231, 84, 58, 255), new Color32(48, 127, 255, 255),
			new Color32(255, 235, 4, 255), new Color32(148, 148, 148, 255), new Color32(237, 127, 205, 255), new Color32(237, 127, 205, 255),
			new Color32(237, 127, 205, 255), new Color32(237, 127, 205, 255)
		};
		private static readonly Color EquipmentColor = new Color32(255, 128, 0, 255);

		private static PickupDef[] entries = Array.Empty<PickupDef>();

		public static IEnumerable<PickupDef> allPickups => entries;

		// As the game does at start-up: one pickup for each item, then one for each equipment.
		public static void SetEntries() {
			IEnumerable<PickupDef> items = ItemCatalog.allItemDefs.Select(def => new PickupDef {
				internalName = def.name, nameToken = def.nameToken, itemIndex = def.itemIndex, iconSprite = def.pickupIconSprite, baseColor = TierColors[(int)def.tier]
			});
			IEnumerable<PickupDef> equipment = EquipmentCatalog.equipmentDefs.Select(def => new PickupDef {
				internalName = def.name, nameToken = def.nameToken, equipmentIndex = def.equipmentIndex, iconSprite = def.pickupIconSprite, baseColor = EquipmentColor
			});
			entries = items.Concat(equipment).ToArray();
			for (int i = 0; i < entries.Length; i++) {
				entries[i].pickupIndex = new PickupIndex(i);
			}
		}

		public static PickupDef GetPickupDef(PickupIndex pickupIndex) => (uint)pickupIndex.value < entries.Length ? entries[pickupIndex.value] : null;

		public static PickupIndex FindPickupIndex(ItemIndex itemIndex) => Array.Find(entries, def => def.itemIndex == itemIndex && itemIndex != ItemIndex.None)?.pickupIndex ?? PickupIndex.none;

		public static PickupIndex FindPickupIndex(EquipmentIndex equipmentIndex) => Array.Find(entries, def => def.equipmentIndex == equipmentIndex && equipmentIndex != EquipmentIndex.None)?.pickupIndex ?? PickupIndex.none;
	}

	public static class Language {
		// The English strings by token; the host fills it.
		public static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

		public static string GetString(string token) => strings.TryGetValue(token, out string text) ? text : token;
	}

	public class EntitlementDef : ScriptableObject {
	}

	public static class CraftableCatalog {
		public class IngredientSlotEntry {
			public PickupIndex[] pickups;
		}

		public class RecipeEntry {
			public PickupIndex result;
			public int amountToDrop = 1;
			public IngredientSlotEntry[] possibleIngredients;
			public EntitlementDef requiredEntitlement;
		}

		private static RecipeEntry[] recipes = Array.Empty<RecipeEntry>();

		public static RecipeEntry[] GetAllRecipes() => recipes;

		public static void SetRecipes(RecipeEntry[] newRecipes) => recipes = newRecipes;

		// This stand-in owns no entitlement, so every recipe that needs one is dropped.
		public static void FilterByEntitlement(ref RecipeEntry[] recipeEntries) => recipeEntries = Array.FindAll(recipeEntries, recipe => !recipe.requiredEntitlement);
	}

	public class Run : MonoBehaviour {
		public static Run instance { get; private set; }

		private void Awake() => instance = this;
	}

	public class Inventory : MonoBehaviour {
		private readonly Dictionary<ItemIndex, int> counts = new Dictionary<ItemIndex, int>();
		private EquipmentIndex equipment = EquipmentIndex.None;

		public readonly List<ItemIndex> itemAcquisitionOrder = new List<ItemIndex>();

		public event Action onInventoryChanged;

		public int GetItemCountPermanent(ItemIndex itemIndex) => counts.TryGetValue(itemIndex, out int count) ? count : 0;

		public EquipmentIndex GetEquipmentIndex() => equipment;

		public void GiveItem(ItemIndex itemIndex, int count = 1) {
			if (!counts.ContainsKey(itemIndex)) {
				itemAcquisitionOrder.Add(itemIndex);
			}
			counts[itemIndex] = GetItemCountPermanent(itemIndex) + count;
			onInventoryChanged?.Invoke();
		}

		public void SetEquipmentIndex(EquipmentIndex newEquipmentIndex) {
			equipment = newEquipmentIndex;
			onInventoryChanged?.Invoke();
		}
	}

	public class CharacterMaster : MonoBehaviour {
		public Inventory inventory => GetComponent<Inventory>();
	}

	public class LocalUser {
		public CharacterMaster cachedMaster;
	}

	public static class LocalUserManager {
		// The host's one local player.
		public static LocalUser localUser;

		public static LocalUser GetFirstLocalUser() => localUser;
	}

	public class NetworkUIPromptController {
		public CharacterMaster currentParticipantMaster;
	}

	public class CraftingController : MonoBehaviour {
		public PickupIndex[] ingredients = { PickupIndex.none, PickupIndex.none };
		public PickupPickerPanel.Option[] options = Array.Empty<PickupPickerPanel.Option>();
		public NetworkUIPromptController networkUIPromptController;

		public void ClearSlot(int index) => ingredients[index] = PickupIndex.none;

		// Puts the chosen option in the first empty slot.
		public void SubmitChoice(int choiceIndex) {
			int slot = Array.IndexOf(ingredients, PickupIndex.none);
			if (slot >= 0) {
				ingredients[slot] = options[choiceIndex].pickup.pickupIndex;
			}
		}
	}

	public struct UniquePickup {
		public PickupIndex pickupIndex;
	}
}

namespace RoR2.UI {
	public class HUD : MonoBehaviour {
		public static event Action<HUD> onHudTargetChangedGlobal;

		private CharacterMaster target;

		public GameObject mainContainer;

		public CharacterMaster targetMaster {
			get => target;
			set {
				target = value;
				onHudTargetChangedGlobal?.Invoke(this);
			}
		}
	}

	public class CraftingPanel : MonoBehaviour {
		public CraftingController craftingController;
		public RectTransform ingredientContainer;
		public RectTransform inventoryContainer;
	}

	public class PickupPickerPanel : MonoBehaviour {
		public struct Option {
			public UniquePickup pickup;
		}

		public Option[] pickupOptions;
	}
}
