using UnityEngine;
using System.Collections;

/// <summary>
/// Runs a plane prop that flies a hoMove path, gets knocked about by the player and then returns.
/// Start records the starting pose and begins the path after one second. A player trigger stops the
/// path, makes the plane a falling solid body, and pushes it from the player's position for two
/// seconds. Five seconds after the hit Reset restores the pose and restarts the flight. Explode is
/// a separate one-way path that shows the explosion and destroys the plane.
/// </summary>
public class PlaneScript : MonoBehaviour {

	public GameObject explosion;

	private bool isBeingHit;

	private bool isExploding;
	private Vector3 explosionPosition;
	private Vector3 startingPosition;
	private float force;
	private float startingAngleY;
	/// <summary>
	/// Cleared by a hit and only set again by Reset, so each flight takes one hit.
	/// </summary>
	private bool canCheckForHit = true;

	// Use this for initialization
	void Start () {
		startingPosition = transform.position;
		startingAngleY = transform.eulerAngles.y;
		StartCoroutine(StartPlane(1.0f));
	}

	void FixedUpdate() 
	{
		if(isExploding && GetComponent<Rigidbody>())
		{
			// Radius 10 and force 150 are much weaker than the other props' explosion pushes.
			GetComponent<Rigidbody>().AddExplosionForce(force, explosionPosition, 10.0f);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.CompareTag("Player") && canCheckForHit)
		{
			canCheckForHit = false;
			GoatController.SharedController().Hit(gameObject);
			isBeingHit = true;
			if(gameObject.GetComponent<hoMove>())
			{
				gameObject.GetComponent<hoMove>().Stop();
				GetComponent<Collider>().isTrigger = false;
				GetComponent<Rigidbody>().useGravity = true;
			}
			
			AddExplosionForce(other.transform.position);
			// Reset is scheduled five seconds after the hit.
			StartCoroutine(Reset());
		}
	}

	IEnumerator StartPlane(float delay)
	{
		yield return new WaitForSeconds(delay);
		// A plane hit during the delay does not start moving.
		if(!isBeingHit && gameObject.GetComponent<hoMove>())
		{
			gameObject.GetComponent<hoMove>().StartMove();
			PlaySound();
		}
	}

	void PlaySound()
	{
		if(gameObject.GetComponent<AudioSource>())
		{
			gameObject.GetComponent<AudioSource>().Play();
		}
	}

	void AddExplosionForce(Vector3 pos)
	{
		force = 150.0f;
		isExploding = true;
		explosionPosition = pos;
		StartCoroutine(ToggleExplosion());
	}

	IEnumerator Reset()
	{
		yield return new WaitForSeconds(5.0f);
		// Restores position, motion, trigger mode and heading; pitch and roll go back to 0.
		transform.position = startingPosition;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		isBeingHit = false;
		canCheckForHit = true;
		isExploding = false;
		GetComponent<Rigidbody>().useGravity = false;
		GetComponent<Collider>().isTrigger = true;
		transform.eulerAngles = new Vector3(0, startingAngleY, 0);
		// A near-zero delay starts the path again almost immediately.
		StartCoroutine(StartPlane(0.001f));
	}

	IEnumerator ToggleExplosion()
	{
		yield return new WaitForSeconds(2.0f);
		isExploding = false;
	}

	IEnumerator ToggleHit()
	{
		yield return new WaitForSeconds(1.0f);
		canCheckForHit = true;
	}

	public void Explode()
	{
		if(explosion)
		{
			explosion.SetActive(true);
			SoundManager.SharedController().PlayExplosionSound();
			// Reparenting keeps the explosion alive when the plane is destroyed half a second
			// later.
			explosion.transform.parent = transform.parent;
			StartCoroutine(DestroyPlane());
		}
	} 

	IEnumerator DestroyPlane()
	{
		yield return new WaitForSeconds(0.5f);
		Destroy(gameObject);
	}
}
