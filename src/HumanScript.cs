/*
 * Controls a walking pedestrian that wanders, turns at random intervals and reacts to the player
 * and to explosions. A self-rescheduling coroutine picks a new random heading every 5 to 9
 * seconds, Update turns toward it slowly and FixedUpdate sets the walking velocity. Leaving the
 * camera view hides the figure, freezes its physics and resets its height, while returning to view
 * restarts it. A player trigger reports the hit and strips the figure's collider and physics.
 */
using UnityEngine;
using System.Collections;

public class HumanScript : MonoBehaviour {

	public AnimationClip attackAnimation;
	/// <summary>
	/// Walking velocity is half this value, so the default 2 gives 1 unit per second.
	/// </summary>
	public float speed = 2.0f;
	public bool canMove;
	
	private float maxLimit = 298f;
	private bool isVisible = true;
	
	private bool isHit;
	private string defaultAnimName;
	private Vector3 targetRotation;
	/// <summary>
	/// Half the collider height, used by IsGrounded as the ray length.
	/// </summary>
	private float distToGround;
	/// <summary>
	/// Height restored every time the figure is shown or hidden.
	/// </summary>
	private float startYPos;
	private bool isExploding;
	private Vector3 explosionPosition;

	void Awake()
	{
		distToGround = GetComponent<Collider>().bounds.extents.y;
		targetRotation = transform.rotation.eulerAngles;
		isHit = false;
		defaultAnimName = GetComponent<Animation>().clip.name;
		
		ChangeRotation();
		startYPos = transform.position.y;
	}

	// Use this for initialization
	void Start () { }
	
	// Update is called once per frame
	void Update () {

		if(!isHit && canMove && speed > 0.0f && IsGrounded() && isVisible && !isExploding)
		{
			float rotationSpeed = 0.1f;
			// With a factor of deltaTime times 0.1, each frame moves only a small fraction of the
			// way, so turns take several seconds.
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(targetRotation), Time.deltaTime * rotationSpeed);
		}
	}

	void FixedUpdate()
	{
		// The Rigidbody may have been destroyed by Collide, so physics work stops here.
		if(!GetComponent<Rigidbody>())
		{
			return;
		}

		if(!GetComponent<Rigidbody>().isKinematic && !isExploding)
		{
			if(!isHit && isVisible && canMove)
			{
				GetComponent<Rigidbody>().velocity = transform.forward * speed * 0.5f;
				// The vertical velocity is forced to -1 so the figure stays pressed to the ground
				// instead of keeping gravity's speed.
				GetComponent<Rigidbody>().velocity = new Vector3(GetComponent<Rigidbody>().velocity.x, -1.0f, GetComponent<Rigidbody>().velocity.z);
			}
			else if(!isVisible)
			{
				GetComponent<Rigidbody>().velocity = Vector3.zero;
			}
			else if(!IsGrounded())
			{
				// Only a small nudge down when hit but still visible and in the air.
				GetComponent<Rigidbody>().AddForce(Vector3.down * Time.deltaTime * 10);
			}
		}
		else if(!GetComponent<Rigidbody>().isKinematic && isExploding)
		{
			//Add explosion
			GetComponent<Rigidbody>().AddExplosionForce(3000, explosionPosition, 20);
		}
	}

	void AddExplosionForce(Vector3 pos)
	{
		isExploding = true;
		explosionPosition = pos;
		StartCoroutine(ToggleExplosion());
	}

	IEnumerator ToggleExplosion()
	{
		yield return new WaitForSeconds(2.0f);
		isExploding = false;
	}


	void OnBecameInvisible()
	{
		// The 0.5 s wait followed by a recheck ignores brief moments off-screen.
		StartCoroutine(ConfirmChangeVisibility());
	}

	void OnBecameVisible()
	{
		ChangeVisibility(true);
	}

	IEnumerator ConfirmChangeVisibility()
	{
		yield return new WaitForSeconds(0.5f);
		if(!GetComponent<Renderer>().isVisible)
		{
			ChangeVisibility(false);
		}
	}

	void ChangeVisibility(bool visible)
	{
		// Repeated calls with the same state skip the setup and only reach the final renderer
		// line.
		if(isVisible != visible)
		{
			isVisible = visible;

			foreach(Renderer renderer in gameObject.GetComponentsInChildren<Renderer>())
			{
				renderer.enabled = visible;
			}

			if(visible)
			{
				// Being shown restarts the random turning loop, which hiding stopped with
				// StopAllCoroutines.
				GetComponent<Rigidbody>().isKinematic = false;
				ChangeRotation();
				GetComponent<Rigidbody>().useGravity = true;
				GetComponent<Animation>().Play(defaultAnimName);
				transform.position = new Vector3(transform.position.x, startYPos, transform.position.z);
			}
			else
			{
				GetComponent<Rigidbody>().isKinematic = true;
				// This also cancels a pending ToggleExplosion, so isExploding is cleared directly
				// below.
				StopAllCoroutines();
				GetComponent<Rigidbody>().useGravity = false;
				isHit = false;
				isExploding = false;
				GetComponent<Animation>().Stop();
				transform.position = new Vector3(transform.position.x, startYPos, transform.position.z);
			}

			GetComponent<Collider>().enabled = visible;
		}

		// The object's own renderer stays enabled even when hidden, as Unity's visibility
		// callbacks rely on an enabled renderer.
		GetComponent<Renderer>().enabled = true;
	}

	void ChangeRotation()
	{
		// The integer overload of Random.Range excludes its maximum, so the delay is 5 to 9
		// seconds.
		int delay = Random.Range(5, 10);
		StartCoroutine(SetTargetRotation(delay, 0));
	}
	
	IEnumerator SetTargetRotation(float delay, float tRotation)
	{
		yield return new WaitForSeconds(delay);
		
		float targetAngle = 0f;
		
		// With tRotation 0 a random turn of 20 to 59 degrees is chosen, negated about half the
		// time; e.g. 35 becomes -35, which wraps to 325.
		if(tRotation == 0)
		{
			targetAngle = Random.Range(20, 60);
			int multiplyer = 1;
			if(Random.Range(0, 10) < 5)
			{
				multiplyer = -1;
			}
			
			targetAngle *= multiplyer;
		}
		else
		{
			targetAngle = tRotation;
		}
		
		if(targetAngle > 360.0f)
		{
			targetAngle -= 360.0f;
		}
		else if(targetAngle < 0.0f)
		{
			targetAngle += 360.0f;
		}
		// The angle is subtracted from the current yaw, e.g. yaw 90 minus 325 gives -235, which is
		// the same heading as 125.
		targetRotation = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y - targetAngle, transform.eulerAngles.z) ;
		// Schedules the next turn, so the loop runs until coroutines are stopped.
		ChangeRotation();
	}

	//Detect Player collision
	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.CompareTag("Player"))
		{
			Collide();
		}
	}

	void Collide()
	{
		GoatController.SharedController().Hit(gameObject);
		// The figure is lifted 2 units and, if it has an Animation, loses its BoxCollider and
		// Rigidbody and this script is disabled, so it reacts only once.
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + 2.0f, transform.localPosition.z);
		canMove = false;
		GetComponent<Rigidbody>().velocity = Vector3.zero;

		if(GetComponent<Animation>())
		{
			GetComponent<Animation>().Stop();
			Destroy(gameObject.GetComponent<BoxCollider>());
			if(GetComponent<Rigidbody>())
			{
				Destroy(GetComponent<Rigidbody>());
			}
			gameObject.GetComponent<HumanScript>().enabled = false;
		}
	}
	
	IEnumerator ToggleHit(float delay)
	{
		yield return new WaitForSeconds(delay);
		isHit = false;
		if(GetComponent<Collider>() && !GetComponent<Collider>().isTrigger)
		{
			GetComponent<Animation>().Stop();
			GetComponent<Animation>().Play(defaultAnimName);
		}
	}

	bool IsGrounded()
	{
		// Casts straight down 0.1 past half the collider height; any hit counts as grounded.
		return Physics.Raycast(transform.position, -Vector3.up, distToGround + 0.1f);
	}

}
