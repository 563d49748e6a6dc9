using System.Reflection;
using UnityEngine;
using Drakkar;

/// <summary>
/// Who plays and how (one or two players, LAN or Game Center, server or client), the two fighters'
/// looks, and what is saved between runs: the career, the stats, the options and the tutorials seen.
/// </summary>
public static class Player
{
	public static int Number = 1;
	public static bool Multiplayer;
	public static bool GCMultiplayer;
	public static bool IsServer;
	public static bool Connected;
	public static bool ClientReady;

	public static CustomSetting[] CustomPlayer = new CustomSetting[2] { new CustomSetting(), new CustomSetting() };
	public static PlayerStats Stats = new PlayerStats();
	public static TutorialFlags Tutorials = new TutorialFlags();

	/// <summary>Two players are always allowed: nothing in the game locks them.</summary>
	public static bool CanBe2Player()
	{
		return true;
	}

	/// <summary>Writes every field of Stats, the tutorials seen and the achievements to PlayerPrefs.</summary>
	public static void Save()
	{
		foreach (FieldInfo f in typeof(PlayerStats).GetFields())
		{
			object v = f.GetValue(Stats);
			if (v is int) PlayerPrefs.SetInt(f.Name, (int)v);
			else if (v is float) PlayerPrefs.SetFloat(f.Name, (float)v);
			else if (v is bool) PlayerPrefs.SetInt(f.Name, (bool)v ? 1 : 0);
			else PlayerPrefs.SetString(f.Name, v == null ? string.Empty : ((FoeCustom)v).ToText());
		}
		PlayerPrefs.SetString("Tutorials", Flags(Tutorials.Seen));
		PlayerPrefs.SetString("Achievements", Flags(Achievements.achievements));
		PlayerPrefs.Save();
	}

	/// <summary>Reads back what Save wrote, where it was written, and dresses player 1 in the saved look.</summary>
	public static void Load()
	{
		foreach (FieldInfo f in typeof(PlayerStats).GetFields())
		{
			if (!PlayerPrefs.HasKey(f.Name)) continue;
			if (f.FieldType == typeof(int)) f.SetValue(Stats, PlayerPrefs.GetInt(f.Name));
			else if (f.FieldType == typeof(float)) f.SetValue(Stats, PlayerPrefs.GetFloat(f.Name));
			else if (f.FieldType == typeof(bool)) f.SetValue(Stats, PlayerPrefs.GetInt(f.Name) == 1);
			else f.SetValue(Stats, FoeCustom.FromText(PlayerPrefs.GetString(f.Name)));
		}
		ReadFlags(PlayerPrefs.GetString("Tutorials"), Tutorials.Seen);
		ReadFlags(PlayerPrefs.GetString("Achievements"), Achievements.achievements);
		if (Stats.MyCustom == null) Stats.MyCustom = new FoeCustom();
		if (Stats.LastFoe == null) Stats.LastFoe = new FoeCustom();
		Stats.MyCustom.PasteCustom(CustomPlayer[0]);
	}

	/// <summary>Keeps the foe of the career match about to start, so that a retry meets it again.</summary>
	public static void SaveStatus()
	{
		Stats.CheckPointFoe = new FoeCustom();
		Stats.CheckPointFoe.CopyCustom(CustomPlayer[1]);
		Save();
	}

	static string Flags(bool[] flags)
	{
		char[] c = new char[flags.Length];
		for (int i = 0; i < flags.Length; i++) c[i] = flags[i] ? '1' : '0';
		return new string(c);
	}

	static void ReadFlags(string text, bool[] flags)
	{
		for (int i = 0; i < flags.Length && i < text.Length; i++) flags[i] = text[i] == '1';
	}
}

/// <summary>The saved career, stats and options. Scores are whole points.</summary>
public class PlayerStats
{
	public int CheckPoint;
	public int CheckPointScore;
	/// <summary>The foe of the last career match started, kept for a retry; none once it is beaten.</summary>
	public FoeCustom CheckPointFoe;
	/// <summary>The foe last met.</summary>
	public FoeCustom LastFoe = new FoeCustom();
	public FoeCustom MyCustom = new FoeCustom();
	/// <summary>The second player's look; none until the first two-player game.</summary>
	public FoeCustom P2Custom;
	public int TotalScore;
	public int MaxScore;

	public bool TutorialsOn = true;
	public bool HighQuality = true;
	public float MusicVol = 1f;
	public float SfxVol = 1f;

	public int FinalPunches;
	public int KOs;
	public int GuardBreaks;
	public int ParriedPunches;
	public int MaxCombo;

	public float T_Strength;
	public float T_Endurance;
	public float T_Speed;
	/// <summary>Trainings left to do: one is earned with each career match won.</summary>
	public int Trainings;
	public int TrainingsNum;
	public int Train_StrengthNum;
	public int Train_EnduranceNum;
	public int Train_SpeedNum;

	/// <summary>Back to a new game's career and stats; the options stay as they are.</summary>
	public void Reset()
	{
		PlayerStats fresh = new PlayerStats();
		foreach (FieldInfo f in typeof(PlayerStats).GetFields())
		{
			if (f.Name == "TutorialsOn" || f.Name == "HighQuality" || f.Name == "MusicVol" || f.Name == "SfxVol")
				continue;
			f.SetValue(this, f.GetValue(fresh));
		}
	}
}

/// <summary>Which tutorials (by TUTORIALS number) have been seen.</summary>
public class TutorialFlags
{
	internal bool[] Seen = new bool[System.Enum.GetValues(typeof(TUTORIALS)).Length];

	public bool this[int i]
	{
		get { return Seen[i]; }
		set { Seen[i] = value; }
	}

	public void Reset(bool seen)
	{
		for (int i = 0; i < Seen.Length; i++) Seen[i] = seen;
	}
}
