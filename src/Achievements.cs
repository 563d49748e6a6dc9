using UnityEngine;
using Drakkar;

/// <summary>
/// Which ACHIEVEMENTS are unlocked, and the checks that unlock them as the stats grow. An unlock is
/// saved with the player and reported to Game Center when the user is signed in; Game_SC.AchiLoaded
/// reports the rest after sign-in.
/// </summary>
public static class Achievements
{
	public static bool[] achievements = new bool[(int)ACHIEVEMENTS.ACHIEVEMENT_NUM];

	// The counts that unlock punch_1.., gbreak_1.., combo_1.., trainee_1.. and each kind's train_1..
	static readonly int[] FINAL_PUNCHES = { 1, 10, 25, 50, 100, 250, 500 };
	static readonly int[] GUARD_BREAKS = { 1, 10, 25, 50, 100, 250, 500 };
	static readonly int[] COMBOS = { 5, 10, 15, 20, 30, 50 };
	static readonly int[] TRAININGS = { 1, 5, 10, 25, 50 };
	static readonly int[] TRAININGS_OF_A_KIND = { 1, 10, 25 };

	public static void CheckPunch()
	{
		Check(ACHIEVEMENTS.punch_1, FINAL_PUNCHES, Player.Stats.FinalPunches);
	}

	public static void CheckCombo()
	{
		Check(ACHIEVEMENTS.combo_1, COMBOS, Player.Stats.MaxCombo);
	}

	public static void CheckGuardBreak()
	{
		Check(ACHIEVEMENTS.gbreak_1, GUARD_BREAKS, Player.Stats.GuardBreaks);
	}

	/// <summary>The trainings done, of each kind, and the masters whose bar is full.</summary>
	public static void CheckTraining()
	{
		Check(ACHIEVEMENTS.trainee_1, TRAININGS, Player.Stats.TrainingsNum);
		Check(ACHIEVEMENTS.strength_train_1, TRAININGS_OF_A_KIND, Player.Stats.Train_StrengthNum);
		Check(ACHIEVEMENTS.endurance_train_1, TRAININGS_OF_A_KIND, Player.Stats.Train_EnduranceNum);
		Check(ACHIEVEMENTS.speed_train_1, TRAININGS_OF_A_KIND, Player.Stats.Train_SpeedNum);
		if (BarStats.StrengthBar() >= 1f) Unlock(ACHIEVEMENTS.strength_master);
		if (BarStats.EnduranceBar() >= 1f) Unlock(ACHIEVEMENTS.endurance_master);
		if (BarStats.SpeedBar() >= 1f) Unlock(ACHIEVEMENTS.speed_master);
		if (achievements[(int)ACHIEVEMENTS.strength_master] && achievements[(int)ACHIEVEMENTS.endurance_master] && achievements[(int)ACHIEVEMENTS.speed_master])
			Unlock(ACHIEVEMENTS.real_steel);
	}

	static void Check(ACHIEVEMENTS first, int[] counts, int value)
	{
		for (int i = 0; i < counts.Length; i++)
		{
			if (value >= counts[i])
				Unlock(first + i);
		}
	}

	static void Unlock(ACHIEVEMENTS a)
	{
		if (achievements[(int)a])
			return;
		achievements[(int)a] = true;
		DDebug.Log("Achievement unlocked: " + a);
		if (Social.localUser.authenticated)
		{
			Social.Active.ReportProgress(Achi_Show.instance.bundle + a.ToString(), 100f, delegate(bool result) {
				DDebug.Log("Sending: " + result);
			});
		}
	}
}
