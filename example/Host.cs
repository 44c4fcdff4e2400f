// The host's part that the Unity editor and the player would play: the prefabs and scenes, and the keys and mouse read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Host {
	/// <summary>
	/// Turns the short axis words of an input line into the axis names read through Input.GetAxis;
	/// for example MouseX=0.5 sets the "Mouse X" axis to 0.5 for that line's frames.
	/// </summary>
	static Dictionary<string, string> axisNames = new Dictionary<string, string> { ["MouseX"] = "Mouse X", ["MouseY"] = "Mouse Y", ["Scroll"] = "Mouse ScrollWheel" };

	static Host() {
		// Objects on layer 8, where the enemy bullet is put, pass through layers 10 and 11 without
		// touching; the turret and the enemy are on layer 10.
		Physics.IgnoreLayerCollision(8, 10);
		Physics.IgnoreLayerCollision(8, 11);
		// Each prefab is registered as a function that builds it; Resources.Load runs it out of
		// the scene, and Instantiate runs it again for each copy.
		Resources.assets["_Art/CactusWeapon"] = () => {
			GameObject o = new GameObject("CactusWeapon");
			o.AddComponent<Rigidbody>();
			Box(o, Vector3.one * 0.2f);
			o.AddComponent<Projectile>().firing = new AudioClip { name = "CactusThrow" };
			return o;
		};
		Resources.assets["_Art/EnemyBullet"] = () => {
			GameObject o = new GameObject("EnemyBullet") { layer = 8 };
			o.AddComponent<Rigidbody>().useGravity = false;
			Box(o, Vector3.one * 0.2f);
			o.AddComponent<EnemyBullet>().firing = new AudioClip { name = "EnemyFire" };
			return o;
		};
		Resources.assets["_Art/Particles/DirtPuff"] = () => new GameObject("DirtPuff").AddComponent<ParticleSystem>().gameObject;
		Resources.assets["_Art/ConstructionShapes/Cube"] = () => Block("Cube", Vector3.one);
		Resources.assets["_Art/ConstructionShapes/HalfBlock"] = () => Block("HalfBlock", new Vector3(1, 0.5f, 1));
		Resources.assets["_Art/PlayerBuildObject"] = () => {
			// the root has no collider, so a released build hits as a BuildingBlock
			GameObject o = new GameObject("PlayerBuildObject") { tag = "BuildingBlock" };
			o.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
			o.AddComponent<ConstructionObject>();
			Block("Cube", Vector3.one).transform.parent = o.transform;
			return o;
		};
		Resources.assets["_Art/Materials/BuildBlock"] = () => new Material { name = "BuildBlock" };
		Resources.assets["_Art/Materials/CompletedConstruction"] = () => new Material { name = "CompletedConstruction" };

		// The order of the scenes gives their indices: MainMenu 0, LevelHub 1 and Level1 2. A
		// scene's function runs in the first Engine.Step after Application.LoadLevel names it,
		// once the old objects are gone.
		Engine.scenes.Add(("MainMenu", () => Make("Menu", Vector3.zero).AddComponent<MainMenu>()));
		Engine.scenes.Add(("LevelHub", () => {
			Rig();
			GameObject showcase = Make("Showcase", new Vector3(-4, 1, 4));
			showcase.AddComponent<RotatingObjects>().showcaseItem = Make("Item", Vector3.zero, showcase);
			Portal("Portal", new Vector3(0, 1, 6), "Level1", "", "");
			Portal("ResetPortal", new Vector3(6, 1, 0), "MainMenu", "RESET_DATA", "Level1");
		}));
		Engine.scenes.Add(("Level1", () => {
			Rig();
			GameObject supply = Make("Supply", new Vector3(0, 1, 4));
			Box(supply, Vector3.one, true);
			supply.AddComponent<SupplyBlocks>().numberOfBlocksGranted = 3;
			GameObject turretBase = Make("TurretBase", new Vector3(0, 0, 14));
			// Vector3.up is relative to the base here, so the turret stands at (0, 1, 14) in the
			// world.
			GameObject turret = Make("Turret", Vector3.up, turretBase);
			turret.tag = "Enemy";
			turret.layer = 10;
			Box(turret, Vector3.one);
			AITurret ai = turret.AddComponent<AITurret>();
			ai.timeBetweenShots = 4;
			ai.weaponGlow = Make("Glow", Vector3.zero, turret).AddComponent<Light>();
			ai.rootObject = turretBase;
			ai.ourDeath = new AudioClip { name = "TurretDeath" };
			GameObject enemy = Make("Enemy", new Vector3(-20, 1, 35));
			enemy.tag = "Enemy";
			enemy.layer = 10;
			enemy.AddComponent<Rigidbody>().useGravity = false;
			Box(enemy, Vector3.one);
			enemy.AddComponent<EnemyAi>().movementRate = 1;
			GameObject deathZone = Make("DeathZone", new Vector3(0, 1, -6));
			Box(deathZone, new Vector3(4, 2, 2), true);
			deathZone.AddComponent<InstantDeathTouch>();
			Portal("ExitPortal", new Vector3(-6, 1, 0), "LevelHub", "Level1", "");
		}));
	}

	/// <summary>
	/// The parent is set first, while the new object still sits at the origin, so localPosition
	/// then counts from the parent; with no parent it is the world position.
	/// </summary>
	static GameObject Make(string name, Vector3 localPosition, GameObject parent = null) {
		GameObject o = new GameObject(name);
		o.transform.parent = parent?.transform;
		o.transform.localPosition = localPosition;
		return o;
	}

	static void Box(GameObject o, Vector3 size, bool isTrigger = false) {
		BoxCollider box = o.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = isTrigger;
	}

	/// <summary>
	/// Blocks have a trigger collider, a renderer and no rigidbody, and stay root objects until a
	/// caller parents them, as the build object does.
	/// </summary>
	static GameObject Block(string name, Vector3 size) {
		GameObject o = new GameObject(name) { tag = "BuildingBlock" };
		Box(o, size, true);
		o.AddComponent<Renderer>();
		return o;
	}

	static void Portal(string name, Vector3 position, string levelToLoad, string levelToUnlock, string passwordRequired) {
		GameObject o = Make(name, position);
		Box(o, new Vector3(2, 2, 1), true);
		DoorPortal portal = o.AddComponent<DoorPortal>();
		portal.levelToLoad = levelToLoad;
		portal.levelToUnlock = levelToUnlock;
		portal.passwordRequired = passwordRequired;
		portal.portals.Add(Make("Swirl1", Vector3.zero, o));
		portal.portals.Add(Make("Swirl2", Vector3.zero, o));
	}

	// the player rig of every level, on its ground
	static void Rig() {
		// The ground is 1 high and centred at y = -0.5, so its top is at y = 0; the player's
		// 2-high box, centred at y = 1, rests on it.
		Box(Make("Ground", new Vector3(0, -0.5f, 0)), new Vector3(200, 1, 200));
		GameObject p = Make("Player", Vector3.up);
		p.tag = "Player";
		p.layer = 9;
		Rigidbody body = p.AddComponent<Rigidbody>();
		body.mass = 50;
		body.drag = 4;
		Box(p, new Vector3(1, 2, 1));
		Player player = p.AddComponent<Player>();
		player.health = 10;
		player.movementSpeed = 8;
		player.jumpPower = 6;
		player.acceleration = 2000;
		player.throwingPower = 20;
		p.AddComponent<Movement>();
		p.AddComponent<PlayerConstruction>().blockDisplayText = Make("BlocksText", Vector3.zero).AddComponent<Text>();
		player.ourArt = Make("Art", Vector3.zero, p);
		player.ourAnimator = player.ourArt.AddComponent<Animator>();
		player.handTransform = Make("Hand", new Vector3(0.4f, 0.5f, 0.8f), p).transform;
		GameObject look = Make("Camera", Vector3.zero, p);
		look.tag = "MainCamera";
		look.AddComponent<Camera>();
		look.AddComponent<PlayerLook>().character = p;
	}

	// starts the game afresh in a scene, built and started
	public static void Load(string scene) {
		// Saved values are cleared first. LoadLevel only queues the scene, and the one frame run
		// by Play builds it and calls Start on its behaviours.
		PlayerPrefs.DeleteAll();
		Application.LoadLevel(scene);
		Play("1");
	}

	// one input line: FRAMES WORD...
	public static string Play(string line) {
		// For example, "30 W Space MouseX=0.5" holds W and Space and sets the Mouse X axis for 30
		// frames of 1/60 s.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || !int.TryParse(words[0], out int frames)) return "unknown line: " + line;
		// Held keys are cleared for each line, so a key lasts only for the frames of the line that
		// names it. A key named on two lines in a row is down only in the first frame of the first
		// line.
		Input.keys.Clear();
		Input.axes.Clear();
		bool click = false;
		foreach (string word in words.Skip(1)) {
			string[] axis = word.Split('=');
			if (word == "click") {
				click = true;
			} else if (axis.Length == 2 && axisNames.ContainsKey(axis[0]) && float.TryParse(axis[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) {
				Input.axes[axisNames[axis[0]]] = value;
			} else if (Enum.IsDefined(typeof(KeyCode), word)) {
				Input.keys.Add(Enum.Parse<KeyCode>(word));
			} else {
				// An unknown word ends the line before any frame runs.
				return "unknown word: " + word;
			}
		}
		// the main menu's Play button
		if (click) GameObject.Find("Menu")?.GetComponent<MainMenu>().LoadHub();
		// Time always advances in fixed steps of 1/60 s, so 60 frames add one second to Time.time.
		for (int i = 0; i < frames; i++) Engine.Step(1 / 60f);
		return Status();
	}

	static string Status() {
		string status = Time.time.ToString("F2", CultureInfo.InvariantCulture) + "s " + Application.loadedLevelName;
		Player p = Player.Instance;
		if (p != null) {
			status += " " + p.transform.position + " health " + p.health + " " + p.GetComponent<PlayerConstruction>().blockDisplayText.text + " building " + p.isInConstructionMode + " dead " + p.isDead;
			foreach (var v in p.ourAnimator.values) status += " " + v.Key + "=" + (v.Value is float f ? f.ToString("F2", CultureInfo.InvariantCulture) : v.Value);
		}
		// Root objects are grouped by name, so three thrown weapons read as CactusWeapon(Clone)
		// x3.
		var roots = Engine.objects.Where(o => o.transform.parent == null).GroupBy(o => o.name);
		return status + " cursor " + Cursor.lockState + " | " + string.Join(", ", roots.Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key));
	}

	static void Main(string[] args) {
		// With no argument the game starts at the main menu. Each line of standard input then runs
		// and prints one status, until input ends.
		Load(args.Length > 0 ? args[0] : "MainMenu");
		Console.WriteLine(Status());
		for (string line; (line = Console.ReadLine()) != null;) Console.WriteLine(Play(line));
	}
}
