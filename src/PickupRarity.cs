using RoR2;

namespace RecipeHelper {
	internal static class PickupRarity {
		/// <summary>
		/// Higher means rarer. This sorts plans of equal length with the rarer result first.
		/// Unknown pickups rank 0.
		/// </summary>
		public static int Rank(PickupIndex index) {
			PickupDef pickup = PickupCatalog.GetPickupDef(index);
			if (pickup == null) {
				return 0;
			}
			if (pickup.itemIndex != ItemIndex.None) {
				ItemDef def = ItemCatalog.GetItemDef(pickup.itemIndex);
				return def ? ItemRank(def.tier) : 0;
			}
			if (pickup.equipmentIndex != EquipmentIndex.None) {
				EquipmentDef def = EquipmentCatalog.GetEquipmentDef(pickup.equipmentIndex);
				if (!def) {
					return 0;
				}
				if (def.isBoss) {
					// Boss and Lunar equipment rank with the item tier of the same name.
					return ItemRank(ItemTier.Boss);
				}
				if (def.isLunar) {
					return ItemRank(ItemTier.Lunar);
				}
				return 4; // other equipment: above Uncommon items, below Lunar ones
			}
			return 0;
		}

		// Void tiers rank with their base tiers.
		private static int ItemRank(ItemTier tier) {
			switch (tier) {
				// This tier ranks above every named tier.
				case (ItemTier)10: return 9;
				case ItemTier.Tier3:
				case ItemTier.VoidTier3: return 8;
				case ItemTier.Boss:
				case ItemTier.VoidBoss: return 7;
				case ItemTier.Lunar: return 6;
				case ItemTier.Tier2:
				case ItemTier.VoidTier2: return 3;
				case ItemTier.Tier1:
				case ItemTier.VoidTier1: return 2;
				// Any other tier ranks 1, just above unknown pickups at 0.
				default: return 1;
			}
		}
	}

}
