/*
 * Keeps an enemy turret aimed at the player, fires a bullet prefab loaded from Resources on a
 * fixed interval, and brightens its light as the next shot nears. Contact with a BuildingBlock
 * deals damage equal to its remaining health, so one block hit destroys it.
 */
using UnityEngine;

public class AITurret : MonoBehaviour {

	private int ourHealth = 10;
	public float timeBetweenShots;
	private float timeRemainingForNextShot;
	public Light weaponGlow;
	private GameObject ourBullet;
	public GameObject rootObject;
	public AudioClip ourDeath;
	// Use this for initialization
	void Start () {
		ourBullet = Resources.Load("_Art/EnemyBullet") as GameObject;
		timeRemainingForNextShot = timeBetweenShots;
		weaponGlow.intensity = 0;
	}

	// Update is called once per frame
	void Update () {
		transform.LookAt(Player.Instance.transform);
		if (timeRemainingForNextShot > 0) {
			timeRemainingForNextShot -= Time.deltaTime;
		} else {
			Fire();
		}
		// The glow ramps from 0 just after a shot to 1.5 when the countdown ends; e.g. interval 2
		// with 0.5 left gives (2 - 0.5) / 2 * 1.5 = 1.125.
		weaponGlow.intensity = (timeBetweenShots - timeRemainingForNextShot)/ timeBetweenShots *  1.5f;
	}

	void Fire() {
		timeRemainingForNextShot = timeBetweenShots;
		GameObject shot = Instantiate(ourBullet, transform.position, Quaternion.identity) as GameObject;
		shot.GetComponent<Rigidbody>().velocity = (transform.forward) * 20;
	}

	public void OnCollisionEnter(Collision col) {
		if (col.gameObject.tag == "BuildingBlock") {
			TakeDamage(ourHealth);
		}
	}

	public void TakeDamage(int amount) {
		ourHealth -= amount;
		if (ourHealth <= 0) {
			AudioSource.PlayClipAtPoint(ourDeath, transform.position);
			// Destroys the assigned root rather than this object, so the whole turret assembly is
			// removed.
			Destroy(rootObject);
		}
	}
}
