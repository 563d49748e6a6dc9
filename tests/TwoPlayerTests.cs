/*
 * Checks local two-player mode on one host. The players customize in turn, Back moves from player
 * 2 to player 1, each player gets a Punch and a Block button, and the results screen names a
 * winner and offers a rematch. A second test checks that player 2's look survives leaving through
 * the pause menu.
 */
using Xunit;

public class TwoPlayerTests
{
	[Fact]
	public void TwoPlayersOnOneDeviceEachLandAPunchAndTheResultsNameTheWinner()
	{
		using (var host = new HostRun(HostRun.Data("TutorialsOn=0"), 2))
		{
			host.Do("tap Play", "tap 2Play", "tap Local", "screen");
			Assert.Contains("[text] PLAYER 1, GET READY", host.Log);
			// OK passes customizing to player 2, whose screen is checked for the default gloves.
			host.Do("tap OK", "wait 1", "screen");
			// Player 2's first look is the default that Setup2ndPlayer builds.
			Assert.Contains("  Gloves_Col_1: 7\n  Gloves_Col_2: 2\n", HostRun.After(host.Log, "[text] PLAYER 1"));
			Assert.Contains("[text] PLAYER 2, GET READY", host.Log);
			// Back from player 2's turn returns to player 1.
			host.Do("tap Back", "wait 1", "screen");
			Assert.Contains("[text] PLAYER 1, GET READY", HostRun.After(host.Log, "> tap Back"));
			// Both players confirm, and the 4-second wait takes the match into the fight.
			host.Do("tap OK", "wait 1", "tap OK", "wait 4", "screen");
			Assert.Contains("  Punch_1\n  Block_1\n", HostRun.After(host.Log, "> wait 4"));
			Assert.Contains("  Punch_2\n  Block_2\n", HostRun.After(host.Log, "> wait 4"));

			// Player 2 punches first; each player lands one punch, which the results later count.
			host.Do("tap Punch_2", "wait 1", "tap Punch_1", "wait 1");
			Assert.Contains("[Monkey1] HIT", host.Log);
			Assert.Contains("[Monkey2] HIT", host.Log);

			// Nobody taps a target: each round ends with the next one, until the fifth.
			Assert.True(host.RunUntil("[Fight Center] RESUME", 150f, "wait 1"));
			Assert.DoesNotContain("PUNCHING", host.Log);
			host.Do("screen");
			string results = HostRun.After(host.Log, "[GUI_Resume2P]");
			// Either player may win, so the test accepts both.
			Assert.Matches(@"Result: PLAYER [12] WINS!", results);
			Assert.Contains("  Punches1: PUNCHES 1\n", results);
			Assert.Contains("  Punches2: PUNCHES 1\n", results);

			// Rematch starts again at player 1's customizing.
			host.Do("tap Rematch", "wait 1", "screen");
			Assert.Contains("[text] PLAYER 1, GET READY", HostRun.After(host.Log, "> tap Rematch"));
		}
	}

	[Fact]
	public void LeavingThroughThePauseMenuKeepsPlayer2sLookForTheNextGame()
	{
		string data = HostRun.Data("TutorialsOn=0");
		string log = HostRun.Run(data, 2, "tap Play", "tap 2Play", "tap Local", "tap OK", "wait 1", "tap Gloves_Col_1", "tap OK", "wait 4",
			"tap Pause", "tap Back", "tap Yes", "tap Play", "tap 2Play", "tap Local", "tap OK", "wait 1", "screen");
		// The first visit moves player 2's Gloves_Col_1 from the default 7 to 8 with one tap.
		// After leaving through Yes, the next game must still show 8.
		Assert.Contains("  Gloves_Col_1: 8\n", HostRun.After(log, "> tap Yes"));
	}
}
