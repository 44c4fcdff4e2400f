// Stand-in for the Unity engine: the frame, objects, components, scenes and saved settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static List<(string name, Action build)> scenes = new List<(string, Action)>();
		public static List<GameObject> objects = new List<GameObject>();
		internal static int pendingLevel = -1;
		internal static List<(Object target, float due)> destroys = new List<(Object, float)>();
		internal static List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();

		public static void Step(float dt) {
			Time.deltaTime = dt;
			Time.time += dt;
			if (pendingLevel >= 0) {
				foreach (GameObject o in objects.ToArray()) o.Remove();
				destroys.Clear();
				routines.Clear();
				Application.loadedLevel = pendingLevel;
				Application.loadedLevelName = scenes[pendingLevel].name;
				pendingLevel = -1;
				scenes[Application.loadedLevel].build();
			}
			foreach (MonoBehaviour b in Behaviours()) {
				if (!b.started) {
					b.started = true;
					b.Message("Start");
				}
			}
			Physics.Simulate();
			foreach (MonoBehaviour b in Behaviours()) {
				if (b.started) b.Message("Update");
			}
			foreach (var r in routines.ToArray()) {
				if (r.owner == null || !r.routine.MoveNext()) routines.Remove(r);
			}
			foreach (var d in destroys.ToArray()) {
				if (d.due <= Time.time) {
					destroys.Remove(d);
					d.target.Remove();
				}
			}
			Input.previous = new HashSet<KeyCode>(Input.keys);
		}

		/// <summary>
		/// Only each object's own active flag counts here, so a child of an inactive parent still
		/// gets Start and Update; in Unity it gets neither.
		/// </summary>
		static MonoBehaviour[] Behaviours() => objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
	}

	public class Object {
		public string name;
		internal bool destroyed;

		public static Object Instantiate(Object original) {
			// Copies are rebuilt by the prefab's function rather than cloned, so changes made to a
			// loaded prefab do not carry over. Unity's Instantiate copies the object as it is. A
			// material copy here is a new empty material.
			Object copy = original is GameObject prefab ? prefab.build() : new Material();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = (GameObject)Instantiate(original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		public static void Destroy(Object target, float delay = 0) => Engine.destroys.Add((target, Time.time + delay));

		internal virtual void Remove() => destroyed = true;

		// a destroyed object equals null, as in Unity
		public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => base.Equals(other);
		public override int GetHashCode() => base.GetHashCode();
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; }
		internal List<Component> components = new List<Component>();
		internal Func<Object> build;

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			if (!Resources.loading) Engine.objects.Add(this);
		}

		public void SetActive(bool value) => activeSelf = value;

		// as Unity's serializer: public strings start empty, public lists start as empty lists
		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this };
			foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				if (f.FieldType == typeof(string)) {
					f.SetValue(c, "");
				} else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) {
					f.SetValue(c, Activator.CreateInstance(f.FieldType));
				}
			}
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		/// <summary>
		/// Inactive children are searched too, while Unity's GetComponentsInChildren skips them by
		/// default.
		/// </summary>
		public T[] GetComponentsInChildren<T>() => components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

		public void SendMessage(string methodName, object value) {
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) b.Message(methodName, value);
		}

		/// <summary>
		/// Inactive objects are found too, while Unity's GameObject.Find returns only active ones.
		/// </summary>
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);

		internal override void Remove() {
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Remove();
			foreach (Component c in components) c.destroyed = true;
			destroyed = true;
			Engine.objects.Remove(this);
			transform.parentTransform?.children.Remove(transform);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		internal override void Remove() {
			destroyed = true;
			gameObject.components.Remove(this);
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public void StartCoroutine(IEnumerator routine) {
			// Each yielded value waits exactly one frame here, whatever it is, and routines run
			// after every Update. Unity's StartCoroutine also returns a Coroutine and honours
			// waits such as WaitForSeconds.
			if (routine.MoveNext()) Engine.routines.Add((this, routine));
		}

		// messages are found by name, public or not; no receiver is not an error
		internal void Message(string methodName, params object[] args) {
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (m != null && !destroyed) m.Invoke(this, m.GetParameters().Length == 0 ? null : args);
		}
	}

	public class WaitForEndOfFrame { }

	public class Transform : Component {
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		Quaternion localRotation = Quaternion.identity;

		// setting the parent keeps the world position and rotation
		public Transform parent {
			get => parentTransform;
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 position {
			get => parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
			set => localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
		}

		public Quaternion rotation {
			get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
			set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}

		public Vector3 forward {
			get => rotation * Vector3.forward;
			set => rotation = Quaternion.LookRotation(value);
		}
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

		// about the local axes
		public void Rotate(Vector3 eulers) => localRotation *= Quaternion.Euler(eulers);
	}

	public static class Time {
		public static float deltaTime, time;
	}

	public static class Application {
		public static int loadedLevel;
		public static string loadedLevelName;
		public static void LoadLevel(int index) => Engine.pendingLevel = index;
		public static void LoadLevel(string name) => LoadLevel(Engine.scenes.FindIndex(s => s.name == name));
		public static void LoadLevelAsync(string name) => LoadLevel(name);
	}

	// a prefab is registered as the function that builds it; what Load returns stays out of the scene
	public static class Resources {
		public static Dictionary<string, Func<Object>> assets = new Dictionary<string, Func<Object>>();
		internal static bool loading;

		public static Object Load(string path) {
			if (!assets.TryGetValue(path, out Func<Object> build)) return null;
			loading = true;
			Object asset = build();
			loading = false;
			if (asset is GameObject prefab) prefab.build = build;
			return asset;
		}
	}

	// kept for the process
	public static class PlayerPrefs {
		static Dictionary<string, string> values = new Dictionary<string, string>();
		public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out string v) ? v : defaultValue;
		public static void SetString(string key, string value) => values[key] = value;
		public static void DeleteAll() => values.Clear();
	}
}
