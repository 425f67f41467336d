/*
 * Launches a rocket prop straight up when activated. Activate lights its particle effect, frees
 * only the vertical axis and plays its sound; FixedUpdate then adds 1400 upward force on each
 * physics step, and Update destroys the rocket once it passes height 100.
 */
using UnityEngine;

public class RocketScript : MonoBehaviour {
	
	public GameObject particle;

	private bool isActivated;

	// Use this for initialization
	void Start () {
		isActivated = false;
	}

	void FixedUpdate()
	{
		if(isActivated)
		{
			GetComponent<Rigidbody>().AddForce(Vector3.up * 1400);
		}
	}

	// Update is called once per frame
	void Update () {
		if(isActivated)
		{
			if(transform.position.y > 100.0f)
			{
				Destroy(gameObject);
			}
		}
	}

	public void Activate()
	{
		// isActivated ensures only the first call launches the rocket.
		if(!isActivated)
		{
			isActivated = true;
			particle.SetActive(true);
			GetComponent<Rigidbody>().isKinematic = false;
			// Locking rotation and horizontal position keeps the climb vertical.
			GetComponent<Rigidbody>().constraints = 
				RigidbodyConstraints.FreezeRotation | 
				RigidbodyConstraints.FreezePositionX | 
				RigidbodyConstraints.FreezePositionZ;
			if(gameObject.GetComponent<AudioSource>())
			{
				gameObject.GetComponent<AudioSource>().Play();
			}
		}
	}
}
