using UnityEngine;
using Drakkar;

/// <summary>The prompt to rate the game (GUI_Rate): Yes opens the store page, No goes on.</summary>
public class RateApp : MonoBehaviour
{
	public string StoreURL = "http://games.example/store/boxing";

	static RateApp instance;

	DrakkarGUI gui;

	void Awake()
	{
		instance = this;
		gui = GetComponent<DrakkarGUI>();
	}

	public static void Show()
	{
		instance.gui.GetSprite("Text").SetText(DrakkarText.Tables["Menu"][0]["<rateapp>"]);
		instance.gui.Show();
	}

	void Update()
	{
		if (DrakkarInput.Button(gui.GetSprite("Rate")))
		{
			Game_SC.PlayClick();
			Application.OpenURL(StoreURL);
			gui.Hide();
		}
		if (DrakkarInput.Button(gui.GetSprite("Later")))
		{
			Game_SC.PlayClick();
			gui.Hide();
		}
	}
}
