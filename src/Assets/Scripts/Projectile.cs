/*
 * Player-thrown projectile that plays a sound on spawn, faces along its velocity each frame, and
 * disappears after five seconds or on its first collision. Hitting an Enemy-tagged object sends it
 * TakeDamage(3); hitting anything else spawns a dirt puff that is removed after one second.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {

	private Rigidbody ourRigidbody;
	private GameObject groundCollision;
	public AudioClip firing;
	private float lifeSpan = 5f;
	// Use this for initialization
	void Start () {
		AudioSource.PlayClipAtPoint(firing, transform.position);
		groundCollision = Resources.Load("_Art/Particles/DirtPuff") as GameObject;
		ourRigidbody = GetComponent<Rigidbody>();
	}
	
	// Update is called once per frame
	void Update () {
		if (lifeSpan > 0) {
			lifeSpan -= Time.deltaTime;
		} else {
			Destroy(gameObject);
		}
		transform.LookAt(transform.position + ourRigidbody.velocity.normalized);
	}

	public void OnCollisionEnter(Collision col) {
		if (col.gameObject.tag == "Enemy") {
			col.gameObject.SendMessage("TakeDamage", 3);
		} else {
			Destroy(Instantiate(groundCollision, transform.position, Quaternion.identity), 1);
		}
		Destroy(gameObject);
	}
}
