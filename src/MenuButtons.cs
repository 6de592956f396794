using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A level's 3D button; MobileButtonController sends Activate to the one tapped. The button
/// named Restart restarts the level by loading the active scene again.
/// </summary>
public class MenuButtons : MonoBehaviour {

	void Activate () {

		if (name == "Restart") {
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
		}
	}
}
