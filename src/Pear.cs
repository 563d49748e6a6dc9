using UnityEngine;

/// <summary>The speed bag of the training stage; each hit swings it.</summary>
public class Pear : MonoBehaviour
{
	static Pear instance;

	void Awake()
	{
		instance = this;
	}

	public static void Hit()
	{
		instance.animation.Stop();
		instance.animation.Play("Swing");
	}
}
