using System;
using UnityEngine;

namespace RecipeHelper
{
    /// <summary>One entry of the sidebar, built into a column on demand.</summary>
    internal sealed class SidebarBlock
    {
        /// <summary>
        /// Consecutive blocks with the same non-null Group share one label within a column.
        /// </summary>
        public string Group;
        public int Results;

        /// <summary>Builds the entry as the last child of the given rect, at the given width.</summary>
        public Action<RectTransform, float> Build;
    }
}
