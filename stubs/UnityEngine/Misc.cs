// Stand-in for the rest of the engine that the scripts touch: Time at a fixed step with timeScale,
// keys that the host presses, Application and Debug that print, cameras, renderers and materials as
// plain state, and PlayerPrefs kept in a file in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>The length of one frame, in unscaled seconds.</summary>
		public static float Step = 1f / 30f;
		public static float timeScale = 1f;
		/// <summary>Set by the framework's pause: the game's time stands still.</summary>
		internal static bool paused;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }

		internal static void Advance()
		{
			unscaledDeltaTime = Step;
			deltaTime = paused ? 0f : Step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += Step;
		}
	}

	public enum KeyCode { None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode k) { return held.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }

		/// <summary>The host presses (true) or releases (false) a key; a press counts as down for one frame.</summary>
		public static void SetKey(KeyCode k, bool pressed)
		{
			if (pressed) { if (held.Add(k)) down.Add(k); }
			else held.Remove(k);
		}

		internal static void EndFrame() { down.Clear(); }
	}

	public static class Application
	{
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public class Camera : Behaviour
	{
		/// <summary>No projection: a point's screen position is the point itself.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
	}

	public class Texture : Object
	{
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public void SetColor(string property, Color c) { values[property] = c; }
		public void SetTexture(string property, Texture t) { values[property] = t; }
	}

	public static class Shader
	{
		internal static readonly Dictionary<string, Color> globals = new Dictionary<string, Color>();
		public static void SetGlobalColor(string property, Color c) { globals[property] = c; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		Material own;

		/// <summary>This renderer's own copy of its shared material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (own == null)
				{
					own = new Material { name = sharedMaterial?.name, color = sharedMaterial != null ? sharedMaterial.color : Color.white, mainTexture = sharedMaterial?.mainTexture };
					sharedMaterial = own;
				}
				return own;
			}
		}

		internal override Component CloneFor(GameObject owner)
		{
			var r = (Renderer)base.CloneFor(owner);
			r.own = null;
			return r;
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}

	/// <summary>Marks a method that the other game may call over the network.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute
	{
	}

	/// <summary>Saved values, in the file prefs.txt of the data folder (Engine.DataPath).</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Engine.DataPath, "prefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int eq = line.IndexOf('=');
							if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
						}
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetInt(string key, int v) { Values[key] = v.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float v) { Values[key] = v.ToString("R", CultureInfo.InvariantCulture); }
		public static void SetString(string key, string v) { Values[key] = v.Replace("\n", " "); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			int v; return HasKey(key) && int.TryParse(Values[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			float v; return HasKey(key) && float.TryParse(Values[key], NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "") { return HasKey(key) ? Values[key] : defaultValue; }

		public static void Save()
		{
			Directory.CreateDirectory(Engine.DataPath);
			var lines = new List<string>();
			foreach (var kv in Values) lines.Add(kv.Key + "=" + kv.Value);
			File.WriteAllLines(FilePath, lines);
		}
	}
}
