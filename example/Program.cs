/*
 * Turns command-line arguments into a World, runs the RecipeHelper plug-in in it and prints what
 * the player would see. Every argument except "--click N" is an inventory entry. A bad item name
 * makes World's constructor throw ArgumentException, which is printed with exit code 1. Run prints
 * the registered options and then plays frames until the sidebar settles. It then prints the
 * sidebar, clicks one recipe row, prints the crafting slots and the sidebar again, and presses the
 * key of the first key-bind option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using RiskOfOptions;
using RiskOfOptions.Options;
using UnityEngine;

namespace RecipeHelper.Example {
	// Plays the host's part for RecipeHelper: dotnet run --project example -- Tooth=2 Syringe [--click N]
	internal static class Program {
		private static int Main(string[] args) {
			int click = 1;
			var inventory = new List<string>();
			for (int i = 0; i < args.Length; i++) {
				// A trailing "--click" with no number after it is not read as the flag, so it goes
				// into the inventory and is then rejected as an unknown item.
				if (args[i] == "--click" && i + 1 < args.Length) {
					click = int.Parse(args[++i]);
				} else {
					inventory.Add(args[i]);
				}
			}
			World world;
			try {
				world = new World(inventory);
			} catch (ArgumentException e) {
				Console.Error.WriteLine(e.Message);
				return 1;
			}

			using (world) {
				Run(world, inventory, click);
			}
			return 0;
		}

		private static void Run(World world, List<string> inventory, int click) {
			Console.WriteLine($"Options menu: \"{ModSettingsManager.Description}\", icon {(ModSettingsManager.Icon ? $"{ModSettingsManager.Icon.texture.width}x{ModSettingsManager.Icon.texture.height}" : "none")}");
			ModSettingsManager.Options.ForEach(option => Console.WriteLine("  " + option));
			Console.WriteLine($"Screen {Screen.width}x{Screen.height}; inventory: {(inventory.Count > 0 ? string.Join(" ", inventory) : "empty")}");

			world.PlayUntilSettled();
			Print(world);

			Console.WriteLine(world.Click(click) ? $"Clicked recipe row {click}." : $"There is no recipe row {click}.");
			World.PlayFrames(2);
			Console.WriteLine("Slots: " + world.Slots());
			Print(world);

			KeyBindOption dumpKey = ModSettingsManager.Options.OfType<KeyBindOption>().First();
			KeyCode key = ((KeyboardShortcut)dumpKey.Entry.BoxedValue).MainKey;
			Console.WriteLine($"Pressing {key}.");
			World.Press(key);
		}

		private static void Print(World world) {
			List<List<string>> columns = world.Columns();
			if (columns.Count == 0) {
				Console.WriteLine("(no list shown)");
			}
			for (int i = 0; i < columns.Count; i++) {
				Console.WriteLine(i == 0 ? "-- left of the dialog --" : "-- right of the dialog --");
				columns[i].ForEach(line => Console.WriteLine("  " + line));
			}
		}
	}
}
