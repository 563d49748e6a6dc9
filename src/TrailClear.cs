/*
 * Sets the trail's lifetime to TrailTime while enabled and to zero while disabled.
 */
using UnityEngine;

[RequireComponent (typeof (TrailRenderer))]
public class TrailClear : MonoBehaviour 
{    
	#region Public Variables
    public float TrailTime = 0.08f;	

	#endregion
 	
	#region Private Variables	
	private TrailRenderer trail;
	#endregion
	
	
    void Awake ()
    {
		trail = GetComponent<TrailRenderer>();
    }
	
	void OnEnable ()
	{	
		trail.time = TrailTime;
	}

	void OnDisable()
	{
		// A zero lifetime keeps no trail segments.
		trail.time = 0.00f;
	}
}
