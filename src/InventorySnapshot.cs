/*
 * Counts of the pickups a player could put into crafting, keyed by PickupIndex, serving as the
 * planner's search state. FromInventory reads a live inventory, Apply returns a new snapshot after
 * one craft and leaves this one unchanged, and Key gives an order-independent string so equal
 * states are recognised.
 */
using RoR2;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RecipeHelper {
	internal sealed class InventorySnapshot {
		private readonly Dictionary<PickupIndex, int> counts;

		public InventorySnapshot(Dictionary<PickupIndex, int> counts) {
			this.counts = counts;
		}

		public int Count(PickupIndex pickup) => counts.TryGetValue(pickup, out int count) ? count : 0;
		public bool IsEmpty => counts.Count == 0;

		public static InventorySnapshot FromInventory(Inventory inventory) {
			var counts = new Dictionary<PickupIndex, int>();
			if (!inventory) {
				return new InventorySnapshot(counts);
			}
			EquipmentIndex primary = inventory.GetEquipmentIndex();
			if (primary != EquipmentIndex.None) {
				counts[PickupCatalog.FindPickupIndex(primary)] = 1;
			}
			foreach (ItemIndex item in inventory.itemAcquisitionOrder) {
				ItemDef def = ItemCatalog.GetItemDef(item);
				int count = inventory.GetItemCountPermanent(item);
				if (!def) {
					continue;
				}
				bool removable = def.canRemove && !def.hidden && count > 0;
				bool acceptedByRecipes = def.ContainsTag((ItemTag)30);
				// Kept when the count is positive and the item is either removable and not hidden,
				// or carries tag 30; a hidden item without the tag is skipped whatever its count.
				if ((!removable && !acceptedByRecipes) || count <= 0) {
					continue;
				}
				counts[PickupCatalog.FindPickupIndex(item)] = count;
			}
			return new InventorySnapshot(counts);
		}

		public InventorySnapshot Apply(CraftStep step) {
			var next = new Dictionary<PickupIndex, int>(counts);
			foreach (PickupIndex ingredient in step.Ingredients) {
				// Each listed ingredient costs one unit, so the key must exist, as it does for
				// steps enumerated from this snapshot; entries reaching zero are removed so Key
				// matches for equal inventories.
				int left = next[ingredient] - 1;
				if (left > 0) {
					next[ingredient] = left;
				} else {
					next.Remove(ingredient);
				}
			}
			// An equipment result replaces the equipment held; an item result adds what the recipe drops.
			PickupDef result = PickupCatalog.GetPickupDef(step.Result);
			if (result != null && result.equipmentIndex != EquipmentIndex.None) {
				foreach (PickupIndex held in next.Keys.ToList()) {
					PickupDef def = PickupCatalog.GetPickupDef(held);
					if (def != null && def.equipmentIndex != EquipmentIndex.None) {
						next.Remove(held);
					}
				}
				next[step.Result] = 1;
			} else {
				next.TryGetValue(step.Result, out int have);
				// For example, holding 2 of the result and dropping 3 gives 5; holding none gives
				// just the amount.
				next[step.Result] = have + step.Amount;
			}
			return new InventorySnapshot(next);
		}

		public string Key() {
			var sb = new StringBuilder();
			// Sorting by index value makes the key independent of dictionary order: counts {7:1,
			// 3:2} give 3:2,7:1, with a trailing comma.
			foreach (KeyValuePair<PickupIndex, int> pair in counts.OrderBy(p => p.Key.value)) {
				sb.Append(pair.Key.value).Append(':').Append(pair.Value).Append(',');
			}
			return sb.ToString();
		}

		public override string ToString() => string.Join(", ",
			counts.Select(p => $"{PickupCatalog.GetPickupDef(p.Key)?.internalName} x{p.Value}"));
	}

}
