using UnityEngine;
using Drakkar;

/// <summary>
/// The customize screen (GUI_Customize) of the fighter of CurrentPlayer: a tap on a colour of the
/// gloves or clothes (the sprites named as CustomColors), the pattern, the head or the face prop takes
/// the next one. OK sends "ok" for a match; while trainings are left, player 1 may pick a training
/// instead. Back sends "custoback" to the previous player, or "menu?" from the first. A LAN or Game
/// Center server takes OK only once its client is ready.
/// </summary>
public class CustomizeMonkey : MonoBehaviour
{
	public static int CurrentPlayer;

	DrakkarGUI gui;

	void Awake()
	{
		gui = GetComponent<DrakkarGUI>();
	}

	void OnEnable()
	{
		Refresh();
	}

	void Update()
	{
		CustomSetting look = Player.CustomPlayer[CurrentPlayer];

		for (int i = 0; i < 6; i++)
		{
			if (DrakkarInput.Button(gui.GetSprite(((CustomColors)i).ToString())))
				look.Colors[i] = Next(look.Colors[i], ColorPool.Colors.Length);
		}
		if (DrakkarInput.Button(gui.GetSprite("Pattern")))
			look.Pattern = Next(look.Pattern, PatternPool.Patterns.Length);
		if (DrakkarInput.Button(gui.GetSprite("Head")))
			look.Prop1 = Next(look.Prop1, Prop1Pool.Props1.Length);
		if (DrakkarInput.Button(gui.GetSprite("Face")))
			look.Prop2 = Next(look.Prop2, Prop2Pool.Props2.Length);

		Refresh();

		if (DrakkarInput.Button(gui.GetSprite("OK")))
			Choose(GAMETYPE.NORMAL);
		if (DrakkarInput.Button(gui.GetSprite("Train Strength")))
			Choose(GAMETYPE.TRAIN_STRENGHT);
		if (DrakkarInput.Button(gui.GetSprite("Train Endurance")))
			Choose(GAMETYPE.TRAIN_ENDURANCE);
		if (DrakkarInput.Button(gui.GetSprite("Train Speed")))
			Choose(GAMETYPE.TRAIN_SPEED);
		if (DrakkarInput.Button(gui.GetSprite("Back")) || DrakkarInput.GetBack())
		{
			Game_SC.PlayClick();
			Game_SC.instance.Get_Msg(CurrentPlayer > 0 ? "custoback" : "menu?", null);
		}
	}

	/// <summary>Shows the look being dressed, and the buttons this player may use now.</summary>
	void Refresh()
	{
		CustomSetting look = Player.CustomPlayer[CurrentPlayer];
		for (int i = 0; i < 6; i++)
			gui.GetSprite(((CustomColors)i).ToString()).SetText(look.Colors[i].ToString());
		gui.GetSprite("Pattern").SetText(look.Pattern.ToString());
		gui.GetSprite("Head").SetText(look.Prop1.ToString());
		gui.GetSprite("Face").SetText(look.Prop2.ToString());

		bool training = Player.Number == 1 && Player.Stats.Trainings > 0;
		gui.GetSprite("Trainings").SetEnable(training);
		gui.GetSprite("Trainings").SetText(DrakkarText.Tables["Menu"][0]["<trainingsleft>"] + " " + Player.Stats.Trainings);
		gui.GetSprite("Train Strength").SetEnableButton(training);
		gui.GetSprite("Train Endurance").SetEnableButton(training);
		gui.GetSprite("Train Speed").SetEnableButton(training);
		gui.GetSprite("OK").SetEnableButton(!(Player.Multiplayer && Player.IsServer && !Player.ClientReady));
	}

	static int Next(int value, int count)
	{
		return (value + 1) % count;
	}

	static void Choose(GAMETYPE type)
	{
		Game_SC.PlayClick();
		Game_SC.GameType = type;
		Game_SC.instance.Get_Msg("ok", null);
	}
}
