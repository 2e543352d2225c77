/*
 * Adds this mod's settings to the RiskOfOptions in-game menu. Enabled asks the BepInEx chainloader
 * whether a plugin with GUID is loaded. Register then sets a description, the embedded icon when
 * it loads, and five options bound to the PluginConfig entries.
 */
using System.IO;
using System.Runtime.CompilerServices;
using BepInEx.Bootstrap;
using RiskOfOptions;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using UnityEngine;

namespace RecipeHelper
{
    internal static class RiskOfOptionsCompat
    {
        public const string GUID = "com.rune580.riskofoptions";
        const string IconResource = "RecipeHelper.icon.png";

        /// <summary>
        /// Register refers to RiskOfOptions types directly, so this check is what tells whether
        /// those types can be reached.
        /// </summary>
        public static bool Enabled => Chainloader.PluginInfos.ContainsKey(GUID);

        // Kept out of line so RiskOfOptions is only loaded when this is actually called
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public static void Register(PluginConfig settings)
        {
            ModSettingsManager.SetModDescription("Shows what you can craft at the Wandering CHEF.");

            Sprite icon = LoadIcon();
            if (icon)
            {
                ModSettingsManager.SetModIcon(icon);
            }

            ModSettingsManager.AddOption(new CheckBoxOption(settings.Enabled));
            // The chain-step slider is limited to 1 through 5.
            ModSettingsManager.AddOption(new IntSliderOption(settings.MaxChainSteps, new IntSliderConfig { min = 1, max = 5 }));
            ModSettingsManager.AddOption(new CheckBoxOption(settings.DebugLogging));
            ModSettingsManager.AddOption(new CheckBoxOption(settings.DebugAlwaysShow));
            ModSettingsManager.AddOption(new KeyBindOption(settings.DumpKey));
        }

        /// <summary>
        /// Copies the embedded resource into memory and decodes it. It returns null when the
        /// resource is missing or the bytes don't decode, and Register then skips the icon.
        /// </summary>
        static Sprite LoadIcon()
        {
            using Stream stream = typeof(RiskOfOptionsCompat).Assembly.GetManifestResourceStream(IconResource);
            if (stream == null)
            {
                return null;
            }
            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            // The 2x2 size is only a starting size, because LoadImage resizes the texture to the
            // decoded image.
            var texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            if (!ImageConversion.LoadImage(texture, memory.ToArray()))
            {
                return null;
            }
            // The sprite covers the whole texture, with its pivot at the center.
            return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
