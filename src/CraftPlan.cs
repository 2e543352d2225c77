using RoR2;
using System.Collections.Generic;

namespace RecipeHelper {
	// A craftable item and the chain of crafts that reaches it.
	internal sealed class CraftPlan {
		public PickupIndex Result;
		/// <summary>
		/// Never empty: Steps[0] is the first craft and the last step makes Result.
		/// </summary>
		public List<CraftStep> Steps;
	}

}
