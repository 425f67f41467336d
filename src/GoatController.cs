/*
 * Keeps the dinosaur's movement state and sets its Rigidbody velocity from calls made by other
 * scripts: Walk and Run steer it by the stick, Jump and Explode send it upward, and Update carries
 * an explosion through the fall back to idle. Hit adds hitPoints to GameController's score on
 * every call. In a mission, it also collects distinct targets whose names hold the mission's word,
 * until their count ends the mission.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The dinosaur: walks, runs, jumps and explodes on its Rigidbody, and scores what it hits, counting
/// the mission's targets. Other scripts reach it through SharedController().
/// </summary>
public class GoatController : MonoBehaviour {
	public enum GoatState {
		kGoatStateIdle,
		kGoatStateWalking,
		kGoatStateRunning,
		kGoatStateExploding,
		kGoatStateExplodingDown,
		kGoatStateDying,
		kGoatStateDeath
	}

	private float walkSpeed = 4f;
	private float runSpeed = 10f;
	private float jumpSpeed = 8f;
	private float explosionSpeed = 15f;
	private int hitPoints = 10;

	static private GoatController sharedInstance;
	// Mission 1 to 8 targets of environments 1 and 2, in GameController.Start's order.
	static private string[,] missionTargets = {
		{ "Tree", "Hydrant", "Car", "Human", "Streetlight", "Carrot", "GasTank", "Train" },
		{ "Helicopter", "F14", "AN2", "AC130", "GasTank", "Car", "Human", "Rocket" }
	};
	private GoatState state = GoatState.kGoatStateIdle;
	private List<GameObject> hitTargets = new List<GameObject>();

	public GoatState State {
		get { return state; }
	}

	/// <summary>
	/// The instance is never cleared, but a destroyed dinosaur compares equal to null, so the one
	/// built with the next scene takes over.
	/// </summary>
	void Awake() {
		if (sharedInstance == null) {
			sharedInstance = this;
		}
	}

	void Update() {
		// Thrown up, then falling, then idle once it lands.
		if (state == GoatState.kGoatStateExploding && GetComponent<Rigidbody>().velocity.y < 0f) {
			state = GoatState.kGoatStateExplodingDown;
		}
		else if (state == GoatState.kGoatStateExplodingDown && IsGrounded()) {
			state = GoatState.kGoatStateIdle;
		}
	}

	static public GoatController SharedController() {
		return sharedInstance;
	}

	public void Walk(Vector2 value) {
		Move(value, walkSpeed, GoatState.kGoatStateWalking);
	}

	public void Run(Vector2 value) {
		Move(value, runSpeed, GoatState.kGoatStateRunning);
	}

	// The stick's x goes sideways and y ahead. Only on its feet: not exploding, dying or dead.
	void Move(Vector2 value, float speed, GoatState newState) {
		// Relies on the enum's order: only Idle, Walking and Running come before Exploding, so a
		// new state placed above it would be allowed to move.
		if (state < GoatState.kGoatStateExploding) {
			Rigidbody body = GetComponent<Rigidbody>();
			// The speed is fixed whatever the stick's length, and the vertical velocity is kept.
			// At yaw 45, the stick (1, 0) gives right (0.71, 0, -0.71), which times 4 for walking
			// gives (2.83, y, -2.83).
			Vector3 direction = (transform.right * value.x + transform.forward * value.y).normalized * speed;
			body.velocity = new Vector3(direction.x, body.velocity.y, direction.z);
			state = newState;
		}
	}

	public void BecomeIdle() {
		Rigidbody body = GetComponent<Rigidbody>();
		body.velocity = new Vector3(0f, body.velocity.y, 0f);
		state = GoatState.kGoatStateIdle;
	}

	public void Jump() {
		if (state < GoatState.kGoatStateExploding && IsGrounded()) {
			Rigidbody body = GetComponent<Rigidbody>();
			body.velocity = new Vector3(body.velocity.x, jumpSpeed, body.velocity.z);
		}
	}

	public void Explode() {
		GetComponent<Rigidbody>().velocity = Vector3.up * explosionSpeed;
		state = GoatState.kGoatStateExploding;
	}

	public void CreateRagdoll() {
		state = GoatState.kGoatStateDeath;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
	}

	public void Hit(GameObject obj) {
		if (state == GoatState.kGoatStateDeath) {
			return;
		}
		GameController.SharedController().UpdateScore(hitPoints, obj.name);
		if (obj.name.Contains("GasTank")) {
			GameController.SharedController().PlayExplosion(obj);
		}
		Controller controller = Controller.SharedController();
		// Names match by Contains: in environment 1, mission 1's "Tree" counts Tree through Tree5,
		// which reaches the count of 5. hitTargets stops an object from counting twice, and
		// EndMissions fires when the count is first reached.
		if (controller && controller.isMissions && !hitTargets.Contains(obj) &&
		    obj.name.Contains(missionTargets[controller.environmentNumber - 1, controller.missionNumber - 1])) {
			hitTargets.Add(obj);
			if (hitTargets.Count == controller.GetMissionCount()) {
				GameController.SharedController().EndMissions(true);
			}
		}
	}

	bool IsGrounded() {
		// Casts down from the centre to just past the collider's half height: a 2-high box gives a
		// ray of 1.1.
		return Physics.Raycast(transform.position, -Vector3.up, GetComponent<Collider>().bounds.extents.y + 0.1f);
	}
}
