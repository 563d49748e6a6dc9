/*
 * Checks the one-player screens by driving one host per test: the pause menu and its clock,
 * options that persist with a reset that clears the career, the stats screen, the tutorials, and
 * the rate prompt. Several tests run two hosts one after the other on the same data folder, so the
 * second run sees what the first saved. The last test uses no host: it builds Unity objects in the
 * test process and calls into the game's fighter and trail code directly.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ScreensTests
{
	[Fact]
	public void ThePauseMenuStopsTheGameAndLeadsToOptionsAchievementsAndTheMenu()
	{
		using (var host = new HostRun(HostRun.Data("TutorialsOn=0"), 1))
		{
			// The 4.5-second wait takes the match into the fight before the pause; the two screens
			// then come 3 seconds apart while paused.
			host.Do("tap Play", "tap NewGame", "tap OK", "wait 4.5", "tap Pause", "screen", "wait 3", "screen");
			// The text after the pause holds both screens, so it holds both Time lines.
			string paused = HostRun.After(host.Log, "> tap Pause");
			Assert.Contains("[GUI_Pause]\n  Play\n  Back\n  Options\n  Achievements\n", paused);
			// The clock stands still while paused, and runs on after Play.
			var times = System.Text.RegularExpressions.Regex.Matches(paused, @"Time: (\d+)");
			Assert.Equal(times[0].Groups[1].Value, times[1].Groups[1].Value);
			host.Do("tap Play", "wait 2", "screen");
			// The clock counts down: if the pause showed Time: 57, then after Play and 2 seconds
			// the screen must show Time: 55.
			Assert.Contains("  Time: " + (int.Parse(times[0].Groups[1].Value) - 2) + "\n", HostRun.After(host.Log, "> tap Play"));

			// Options and Achievements are each opened from the pause menu, and closing either one
			// must lead back to it.
			host.Do("tap Pause", "tap Options", "tap Back", "screen");
			Assert.Contains("[GUI_Pause]", HostRun.After(host.Log, "> tap Options"));
			host.Do("tap Achievements", "tap Close", "screen");
			Assert.Contains("[GUI_Pause]", HostRun.After(host.Log, "> tap Close"));
			// Back on the pause menu asks first; No returns to the pause menu and leaves the match
			// running.
			host.Do("tap Back", "screen", "tap No", "screen");
			Assert.Contains("[GUI_Confirm]\n  Text: Leave the match and go back to the menu?\n  Yes\n  No\n", host.Log);
			Assert.Contains("[GUI_Pause]", HostRun.After(host.Log, "> tap No"));
			// Only Yes on the confirmation leaves the match for the main menu.
			host.Do("tap Back", "tap Yes", "screen");
			Assert.Contains("[Fight Center] MAIN_MENU", HostRun.After(host.Log, "> tap Yes"));
			Assert.Contains("[GUI_Menu]", HostRun.After(host.Log, "> tap Yes"));
		}
	}

	[Fact]
	public void OptionsAreKeptForTheNextStartAndTheResetClearsTheCareer()
	{
		// The same folder serves both runs; CheckPoint=3 gives the reset a career to clear.
		string data = HostRun.Data("CheckPoint=3");
		// Each tap flips an option away from its starting value, which shows as on or high.
		string log = HostRun.Run(data, 1, "tap Options", "tap Music", "tap Sfx", "tap Quality", "tap Tutorials", "screen", "tap Back", "screen");
		Assert.Contains("Music: MUSIC OFF\n  Sfx: EFFECTS OFF\n  Quality: QUALITY LOW\n  Tutorials: TUTORIALS OFF", log);
		// Low quality does not draw the vignette.
		Assert.DoesNotContain("[GUI_Vignette]", HostRun.After(log, "> tap Back"));

		// The second run opens Options on the same folder and shows the values from the first run,
		// which proves they were saved. Reset then asks for confirmation, and the 1.5-second wait
		// comes before the alert is shown.
		log = HostRun.Run(data, 1, "tap Options", "screen", "tap Reset", "tap Yes", "wait 1.5", "screen", "tap OK", "tap Back", "tap Play", "screen");
		Assert.Contains("Music: MUSIC OFF\n  Sfx: EFFECTS OFF\n  Quality: QUALITY LOW\n  Tutorials: TUTORIALS OFF", log);
		Assert.Contains("Text: The game has been reset.", log);
		// The play menu has no Continue, so the checkpoint is gone.
		Assert.Contains("[GUI_Play]\n  NewGame\n  2Play\n  Back", log);
	}

	[Fact]
	public void TheStatsScreenShowsTheCareersNumbersBarsAchievementsAndScores()
	{
		// Achievements holds one digit per achievement, in the viewer's order: 01 leaves p_viking
		// locked and unlocks p_cannibal, as the viewer lines assert.
		string log = HostRun.Run(HostRun.Data("MaxScore=1200", "KOs=4", "FinalPunches=6", "GuardBreaks=2", "ParriedPunches=9", "MaxCombo=5",
			"TrainingsNum=3", "T_Strength=0.17", "Achievements=01"), 1,
			"tap Stats", "screen", "tap Leaderboard", "tap Achievements", "screen", "tap Close", "screen", "tap Back");
		Assert.Contains("[Stats]\n  BestScore: BEST SCORE 1200\n  KOs: KNOCK-OUTS 4\n  FinalPunches: FINAL PUNCHES 6\n  GuardBreaks: GUARD BREAKS 2\n"
			+ "  Parried: PARRIED PUNCHES 9\n  BestCombo: BEST COMBO 5\n  Trainings: TRAININGS 3\n  Strength Bar (scale 0.5 x 1)\n", log);
		// The leaderboard shows the saved best score.
		Assert.Contains("1200", HostRun.After(log, "> tap Leaderboard"));
		string viewer = HostRun.After(log, "> tap Achievements");
		Assert.Contains("[GUI_Achievements]\n  p_viking: LOCKED\n  p_cannibal: UNLOCKED\n  p_cyborg: LOCKED\n", viewer);
		Assert.Contains("  mp_win_6: LOCKED\n  Close\n", viewer);
		// After Close, the next screen no longer lists the achievements viewer.
		Assert.DoesNotContain("[GUI_Achievements]", HostRun.After(log, "> tap Close"));
		Assert.Contains("[Fight Center] MAIN_MENU", HostRun.After(log, "> tap Back"));
	}

	[Fact]
	public void EachTutorialShowsOnceAndTheFightWaitsWhileItShows()
	{
		// With an empty folder the tutorials are on and none has been seen.
		string data = HostRun.Data();
		string log = HostRun.Run(data, 1, "tap Play", "tap NewGame", "screen", "tap Tutorial", "tap OK", "wait 4", "wait 2", "screen",
			"tap Tutorial", "wait 1", "tap Tutorial", "wait 1", "tap Tutorial", "wait 1", "screen");
		Assert.Contains("[GUI_Tut]\n  Tutorial: Tap a colour, the pattern or a prop to change your fighter, then OK.", log);
		// Two seconds into the fight, the punch tutorial is up and the clock is still at 20,
		// because the fight waits for it. The last screen comes after three more taps, and by then
		// the clock has moved on.
		string fight = HostRun.After(log, "> wait 2");
		Assert.Contains("[GUI_Tut]\n  Tutorial: Tap PUNCH (or press X) to punch. Keep tapping to chain a combo.\n", fight);
		Assert.Contains("  Time: 20\n", fight);
		Assert.DoesNotContain("Time: 20", HostRun.After(log, "> screen"));

		// The second run uses the same folder, and no tutorial appears because each one is
		// remembered once seen.
		log = HostRun.Run(data, 1, "tap Play", "tap NewGame", "screen");
		Assert.DoesNotContain("[GUI_Tut]", log);
	}

	[Fact]
	public void AfterAOnePlayerMatchTheRatePromptOpensTheStorePage()
	{
		using (var host = new HostRun(HostRun.Data("TutorialsOn=0", "T_Strength=100"), 1))
		{
			host.Do(HostRun.NEW_MATCH);
			// Each step punches and waits 0.3 seconds. The 60 is counted in 0.1 steps, so RunUntil
			// tries up to about 600 steps, about 180 seconds of game time, before returning false.
			Assert.True(host.RunUntil("Sound: Struggle", 60f, "key X\nwait 0.3"));
			host.Do("roll Roll_1 3", "wait 7", "release");
			// RESUME is the state the match ends in; the rate prompt is looked for on the screen
			// printed after it.
			Assert.True(host.RunUntil("[Fight Center] RESUME", 30f));
			host.Do("screen", "tap Rate", "screen");
			Assert.Contains("[GUI_Rate]\n  Text: Enjoying the game? Rate it on the store!\n  Rate\n  Later", host.Log);
			Assert.Contains("OpenURL: http://games.example/store/boxing", host.Log);
			Assert.DoesNotContain("[GUI_Rate]", HostRun.After(host.Log, "> tap Rate"));
		}
	}

	[Fact]
	public void ClearingTheTrailsEmptiesThemAndShowingTheHandsAgainRestoresThem()
	{
		// Each hand carries both a TrailRenderer and a TrailClear, as the fighter's hands do.
		var hands = new GameObject[2];
		var trails = new TrailRenderer[2];
		for (int i = 0; i < 2; i++)
		{
			hands[i] = new GameObject("Hand " + i);
			trails[i] = hands[i].AddComponent<TrailRenderer>();
			hands[i].AddComponent<TrailClear>();
		}
		Monkey_SC monkey = new GameObject("Monkey").AddComponent<Monkey_SC>();
		monkey.LeftHand = hands[0];
		monkey.RightHand = hands[1];
		Engine.Load();
		// After Engine.Load, each trail's time is expected to be 0.08.
		Assert.Equal(0.08f, trails[0].time);

		monkey.ClearTrails();
		Assert.Equal(0f, trails[0].time);
		Assert.Equal(0f, trails[1].time);

		// Only the first hand is shown again, and its trail comes back to 0.08.
		hands[0].active = true;
		Assert.Equal(0.08f, trails[0].time);
	}
}
