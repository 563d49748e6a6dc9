using UnityEngine;

/// <summary>A prop that a fighter wears on the head or the face.</summary>
public class Prop : MonoBehaviour
{
	/// <summary>Takes the colour of the fighter's first glove (head) or first clothes colour (face).</summary>
	public bool Colorable;
	public Renderer _renderer;

	/// <summary>Shows the prop as one that can be worn.</summary>
	public void ShowUnlocked()
	{
		_renderer.enabled = true;
	}
}
