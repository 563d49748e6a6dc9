using UnityEngine;
using Drakkar;

/// <summary>
/// The stats screen (the GUI "Stats"): the career's numbers, the trained stats' bars, and buttons for
/// the achievements and the leaderboard. Back goes back to the main menu.
/// </summary>
public class Stats : MonoBehaviour
{
	static Stats instance;

	DrakkarGUI gui;

	void Awake()
	{
		instance = this;
		gui = GetComponent<DrakkarGUI>();
	}

	public static void Show()
	{
		var menu = DrakkarText.Tables["Menu"][0];
		PlayerStats s = Player.Stats;
		instance.Line("BestScore", menu["<bestscore>"], s.MaxScore);
		instance.Line("KOs", menu["<kos>"], s.KOs);
		instance.Line("FinalPunches", menu["<finalpunches>"], s.FinalPunches);
		instance.Line("GuardBreaks", menu["<guardbreaks>"], s.GuardBreaks);
		instance.Line("Parried", menu["<parried>"], s.ParriedPunches);
		instance.Line("BestCombo", menu["<bestcombo>"], s.MaxCombo);
		instance.Line("Trainings", menu["<trainings>"], s.TrainingsNum);
		instance.gui.Focus = true;
		instance.gui.Show();
	}

	void Line(string sprite, string label, int value)
	{
		gui.GetSprite(sprite).SetText(label + " " + value);
	}

	void Update()
	{
		if (DrakkarInput.Button(gui.GetSprite("Achievements")))
		{
			Game_SC.PlayClick();
			Game_SC.instance.ShowAchievements();
		}
		if (DrakkarInput.Button(gui.GetSprite("Leaderboard")))
		{
			Game_SC.PlayClick();
			Game_SC.instance.ShowLeaderboard();
		}
		if (DrakkarInput.Button(gui.GetSprite("Back")) || DrakkarInput.GetBack())
		{
			Game_SC.PlayClick();
			gui.Hide();
			Game_SC.instance.Get_Msg("back", null);
		}
	}
}
