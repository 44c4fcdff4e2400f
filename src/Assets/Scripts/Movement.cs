/*
 * Turns WASD and jump input into rigidbody forces, sets the player's animator flags, and plays a
 * dirt particle while moving fast. While timeDisabled is positive, input is ignored, the object
 * sits on layer 11 and the timer counts down; otherwise it is on layer 9. DisableMovement sets
 * that timer, and speed, acceleration and jump power come from the Player singleton.
 */
using UnityEngine;

public class Movement : MonoBehaviour {
	private Rigidbody ourRigidbody;
	private float timeDisabled;
	private ParticleSystem puffParticle;
	// Use this for initialization
	void Start () {
		// The particle is parented to the player and placed one unit below its origin, but it
		// simulates in world space so the puffs stay behind as the player moves.
		puffParticle = (Instantiate(Resources.Load("_Art/Particles/DirtPuff")) as GameObject).GetComponent<ParticleSystem>();
		puffParticle.transform.parent = transform;
		puffParticle.playOnAwake = false;
		puffParticle.loop = true;
		puffParticle.simulationSpace = ParticleSystemSimulationSpace.World;
		Vector3 particlePosition = transform.position;
		particlePosition.y--;
		puffParticle.transform.position = particlePosition;
		ourRigidbody = gameObject.GetComponent<Rigidbody>();
	}

	// Update is called once per frame
	void Update () {
		if (!Player.Instance.isDead && timeDisabled <= 0) {
			Player.Instance.ourAnimator.SetBool(Player.STUNNED, false);
			if (gameObject.layer != 9) {
				gameObject.layer = 9;
			}
			bool grounded = IsGrounded();
			if (Input.GetKeyDown(KeyCode.Space) && grounded) {
				// Only the vertical velocity is replaced, so horizontal momentum carries through
				// the jump.
				ourRigidbody.velocity = new Vector3(ourRigidbody.velocity.x, Player.Instance.jumpPower, ourRigidbody.velocity.z);
				Player.Instance.ourAnimator.SetTrigger(Player.JUMP);
				Player.Instance.ourAnimator.SetBool(Player.AIRBORNE, true);
			} else if (grounded) {
				Player.Instance.ourAnimator.SetBool(Player.AIRBORNE, false);
			} else {
				Player.Instance.ourAnimator.SetBool(Player.AIRBORNE, true);
				if (puffParticle.isPlaying) {
					puffParticle.Stop();
				}
			}

			float forwardMovement = 0;
			float rightMovement = 0;
			float movementAccel = Player.Instance.acceleration;
			if (Input.GetKey(KeyCode.W)) {
				forwardMovement += movementAccel;
			}
			if (Input.GetKey(KeyCode.S)) {
				forwardMovement -= movementAccel;
			}
			if (Input.GetKey(KeyCode.A)) {
				rightMovement -= movementAccel;
			}
			if (Input.GetKey(KeyCode.D)) {
				rightMovement += movementAccel;
			}
			if (forwardMovement == 0 && rightMovement == 0) {
				Player.Instance.ourAnimator.SetBool(Player.SCREECHINGSTOP, true);
			} else {
				Player.Instance.ourAnimator.SetBool(Player.SCREECHINGSTOP, false);
			}


			Vector3 forceVec = Vector3.zero;
			forceVec += transform.forward * forwardMovement;
			forceVec += transform.right * rightMovement;
			Vector3 currentSpeed = ourRigidbody.velocity;
			currentSpeed.y = 0;
			if (forceVec.magnitude > 0 && timeDisabled <= 0) {
				Player.Instance.RotateArt(forceVec.normalized + Player.Instance.ourArt.transform.position);
				float max = Player.Instance.movementSpeed;
				// Above the speed cap, horizontal velocity is rescaled to exactly the cap and the
				// vertical part is kept. Below it, force is scaled by deltaTime * 60; e.g. a 1/60
				// s frame applies forceVec unchanged.
				if (currentSpeed.magnitude > max) {
					float yTmp = ourRigidbody.velocity.y;
					ourRigidbody.velocity = currentSpeed.normalized * max;
					ourRigidbody.velocity = new Vector3(ourRigidbody.velocity.x, yTmp, ourRigidbody.velocity.z);
				} else {
					ourRigidbody.AddForce(forceVec * Time.deltaTime * 60f);
				}
			}

			// The 3 unit/s threshold uses horizontal speed only, so falling alone never starts the
			// puff.
			if (currentSpeed.magnitude > 3f && !puffParticle.isPlaying) {
				puffParticle.Play();
			} else if (currentSpeed.magnitude < 3.0f) {
				puffParticle.Stop();
			}

			Player.Instance.ourAnimator.SetFloat(Player.MOVEMENTSPEED, currentSpeed.magnitude);
		} else {
			if (puffParticle.isPlaying) {
				puffParticle.Stop();
			}
			if (gameObject.layer != 11) {
				gameObject.layer = 11;
			}
			timeDisabled -= Time.deltaTime;
		}
	}

	private bool IsGrounded() {
		// Casts 1.1 units down from the origin and skips the player's own collider; any other hit
		// counts as ground.
		RaycastHit[] result = Physics.RaycastAll(transform.position, -transform.up, 1.1f);
		if (result.Length != 0) {
			foreach (RaycastHit hit in result) {
				if (hit.collider.gameObject != gameObject) {
					return true;
				}
			}
		}
		return false;
	}

	public void DisableMovement() {
		Player.Instance.ourAnimator.SetBool(Player.STUNNED, true);
		timeDisabled = 1.5f;
	}
}
