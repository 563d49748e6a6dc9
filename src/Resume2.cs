using UnityEngine;
using Drakkar;

/// <summary>
/// The results of a two-player match (GUI_Resume2P): both players' punches, hits and best combo, and
/// who won. Rematch brings both players back to customizing (the other game too, over the network);
/// Menu goes back to the main menu.
/// </summary>
public class Resume2 : MonoBehaviour
{
	public static Resume2 instance;

	DrakkarGUI gui;

	void Awake()
	{
		instance = this;
		gui = GetComponent<DrakkarGUI>();
	}

	void OnEnable()
	{
		if (Game_SC.instance.current_state == (int)Game_SM.STATES.RESUME)
			SetupResume();
	}

	public void SetupResume()
	{
		var menu = DrakkarText.Tables["Menu"][0];
		Monkey_SC[] p = Game_SC.instance.Players;
		for (int i = 0; i < 2; i++)
		{
			gui.GetSprite("Punches" + (i + 1)).SetText(menu["<punches>"] + " " + p[i].Punches);
			gui.GetSprite("Hits" + (i + 1)).SetText(menu["<hits>"] + " " + p[i].SuccPunches);
			gui.GetSprite("Combo" + (i + 1)).SetText(menu["<bestcombo>"] + " " + p[i].comboMaxCounter);
		}
		// The same rule as the match's end: equal energy goes to the second fighter.
		bool first = p[0].Energy > p[1].Energy;
		if (Player.Multiplayer)
			gui.GetSprite("Result").SetText(menu[first ? "<youwin>" : "<youlose>"]);
		else
			gui.GetSprite("Result").SetText(menu[first ? "<p1wins>" : "<p2wins>"]);
	}

	void Update()
	{
		if (DrakkarInput.Button(gui.GetSprite("Rematch")))
		{
			if (Player.Multiplayer)
				Game_SC.instance.MPSendMessage("MPCustomize");
			Game_SC.instance.gameObject.SendMessage("MPCustomize");
		}
		if (DrakkarInput.Button(gui.GetSprite("Menu")))
		{
			Game_SC.PlayClick();
			Game_SC.instance.Get_Msg("menu", null);
		}
	}
}
