/*
 * Turns the assigned character about its vertical axis with horizontal mouse input, and pitches
 * this object with vertical input. It keeps the cursor locked and hidden, and E locks it again. It
 * registers itself as Instance in Start, which EnemyAi polls for.
 */
using UnityEngine;

public class PlayerLook : MonoBehaviour {
	
	public float lookSpeed;
	public GameObject character;
	public static PlayerLook Instance {get; private set;}
	private float pitch;
	// Use this for initialization
	void Start () {
		Instance = this;
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.E)) {
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}
		float mouseX = Input.GetAxis("Mouse X");
		float mouseY = Input.GetAxis("Mouse Y");
		if (mouseX != 0 ) {
			character.transform.Rotate(new Vector3(0, mouseX, 0));
		}
		if (mouseY != 0) {
			mouseY = Mathf.Clamp(mouseY, pitch - 90, pitch + 90);
			pitch -= mouseY;
			transform.Rotate(new Vector3(-mouseY, 0, 0));
		}
	}

	public void FixedUpdate() {

	}
}
