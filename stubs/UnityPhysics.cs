// Stand-in for the Unity engine, part two: its maths, a small physics of boxes without rotation,
// and Engine, the host's controls that Unity has no API for (run a frame, press a key, set the
// platform, build a scene). Written from the scripts' calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		internal float this[int axis] { get { return axis == 0 ? x : axis == 1 ? y : z; } }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { return magnitude > 1e-5f ? this / magnitude : zero; } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
	}

	// Held as Euler angles in this stand-in.
	public struct Quaternion {
		public Vector3 eulerAngles;
		public static Quaternion identity { get { return new Quaternion(); } }
		public static Quaternion Euler(Vector3 euler) {
			return new Quaternion { eulerAngles = new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z)) };
		}
		// Turns each angle the short way round.
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
			t = Math.Clamp(t, 0f, 1f);
			Vector3 from = a.eulerAngles, to = b.eulerAngles;
			return Euler(new Vector3(from.x + Turn(from.x, to.x) * t, from.y + Turn(from.y, to.y) * t, from.z + Turn(from.z, to.z) * t));
		}
		static float Wrap(float angle) { return ((angle % 360f) + 360f) % 360f; }
		static float Turn(float from, float to) { return Wrap(to - from + 180f) - 180f; }
	}

	public struct Bounds {
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2f; }
		internal Vector3 min { get { return center - extents; } }
		internal Vector3 max { get { return center + extents; } }
		internal bool Contains(Vector3 point) { return Math.Abs(point.x - center.x) <= extents.x && Math.Abs(point.y - center.y) <= extents.y && Math.Abs(point.z - center.z) <= extents.z; }
	}

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112, FreezeAll = 126 }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;

		public void AddForce(Vector3 force) {
			if (!isKinematic) {
				// The force changes velocity at once, scaled by the frame's Time.deltaTime; Unity
				// instead applies a force during its next physics step, over the fixed timestep.
				velocity += force * (Time.deltaTime / mass);
			}
		}

		// Pushes away from position, weaker with distance, nothing beyond radius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) {
			Vector3 away = transform.position - explosionPosition;
			if (away.magnitude <= explosionRadius) {
				AddForce((away.magnitude > 0f ? away.normalized : Vector3.up) * (explosionForce * (1f - away.magnitude / explosionRadius)));
			}
		}
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);
		/// <summary>
		/// These bounds ignore the transform's rotation and scale, unlike Unity, whose world bounds
		/// of a BoxCollider grow with the object's scale and enclose its rotated box.
		/// </summary>
		public override Bounds bounds { get { return new Bounds(transform.position + center, size); } }
	}

	public class Collision {
		public GameObject gameObject;
	}

	public static class Physics {
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		public static Collider[] OverlapSphere(Vector3 position, float radius) {
			return Colliders().Where(c => (Nearest(c.bounds, position) - position).magnitude <= radius).ToArray();
		}

		// A collider that the ray starts inside is skipped.
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) {
			foreach (Collider c in Colliders().Where(c => !c.bounds.Contains(origin))) {
				Vector3 lo = c.bounds.min, hi = c.bounds.max;
				// near and far count multiples of direction, which is not normalized here, so a
				// direction of length 2 reaches twice maxDistance; Unity measures maxDistance in
				// world units along the normalized direction.
				float near = 0f, far = maxDistance;
				for (int i = 0; i < 3 && near <= far; i++) {
					if (Math.Abs(direction[i]) < 1e-6f) {
						far = origin[i] < lo[i] || origin[i] > hi[i] ? -1f : far;
					}
					else {
						float t1 = (lo[i] - origin[i]) / direction[i], t2 = (hi[i] - origin[i]) / direction[i];
						near = Math.Max(near, Math.Min(t1, t2));
						far = Math.Min(far, Math.Max(t1, t2));
					}
				}
				if (near <= far) {
					return true;
				}
			}
			return false;
		}

		static Collider[] Colliders() { return Engine.Live<Collider>().Where(c => c.enabled).ToArray(); }

		static Vector3 Nearest(Bounds b, Vector3 p) {
			return new Vector3(Math.Clamp(p.x, b.min.x, b.max.x), Math.Clamp(p.y, b.min.y, b.max.y), Math.Clamp(p.z, b.min.z, b.max.z));
		}

		static bool Dynamic(Collider c) {
			Rigidbody body = c.GetComponent<Rigidbody>();
			return body && !body.isKinematic;
		}

		static Vector3 Overlap(Bounds a, Bounds b) {
			Vector3 d = a.center - b.center;
			return new Vector3(a.extents.x + b.extents.x - Math.Abs(d.x), a.extents.y + b.extents.y - Math.Abs(d.y), a.extents.z + b.extents.z - Math.Abs(d.z));
		}

		// Moves a body out of a resting one along the shallowest axis and stops it on that axis.
		static void PushOut(Collider mover, Collider wall, Vector3 overlap) {
			Vector3 side = mover.bounds.center - wall.bounds.center;
			if (overlap.x <= 0f || overlap.y <= 0f || overlap.z <= 0f) {
				return;
			}
			Rigidbody body = mover.GetComponent<Rigidbody>();
			Vector3 v = body.velocity, push = Vector3.zero;
			if (overlap.y <= overlap.x && overlap.y <= overlap.z) {
				push.y = side.y >= 0f ? overlap.y : -overlap.y;
				// Friction of what it stands on.
				v = new Vector3(v.x * 0.9f, 0f, v.z * 0.9f);
			}
			else if (overlap.x <= overlap.z) {
				push.x = side.x >= 0f ? overlap.x : -overlap.x;
				v.x = 0f;
			}
			else {
				push.z = side.z >= 0f ? overlap.z : -overlap.z;
				v.z = 0f;
			}
			mover.transform.position += push;
			body.velocity = v;
		}

		internal static void Step(float dt) {
			foreach (Rigidbody body in Engine.Live<Rigidbody>().Where(b => !b.isKinematic)) {
				Vector3 v = body.velocity + (body.useGravity ? new Vector3(0f, -9.81f * dt, 0f) : Vector3.zero);
				RigidbodyConstraints c = body.constraints;
				body.velocity = new Vector3((c & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : v.x, (c & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : v.y, (c & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : v.z);
				body.transform.position += body.velocity * dt;
			}
			// Pairs in contact, where at least one has a Rigidbody: enter messages when a pair
			// starts to touch, trigger exit when a trigger pair parts.
			Collider[] all = Colliders();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Length; i++) {
				for (int j = i + 1; j < all.Length; j++) {
					Collider a = all[i], b = all[j];
					Vector3 overlap = Overlap(a.bounds, b.bounds);
					if (a.gameObject == b.gameObject || (!a.GetComponent<Rigidbody>() && !b.GetComponent<Rigidbody>()) || overlap.x < -0.01f || overlap.y < -0.01f || overlap.z < -0.01f) {
						continue;
					}
					bool trigger = a.isTrigger || b.isTrigger, aMoves = Dynamic(a);
					if (!trigger && aMoves != Dynamic(b)) {
						PushOut(aMoves ? a : b, aMoves ? b : a, overlap);
					}
					now.Add((a, b));
					if (contacts.Contains((a, b))) {
						continue;
					}
					if (trigger) {
						a.gameObject.SendMessage("OnTriggerEnter", b);
						b.gameObject.SendMessage("OnTriggerEnter", a);
					}
					else {
						a.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = b.gameObject });
						b.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = a.gameObject });
					}
				}
			}
			// Only trigger pairs get an exit message in this stub; Unity also sends
			// OnCollisionExit when solid colliders part and Stay messages on each step they touch,
			// none of which are sent here.
			foreach ((Collider a, Collider b) in contacts.Where(p => !now.Contains(p) && (p.Item1.isTrigger || p.Item2.isTrigger))) {
				a.gameObject.SendMessage("OnTriggerExit", b);
				b.gameObject.SendMessage("OnTriggerExit", a);
			}
			contacts = now;
		}

		internal static void Clear() { contacts.Clear(); }
	}

	/// <summary>
	/// The host's controls: the scene builders for Application.LoadLevel, the platform, keys and
	/// frames.
	/// </summary>
	public static class Engine {
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		public static bool quit;
		internal static double time;
		internal static int frame;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();

		// Down in the next frame.
		public static void Press(KeyCode key) { keysPressed.Add(key); }

		public static GameObject Find(string name) { return objects.FirstOrDefault(o => o.name == name); }

		// Takes an object out of the scene, to be cloned by Instantiate.
		public static void Prefab(GameObject original) {
			objects.Remove(original);
			foreach (Transform child in original.transform.children) {
				Prefab(child.gameObject);
			}
		}

		// Ends every object, kept ones too, and starts time again.
		public static void Reset() {
			foreach (GameObject root in objects.Where(o => o.transform.parent == null).ToArray()) {
				Remove(root);
			}
			Physics.Clear();
			destroyQueue.Clear();
			keysPressed.Clear();
			platform = RuntimePlatform.WindowsPlayer;
			quit = false;
			time = 0;
		}

		public static void Step(float dt) {
			frame++;
			time += dt;
			Time.deltaTime = dt;
			keysDown = keysPressed;
			keysPressed = new HashSet<KeyCode>();
			foreach (MonoBehaviour script in Live<MonoBehaviour>().Where(s => s.enabled && !s.started)) {
				script.started = true;
				Send(script, "Start");
			}
			// FixedUpdate and the physics step run once per frame with that frame's dt, unlike
			// Unity, which runs them at a fixed timestep, none or several times a frame.
			Call("FixedUpdate");
			Physics.Step(dt);
			Call("Update");
			foreach (MonoBehaviour script in Live<MonoBehaviour>()) {
				script.Tick();
			}
			foreach (Renderer renderer in Live<Renderer>().Where(r => r.isVisible != r.wasVisible)) {
				renderer.wasVisible = !renderer.wasVisible;
				renderer.gameObject.SendMessage(renderer.wasVisible ? "OnBecameVisible" : "OnBecameInvisible");
			}
			foreach (Object obj in destroyQueue.ToArray()) {
				Remove(obj);
			}
			destroyQueue.Clear();
			keysDown.Clear();
		}

		static void Call(string message) {
			foreach (MonoBehaviour script in Live<MonoBehaviour>().Where(s => s.enabled)) {
				Send(script, message);
			}
		}

		// The components of a type on active objects.
		public static T[] Live<T>() where T : Component {
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).ToArray();
		}

		// Unity logs an error from a script and goes on; so does this.
		internal static void Send(Component target, string message, object value = null) {
			MethodInfo method = target is MonoBehaviour ? target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
			if (method == null || target.destroyed || !target.gameObject.activeInHierarchy || !objects.Contains(target.gameObject)) {
				return;
			}
			try {
				method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e) {
				Console.Error.WriteLine(e.InnerException);
			}
		}

		internal static void Remove(Object obj) {
			if (obj == null) {
				return;
			}
			obj.destroyed = true;
			if (!(obj is GameObject gameObject)) {
				((Component)obj).gameObject.components.Remove((Component)obj);
				return;
			}
			foreach (Transform child in gameObject.transform.children.ToArray()) {
				Remove(child.gameObject);
			}
			gameObject.transform.parent?.children.Remove(gameObject.transform);
			foreach (Component component in gameObject.components) {
				component.destroyed = true;
			}
			objects.Remove(gameObject);
		}
	}
}
