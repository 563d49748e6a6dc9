using UnityEngine;
using Drakkar;

/// <summary>
/// The results of a one-player match (GUI_Resume): punches, hits and best combo, the points added to
/// the score, and who won. A win earns a training. Next (after a win) moves the career to the next
/// match with a new foe ("play"), Retry plays the match again against the same foe ("replay"), Menu
/// goes back to the main menu.
/// </summary>
public class Resume : MonoBehaviour
{
	public const int POINTS_PER_HIT = 10;
	public const int POINTS_PER_COMBO = 50;

	DrakkarGUI gui;

	void Awake()
	{
		gui = GetComponent<DrakkarGUI>();
	}

	/// <summary>Sums the match up when Game_SM's RESUME state shows the screen.</summary>
	void OnEnable()
	{
		if (Game_SC.instance.current_state != (int)Game_SM.STATES.RESUME)
			return;
		var menu = DrakkarText.Tables["Menu"][0];
		Monkey_SC p = Game_SC.instance.Players[0];
		// The same rule as the match's end: equal energy is a loss.
		bool won = p.Energy > p.foe.Energy;
		int points = (p.SuccPunches * POINTS_PER_HIT + p.comboMaxCounter * POINTS_PER_COMBO) * (won ? 2 : 1);

		Player.Stats.TotalScore += points;
		Player.Stats.MaxScore = Mathf.Max(Player.Stats.MaxScore, Player.Stats.TotalScore);
		Game_SC.instance.GCSendScore();
		if (won)
		{
			Player.Stats.Trainings++;
			// The foe is beaten: the next match brings a new one.
			Player.Stats.CheckPointFoe = null;
		}

		gui.GetSprite("Result").SetText(menu[won ? "<youwin>" : "<youlose>"]);
		gui.GetSprite("Punches").SetText(menu["<punches>"] + " " + p.Punches);
		gui.GetSprite("Hits").SetText(menu["<hits>"] + " " + p.SuccPunches);
		gui.GetSprite("Combo").SetText(menu["<bestcombo>"] + " " + p.comboMaxCounter);
		gui.GetSprite("Score").SetText(menu["<score>"] + " " + Player.Stats.TotalScore + " (+" + points + ")");
		gui.GetSprite("Next").SetEnableButton(won);
	}

	void Update()
	{
		Game_SC game = Game_SC.instance;
		if (DrakkarInput.Button(gui.GetSprite("Next")))
		{
			Game_SC.PlayClick();
			gui.Hide();
			game.MatchNumber++;
			game.Get_Msg("play", null);
		}
		if (DrakkarInput.Button(gui.GetSprite("Retry")))
		{
			Game_SC.PlayClick();
			gui.Hide();
			game.Get_Msg("replay", null);
		}
		if (DrakkarInput.Button(gui.GetSprite("Menu")))
		{
			Game_SC.PlayClick();
			game.Get_Msg("menu", null);
		}
	}
}
