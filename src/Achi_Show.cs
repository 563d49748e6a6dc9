using UnityEngine;

/// <summary>Holds the prefix of the game's achievement ids on Game Center.</summary>
public class Achi_Show : MonoBehaviour
{
	public static Achi_Show instance;

	/// <summary>An id is the bundle followed by the ACHIEVEMENTS name.</summary>
	public string bundle = "com.example.gcl.monkeyboxing.";

	void Awake()
	{
		instance = this;
	}
}
