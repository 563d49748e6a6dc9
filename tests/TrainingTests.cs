/*
 * Checks the three training drills, each from a saved career that can continue to training. Career
 * writes the base prefs and then appends any extras. Train drives one drill from the Continue
 * screen to the end, then checks the alert, the bars, the return to customizing, and, once the
 * host has been told to quit, the counters saved in prefs.txt.
 */
using System.IO;
using Xunit;

public class TrainingTests
{
	/// <summary>A career with one match won and three trainings earned.</summary>
	static string Career(params string[] more)
	{
		string data = HostRun.Data(new[] { "TutorialsOn=0", "CheckPoint=1", "Trainings=3" });
		// Lines passed in are appended after the base lines. With no extras, nothing is added.
		File.AppendAllLines(Path.Combine(data, "prefs.txt"), more);
		return data;
	}

	/// <summary>Trains, closes the alert and the bars, and checks the stat, the counters and the return to customizing.</summary>
	static void Train(string button, string alert, string bar, string counter, params string[] drill)
	{
		string data = Career();
		using (var host = new HostRun(data, 1))
		{
			// Continue is offered only because the career has a checkpoint.
			host.Do("tap Play", "tap Continue", "screen");
			Assert.Contains("  Train Strength\n  Train Endurance\n  Train Speed\n", host.Log);
			host.Do("tap " + button, "wait 4");
			host.Do(drill);
			// The 30 seconds are counted in 0.1 steps: up to 300 "wait 0.1" commands before
			// RunUntil returns false.
			Assert.True(host.RunUntil("[Fight Center] TRAIN_END", 30f));
			host.Do("screen", "tap OK", "screen");
			Assert.Contains("Text: " + alert, host.Log);
			string bars = HostRun.After(host.Log, "[GUI_BarStats]");
			// The regex needs a scale strictly between 0 and 1 for the trained bar.
			Assert.Matches("  " + bar + @" Bar \(scale 0\.\d+ x 1\)", bars);
			Assert.Contains("TRAININGS LEFT 2", bars);
			host.Do("tap OK", "screen");
			Assert.Contains("[Fight Center] CUSTOMIZE", HostRun.After(host.Log, "[GUI_BarStats]"));
		}
		// The file is read after the using block has sent quit to the host.
		string prefs = File.ReadAllText(Path.Combine(data, "prefs.txt"));
		// Each value must end its line, so for example Trainings=20 would not match Trainings=2.
		Assert.Contains("Trainings=2\n", prefs);
		Assert.Contains("TrainingsNum=1\n", prefs);
		Assert.Contains(counter + "=1\n", prefs);
		Assert.DoesNotContain("T_" + bar + "=0\n", prefs);
	}

	static string[] Repeat(int n, params string[] commands)
	{
		var all = new System.Collections.Generic.List<string>();
		// Repeat(60, "key X", "wait 0.3") gives 120 commands: 60 punches over 18 seconds.
		for (int i = 0; i < n; i++) all.AddRange(commands);
		return all.ToArray();
	}

	[Fact]
	public void StrengthTrainingIsPunchingAPartnerThatDoesNotHitBack()
	{
		Train("Train Strength", "Your strength has increased!", "Strength", "Train_StrengthNum", Repeat(60, "key X", "wait 0.3"));
	}

	[Fact]
	public void EnduranceTrainingIsBlockingAPartnerThatAttacksWithoutPause()
	{
		Train("Train Endurance", "Your endurance has increased!", "Endurance", "Train_EnduranceNum", "hold Block_1", "wait 19", "release");
	}

	[Fact]
	public void SpeedTrainingIsRollingOnThePadToHitTheSpeedBag()
	{
		Train("Train Speed", "Your speed has increased!", "Speed", "Train_SpeedNum", "roll Roll_1 2", "wait 19", "release");
	}

	[Fact]
	public void TrainedStrengthMakesTheNextMatchsPunchesHarder()
	{
		// Trained strength 3 makes the power 4: a light punch costs 4 x 0.7 of 100, where it cost 0.7.
		string log = HostRun.Run(Career("T_Strength=3"), 1, HostRun.NEW_MATCH, "key X", "wait 1", "screen");
		Assert.Contains("[Monkey2] HIT", log);
		// A cost of 2.8 out of 100 leaves 97.2, which prints as a scale of 0.97.
		Assert.Contains("  Blue Energy (scale 0.97 x 1)", log);
	}
}
