using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Drakkar;

/// <summary>
/// The start: does the engine's part and no more. It builds the scene, runs the player loop at a fixed
/// step and reads one command a line from standard input (see README.md), printing the log as it goes.
/// Options: --seed N, --data DIR (saved data), --announce ADDRESS (where a LAN game is announced),
/// --user NAME (the Game Center user).
/// </summary>
static class Program
{
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static double frameDue;

	static int Main(string[] args)
	{
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--seed": UnityEngine.Random.seed = int.Parse(args[i + 1]); break;
				case "--data": Engine.DataPath = args[i + 1]; break;
				case "--announce": UDPServer.AnnounceAddress = args[i + 1]; break;
				case "--user": Social.LocalUserName = args[i + 1]; break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		DrakkarText.Load(Path.Combine(AppContext.BaseDirectory, "Text"));
		Scene.Build();
		Engine.Load();
		foreach (DrakkarGUI g in Scene.Guis)
			if (g.name != "GUI_Pause" && g.name != "GUI_Vignette") g.Hide();
		Frame();

		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			try
			{
				if (!Run(line)) break;
			}
			catch (Exception e) when (!(e is OutOfMemoryException))
			{
				Console.WriteLine("Error: " + (e.InnerException ?? e));
			}
		}
		UDPServer.Quit();
		UDPClient.Quit();
		return 0;
	}

	/// <summary>Runs one command; false ends the program.</summary>
	static bool Run(string line)
	{
		string[] w = line.Split(' ', 2);
		string arg = w.Length > 1 ? w[1].Trim() : string.Empty;
		switch (w[0])
		{
			case "tap":
				if (!Touch(arg, 0f)) return true;
				Frame();
				DrakkarInput.Release();
				Frame();
				break;
			case "hold":
				if (Touch(arg, 0f)) Frame();
				break;
			case "roll":
				int cut = arg.LastIndexOf(' ');
				if (cut > 0 && Touch(arg.Substring(0, cut), float.Parse(arg.Substring(cut + 1), CultureInfo.InvariantCulture))) Frame();
				break;
			case "release":
				DrakkarInput.Release();
				Frame();
				break;
			case "key":
				Input.SetKey(Key(arg), true);
				Frame();
				Input.SetKey(Key(arg), false);
				break;
			case "keydown":
				Input.SetKey(Key(arg), true);
				Frame();
				break;
			case "keyup":
				Input.SetKey(Key(arg), false);
				Frame();
				break;
			case "back":
				DrakkarInput.Back();
				Frame();
				break;
			case "wait":
				int frames = (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / UnityEngine.Time.Step);
				for (int i = 0; i < frames && !Engine.QuitRequested; i++) Frame();
				break;
			case "screen":
				Screen();
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("Unknown command: " + w[0]);
				break;
		}
		return true;
	}

	static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

	/// <summary>The shown GUIs: the current one first, then the one shown last before the others.</summary>
	static IEnumerable<DrakkarGUI> Shown()
	{
		return Scene.Guis.Where(g => g.Shown)
			.OrderByDescending(g => g.name == D_DrakkarGUI.Current)
			.ThenByDescending(g => g.ShownAt);
	}

	static bool Touch(string name, float speed)
	{
		foreach (DrakkarGUI g in Shown())
		{
			Drakkar.Sprite s;
			if (g.SpriteTable.TryGetValue(name, out s) && s.enable)
			{
				DrakkarInput.Press(s, speed);
				return true;
			}
		}
		Console.WriteLine("No sprite " + name + " on the screen");
		return false;
	}

	static void Frame()
	{
		Engine.Frame();
		DrakkarInput.EndFrame();
		// While another game is connected, frames keep to the clock so that both games run alike.
		if (Engine.RealTimeUsers > 0)
		{
			frameDue = Math.Max(frameDue + UnityEngine.Time.Step * 1000.0, clock.Elapsed.TotalMilliseconds - 100.0);
			double wait = frameDue - clock.Elapsed.TotalMilliseconds;
			if (wait > 0) Thread.Sleep(TimeSpan.FromMilliseconds(wait));
		}
		else
			frameDue = clock.Elapsed.TotalMilliseconds;
	}

	static void Screen()
	{
		foreach (DrakkarGUI g in Scene.Guis.Where(g => g.Shown))
		{
			Console.WriteLine("[" + g.name + "]");
			foreach (Drakkar.Sprite s in g.Sprites.Where(s => s.enable))
			{
				string text = s.Text.Length > 0 ? ": " + s.Text.Replace("\n", " ") : string.Empty;
				string scale = s.Scale.x != 1f || s.Scale.y != 1f ? " (scale " + s.Scale.x.ToString("0.##", CultureInfo.InvariantCulture) + " x " + s.Scale.y.ToString("0.##", CultureInfo.InvariantCulture) + ")" : string.Empty;
				Console.WriteLine("  " + s.name + text + scale);
			}
		}
		foreach (var box in Scene.TextBoxes)
		{
			bool shown = true;
			for (Transform t = box.transform; t != null; t = t.parent) shown &= t.gameObject.active;
			if (shown) Console.WriteLine("[text] " + box.Text);
		}
	}
}
