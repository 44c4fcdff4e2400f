/*
 * Holds the player's tuning values, health and animator parameter names, and exposes itself as a
 * static Instance set in Start. Each frame it eases the art model toward a hidden orientation
 * object, enters construction mode on Tab while blocks remain, and reloads the scene on R. Outside
 * construction mode, a left click throws a weapon prefab along the camera view.
 */
using UnityEngine;

public class Player : MonoBehaviour {
	public const string MOVEMENTSPEED = "MovementSpeed";
	public const string AIRBORNE = "Airborne";
	public const string JUMP = "Jump";
	public const string SCREECHINGSTOP = "Decelerating";
	public const string SHOOT = "Shoot";
	public const string STUNNED = "Stunned";
	public Animator ourAnimator;
	public static Player Instance {get; private set;}
	public int health;
	public float movementSpeed;
	public float jumpPower;
	public float acceleration;
	public float throwingPower;
	public bool isDead;
	public bool isInConstructionMode;
	public Transform handTransform;
	private GameObject weapon;
	public GameObject ourArt;
	/// <summary>
	/// Zero means no target has been set yet, so RotateArt skips turning until one exists.
	/// </summary>
	private Vector3 artLookTarget = Vector3.zero;
	private GameObject invisibleOrientation;
	// Use this for initialization
	void Start () {
		Instance = this;
		weapon = Resources.Load("_Art/CactusWeapon") as GameObject;
		invisibleOrientation = new GameObject("InvisibleOrientation");
		invisibleOrientation.transform.parent = transform;
		invisibleOrientation.transform.position = ourArt.transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		RotateArt();
		if (Input.GetKeyDown(KeyCode.Tab) && GetComponent<PlayerConstruction>().numberOfBlocksAvailable > 0)
		{
			isInConstructionMode = true;
		}
		if (Input.GetKeyDown(KeyCode.R)) {
			Application.LoadLevel(Application.loadedLevelName);
		}
		if (Input.GetMouseButtonDown(0) && !isInConstructionMode) {
			GameObject shot = Object.Instantiate(weapon) as GameObject;
			shot.transform.position = handTransform.position;
			shot.transform.forward = Camera.main.transform.forward;
			shot.GetComponent<Rigidbody>().velocity = shot.transform.forward * throwingPower;
			Instance.ourAnimator.SetTrigger(SHOOT);
		}
	}

	public void RotateArt(Vector3 lookTarget) {
		artLookTarget = lookTarget;
		invisibleOrientation.transform.LookAt(artLookTarget);
	}

	public void RotateArt() {
		if (artLookTarget != Vector3.zero) {
			// Lerping by 5 * deltaTime each frame gives an easing that closes about 8% of the gap
			// per frame at 60 fps.
			ourArt.transform.rotation = Quaternion.Lerp(ourArt.transform.rotation, invisibleOrientation.transform.rotation, Time.deltaTime * 5);
		}
	}

	public void TakeDamage(int amount, Vector3 location = default(Vector3)) {
		// A zero location skips knockback, so sources without a contact point only reduce health.
		// Otherwise the player faces the hit, is pushed away from it and upward, and movement is
		// stunned.
		if (location != Vector3.zero) {
			location -= transform.position;
			location.y = 0;
			RotateArt(ourArt.transform.position + location);
			ourArt.transform.LookAt(ourArt.transform.position + location);
			GetComponent<Rigidbody>().AddForce(-location.normalized * 10000);
			GetComponent<Rigidbody>().AddForce(new Vector3(0, 5000, 0));
			GetComponent<Movement>().DisableMovement();
		}
		health -= amount;
		if (health <= 0) {
			isDead = true;
			Application.LoadLevel(Application.loadedLevel);
		}
	}
}
