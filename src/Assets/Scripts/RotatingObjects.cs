/*
 * Spins the showcase item at 25 degrees per second about the vertical axis, in a direction picked
 * at random in Start.
 */
using UnityEngine;

public class RotatingObjects : MonoBehaviour {
	public GameObject showcaseItem;
	private float modifier;
	private void Start() {
		int i = Random.Range(0,2);
		if (i == 1) {
			modifier = 1;
		}
		else {
			modifier = -1;
		}
	}
	// Update is called once per frame
	void Update () {
		showcaseItem.transform.Rotate(new Vector3(0, 25f * Time.deltaTime * modifier,0));
	}
}
