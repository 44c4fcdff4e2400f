/*
 * Plays a firing sound on spawn and deletes itself after three seconds or on its first collision.
 * If it hits the player, it deals one damage at the contact point.
 */
using UnityEngine;

public class EnemyBullet : MonoBehaviour {

	public AudioClip firing;
	private float lifeSpan = 3f;
	// Use this for initialization
	void Start () {
		AudioSource.PlayClipAtPoint(firing, transform.position);
	}
	
	// Update is called once per frame
	void Update () {
		if (lifeSpan > 0) {
			lifeSpan -= Time.deltaTime;
		} else {
			Destroy(gameObject);
		}
	}

	public void OnCollisionEnter(Collision col) {
		if (col.gameObject.tag == "Player") {
			Player.Instance.TakeDamage(1, col.contacts[0].point);
		}
		Destroy(gameObject);
	}
}
