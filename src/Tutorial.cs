using System.Collections.Generic;
using UnityEngine;
using Drakkar;

/// <summary>
/// The tutorials (GUI_Tut): each TUTORIALS entry shows once, while the tutorials are on, with its text
/// from the "Menu" table ("&lt;tut_name&gt;"). The game's time waits while one shows; a tap on it hides
/// it and marks it seen, and the next one added meanwhile follows.
/// </summary>
public class Tutorial : MonoBehaviour
{
	public static bool visible;

	static Tutorial instance;
	static readonly List<TUTORIALS> waiting = new List<TUTORIALS>();

	DrakkarGUI gui;
	TUTORIALS shown;
	bool wasPaused;

	void Awake()
	{
		instance = this;
		gui = GetComponent<DrakkarGUI>();
	}

	public static void Add(TUTORIALS t)
	{
		if (!Player.Stats.TutorialsOn || Player.Tutorials[(int)t] || waiting.Contains(t) || (visible && instance.shown == t))
			return;
		if (visible)
			waiting.Add(t);
		else
			instance.Open(t);
	}

	void Open(TUTORIALS t)
	{
		shown = t;
		visible = true;
		wasPaused = DrakkarTime.Pause;
		DrakkarTime.SetPause(true);
		gui.GetSprite("Tutorial").SetText(DrakkarText.Tables["Menu"][0]["<tut_" + t.ToString().ToLower() + ">"]);
		gui.Show();
	}

	void Update()
	{
		if (!DrakkarInput.Button(gui.GetSprite("Tutorial")))
			return;
		Game_SC.PlayClick();
		Player.Tutorials[(int)shown] = true;
		Player.Save();
		gui.Hide();
		visible = false;
		DrakkarTime.SetPause(wasPaused);
		if (waiting.Count > 0)
		{
			TUTORIALS next = waiting[0];
			waiting.RemoveAt(0);
			Open(next);
		}
	}
}
