using UnityEngine;

/// <summary>
/// Moves a fighter as its walking clips go, since the clips carry no motion of their own: while
/// "Forward" or "Back" plays, the fighter steps along the way it faces at Speed units a second, scaled
/// by the clip's speed and weight. It stays between Game_SC.limitL and limitR and, while
/// Game_SC.KeepDistance is set, no nearer to its foe than MinDistance.
/// </summary>
public class RootMotion : MonoBehaviour
{
	public float Speed = 0.6f;
	public float MinDistance = 0.6f;

	Monkey_SC monkey;

	void Awake()
	{
		monkey = GetComponent<Monkey_SC>();
	}

	void Update()
	{
		if (monkey.foe == null)
			return;
		float step = 0f;
		AnimationState forward = animation["Forward"];
		AnimationState back = animation["Back"];
		if (forward.enabled)
			step += forward.speed * forward.weight;
		if (back.enabled)
			step -= back.speed * back.weight;
		if (step == 0f)
			return;
		// A fighter turned -90 degrees faces -x, one turned 90 degrees faces +x.
		float facing = transform.localRotation.eulerAngles.y < 0f ? -1f : 1f;
		Vector3 p = transform.localPosition;
		p.x = Mathf.Clamp(p.x + facing * step * Speed * Time.deltaTime, Game_SC.limitL, Game_SC.limitR);
		if (Game_SC.instance.KeepDistance && Mathf.Abs(p.x - monkey.foe._transform.localPosition.x) < MinDistance)
			return;
		transform.localPosition = p;
	}
}
