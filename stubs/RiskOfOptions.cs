// Stand-in for RiskOfOptions, the mod that adds an options menu to the game: the members RecipeHelper calls. It
// keeps what it is given, for the host to show.
using System.Collections.Generic;
using BepInEx.Configuration;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using UnityEngine;

namespace RiskOfOptions {
	public static class ModSettingsManager {
		public static string Description;
		public static Sprite Icon;
		public static readonly List<BaseOption> Options = new List<BaseOption>();

		public static void SetModDescription(string description) => Description = description;
		public static void SetModIcon(Sprite iconSprite) => Icon = iconSprite;
		public static void AddOption(BaseOption option) => Options.Add(option);
	}
}

namespace RiskOfOptions.OptionConfigs {
	/// <summary>
	/// Only min and max are modelled; RiskOfOptions' slider config also has further fields, such as
	/// a format string for the shown value.
	/// </summary>
	public class IntSliderConfig {
		public int min;
		public int max;
	}
}

namespace RiskOfOptions.Options {
	public abstract class BaseOption {
		public ConfigEntryBase Entry { get; protected set; }

		public override string ToString() => $"{GetType().Name} {Entry.Definition} = {Entry.BoxedValue}";
	}

	public class CheckBoxOption : BaseOption {
		public CheckBoxOption(ConfigEntry<bool> configEntry) {
			Entry = configEntry;
		}
	}

	public class IntSliderOption : BaseOption {
		private readonly IntSliderConfig config;

		public IntSliderOption(ConfigEntry<int> configEntry, IntSliderConfig config) {
			Entry = configEntry;
			this.config = config;
		}

		public override string ToString() => base.ToString() + $" ({config.min}..{config.max})";
	}

	public class KeyBindOption : BaseOption {
		public KeyBindOption(ConfigEntry<KeyboardShortcut> configEntry) {
			Entry = configEntry;
		}
	}
}
