/*
 * Unlocks and shows the cursor, and loads the hub scene asynchronously.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {
	public void Start() {
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;
	}

	public void LoadHub() {
		Application.LoadLevelAsync("LevelHub");
	}
}
