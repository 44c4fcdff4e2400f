/*
 * Acts as a level door. At Start it opens when no password key is set, or when player prefs hold a
 * non-empty value under that key. While open it switches randomly among its portal visuals every
 * 0.15 seconds. When the player enters an open door, the target level loads and the unlock key is
 * written to player prefs; the value RESET_DATA first clears all prefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class DoorPortal : MonoBehaviour {
	public string levelToUnlock;
	public string levelToLoad;
	public string passwordRequired;
	public List<GameObject> portals;
	private GameObject currentPortal;
	private bool portalOpened;
	private float portalChangeTime = 0.15f;
	// Use this for initialization
	void Start () {
		if (passwordRequired == string.Empty || PlayerPrefs.GetString(passwordRequired, string.Empty ) != string.Empty) {
			portalOpened = true;
			currentPortal = portals[Random.Range(0, portals.Count)];
		}

	}
	
	// Update is called once per frame
	void Update () {
		if (portalOpened) {
			portalChangeTime -= Time.deltaTime;
			if (portalChangeTime <= 0) {
				currentPortal.SetActive(false);
				GameObject portalToEnable = portals[Random.Range(0, portals.Count)];
				// Rerolls until a different portal is picked, so the visual changes on each cycle.
				while (portalToEnable == currentPortal) {
					portalToEnable = portals[Random.Range(0, portals.Count)];
				}
				portalToEnable.SetActive(true);
				currentPortal = portalToEnable;
				portalChangeTime = 0.15f;
			}
		}
	}

	public void OnTriggerEnter(Collider col) {
		if(col.gameObject.tag == "Player" && portalOpened) {
			if (levelToUnlock == "RESET_DATA") {
				PlayerPrefs.DeleteAll();
			}
			Application.LoadLevel(levelToLoad);
			if (levelToUnlock != string.Empty) {
				PlayerPrefs.SetString(levelToUnlock, "Unlocked!");
			}
		}
	}
}
