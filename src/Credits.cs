/*
 * Shows the credits text from the Menu table; Back or the back input hides the screen and sends
 * "back" to the game.
 */
using UnityEngine;
using Drakkar;

/// <summary>The credits screen (GUI_Credits); Back goes back to the main menu.</summary>
public class Credits : MonoBehaviour
{
	static Credits instance;

	DrakkarGUI gui;

	void Awake()
	{
		instance = this;
		gui = GetComponent<DrakkarGUI>();
	}

	/// <summary>
	/// Awake must have run first, as it sets the instance used here.
	/// </summary>
	public static void Show()
	{
		instance.gui.GetSprite("Text").SetText(DrakkarText.Tables["Menu"][0]["<credits>"]);
		instance.gui.Show();
	}

	void Update()
	{
		if (DrakkarInput.Button(gui.GetSprite("Back")) || DrakkarInput.GetBack())
		{
			Game_SC.PlayClick();
			gui.Hide();
			Game_SC.instance.Get_Msg("back", null);
		}
	}
}
