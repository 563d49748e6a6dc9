using UnityEngine;
using Drakkar;

/// <summary>
/// The trained stats: how they make player 1's fighter stronger, tougher and faster, and their bars
/// on the stats, customize and training-results screens (GUI_BarStats, whose OK goes back to
/// customizing). A bar is full after ten trainings that each earned a reward of 1.
/// </summary>
public class BarStats : MonoBehaviour
{
	static BarStats instance;

	DrakkarGUI gui;

	static readonly string[] BAR_GUIS = { "Stats", "GUI_Customize", "GUI_BarStats" };

	void Awake()
	{
		instance = this;
		gui = GetComponent<DrakkarGUI>();
	}

	public static float StrengthBar() { return Mathf.Clamp01(Player.Stats.T_Strength / (Game_SC.TRAIN_STRENGTH_SCALE * 10f)); }
	public static float EnduranceBar() { return Mathf.Clamp01(Player.Stats.T_Endurance / (Game_SC.TRAIN_ENDURANCE_SCALE * 10f)); }
	public static float SpeedBar() { return Mathf.Clamp01(Player.Stats.T_Speed / (Game_SC.TRAIN_SPEED_SCALE * 10f)); }

	/// <summary>Player 1's fighter gets the trained stats on top of the base of 1.</summary>
	public static void ApplyStats()
	{
		Monkey_SC p = Game_SC.instance.Players[0];
		p.PowerMultipler = 1f + Player.Stats.T_Strength;
		p.ResistanceMultiplier = 1f + Player.Stats.T_Endurance;
		p.AttackSpeed = 1f + Player.Stats.T_Speed;
	}

	public static void UpdateBars()
	{
		foreach (string name in BAR_GUIS)
		{
			DrakkarGUI g = D_DrakkarGUI.Table[name];
			g.GetSprite("Strength Bar").SetScaleX(StrengthBar());
			g.GetSprite("Endurance Bar").SetScaleX(EnduranceBar());
			g.GetSprite("Speed Bar").SetScaleX(SpeedBar());
		}
	}

	/// <summary>The trained stats and the trainings left, in words, on the training results.</summary>
	public static void UpdateStats()
	{
		var menu = DrakkarText.Tables["Menu"][0];
		instance.gui.GetSprite("Strength").SetText(menu["<strength>"] + " +" + Mathf.FloorToInt(Player.Stats.T_Strength * 100f + 0.5f) + "%");
		instance.gui.GetSprite("Endurance").SetText(menu["<endurance>"] + " +" + Mathf.FloorToInt(Player.Stats.T_Endurance * 100f + 0.5f) + "%");
		instance.gui.GetSprite("Speed").SetText(menu["<speed>"] + " +" + Mathf.FloorToInt(Player.Stats.T_Speed * 100f + 0.5f) + "%");
		instance.gui.GetSprite("Trainings").SetText(menu["<trainingsleft>"] + " " + Player.Stats.Trainings);
	}

	public static void Show()
	{
		UpdateBars();
		UpdateStats();
		instance.gui.Show();
	}

	void Update()
	{
		if (DrakkarInput.Button(gui.GetSprite("OK")))
		{
			Game_SC.PlayClick();
			gui.Hide();
			Game_SC.instance.Get_Msg("backtocustom", null);
		}
	}
}
