using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class CareerTests
{
	/// <summary>
	/// Turns tutorials off, so no tutorial halts the fight waiting for a tap.
	/// </summary>
	const string NO_TUTORIALS = "TutorialsOn=0";

	/// <summary>Punches until the foe's energy starts the challenge.</summary>
	static void PunchToTheChallenge(HostRun host)
	{
		// Repeats the punch script until the line appears, giving up after 200 seconds.
		Assert.True(host.RunUntil("[Fight Center] BOXING", 200f, "key X\nwait 0.3"));
	}

	/// <summary>Punches until the foe's energy starts the challenge, then wins it by rolling.</summary>
	static void FightToTheChallenge(HostRun host)
	{
		PunchToTheChallenge(host);
		// The rolls count once the challenge's music starts.
		Assert.True(host.RunUntil("Sound: Struggle", 5f));
		// "wait 7" outlasts the 6-second Struggle clip.
		host.Do("roll Roll_1 3", "wait 7", "release");
	}

	[Fact]
	public void AWonMatchMovesTheCareerOnAndContinueStartsThereAfterARestart()
	{
		string data = HostRun.Data(NO_TUTORIALS);
		using (var host = new HostRun(data, 1))
		{
			host.Do("tap Play", "tap NewGame", "screen");
			Assert.Contains("[text] MATCH 1 / 50", host.Log);
			host.Do("tap Gloves_Col_1", "screen", "tap OK", "wait 1", "screen");
			Assert.Contains("Gloves_Col_1: 1", host.Log);
			Assert.Contains("[GUI_VS]\n  Match: MATCH 1 / 50", host.Log);
			host.Do("wait 3", "key X", "wait 0.3", "key X", "wait 0.5", "screen");
			Assert.Contains("  Combo1: X2", host.Log);
			Assert.Contains("  Blue Energy (scale 0.9", host.Log);

			FightToTheChallenge(host);
			Assert.True(host.RunUntil("[Fight Center] RESUME", 30f));
			host.Do("screen");
			string results = HostRun.After(host.Log, "[GUI_Resume]");
			Assert.Contains("Result: YOU WIN!", results);
			string score = Regex.Match(results,
				@"Punches: PUNCHES \d+\n  Hits: HITS \d+\n  Combo: BEST COMBO \d+\n  Score: SCORE (\d+)").Groups[1].Value;
			Assert.NotEqual("", score);
			host.Do("tap Later", "tap Next", "screen");
			Assert.Contains("[text] MATCH 2 / 50", HostRun.After(host.Log, "> tap Next"));
			// The new best score is on the leaderboard before the game starts again.
			host.Do("back", "tap Yes", "tap Stats", "screen", "tap Leaderboard");
			Assert.Contains("BEST SCORE " + score, HostRun.After(host.Log, "> tap Stats"));
			Assert.Contains("1. Player " + score, HostRun.After(host.Log, "> tap Leaderboard"));
		}
		// CheckPoint 1 is shown as MATCH 2 / 50; CheckPoint=2 gives match 3.
		Assert.Contains("CheckPoint=1", File.ReadAllText(Path.Combine(data, "prefs.txt")));

		// A second start on the same folder, so it reads the prefs saved above.
		string log = HostRun.Run(data, 2, "tap Play", "screen", "tap Continue", "screen");
		Assert.Contains("[GUI_Play]\n  NewGame\n  Continue", log);
		Assert.Contains("[text] MATCH 2 / 50", log);
		Assert.Contains("Gloves_Col_1: 1", log);
		Assert.DoesNotContain("Error", log);
	}

	[Fact]
	public void APunchCostsEnergyAndABlockRightAfterTheFoesPunchStartsBreaksItsGuard()
	{
		using (var host = new HostRun(HostRun.Data(NO_TUTORIALS), 1))
		{
			host.Do(HostRun.NEW_MATCH, "key X", "wait 1", "screen");
			// A light punch at equal power and resistance: 1 x 0.7 of 100.
			Assert.Contains("[Monkey2] HIT", host.Log);
			// 99.3 of 100 is printed as 0.99.
			Assert.Contains("  Blue Energy (scale 0.99 x 1)", host.Log);

			Assert.True(host.RunUntil("[Monkey2] ATTACK", 20f));
			// The block starts right after the foe's ATTACK, inside its punch.
			host.Do("hold Block_1", "wait 1", "release", "wait 1");
			Assert.Contains("[Monkey1] BLOCK_HIT", host.Log);
			Assert.Contains("[Monkey2] GUARD_BREAK", host.Log);

			host.Do("tap Pause", "tap Back", "tap Yes", "tap Stats", "screen");
			Assert.Contains("GuardBreaks: GUARD BREAKS 1", host.Log);
		}
	}

	[Fact]
	public void TheChallengeEndsInAKnockOutOrGivesTheVictimTwentyEnergyBack()
	{
		// Both runs use the same data and number, so they differ only at the roll.
		using (var host = new HostRun(HostRun.Data(NO_TUTORIALS), 3))
		{
			host.Do(HostRun.NEW_MATCH);
			FightToTheChallenge(host);
			host.Do("wait 4");
			string after = HostRun.After(host.Log, "[Fight Center] BOXING");
			Assert.Contains("[Fight Center] PUNCHING", after);
			Assert.Contains("[Monkey1] PUNCH", after);
			Assert.Contains("[Monkey2] KO", after);
			Assert.Contains("[Fight Center] KO", after);
		}
		using (var host = new HostRun(HostRun.Data(NO_TUTORIALS), 3))
		{
			host.Do(HostRun.NEW_MATCH);
			PunchToTheChallenge(host);
			// No roll: the foe, whose energy started the challenge, wins it and punches.
			host.Do("wait 10", "screen");
			string after = HostRun.After(host.Log, "[Fight Center] BOXING");
			Assert.Contains("[Monkey2] PUNCH", after);
			Assert.Contains("[Monkey1] HIT", after);
			Assert.DoesNotContain("KO", after);
			Assert.Contains("[Fight Center] FIGHT", after);
			Assert.Contains("  Blue Energy (scale 0.3 x 1)", after);
		}
	}

	[Fact]
	public void TappingEveryTargetGivesTheFinalPunchAndMissingOneGivesItToTheFoe()
	{
		using (var host = new HostRun(HostRun.Data(NO_TUTORIALS), 1))
		{
			host.Do(HostRun.NEW_MATCH);
			// Checks every half second until a punch target shows.
			Assert.True(host.RunUntil("  Punches_", 30f, "wait 0.5\nscreen"));
			string screen = HostRun.After(host.Log, "> screen");
			// The trailing \n keeps Punches_1 from matching Punches_10 to 12.
			for (int k = 1; k <= 6; k++)
				if (screen.Contains("  Punches_" + k + "\n")) host.Do("tap Punches_" + k);
			host.Do("wait 3");
			// The \n keeps this from matching a longer state name, such as PUNCHING.
			Assert.Contains("[Monkey1] PUNCH\n", HostRun.After(host.Log, "> tap Punches_"));
			Assert.Contains("Achievement unlocked: punch_1", host.Log);

			host.Do("wait 25");
			string round2 = HostRun.After(host.Log, "> wait 25");
			Assert.Contains("[Monkey2] PUNCH\n", round2);
			Assert.DoesNotContain("[Monkey1] PUNCH\n", round2);
		}
	}

	[Fact]
	public void AFamousFoeComesAtItsMatchNumberWithItsName()
	{
		// CheckPoint=2 starts the career at match 3.
		string log = HostRun.Run(HostRun.Data(NO_TUTORIALS, "CheckPoint=2"), 1,
			"tap Play", "tap Continue", "screen", "tap OK", "wait 1", "screen");
		Assert.Contains("[text] TONIGHT: Kid Banana", log);
		Assert.Contains("  Tonight\n  You\n  Foe: Kid Banana", log);
	}
}
