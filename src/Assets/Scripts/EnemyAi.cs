/*
 * Drives a chasing enemy: it finds the player character through the PlayerLook singleton, faces
 * it, moves straight at it at movementRate, and fires an enemy bullet every second.
 */
using UnityEngine;
using System.Collections;

public class EnemyAi : MonoBehaviour {

	private const float FIRING_TIME = 1;
	private GameObject character;
	private GameObject bullet;
	private float firingTimer;
	public float movementRate;
	private Rigidbody ourRigidbody;
	
	// Use this for initialization
	void Start () {
		bullet = Resources.Load("_Art/EnemyBullet") as GameObject;
		StartCoroutine(DelayedStart());
		ourRigidbody = gameObject.GetComponent<Rigidbody>();
		firingTimer = FIRING_TIME;
	}

	/// <summary>
	/// Polls once per frame until PlayerLook has set its Instance, which may happen after this
	/// Start runs. Until then Update skips steering, but the firing timer still runs.
	/// </summary>
	private IEnumerator DelayedStart() {
		while (character == null) {
			if (PlayerLook.Instance != null) {
				character = PlayerLook.Instance.character;
			}
			yield return new WaitForEndOfFrame();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (character != null) {
			transform.LookAt(character.transform);
			ourRigidbody.velocity = transform.forward.normalized * movementRate;
		}
		if (firingTimer > 0) {
			firingTimer -= Time.deltaTime;
		} else {
			Fire();
			firingTimer = FIRING_TIME;
		}
	}

	private void Fire() {
		GameObject shot = Object.Instantiate(bullet) as GameObject;
		shot.transform.position = transform.position;
		shot.GetComponent<Rigidbody>().velocity = transform.forward * 10;
	}
}
