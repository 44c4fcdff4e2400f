/*
 * Trigger volume that deals damage equal to the player's whole current health.
 */
using UnityEngine;

public class InstantDeathTouch : MonoBehaviour {

	public void OnTriggerEnter(Collider col) {
		if (col.gameObject.tag == "Player") {
			Player.Instance.TakeDamage(Player.Instance.health);
		}
	}
}
