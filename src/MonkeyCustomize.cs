using UnityEngine;

/// <summary>The parts of a fighter that its look dresses.</summary>
public class MonkeyCustomize : MonoBehaviour
{
	public Renderer Glove1;
	public Renderer Glove2;
	public Renderer Body;
	public Transform HeadProp;
	public Transform FaceProp;
	public CustomSetting CustomSetting;
}
