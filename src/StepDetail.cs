using System.Collections.Generic;
using RoR2;

namespace RecipeHelper
{
    /// <summary>How one ingredient slot of a step is satisfied.</summary>
    internal sealed class SlotDetail
    {
        public PickupIndex Chosen;

        /// <summary>Made by an earlier step of this plan (shown as an arrow, not a pickup).</summary>
        public bool MadeByEarlierStep;

        /// <summary>The slot's other candidate pickups that the stock can still supply,
        /// in the order the recipe lists them.</summary>
        public List<PickupIndex> Alternates = new List<PickupIndex>();
    }

    /// <summary>
    /// Each step of a plan, first step first, with the chosen pickup and the
    /// alternates for every slot as the stock stands at that step.
    /// </summary>
    internal sealed class StepDetail
    {
        public CraftStep Step;
        public SlotDetail[] Slots;

        public static List<StepDetail> Build(InventorySnapshot start, CraftPlan plan)
        {
            var steps = new List<StepDetail>();
            // This holds the results of the steps so far. A chosen pickup equal to one of them is
            // marked as made earlier, even if the stock also held one.
            var earlier = new HashSet<PickupIndex>();
            InventorySnapshot stock = start;

            foreach (CraftStep step in plan.Steps)
            {
                var detail = new StepDetail { Step = step, Slots = new SlotDetail[step.Ingredients.Length] };

                for (int slot = 0; slot < step.Ingredients.Length; slot++)
                {
                    PickupIndex chosen = step.Ingredients[slot];
                    var slotDetail = new SlotDetail { Chosen = chosen, MadeByEarlierStep = earlier.Contains(chosen) };

                    // possibleIngredients is indexed by slot and is expected to have at least as
                    // many entries as Ingredients.
                    PickupIndex[] candidates = step.Recipe.possibleIngredients[slot].pickups;
                    if (candidates != null)
                    {
                        foreach (PickupIndex candidate in candidates)
                        {
                            // Only alternates the stock holds beyond what the step's other slots use
                            if (candidate != chosen && stock.Count(candidate) > UsedByOtherSlots(step, slot, candidate))
                            {
                                slotDetail.Alternates.Add(candidate);
                            }
                        }
                    }
                    detail.Slots[slot] = slotDetail;
                }

                steps.Add(detail);
                earlier.Add(step.Result);
                // This is advanced only after the step's details, so each step's alternates use
                // the stock before that step and the next step uses stock.Apply(step).
                stock = stock.Apply(step);
            }

            return steps;
        }

        /// <summary>
        /// Counts the other slots of this step that chose the same pickup.
        /// </summary>
        static int UsedByOtherSlots(CraftStep step, int slot, PickupIndex pickup)
        {
            int used = 0;
            for (int i = 0; i < step.Ingredients.Length; i++)
            {
                if (i != slot && step.Ingredients[i] == pickup)
                {
                    used++;
                }
            }
            return used;
        }
    }
}
