/*
 * Searches breadth-first for crafts reachable from an inventory snapshot within a step limit. The
 * constructor collects every pickup any recipe slot accepts; Plan expands only states whose newest
 * result is among them, skips states already seen by key, and keeps the first path found to each
 * result. EnumerateCrafts and the recursive Fill list each distinct way a snapshot can fill a
 * recipe's slots.
 */
using RoR2;
using System.Collections.Generic;
using System.Linq;

namespace RecipeHelper {
	internal sealed class RecipePlanner {
		private readonly CraftableCatalog.RecipeEntry[] recipes;
		private readonly HashSet<PickupIndex> intermediates = new HashSet<PickupIndex>();

		public RecipePlanner(CraftableCatalog.RecipeEntry[] recipes) {
			this.recipes = recipes;
			foreach (CraftableCatalog.RecipeEntry recipe in recipes) {
				foreach (CraftableCatalog.IngredientSlotEntry slot in recipe.possibleIngredients) {
					if (slot.pickups != null) {
						foreach (PickupIndex pickup in slot.pickups) {
							intermediates.Add(pickup);
						}
					}
				}
			}
		}

		private sealed class Node {
			public InventorySnapshot State;
			public List<CraftStep> Path;
		}

		public bool HitBudget { get; private set; }

		public List<CraftPlan> Plan(InventorySnapshot start, int maxSteps, int stateBudget) {
			HitBudget = false;
			var best = new Dictionary<PickupIndex, CraftPlan>();
			var seen = new HashSet<string> { start.Key() };
			var frontier = new List<Node> { new Node { State = start, Path = new List<CraftStep>() } };
			int states = 0;
			for (int depth = 1; depth <= maxSteps && frontier.Count > 0; depth++) {
				var next = new List<Node>();
				foreach (Node node in frontier) {
					foreach (CraftStep step in EnumerateCrafts(node.State)) {
						var path = new List<CraftStep>(node.Path) { step };
						// Depths run in order, so the first plan stored for a result has the
						// fewest steps; later, longer ones are ignored.
						if (!best.ContainsKey(step.Result)) {
							best[step.Result] = new CraftPlan { Result = step.Result, Steps = path };
						}
						// No further crafts at the depth limit, nor from a result that no recipe takes as an ingredient.
						if (depth == maxSteps || !intermediates.Contains(step.Result)) {
							continue;
						}
						InventorySnapshot applied = node.State.Apply(step);
						string key = applied.Key();
						// A state reached by another path or order is expanded once, e.g. crafting
						// A then B or B then A.
						if (!seen.Add(key)) {
							continue;
						}
						// The state that exceeds stateBudget is not queued; the search returns the
						// plans found so far with HitBudget set.
						if (++states > stateBudget) {
							HitBudget = true;
							return Sorted(best);
						}
						next.Add(new Node { State = applied, Path = path });
					}
				}
				frontier = next;
			}
			return Sorted(best);
		}

		private static List<CraftPlan> Sorted(Dictionary<PickupIndex, CraftPlan> best) {
			// Fewest steps first, then higher rarity rank, then localized name; e.g. two one-step
			// plans ranked 8 and 2 list the 8 first.
			return best.Values.OrderBy(p => p.Steps.Count).ThenByDescending(p => PickupRarity.Rank(p.Result)).ThenBy(p => Language.GetString(PickupCatalog.GetPickupDef(p.Result)?.nameToken ?? "")).ToList();
		}

		// Every way the inventory can fill each recipe's slots, with the same set of ingredients listed once per recipe.
		internal IEnumerable<CraftStep> EnumerateCrafts(InventorySnapshot state) {
			foreach (CraftableCatalog.RecipeEntry recipe in recipes) {
				var emitted = new HashSet<string>();
				int slots = recipe.possibleIngredients.Length;
				var chosen = new PickupIndex[slots];
				foreach (PickupIndex[] combo in Fill(recipe, state, chosen, 0)) {
					// Sorting the chosen values makes slot order irrelevant: A in slot one with B
					// in slot two and the reverse share a key and are yielded once.
					string key = string.Join(",", combo.Select(p => p.value).OrderBy(v => v));
					if (!emitted.Add(key)) {
						continue;
					}
					// Fill reuses one chosen array, so each yielded step needs its own copy.
					yield return new CraftStep { Recipe = recipe, Ingredients = (PickupIndex[])combo.Clone() };
				}
			}
		}

		private static IEnumerable<PickupIndex[]> Fill(CraftableCatalog.RecipeEntry recipe, InventorySnapshot state, PickupIndex[] chosen, int slot) {
			if (slot == chosen.Length) {
				yield return chosen;
				yield break;
			}
			PickupIndex[] options = recipe.possibleIngredients[slot].pickups;
			if (options == null) {
				yield break;
			}
			foreach (PickupIndex option in options) {
				// Uses, not copies: a recipe with two slots that can both be Monster Tooth wants two Monster Teeth.
				int taken = 0;
				for (int i = 0; i < slot; i++) {
					if (chosen[i] == option) {
						taken++;
					}
				}
				// E.g. two slots accepting the same pickup with a count of 1: the second slot
				// finds taken 1 and skips it; a count of 2 allows it.
				if (state.Count(option) <= taken) {
					continue;
				}
				chosen[slot] = option;
				foreach (PickupIndex[] rest in Fill(recipe, state, chosen, slot + 1)) {
					yield return rest;
				}
			}
		}
	}
}
