// Stand-in for BepInEx, the mod loader that runs inside the game: the members RecipeHelper and its example call.
// A plug-in's settings are read from BepInEx/config/<GUID>.cfg under the working folder, in BepInEx's format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx {
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute {
		/// <summary>
		/// Version is dropped here, while BepInEx keeps it on the attribute's Version property.
		/// </summary>
		public BepInPlugin(string GUID, string Name, string Version) {
			this.GUID = GUID;
			this.Name = Name;
		}

		public string GUID { get; }
		public string Name { get; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class BepInDependency : Attribute {
		public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

		/// <summary>
		/// Both arguments are ignored in this stub; BepInEx stores them and uses them to order
		/// plug-in loading and to check hard dependencies.
		/// </summary>
		public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency) {
		}
	}

	public class PluginInfo {
	}

	public abstract class BaseUnityPlugin : MonoBehaviour {
		protected BaseUnityPlugin() {
			BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
			Logger = new ManualLogSource(info.Name);
			Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"), true);
		}

		protected ManualLogSource Logger { get; }
		public ConfigFile Config { get; }
	}
}

namespace BepInEx.Bootstrap {
	public static class Chainloader {
		// The plug-ins loaded, by GUID; the host adds those it has installed.
		public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
	}
}

namespace BepInEx.Logging {
	public class ManualLogSource {
		public ManualLogSource(string sourceName) {
			SourceName = sourceName;
		}

		public string SourceName { get; }

		public void LogInfo(object data) => Console.WriteLine($"[Info   :{SourceName}] {data}");
	}
}

namespace BepInEx.Configuration {
	public class ConfigFile {
		private readonly Dictionary<string, string> written = new Dictionary<string, string>();

		/// <summary>
		/// saveOnInit is ignored and nothing is ever written back, unlike BepInEx, which saves the
		/// file and adds newly bound entries to it.
		/// </summary>
		public ConfigFile(string configPath, bool saveOnInit) {
			if (!File.Exists(configPath)) {
				return;
			}
			string section = "";
			foreach (string raw in File.ReadAllLines(configPath)) {
				string line = raw.Trim();
				int equals = line.IndexOf('=');
				if (line.StartsWith("[") && line.EndsWith("]")) {
					section = line.Substring(1, line.Length - 2).Trim();
				} else if (!line.StartsWith("#") && equals > 0) {
					written[section + "." + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
				}
			}
		}

		public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
			Bind(section, key, defaultValue, new ConfigDescription(description));

		public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription) {
			var entry = new ConfigEntry<T>(new ConfigDefinition(section, key), configDescription) { Value = defaultValue };
			if (written.TryGetValue(section + "." + key, out string text)) {
				// Only the main key is parsed and anything after '+' is dropped, whereas BepInEx's
				// KeyboardShortcut keeps modifier keys and IsDown requires them.
				entry.Value = typeof(T) == typeof(KeyboardShortcut)
					? (T)(object)new KeyboardShortcut((KeyCode)Enum.Parse(typeof(KeyCode), text.Split('+')[0].Trim()))
					: (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
			}
			return entry;
		}
	}

	public sealed class ConfigDefinition {
		public ConfigDefinition(string section, string key) {
			Section = section;
			Key = key;
		}

		public string Section { get; }
		public string Key { get; }

		public override string ToString() => Section + "." + Key;
	}

	public sealed class ConfigDescription {
		public ConfigDescription(string description, AcceptableValueBase acceptableValues = null) {
			AcceptableValues = acceptableValues;
		}

		public AcceptableValueBase AcceptableValues { get; }
	}

	public abstract class AcceptableValueBase {
		public abstract object Clamp(object value);
	}

	public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable {
		public AcceptableValueRange(T minValue, T maxValue) {
			MinValue = minValue;
			MaxValue = maxValue;
		}

		public T MinValue { get; }
		public T MaxValue { get; }

		public override object Clamp(object value) => MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;
	}

	public abstract class ConfigEntryBase {
		public ConfigDefinition Definition { get; protected set; }
		public ConfigDescription Description { get; protected set; }
		public abstract object BoxedValue { get; }
	}

	public sealed class ConfigEntry<T> : ConfigEntryBase {
		private T current;

		internal ConfigEntry(ConfigDefinition definition, ConfigDescription description) {
			Definition = definition;
			Description = description;
		}

		public T Value {
			get => current;
			set => current = Description.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value);
		}

		public override object BoxedValue => current;
	}

	public struct KeyboardShortcut {
		public KeyboardShortcut(KeyCode mainKey) {
			MainKey = mainKey;
		}

		public KeyCode MainKey { get; }

		public bool IsDown() => Input.GetKeyDown(MainKey);

		public override string ToString() => MainKey.ToString();
	}
}
