using UnityEngine;
using Drakkar;

/// <summary>
/// The achievements screen (GUI_Achievements): a sprite for each ACHIEVEMENTS entry, marked unlocked or
/// locked. Close sends "CloseAchievements" to the screen that opened it.
/// </summary>
public class AchieView : MonoBehaviour
{
	static AchieView instance;
	static State_Controller caller;

	DrakkarGUI gui;

	void Awake()
	{
		instance = this;
		gui = GetComponent<DrakkarGUI>();
	}

	public static void Show(State_Controller from)
	{
		caller = from;
		for (int i = 0; i < (int)ACHIEVEMENTS.ACHIEVEMENT_NUM; i++)
		{
			Drakkar.Sprite s = instance.gui.GetSprite(((ACHIEVEMENTS)i).ToString());
			s.SetState(Achievements.achievements[i] ? 1 : 0);
			s.SetText(DrakkarText.Tables["Menu"][0][Achievements.achievements[i] ? "<unlocked>" : "<locked>"]);
		}
		instance.gui.Show();
	}

	public static void Dismiss()
	{
		instance.gui.Hide();
	}

	void Update()
	{
		if (DrakkarInput.Button(gui.GetSprite("Close")))
		{
			Game_SC.PlayClick();
			Dismiss();
			caller.Get_Msg("CloseAchievements", this);
		}
	}
}
