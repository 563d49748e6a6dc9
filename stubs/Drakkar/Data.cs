// Stand-in for the Drakkar framework's data helpers: D_TextFiles turns values into strings and back
// (';' between the values of an array), and DrakkarText holds the text tables read from the data files.
// It also stands in for the framework's audio channels (AudioManager, SoundFX, as state; no sound
// output) and its spawner of prefabs (D_MainSpawner).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Drakkar
{
	public static class D_TextFiles
	{
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		public static string Int(int v) { return v.ToString(inv); }
		public static string Float(float v) { return v.ToString("R", inv); }
		public static string Ints(int[] v) { return string.Join(";", Array.ConvertAll(v, Int)); }
		public static string Floats(params float[] v) { return string.Join(";", Array.ConvertAll(v, Float)); }

		/// <summary>0 when the string is not a number.</summary>
		public static int Int(string s) { int v; return int.TryParse(s, NumberStyles.Integer, inv, out v) ? v : 0; }
		public static float Float(string s) { float v; return float.TryParse(s, NumberStyles.Float, inv, out v) ? v : 0f; }

		/// <summary>null when any part is not a number.</summary>
		public static int[] Ints(string s)
		{
			if (string.IsNullOrEmpty(s)) return null;
			string[] p = s.Split(';');
			var v = new int[p.Length];
			for (int i = 0; i < p.Length; i++) if (!int.TryParse(p[i], NumberStyles.Integer, inv, out v[i])) return null;
			return v;
		}

		public static float[] Floats(string s)
		{
			if (string.IsNullOrEmpty(s)) return null;
			string[] p = s.Split(';');
			var v = new float[p.Length];
			for (int i = 0; i < p.Length; i++) if (!float.TryParse(p[i], NumberStyles.Float, inv, out v[i])) return null;
			return v;
		}
	}

	public static class DrakkarText
	{
		/// <summary>Tables[table][row][key].</summary>
		public static Dictionary<string, List<Dictionary<string, string>>> Tables = new Dictionary<string, List<Dictionary<string, string>>>();

		/// <summary>Reads every NAME.txt of the folder as the table NAME: a line "key TAB text" a key, a blank line between rows.</summary>
		public static void Load(string folder)
		{
			foreach (string file in Directory.GetFiles(folder, "*.txt"))
			{
				var rows = new List<Dictionary<string, string>>();
				Dictionary<string, string> row = null;
				foreach (string line in File.ReadAllLines(file))
				{
					int tab = line.IndexOf('\t');
					if (tab < 0) { row = null; continue; }
					if (row == null) rows.Add(row = new Dictionary<string, string>());
					row[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
				}
				Tables[Path.GetFileNameWithoutExtension(file)] = rows;
			}
		}
	}

	public class SoundFX
	{
		public enum TYPE { MUSIC, SFX }
		public string name;
		public TYPE type = TYPE.SFX;
		public float Volume = 1f;
		public float length = 1f;
		public bool loop;
	}

	/// <summary>Sound channels as state: what plays on each, its volume and pitch.</summary>
	public class AudioManager : MonoBehaviour
	{
		class Channel
		{
			public SoundFX sound;
			public float until, volume = 1f, pitch = 1f;
		}

		static readonly Dictionary<SoundFX.TYPE, float> typeVolume = new Dictionary<SoundFX.TYPE, float>();
		readonly Channel[] channels = { new Channel(), new Channel(), new Channel(), new Channel(), new Channel() };

		public static void SetTypeVolume(SoundFX.TYPE type, float volume) { typeVolume[type] = volume; }

		/// <summary>Starts the sound on the channel, in place of what played there.</summary>
		public void PlaySound(SoundFX s, int channel)
		{
			Begin(s, channel);
			DDebug.Log("Sound: " + s.name + " on channel " + channel);
		}

		/// <summary>Plays the sound once on the channel, over what plays there.</summary>
		public void AddSound(SoundFX s, int channel)
		{
			if (!IsPlaying(channel)) Begin(s, channel);
		}

		public void AddRandomSound(SoundFX[] set, int channel = 0)
		{
			if (set != null && set.Length > 0) AddSound(set[UnityEngine.Random.Range(0, set.Length)], channel);
		}

		void Begin(SoundFX s, int channel)
		{
			channels[channel].sound = s;
			channels[channel].until = Time.realtimeSinceStartup + s.length;
		}

		public void StopSound(int channel) { channels[channel].sound = null; }

		public bool IsPlaying(int channel)
		{
			Channel c = channels[channel];
			return c.sound != null && (c.sound.loop || c.until > Time.realtimeSinceStartup);
		}

		public void SetVolume(int channel, float volume) { channels[channel].volume = volume; }
		public void SetPitch(int channel, float pitch) { channels[channel].pitch = pitch; }
	}

	/// <summary>Makes copies of named prefabs; reset removes them all.</summary>
	public class D_MainSpawner : MonoBehaviour
	{
		public static D_MainSpawner instance;
		public GameObject[] Prefabs = new GameObject[0];
		/// <summary>The transform of the last object spawned.</summary>
		public Transform tr;
		readonly List<GameObject> spawned = new List<GameObject>();

		void Awake() { instance = this; }

		public static GameObject spawn(string name, Transform at = null)
		{
			foreach (GameObject p in instance.Prefabs)
				if (p.name == name)
				{
					var go = (GameObject)Instantiate(p);
					if (at != null) go.transform.position = at.position;
					instance.tr = go.transform;
					instance.spawned.Add(go);
					return go;
				}
			return null;
		}

		public static void reset()
		{
			foreach (GameObject go in instance.spawned) DestroyImmediate(go);
			instance.spawned.Clear();
		}
	}
}
