/*
 * Drives a helicopter prop that lifts off once when activated and then either hovers on a path,
 * falls loose or explodes. Activate releases the vertical axis and sets canFly; FixedUpdate then
 * pushes the body upward each physics step until Update sees it pass height 10, freezes it in
 * place and starts its hoMove path if it has one. Landed and Explode are called from outside. Any
 * contact with the player is reported to GoatController.
 */
using UnityEngine;
using System.Collections;

public class HelicopterScript : MonoBehaviour {

	public GameObject explosion;
	public GameObject[] particles;
	public Animator[] propellers;

	private bool isActivated;
	/// <summary>
	/// Set once by Activate and cleared by Update when the height limit is passed; while true,
	/// FixedUpdate keeps adding lift.
	/// </summary>
	private bool canFly;

	// Use this for initialization
	void Start () {
		isActivated = false;
		canFly = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(canFly)
		{
			if(transform.position.y > 10.0f)
			{
				canFly = false;
				GetComponent<Rigidbody>().velocity = Vector3.zero;
				GetComponent<Rigidbody>().isKinematic = true;
				// The body is frozen before the path starts, so hoMove moves it without physics
				// pushing back.
				GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll; 
				if(gameObject.GetComponent<hoMove>())
				{
					gameObject.GetComponent<hoMove>().StartMove();
				}
			}
		}
	}

	void FixedUpdate()
	{
		if(canFly)
		{
			// The force is applied every physics step, so lift accumulates until Update stops it
			// above height 10.
			GetComponent<Rigidbody>().AddForce(Vector3.up * 2000);
		}
	}


	void OnCollisionEnter(Collision other)
	{
		if(other.gameObject.tag == "Player")
		{
			GoatController.SharedController().Hit(gameObject);
		}
	}

	public void Landed()
	{
		// With no explosion object the helicopter becomes a free, unconstrained 1-kg body and its
		// effects stop; otherwise it blows up.
		if(!explosion)
		{
			GetComponent<Rigidbody>().isKinematic = false;
			GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
			GetComponent<Rigidbody>().mass = 1.0f;
			
			// propellers is indexed with the length of particles, so it needs at least as many
			// entries.
			for(int i = 0; i < particles.Length; ++i)
			{
				particles[i].SetActive(false);
				propellers[i].enabled = false;
			}
		}
		else
		{
			Explode();
		}
	}

	public void Explode()
	{
		// With no explosion object assigned this does nothing, and the helicopter is not
		// destroyed.
		if(explosion)
		{
			explosion.SetActive(true);
			SoundManager.SharedController().PlayExplosionSound();
			// Moving the explosion to the helicopter's parent keeps it alive when the helicopter
			// is destroyed 0.5 s later.
			explosion.transform.parent = transform.parent;
			StartCoroutine(DestroyHelicopter());
		}
	}

	IEnumerator DestroyHelicopter()
	{
		yield return new WaitForSeconds(0.5f);
		Destroy(gameObject);
	}

	public void Activate()
	{
		// isActivated makes repeated calls do nothing.
		if(!isActivated)
		{
			GetComponent<Rigidbody>().isKinematic = false;
			// Only vertical movement stays free, so the upward force lifts it straight up without
			// tipping.
			GetComponent<Rigidbody>().constraints = 
				RigidbodyConstraints.FreezeRotation | 
				RigidbodyConstraints.FreezePositionX | 
				RigidbodyConstraints.FreezePositionZ;

			isActivated = true;
			canFly = true;

			for(int i = 0; i < particles.Length; ++i)
			{
				particles[i].SetActive(true);
				propellers[i].enabled = true;
			}

			if(gameObject.GetComponent<AudioSource>())
			{
				gameObject.GetComponent<AudioSource>().Play();
			}
		}
	}
}
