// Stand-ins for the game's plug-ins, written from the scripts' calls: NGUI's label and image button
// (nothing drawn), EasyTouch's joystick event, hoMove's path mover and KTSimpleButton's namespace.
using UnityEngine;

namespace KTSimpleButton { }

public class UILabel : MonoBehaviour {
	public string text = string.Empty;
}

public class UIImageButton : MonoBehaviour { }

// What EasyTouch hands to On_Joystick... messages.
public class MovingJoystick {
	public Vector2 joystickAxis;
	public Vector2 joystickValue;
}

// Moves its object through the waypoints in turn at speed, from StartMove until the last one or Stop.
public class hoMove : MonoBehaviour {
	public Vector3[] waypoints = new Vector3[0];
	public float speed = 5f;

	private int next = -1;

	public void StartMove() {
		next = 0;
	}

	public void Stop() {
		next = -1;
	}

	void Update() {
		if (next >= 0 && next < waypoints.Length) {
			Vector3 toGo = waypoints[next] - transform.position;
			float step = speed * Time.deltaTime;
			if (toGo.magnitude <= step) {
				transform.position = waypoints[next];
				next++;
			}
			else {
				transform.position += toGo.normalized * step;
			}
		}
	}
}
