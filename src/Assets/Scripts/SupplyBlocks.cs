/*
 * Pickup that adds its block count to the player's construction supply and then destroys itself.
 */
using UnityEngine;

public class SupplyBlocks : MonoBehaviour {
	public int numberOfBlocksGranted;
	public void OnTriggerEnter(Collider col) {
		if (col.gameObject.tag == "Player") {
			col.gameObject.GetComponent<PlayerConstruction>().numberOfBlocksAvailable += numberOfBlocksGranted;
			Destroy(gameObject);
		}
	}
}
