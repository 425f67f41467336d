using UnityEngine;

/// <summary>
/// On the main camera; GameController enables it when the round starts. It first turns to the
/// dinosaur's heading, and follows the dinosaur at the offset that it started with.
/// </summary>
public class CameraScript : MonoBehaviour {
	[HideInInspector] public bool startingRotation = true;
	private float turnSpeed = 90f;

	private Vector3 offset;

	void Start() {
		offset = transform.position - GoatController.SharedController().transform.position;
	}

	void Update() {
		Transform goat = GoatController.SharedController().transform;
		if (startingRotation) {
			// The turn left, the short way round.
			float turn = ((goat.eulerAngles.y - transform.eulerAngles.y) % 360f + 540f) % 360f - 180f;
			float step = turnSpeed * Time.deltaTime;
			startingRotation = System.Math.Abs(turn) > step;
			transform.eulerAngles += new Vector3(0f, startingRotation ? System.Math.Sign(turn) * step : turn, 0f);
		}
		transform.position = goat.position + offset;
	}
}
