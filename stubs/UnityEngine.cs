// Stand-in for the Unity engine (namespace UnityEngine): only the members that the game's scripts
// call, written from those calls. Objects, components, messages, coroutines and frames; the maths,
// physics and the host's controls are in UnityPhysics.cs. Nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.UI { }

namespace UnityEngine {
#pragma warning disable 660, 661
	public class Object {
		internal bool destroyed;
		public virtual string name { get; set; }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) { Engine.destroyQueue.Add(obj); }

		/// <summary>
		/// Takes only a GameObject here, so a component fails the cast, whereas Unity also accepts
		/// a component and keeps its GameObject.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { ((GameObject)obj).keep = true; }

		// Clones a GameObject with its children and components; references inside the clone point
		// at the clone's own parts.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			var map = new Dictionary<Object, Object>();
			GameObject clone = ((GameObject)original).Copy(null, map);
			foreach (Component copy in map.Values.OfType<Component>()) {
				for (Type t = copy.GetType(); t != typeof(Component); t = t.BaseType) {
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						Object value = field.GetValue(copy) as Object;
						if ((object)value != null && map.ContainsKey(value)) {
							field.SetValue(copy, map[value]);
						}
					}
				}
			}
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			foreach (MonoBehaviour script in clone.GetComponentsInChildren<MonoBehaviour>()) {
				Engine.Send(script, "Awake");
			}
			return clone;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		internal bool keep;
		internal List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		/// <summary>
		/// Only sets the flag here; Unity also calls OnEnable or OnDisable on the object's scripts.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }
		public bool CompareTag(string value) { return tag == value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			Engine.Send(component, "Awake");
			return component;
		}

		public T GetComponent<T>() where T : Component { return GetComponents<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() where T : Component { return components.OfType<T>().Where(c => !c.destroyed).ToArray(); }
		public T GetComponentInChildren<T>() where T : Component { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() where T : Component {
			return GetComponents<T>().Concat(transform.children.Where(c => c.gameObject.activeSelf).SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		// Calls the named method, private ones too, on every script of this object.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			// options is never read here, whereas Unity logs an error under RequireReceiver when
			// no script has the method.
			foreach (MonoBehaviour script in GetComponents<MonoBehaviour>()) {
				Engine.Send(script, methodName, value);
			}
		}

		internal GameObject Copy(Transform parent, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(name);
			copy.tag = tag;
			copy.activeSelf = activeSelf;
			copy.transform.parent = parent;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.rotation = transform.rotation;
			map[this] = copy;
			map[transform] = copy.transform;
			foreach (Component component in GetComponents<Component>().Where(c => c != transform)) {
				Component clone = component.CloneTo(copy);
				copy.components.Add(clone);
				map[component] = clone;
			}
			foreach (Transform child in transform.children) {
				child.gameObject.Copy(copy.transform, map);
			}
			return copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }

		internal virtual Component CloneTo(GameObject owner) {
			Component clone = (Component)MemberwiseClone();
			clone.gameObject = owner;
			return clone;
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		// A coroutine (body set) or a repeating invoke (body null, method name and rate).
		internal class Routine {
			public IEnumerator body;
			public string name;
			public double wake;
			public float rate;
			public int frame;
		}

		internal bool started;
		internal List<Routine> routines = new List<Routine>();

		public void StartCoroutine(IEnumerator routine) { Advance(new Routine { body = routine }); }
		public void StartCoroutine(string methodName, object value = null) {
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Advance(new Routine { body = (IEnumerator)method.Invoke(this, value == null ? null : new[] { value }), name = methodName });
		}
		public void StopCoroutine(string methodName) { routines.RemoveAll(r => r.body != null && r.name == methodName); }
		public void StopAllCoroutines() { routines.RemoveAll(r => r.body != null); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			routines.Add(new Routine { name = methodName, wake = Engine.time + time, rate = repeatRate, frame = Engine.frame });
		}
		public void CancelInvoke(string methodName) { routines.RemoveAll(r => r.body == null && r.name == methodName); }

		// Runs the routine to its next yield: WaitForSeconds waits game time, anything else a frame.
		void Advance(Routine routine) {
			routines.Remove(routine);
			if (routine.body.MoveNext()) {
				WaitForSeconds wait = routine.body.Current as WaitForSeconds;
				routine.wake = Engine.time + (wait != null ? wait.seconds : 0f);
				routine.frame = Engine.frame;
				routines.Add(routine);
			}
		}

		internal void Tick() {
			foreach (Routine routine in routines.ToArray()) {
				if (routines.Contains(routine) && routine.frame != Engine.frame && Engine.time + 1e-6 >= routine.wake) {
					if (routine.body != null) {
						Advance(routine);
					}
					else {
						routine.wake += routine.rate;
						Engine.Send(this, routine.name);
					}
				}
			}
		}

		internal override Component CloneTo(GameObject owner) {
			MonoBehaviour clone = (MonoBehaviour)base.CloneTo(owner);
			clone.started = false;
			clone.routines = new List<Routine>();
			return clone;
		}
	}

	public class Transform : Component {
		private Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		// World rotation: in this stand-in a child does not turn with its parent.
		public Quaternion rotation = Quaternion.identity;

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}
		// Keeps the world position, as Unity's parent setter does.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				parentTransform?.children.Add(this);
				position = world;
			}
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return new Vector3((float)Math.Sin(Yaw()), 0f, (float)Math.Cos(Yaw())); } }
		public Vector3 right { get { return new Vector3((float)Math.Cos(Yaw()), 0f, -(float)Math.Sin(Yaw())); } }
		double Yaw() { return rotation.eulerAngles.y * Math.PI / 180.0; }

		public Transform FindChild(string childName) { return children.FirstOrDefault(c => c.name == childName); }
		public Transform GetChild(int index) { return children[index]; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		internal bool wasVisible;
		// Seen while enabled, active and within the main camera's far clip plane.
		public bool isVisible {
			// Unlike Unity, where isVisible means that some camera rendered the object, this
			// checks only distance and uses no view frustum or rendering.
			get {
				Camera camera = Camera.main;
				return enabled && gameObject.activeInHierarchy && camera && (camera.transform.position - transform.position).magnitude <= camera.farClipPlane;
			}
		}
	}

	public class Camera : Behaviour {
		public float farClipPlane = 1000f;
		public static Camera main { get { return Engine.Live<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); } }
	}

	public class AnimationClip : Object { }

	public class Animation : Behaviour {
		public AnimationClip clip;
		public bool isPlaying;
		/// <summary>
		/// The clip name is ignored here; Unity plays the named clip and returns false when there
		/// is no such clip.
		/// </summary>
		public void Play(string animation) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Animator : Behaviour { }

	public class AudioSource : Behaviour {
		public bool isPlaying;
		/// <summary>
		/// isPlaying stays true from then on in this stub, while Unity's turns false when the clip
		/// ends and stays false when there is no clip.
		/// </summary>
		public void Play() { isPlaying = true; }
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum KeyCode { UpArrow, B, K, Escape }
	public enum RuntimePlatform { WindowsPlayer, IPhonePlayer, Android }

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	public static class Time {
		public static float deltaTime { get; internal set; }
	}

	public static class Input {
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
	}

	public static class Random {
		static System.Random random = new System.Random();
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public static class Resources {
		/// <summary>
		/// Does nothing in this stub; Unity unloads assets that nothing references and returns an
		/// AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public static class Application {
		public static RuntimePlatform platform { get { return Engine.platform; } }
		public static string loadedLevelName { get; private set; }

		// Destroys all but the DontDestroyOnLoad objects, then the host builds the scene.
		public static void LoadLevel(string name) {
			// All of this finishes within the call, so the new scene's objects exist when it
			// returns; Unity completes LoadLevel at the end of the frame.
			foreach (GameObject root in Engine.objects.Where(o => o.transform.parent == null && !o.keep).ToArray()) {
				Engine.Remove(root);
			}
			loadedLevelName = name;
			Engine.scenes[name]();
		}

		public static void Quit() { Engine.quit = true; }
	}
}
