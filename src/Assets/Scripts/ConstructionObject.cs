/*
 * Tracks the local positions occupied by the blocks of one player-built structure, then turns its
 * children into ordinary physical objects. Start registers the origin as occupied, and
 * PlayerConstruction adds and removes positions as blocks are placed or deleted. SimulateObject
 * frees the rigidbody, and it untags, recolours and solidifies every child collider.
 */
using UnityEngine;
using System.Collections.Generic;
public class ConstructionObject : MonoBehaviour {
	public List<Vector3> currentComponentLocations;
	
	// Use this for initialization
	void Start () {
		currentComponentLocations.Add(Vector3.zero);
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SimulateObject() {
		gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
		Collider[] blocks = gameObject.GetComponentsInChildren<Collider>();
		foreach (Collider block in blocks) {
			// Untagging stops the construction raycast from treating these blocks as attach points
			// again.
			block.gameObject.tag = "Untagged";
			block.gameObject.GetComponent<Renderer>().material = Instantiate(Resources.Load("_Art/Materials/CompletedConstruction")) as Material;
			block.isTrigger = false;
		}
	}

	public void AddLocationToList(Vector3 location) {
		currentComponentLocations.Add(location);
	}

	public void RemoveLocationFromList(Vector3 location) {
		currentComponentLocations.Remove(location);
	}

	public bool IsInValidLocation(Vector3 location) {
		if (currentComponentLocations.Contains(location)) {
			return false;
		}
		return true;
	}
}
