using UnityEngine;
using Drakkar;

/// <summary>
/// The options screen (GUI_Options): music and effects on or off, quality, tutorials, and a reset of
/// the game after a confirmation. What is set is saved on leaving, which goes back to the screen that
/// opened it: the main menu ("back") or the pause menu.
/// </summary>
public class Options : MonoBehaviour
{
	static Options instance;

	DrakkarGUI gui;

	void Awake()
	{
		instance = this;
		gui = GetComponent<DrakkarGUI>();
	}

	public static void Show()
	{
		instance.gui.Show();
		// The reset is taken only by the options state of the main menu, not over a paused game.
		instance.gui.GetSprite("Reset").SetEnableButton(Game_SC.instance.current_state == (int)Game_SM.STATES.OPTIONS);
		instance.Refresh();
	}

	public static void Dismiss()
	{
		instance.gui.Hide();
	}

	void Refresh()
	{
		var menu = DrakkarText.Tables["Menu"][0];
		gui.GetSprite("Music").SetText(menu["<music>"] + " " + menu[Player.Stats.MusicVol > 0f ? "<on>" : "<off>"]);
		gui.GetSprite("Sfx").SetText(menu["<sfx>"] + " " + menu[Player.Stats.SfxVol > 0f ? "<on>" : "<off>"]);
		gui.GetSprite("Quality").SetText(menu["<quality>"] + " " + menu[Player.Stats.HighQuality ? "<high>" : "<low>"]);
		gui.GetSprite("Tutorials").SetText(menu["<tutorials>"] + " " + menu[Player.Stats.TutorialsOn ? "<on>" : "<off>"]);
	}

	void Update()
	{
		Game_SC game = Game_SC.instance;
		bool changed = true;
		if (DrakkarInput.Button(gui.GetSprite("Music")))
		{
			Player.Stats.MusicVol = Player.Stats.MusicVol > 0f ? 0f : 1f;
			AudioManager.SetTypeVolume(SoundFX.TYPE.MUSIC, Player.Stats.MusicVol);
			game._audioM.SetVolume(0, Player.Stats.MusicVol * game.Music.Volume);
		}
		else if (DrakkarInput.Button(gui.GetSprite("Sfx")))
		{
			Player.Stats.SfxVol = Player.Stats.SfxVol > 0f ? 0f : 1f;
			AudioManager.SetTypeVolume(SoundFX.TYPE.SFX, Player.Stats.SfxVol);
		}
		else if (DrakkarInput.Button(gui.GetSprite("Quality")))
		{
			Player.Stats.HighQuality = !Player.Stats.HighQuality;
			game.SetQuality();
		}
		else if (DrakkarInput.Button(gui.GetSprite("Tutorials")))
		{
			Player.Stats.TutorialsOn = !Player.Stats.TutorialsOn;
		}
		else
			changed = false;
		if (changed)
			Refresh();
		if (DrakkarInput.Button(gui.GetSprite("Reset")))
		{
			Confirm_SC.Show(DrakkarText.Tables["Menu"][0]["<resetgame>"], game, "resetGame");
		}
		if (DrakkarInput.Button(gui.GetSprite("Back")) || DrakkarInput.GetBack())
		{
			Game_SC.PlayClick();
			Player.Save();
			Dismiss();
			if (game.current_state == (int)Game_SM.STATES.OPTIONS)
				game.Get_Msg("back", this);
			else
				PauseManager_SC.Show();
		}
	}
}
