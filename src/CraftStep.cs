/*
 * A recipe with the pickups chosen to fill its slots.
 */
using RoR2;

namespace RecipeHelper {
	internal sealed class CraftStep {
		public CraftableCatalog.RecipeEntry Recipe;
		public PickupIndex[] Ingredients;
		public PickupIndex Result => Recipe.result;
		public int Amount => Recipe.amountToDrop;
	}

}
