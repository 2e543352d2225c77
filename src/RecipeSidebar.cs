/*
 * Shows, beside the crafting dialog, the craft plans that the dialog user's inventory allows, in
 * one or two columns. Each frame Update reads whose inventory the dialog is serving, runs the
 * window and slot watchers, and moves its inventory subscription when that user changes. Refresh
 * rebuilds the plans, and Render lays them out. Rendering waits until the dialog has stood still
 * for a few frames, and both columns stay hidden while it moves. Flow fills the columns with
 * blocks in order and moves to the next column when one runs out of height.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RoR2;
using RoR2.UI;

namespace RecipeHelper
{
    internal sealed class RecipeSidebar : MonoBehaviour
    {
        const string Header = "You can craft";
        const string ContinuedHeader = "You can craft (continued)";
        const string NothingHeader = "Nothing to craft";

        // Three frames with an unchanged window means the panel is done moving
        const int SettleFrames = 3;

        CraftingPanel panel;
        Inventory inventory;
        SidebarColumn left;
        SidebarColumn right;
        /// <summary>
        /// Set by the first pass through Update's refresh path. Until then the watchers don't
        /// render, and Update keeps going past its early return.
        /// </summary>
        bool rendered;
        /// <summary>
        /// Whether the last search hit the state budget. It is kept so that renders started by the
        /// watchers show the same note as the last Refresh.
        /// </summary>
        bool lastTruncated;
        bool settled;
        int stillFrames;
        /// <summary>
        /// The last anchor rect and slot hash seen. A change in either one triggers its watcher.
        /// </summary>
        Rect lastWindow;
        int lastSlots;
        InventorySnapshot snapshot;

        /// <summary>The last plans built, oldest step first. Read-only.</summary>
        internal List<CraftPlan> Plans { get; private set; } = new List<CraftPlan>();

        /// <summary>
        /// Must run before the first Update, which reads panel and both columns without null
        /// checks. The right column starts hidden until a layout gives it room.
        /// </summary>
        public void Init(HUD owner)
        {
            panel = GetComponent<CraftingPanel>();
            left = new SidebarColumn(transform, "RecipeHelperSidebarLeft");
            right = new SidebarColumn(transform, "RecipeHelperSidebarRight");
            right.Hide();

            if (RecipeHelperPlugin.Settings.DebugLogging.Value)
            {
                RecipeHelperPlugin.Log.LogInfo("Sidebar: built on '" + name + "'");
            }
        }

        /// <summary>
        /// The watchers run every frame. The rest returns early unless nothing has rendered yet or
        /// the dialog now serves a different inventory. In that case the onInventoryChanged
        /// subscription moves from the old inventory to the new one, so Refresh follows only the
        /// current user, and a refresh runs at once.
        /// </summary>
        void Update()
        {
            // The prompt knows who is using the machine, and so whose inventory to read
            var master = panel.craftingController?.networkUIPromptController?.currentParticipantMaster;
            Inventory current = master ? master.inventory : null;

            WatchWindow();
            WatchSlots();

            if (rendered && current == inventory)
            {
                return;
            }

            if (inventory)
            {
                inventory.onInventoryChanged -= Refresh;
            }
            inventory = current;
            if (inventory)
            {
                inventory.onInventoryChanged += Refresh;
            }
            rendered = true;
            Refresh();
        }

        // Hides the columns while the dialog moves and renders again once it has stood still
        void WatchWindow()
        {
            // Any change in the anchor rect restarts the count. Once it stays the same for
            // SettleFrames frames in a row, settled is set and the last plans are rendered again.
            Rect window = SidebarLayout.Anchor(panel, (RectTransform)transform);
            if (window != lastWindow)
            {
                lastWindow = window;
                stillFrames = 0;
                if (settled)
                {
                    settled = false;
                    left.Hide();      // stop showing last dialog's coordinates; if it never settles, this dialog is suppressed
                    right.Hide();
                }
                return;
            }
            // The counter only grows while unsettled, so it stops once the dialog has settled.
            if (!settled && ++stillFrames >= SettleFrames)
            {
                settled = true;
                if (rendered)
                {
                    Render(lastTruncated);
                }
            }
        }

        // Renders again whenever the dialog's ingredient slots change
        void WatchSlots()
        {
            PickupIndex[] slots = panel.craftingController?.ingredients;
            // The hash starts at 17 and folds each slot in as hash*31+value. Two slots holding 5
            // and 7 give (17*31+5)*31+7 = 16499. A null or empty slot array leaves 17.
            int hash = 17;
            if (slots != null)
            {
                foreach (PickupIndex pickup in slots)
                {
                    hash = hash * 31 + pickup.value;
                }
            }
            if (hash == lastSlots)
            {
                return;
            }
            lastSlots = hash;
            // The hash is stored either way, so a change seen while the dialog moves is not
            // replayed later. Rendering waits for the settle render instead.
            if (rendered && settled)
            {
                Render(lastTruncated);
            }
        }

        /// <summary>
        /// Callback handed to the list blocks. It puts the step's ingredients into the dialog
        /// through SlotFiller, using the picker on the same object, and logs when the step is
        /// refused.
        /// </summary>
        void FillSlots(CraftStep step)
        {
            PickupPickerPanel picker = GetComponent<PickupPickerPanel>();
            if (!SlotFiller.Fill(panel.craftingController, picker, step) && RecipeHelperPlugin.Settings.DebugLogging.Value)
            {
                RecipeHelperPlugin.Log.LogInfo("Sidebar: the dialog doesn't offer every ingredient of " + Ui.Name(step.Result) + "; slots left as they were.");
            }
        }

        /// <summary>
        /// Drops the subscription so the inventory no longer calls Refresh on this destroyed
        /// component.
        /// </summary>
        void OnDestroy()
        {
            if (inventory)
            {
                inventory.onInventoryChanged -= Refresh;
            }
        }

        void Refresh()
        {
            PluginConfig settings = RecipeHelperPlugin.Settings;
            RecipePlanner planner = RecipeBook.Planner;

            // With DebugAlwaysShow, plans come from a made-up stock of two of every catalog pickup
            // and a search depth of one. Otherwise they come from the user's inventory and
            // MaxChainSteps.
            snapshot = settings.DebugAlwaysShow.Value
                ? EverythingSnapshot()
                : InventorySnapshot.FromInventory(inventory);
            int searchDepth = settings.DebugAlwaysShow.Value ? 1 : settings.MaxChainSteps.Value;
            // The snapshot is kept alongside Plans because Render hands it to the block builder.
            Plans = planner.Plan(snapshot, searchDepth, RecipeHelperPlugin.StateBudget);

            if (planner.HitBudget && settings.DebugLogging.Value)
            {
                RecipeHelperPlugin.Log.LogInfo("Recipe search stopped at the state budget; longer chains may be missing.");
            }
            Render(planner.HitBudget);
        }

        static InventorySnapshot EverythingSnapshot()
        {
            var counts = new Dictionary<PickupIndex, int>();
            foreach (PickupDef def in PickupCatalog.allPickups)
            {
                counts[def.pickupIndex] = 2;
            }
            return new InventorySnapshot(counts);
        }

        void Render(bool truncatedSearch)
        {
            // Stored before the settled check, so the render WatchWindow starts after settling
            // still shows the right truncation note.
            lastTruncated = truncatedSearch;
            if (!settled)
            {
                return;   // don't show stale-dialog geometry in the interim
            }
            // Measured on every render, so the columns follow the current screen size and dialog
            // position.
            SidebarLayout layout = SidebarLayout.Measure((RectTransform)transform, panel);
            if (RecipeHelperPlugin.Settings.DebugLogging.Value)
            {
                RecipeHelperPlugin.Log.LogInfo($"Sidebar: {Plans.Count} results, inventory={(inventory ? "yes" : "none")}; {layout}; screen {Screen.width}x{Screen.height}");
            }
            left.Place(layout.LeftX, layout.CenterY, layout.LeftWidth);
            right.Place(layout.RightX, layout.CenterY, layout.RightWidth);

            if (Plans.Count == 0)
            {
                left.Show(NothingHeader);
                right.Hide();
                return;
            }

            // With no room on the right, only the left column takes part in Flow. The right one is
            // hidden afterwards because Flow only touches the columns it is given.
            bool roomForSecond = layout.RightWidth > 0f;
            var columns = roomForSecond ? new[] { left, right } : new[] { left };
            Flow(ListView.Blocks(Plans, snapshot, step => SlotFiller.Holds(panel.craftingController, step), FillSlots), columns, layout.Height);
            if (layout.RightWidth <= 0f)
            {
                right.Hide();
            }
        }

        // Greedy fill in row order: a block that makes the column too tall is taken
        // back out and tried again at the top of the next column.
        void Flow(List<SidebarBlock> blocks, SidebarColumn[] columns, float maxHeight)
        {
            // The first column starts with the main header, and every other column is cleared and
            // hidden.
            int current = 0;
            columns[0].Show(Header);
            for (int i = 1; i < columns.Length; i++)
            {
                columns[i].Hide();
            }

            string carried = null;
            int shown = 0;
            int total = 0;
            foreach (SidebarBlock block in blocks)
            {
                total += block.Results;
            }

            for (int i = 0; i < blocks.Count; i++)
            {
                SidebarBlock block = blocks[i];
                SidebarColumn column = columns[current];

                // A group label is added only when the group differs from the last one placed.
                // Resetting carried on a column change makes the label repeat at the top of the
                // next column.
                GameObject header = block.Group != null && block.Group != carried
                    ? column.AddLabel(block.Group) : null;
                GameObject row = column.Add(block);

                // A column holding two items or fewer keeps the block even when it overflows. So a
                // lone block taller than maxHeight, or a label with its first row, is placed
                // instead of being moved on or dropped.
                if (column.Height() <= maxHeight || column.Count <= 2)
                {
                    carried = block.Group;
                    shown += block.Results;
                    continue;
                }

                // The row and its label both come out, and Remove ignores a null header.
                column.Remove(row);
                column.Remove(header);

                // On the last column the remaining blocks are left out. They are counted in the
                // "and N more" line.
                if (current + 1 >= columns.Length)
                {
                    break;
                }
                current++;
                columns[current].Show(ContinuedHeader);
                carried = null;
                // Retries the same block at the top of the new column.
                i--;
            }

            // For example, 12 results in all with 9 shown gives "and 3 more".
            if (shown < total)
            {
                columns[current].AddText("and " + (total - shown) + " more");
            }
            if (lastTruncated)
            {
                columns[current].AddText("Longer chains not searched.");
            }
        }
    }
}
