// Stand-in for the Unity engine: input, cursor, camera, rendering, light, sound, animation, particles and UI text.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum KeyCode { W, A, S, D, Space, Tab, R, E, LeftShift, LeftControl, Alpha1, Alpha2, Delete, Mouse0, Mouse1 }

	// the host sets the held keys and the axes before each frame; a key is down in the first frame it is held
	public static class Input {
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static HashSet<KeyCode> previous = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) => keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !previous.Contains(key);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
	}

	public enum CursorLockMode { None, Locked }

	public static class Cursor {
		public static CursorLockMode lockState;
		public static bool visible = true;
	}

	public class Camera : Component {
		public static Camera main => Engine.objects.FirstOrDefault(o => o.tag == "MainCamera")?.GetComponent<Camera>();
	}

	public class Material : Object { }

	public class Renderer : Component {
		public Material material;
	}

	public class Light : Component {
		public float intensity;
	}

	public class AudioClip : Object { }

	// the sound device prints what it plays
	public static class AudioSource {
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Console.WriteLine("sound " + clip.name + " at " + position);
	}

	// keeps its values where the host can read them
	public class Animator : Component {
		public Dictionary<string, object> values = new Dictionary<string, object>();
		public void SetBool(string name, bool value) => values[name] = value;
		public void SetTrigger(string name) => values[name] = true;
		public void SetFloat(string name, float value) => values[name] = value;
	}

	public enum ParticleSystemSimulationSpace { Local, World }

	public class ParticleSystem : Component {
		public bool playOnAwake, loop;
		public ParticleSystemSimulationSpace simulationSpace;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text;
	}
}
