/*
 * Arms a single prop when the player first bumps the hydrant: an assigned plane explodes,
 * otherwise a helicopter or a rocket is activated, checked in that order.
 */
using UnityEngine;

public class HydrantScript : MonoBehaviour {

	public PlaneScript plane;
	public HelicopterScript copter;
	public RocketScript rocket;
	
	private bool hasExploded;
	
	void OnCollisionEnter(Collision other)
	{
		if(other.gameObject.CompareTag("Player") && !hasExploded)
		{
			hasExploded = true;
			if(plane)
			{
				plane.Explode();
			}
			else if(copter)
			{
				copter.Activate();
			}
			else if(rocket)
			{
				rocket.Activate();
			}
		}
	}
}
