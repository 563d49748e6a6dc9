using UnityEngine;
using Drakkar;

/// <summary>A fighter's sound sets; one sound of a set is picked at random each time.</summary>
public class MonkeySound : MonoBehaviour
{
	public SoundFX[] HitL;
	public SoundFX[] HitM;
	public SoundFX[] HitH;
	public SoundFX[] BlockL;
	public SoundFX[] BlockH;
	public SoundFX[] Punches;
	public SoundFX[] FinalPunch;
	public SoundFX[] GuardBreak;
}
