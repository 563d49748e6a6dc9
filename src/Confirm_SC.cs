using UnityEngine;
using Drakkar;

/// <summary>
/// The question and alert box (GUI_Confirm). Show asks: Yes sends msg to the target, No sends "NO".
/// ShowAlert tells: OK sends msg.
/// </summary>
public class Confirm_SC : MonoBehaviour
{
	static Confirm_SC instance;

	DrakkarGUI gui;
	State_Controller target;
	string msg;

	void Awake()
	{
		instance = this;
		gui = GetComponent<DrakkarGUI>();
	}

	public static void Show(string text, State_Controller target, string msg)
	{
		Open(text, target, msg, false);
	}

	public static void ShowAlert(string text, State_Controller target, string msg)
	{
		Open(text, target, msg, true);
	}

	static void Open(string text, State_Controller target, string msg, bool alert)
	{
		instance.target = target;
		instance.msg = msg;
		instance.gui.GetSprite("Text").SetText(text);
		instance.gui.GetSprite("Yes").SetEnableButton(!alert);
		instance.gui.GetSprite("No").SetEnableButton(!alert);
		instance.gui.GetSprite("OK").SetEnableButton(alert);
		instance.gui.Show();
	}

	void Update()
	{
		if (DrakkarInput.Button(gui.GetSprite("Yes")) || DrakkarInput.Button(gui.GetSprite("OK")))
			Answer(msg);
		else if (DrakkarInput.Button(gui.GetSprite("No")))
			Answer("NO");
	}

	void Answer(string answer)
	{
		Game_SC.PlayClick();
		gui.Hide();
		target.Get_Msg(answer, null);
	}
}
