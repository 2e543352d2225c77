/*
 * Writes the plug-in's cfg file, starts the example's World with a given inventory and plays it
 * until it settles, then reads back the sidebar's lines and whatever reaches the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RecipeHelper.Example;

namespace RecipeHelper.Tests {
	// Starts the example's world with the given cfg file, and reads what the plug-in logs.
	internal static class Host {
		private const string ConfigPath = "BepInEx/config/lanrizo.RecipeHelper.cfg";

		/// <summary>
		/// Uses World.ScreenHeight, so only tests that care about room pass a height of their own.
		/// </summary>
		public static World Start(string config, params string[] inventory) => Start(config, World.ScreenHeight, inventory);

		public static World Start(string config, int screenHeight, params string[] inventory) {
			Configure(config);
			var world = new World(inventory, screenHeight: screenHeight);
			world.PlayUntilSettled();
			return world;
		}

		public static void Configure(string config) {
			Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
			File.WriteAllText(ConfigPath, config);
		}

		/// <summary>
		/// Joins the columns in order, so the lines of a continued column follow those of the
		/// first.
		/// </summary>
		public static List<string> Lines(this World world) => world.Columns().SelectMany(column => column).ToList();

		/// <summary>
		/// Console.Out is put back in the finally block, so a throwing action does not leave later
		/// tests writing into this buffer; only output written while the action runs is returned.
		/// </summary>
		public static string Logged(Action action) {
			TextWriter console = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try {
				action();
			} finally {
				Console.SetOut(console);
			}
			return log.ToString();
		}
	}
}
