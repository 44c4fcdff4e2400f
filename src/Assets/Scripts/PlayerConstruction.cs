/*
 * Runs block-building mode. It shows the remaining block count and spawns a construction object
 * two units ahead, which costs a block. The player aims at BuildingBlock faces to move a preview
 * shape, left-clicks to commit it, and presses Delete to remove the aimed block. The scroll wheel
 * nudges the whole object, and right click hands it to physics through
 * ConstructionObject.SimulateObject. Scrolling and shape switching take priority over aiming
 * within a frame.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
public class PlayerConstruction : MonoBehaviour {
	private const string NUMBER_BLOCKS_AVAILABLE = "Blocks left: ";
	public int numberOfBlocksAvailable;
	public Text blockDisplayText;
	private List <GameObject> constructionShapeResource;
	private GameObject currentConstructionShape;
	public ConstructionObject objectToBuild;
	/// <summary>
	/// One-based index into constructionShapeResource: 1 is the cube and 2 the half block.
	/// </summary>
	private int requestingBlockNumber = 1;
	private Collider ourShapeCollider;
	// Use this for initialization
	void Start () {
		constructionShapeResource = new List<GameObject>();
		constructionShapeResource.Add(Resources.Load("_Art/ConstructionShapes/Cube") as GameObject);
		constructionShapeResource.Add(Resources.Load("_Art/ConstructionShapes/HalfBlock") as GameObject);
	}
	
	// Update is called once per frame
	void Update () {
		blockDisplayText.text = NUMBER_BLOCKS_AVAILABLE + numberOfBlocksAvailable;
		if (Player.Instance.isInConstructionMode) {
			if (objectToBuild == null) {
				SpawnNewConstructionObject();
			} else if (Input.GetAxis("Mouse ScrollWheel") != 0)
			{
				Vector3 pos = objectToBuild.transform.position;
				// Shift scrolls along the dominant horizontal facing axis, Control along the other
				// axis, and plain scrolling moves the object vertically, each by the scroll value
				// times 5.
				Vector3 playerAxis = SnapViewToAxis(transform.forward);
				if (Input.GetKey(KeyCode.LeftShift))
				{
					if (Mathf.Abs(playerAxis.x) >= Mathf.Abs(playerAxis.z))
					{
						pos.x += Input.GetAxis("Mouse ScrollWheel") * 5.0f;
					} else
					{
						pos.z += Input.GetAxis("Mouse ScrollWheel") * 5.0f;
					}
				} else if (Input.GetKey(KeyCode.LeftControl)) {
					if (Mathf.Abs(playerAxis.x) >= Mathf.Abs(playerAxis.z))
					{
						pos.z += Input.GetAxis("Mouse ScrollWheel") * 5.0f;
					} else
					{
						pos.x += Input.GetAxis("Mouse ScrollWheel") * 5.0f;
					}
				}else {
					pos.y += Input.GetAxis("Mouse ScrollWheel") * 5.0f;
				}
				objectToBuild.transform.position = pos;
			} else if (Input.GetKeyDown(KeyCode.Alpha1) && requestingBlockNumber != 1) {
				requestingBlockNumber = 1;
				// Discards the preview so the next aimed frame instantiates the newly chosen
				// shape.
				Destroy(currentConstructionShape);
				currentConstructionShape = null;
			} else if (Input.GetKeyDown(KeyCode.Alpha2) && requestingBlockNumber != 2) {
				requestingBlockNumber = 2;
				Destroy(currentConstructionShape);
				currentConstructionShape = null;
			}else {
				RaycastHit hit;
				if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, 100f) && hit.collider.gameObject.tag == "BuildingBlock" && hit.collider.gameObject != currentConstructionShape) {
					// Delete works even with no blocks left, so blocks can still be reclaimed.
					if (numberOfBlocksAvailable > 0 || Input.GetKeyDown(KeyCode.Delete)) {
						if (currentConstructionShape == null ){
							currentConstructionShape = Instantiate(constructionShapeResource[requestingBlockNumber - 1]) as GameObject;
							currentConstructionShape.transform.parent = objectToBuild.transform;
							ourShapeCollider = currentConstructionShape.GetComponent<Collider>();
							ourShapeCollider.enabled = false;
						}
						// Rounds the direction from the hit block's centre to the hit point into a
						// face offset. E.g. a relative hit at (0.5, 0.1, 0) normalizes to (0.98,
						// 0.2, 0), which rounds to (1, 0, 0), the neighbouring cell on that side.
						Vector3 intersectingAxis = Vector3.Normalize(hit.point - hit.collider.transform.position);
						intersectingAxis.x = Mathf.RoundToInt(intersectingAxis.x );
						intersectingAxis.y = Mathf.RoundToInt(intersectingAxis.y );
						intersectingAxis.z = Mathf.RoundToInt(intersectingAxis.z );
						// Occupancy is checked with the hit block's local position, while the
						// preview is placed using its world position plus the same offset.
						if (currentConstructionShape != null && objectToBuild.IsInValidLocation(intersectingAxis +  hit.collider.transform.localPosition)) {
							currentConstructionShape.transform.position = intersectingAxis + hit.collider.transform.position;
						}
						if (Input.GetKeyDown(KeyCode.Delete)) {
							objectToBuild.RemoveLocationFromList(hit.collider.transform.localPosition);
							Destroy(hit.collider.gameObject);
							Destroy(currentConstructionShape);
							numberOfBlocksAvailable++;
							// Removing the last registered position destroys the
							// ConstructionObject component and leaves construction mode.
							if (objectToBuild.currentComponentLocations.Count == 0) {
								Destroy(objectToBuild);
								Player.Instance.isInConstructionMode = false;
							}
						} else if (Input.GetMouseButtonDown(0) && currentConstructionShape != null && hit.collider.gameObject.tag == "BuildingBlock") {
								ourShapeCollider.enabled = true;
								currentConstructionShape.GetComponent<Renderer>().material = Instantiate(Resources.Load("_Art/Materials/BuildBlock")) as Material;
							// Records the committed shape's local position so later previews
							// cannot overlap it.
							objectToBuild.AddLocationToList(currentConstructionShape.transform.localPosition);
								currentConstructionShape = null;
								numberOfBlocksAvailable--;
						}
					}
				}
				if (Input.GetMouseButtonDown(1)) {
					if (currentConstructionShape != null) {
						Destroy(currentConstructionShape);
					}
					objectToBuild.SimulateObject();
					objectToBuild = null;
					Player.Instance.isInConstructionMode = false;
				}
			}
		}
	}

	private Vector3 SnapViewToAxis(Vector3 value, float angleToSnap = 90) {
		// Picks the axis with the larger horizontal component, with ties going to x; e.g. (0.6, 0,
		// 0.8) gives Vector3.forward.
		if (Mathf.Abs(value.x) >= Mathf.Abs(value.z))
		{
			return Vector3.right;
		} else
		{
			return Vector3.forward;
		}
	}

	private void SpawnNewConstructionObject() {
		// With no blocks, nothing spawns, and Update retries every frame while construction mode
		// stays on.
		if (numberOfBlocksAvailable <= 0) { return;}
		Vector3 relativePosition = transform.position;
		numberOfBlocksAvailable--;
		relativePosition += transform.forward * 2;
		objectToBuild = (Instantiate(Resources.Load("_Art/PlayerBuildObject")) as GameObject).GetComponent<ConstructionObject>();
		objectToBuild.transform.position = relativePosition;
	}
}
