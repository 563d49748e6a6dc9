using Xunit;

public class MainMenuTests
{
	[Fact]
	public void MenuScreensOpenAndBackReturnsUntilTheBackButtonQuits()
	{
		string log = HostRun.Run(HostRun.Data(), 1,
			"screen", "tap Play", "screen", "tap Back", "tap Options", "screen", "back", "screen", "tap Stats", "screen", "back",
			"tap Credits", "screen", "tap Back", "tap More", "back", "screen");

		Assert.Contains("Sound: Music on channel 0", log);
		Assert.Contains("[GUI_Menu]\n  Play\n  Options\n  Stats\n  Credits\n  More", log);
		// No checkpoint yet: the play menu offers no Continue.
		Assert.Contains("> tap Play\n", log);
		Assert.Contains("[GUI_Play]\n  NewGame\n  2Play\n  Back", log);
		Assert.Contains("[GUI_Options]\n  Music: MUSIC ON", log);
		Assert.Contains("[Stats]\n  BestScore: BEST SCORE 0", log);
		Assert.Contains("> back\n[Fight Center] MAIN_MENU", HostRun.After(log, "> tap Stats"));
		Assert.Contains("[GUI_Credits]", log);
		Assert.Contains("OpenURL: http://games.example/other-games", log);
		// Back on the main menu ends the program: the last screen is never printed.
		Assert.EndsWith("> back\nApplication.Quit\n", log);
		Assert.DoesNotContain("Error", log);
	}
}
