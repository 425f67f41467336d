using UnityEngine;
using System.Collections;

/// <summary>
/// Handles the physics of a breakable scene prop. Every Rigidbody starts kinematic, and an
/// ObjectRenderer on the prop's renderer switches physics on while it is visible and back off once
/// it settles off-screen. A player collision or trigger reports the hit to GoatController and,
/// depending on the prop's name and components, frees it to fall, sprays water, removes it or stops
/// its animation. Props named Ragdoll switch their child bodies between frozen and physical as the
/// player enters and leaves.
/// </summary>
public class ObjectScript : MonoBehaviour {

	private Renderer renderer;
	private bool isExploding;
	private Vector3 explosionPosition;
	private float force;
	private bool canBecomeKinematic;
	/// <summary>
	/// Cleared on a hit so later contacts are ignored; only props without Animation or Animator get
	/// it back, one second later.
	/// </summary>
	private bool canCheckForHit = true;
	
	// Use this for initialization
	void Start () {
		if(GetComponent<Animation>() && transform.FindChild("Audience"))
		{
			renderer = transform.FindChild("Audience").GetComponent<Renderer>();
		}
		//Set gravity to false if it is training ground
		if(gameObject.GetComponent<hoMove>())
		{
			GetComponent<Rigidbody>().useGravity = false;
		}
		// Trees, walls and pipes are fully frozen and only loosen once hit.
		if(gameObject.name.Contains("tree") || gameObject.name.Contains("Tree") || gameObject.name.Contains("wall") || gameObject.name.Contains("Wall") || gameObject.name.Contains("Pipe"))
		{
			if(GetComponent<Rigidbody>())
			{
				GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
			}
		}
		if(GetComponent<Rigidbody>())
		{
			GetComponent<Rigidbody>().isKinematic = true;
		}
		canBecomeKinematic = false;

		Renderer objRenderer = null;
		if(gameObject.GetComponent<Renderer>())
		{
			objRenderer = gameObject.GetComponent<Renderer>();
		}
		else if(gameObject.GetComponentInChildren<Renderer>())
		{
			objRenderer = gameObject.GetComponentInChildren<Renderer>();
		}
		else
		{
			if(gameObject.GetComponentsInChildren<Renderer>().Length > 0)
			{
				objRenderer = gameObject.GetComponentsInChildren<Renderer>()[0];
			}
		}

		// The ObjectRenderer sits on the object that owns the renderer, which may be a child, so
		// its visibility callbacks reach this script through Init.
		ObjectRenderer renders = objRenderer.gameObject.AddComponent<ObjectRenderer>();
		renders.Init(GetComponent<ObjectScript>());
		ToggleRagdollKinematics(true);
	}

	void FixedUpdate() 
	{
		if(isExploding && GetComponent<Rigidbody>())
		{
			GetComponent<Rigidbody>().AddExplosionForce(force, explosionPosition, 20);
		}
	}

	void OnCollisionEnter(Collision other)
	{
		Hit(other.gameObject);
	}

	void OnTriggerEnter(Collider other) 
	{
		if(transform.name.Contains("Ragdoll") && other.transform.tag.Equals("Player"))
		{
			// A player entering a Ragdoll prop's trigger makes its child bodies physical instead
			// of counting as a hit.
			ToggleRagdollKinematics(false);
		}
		else
		{
			Hit(other.gameObject);
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		// Re-freezes the ragdoll only when this object carries a trigger BoxCollider.
		if(IsKinematicsCheckColliderPresent())
		{
			ToggleRagdollKinematics(true);
		}
	}

	bool IsKinematicsCheckColliderPresent()
	{
		bool isPresent = false;

		BoxCollider[] boxColliders = gameObject.GetComponents<BoxCollider>();
		for(int i = 0; i < boxColliders.Length; ++i)
		{
			if(boxColliders[i].isTrigger)
			{
				isPresent = true;
				break;
			}
		}

		return isPresent;
	}

	void Hit(GameObject other)
	{
		if(other.gameObject.CompareTag("Player") && canCheckForHit)
		{
			canCheckForHit = false;
			GoatController.SharedController().Hit(gameObject);
			if(GetComponent<Rigidbody>())
			{
				// A frozen prop such as a tree is unfrozen so the hit can move it.
				if(GetComponent<Rigidbody>().constraints == RigidbodyConstraints.FreezeAll)
				{
					GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
				}
			}
			// Props moving on a hoMove path stop, become solid falling bodies and lose the path
			// component.
			if(gameObject.GetComponent<hoMove>())
			{
				gameObject.GetComponent<hoMove>().Stop();
				GetComponent<Rigidbody>().useGravity = true;
				GetComponent<Collider>().isTrigger = false;
				Destroy(gameObject.GetComponent<hoMove>());
			}
			if(transform.name == "Hydrant")
			{
				// The rename keeps this branch from running again for the same hydrant.
				transform.name = "Hydrant1";
				SoundManager.SharedController ().PlayWaterClip();
				if(transform.GetChild(0))
				{
					// Child 0 holds the water effect, shown for 3.5 seconds and then destroyed.
					transform.GetChild(0).gameObject.SetActive(true);
					StartCoroutine(HideWater(transform.GetChild(0).gameObject));
				}
			}
			else if(transform.name.Contains("Carrot"))
			{
				Destroy(gameObject);
			}
			// Animated props lose their BoxCollider and animation and are not re-armed; other
			// props can be hit again after ToggleHit's 1 s wait.
			if(GetComponent<Animation>())
			{
				Destroy(gameObject.GetComponent<BoxCollider>());
				GetComponent<Animation>().Stop();
			}
			else if(gameObject.GetComponent<Animator>())
			{
				Destroy(gameObject.GetComponent<BoxCollider>());
				Destroy(gameObject.GetComponent<Animator>());
			}
			else
			{
				StartCoroutine(ToggleHit());
			}

		}
	}

	/// <summary>
	/// Removes only the first trigger BoxCollider found, if any.
	/// </summary>
	void DestroyKinematicCheckCollider()
	{
		BoxCollider colliderToDestroy = null;
		BoxCollider[] boxColliders = gameObject.GetComponents<BoxCollider>();
		for(int i = 0; i < boxColliders.Length; ++i)
		{
			if(boxColliders[i].isTrigger)
			{
				colliderToDestroy = boxColliders[i];
				break;
			}
		}

		if(colliderToDestroy != null)
		{
			Destroy(colliderToDestroy);
		}
	}

	void ToggleRagdollKinematics(bool isKinematic)
	{
		if(transform.name.Contains("Ragdoll"))
		{
			Rigidbody[] rigidbodys = gameObject.GetComponentsInChildren<Rigidbody>();
			for(int i = 0; i < rigidbodys.Length; ++i)
			{
				rigidbodys[i].isKinematic = isKinematic;
			}
		}
	}

	IEnumerator HideWater(GameObject obj)
	{
		yield return new WaitForSeconds(3.5f);
		Destroy(obj);
	}

	void AddRigidbody(Collision other)
	{
		if(!gameObject.GetComponent<Rigidbody>())
		{
			Rigidbody rigid = gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
			rigid.useGravity = true;
		}
	}

	void AddExplosionForce(Vector3 pos)
	{
		if(GetComponent<Animation>())
		{
			Destroy(gameObject.GetComponent<BoxCollider>());
			GetComponent<Animation>().Stop();
		}
		else if(gameObject.GetComponent<Animator>())
		{
			GetComponent<Collider>().isTrigger = true;
			Destroy(gameObject.GetComponent<Animator>());
		}
		if(gameObject.GetComponent<hoMove>())
		{
			Destroy(gameObject.GetComponent<hoMove>());
		}
		// Force 3000 within radius 20 is then applied by FixedUpdate on every physics step until
		// ToggleExplosion clears the flag 2 seconds later.
		force = 3000.0f;
		isExploding = true;
		explosionPosition = pos;
		StartCoroutine(ToggleExplosion());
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

	public void ToggleKinematic(bool activate)
	{
		if(GetComponent<Rigidbody>())
		{
			// Cancelling first stops repeated off-screen events from stacking several polling
			// loops.
			CancelInvoke("CheckToTurnOnKinematic");
			if(activate)	//Is visible
			{
				// Visible sets isKinematic to false, so physics runs only while the prop is on
				// screen.
				GetComponent<Rigidbody>().isKinematic = !activate;
				canBecomeKinematic = false;
			}
			else
			{
				canBecomeKinematic = true;
				// Off-screen, the body is checked every 0.4 s and made kinematic once it is nearly
				// still.
				InvokeRepeating("CheckToTurnOnKinematic", 0.4f, 0.4f);
			}
		}
	}

	void CheckToTurnOnKinematic()
	{
		if(canBecomeKinematic)
		{
			// Below 0.2 speed the body counts as settled; e.g. 0.15 freezes it and ends the
			// polling.
			if(GetComponent<Rigidbody>().velocity.magnitude < 0.2f && !GetComponent<Rigidbody>().isKinematic)
			{
				GetComponent<Rigidbody>().isKinematic = true;
				canBecomeKinematic = false;
				CancelInvoke("CheckToTurnOnKinematic");
			}
		}
	}
}
