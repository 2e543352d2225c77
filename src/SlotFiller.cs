/*
 * Checks and sets the crafting dialog's ingredient slots for a craft step. Holds matches the slots
 * against the step's ingredients as a multiset. Fill uses Holds to skip work, checks that the
 * picker offers every ingredient before changing anything, then clears occupied slots and submits
 * each ingredient's picker index in order. ButtonIndex maps a pickup to its option index in the
 * picker.
 */
using System;
using RoR2;
using RoR2.UI;
using UnityEngine;

namespace RecipeHelper
{
    /// <summary>
    /// Puts a step's ingredients into the crafting dialog's slots, through the
    /// controller's own ClearSlot and SubmitChoice.
    /// </summary>
    internal static class SlotFiller
    {
        /// <summary>Whether the slots already hold the step's ingredients, in any order.</summary>
        public static bool Holds(CraftingController controller, CraftStep step)
        {
            PickupIndex[] slots = controller ? controller.ingredients : null;
            // The slot count must equal the ingredient count, or the step can't be held.
            if (slots == null || slots.Length != step.Ingredients.Length)
            {
                return false;
            }

            // Each slot can match only one ingredient. With slots [A,A,B] and ingredients [A,B,A],
            // the second A skips used slot 0 and takes slot 1, giving true. With slots [A,B,B] and
            // ingredients [A,A,B], the second A finds no free slot, giving false.
            var used = new bool[slots.Length];
            foreach (PickupIndex ingredient in step.Ingredients)
            {
                int slot = Array.FindIndex(slots, p => p == ingredient);
                while (slot >= 0 && used[slot])
                {
                    slot = Array.FindIndex(slots, slot + 1, p => p == ingredient);
                }
                if (slot < 0)
                {
                    return false;
                }
                used[slot] = true;
            }
            return true;
        }

        /// <returns>false when the dialog doesn't offer an ingredient of the step; the
        /// whole step is refused rather than half-filled, and the slots are left as they were.</returns>
        public static bool Fill(CraftingController controller, PickupPickerPanel picker, CraftStep step)
        {
            if (!controller || !picker || controller.ingredients == null || controller.ingredients.Length != step.Ingredients.Length)
            {
                return false;
            }

            if (Holds(controller, step))
            {
                return true;
            }

            // All ingredients are checked first, so a refused step leaves the slots untouched.
            foreach (PickupIndex ingredient in step.Ingredients)
            {
                if (ButtonIndex(picker, ingredient) < 0)
                {
                    return false;
                }
            }

            PickupIndex[] slots = controller.ingredients;
            // Only occupied slots are cleared, through the controller's own ClearSlot.
            for (int slot = 0; slot < slots.Length; slot++)
            {
                if (slots[slot] != PickupIndex.none)
                {
                    controller.ClearSlot(slot);
                }
            }

            // A pickup needed twice gets the same option index and is submitted twice.
            foreach (PickupIndex ingredient in step.Ingredients)
            {
                int choice = ButtonIndex(picker, ingredient);
                if (choice >= 0)
                {
                    controller.SubmitChoice(choice);
                }
            }
            return true;
        }

        /// <summary>
        /// Linear search in which the first matching option wins. It returns -1 when the options
        /// are null or the pickup isn't offered.
        /// </summary>
        static int ButtonIndex(PickupPickerPanel picker, PickupIndex pickup)
        {
            var options = picker.pickupOptions;
            if (options == null)
            {
                return -1;
            }
            for (int i = 0; i < options.Length; i++)
            {
                if (options[i].pickup.pickupIndex == pickup)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
