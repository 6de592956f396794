using UnityEngine;
using UnityEngine.SceneManagement;
/** Stores the starting level number and group id.
 * */
public class LoadStreamedLevel : MonoBehaviour
{
	void Start() {
	// Overwrites any saved level and group with 1 each time this scene starts.
	PlayerPrefs.SetInt("LevelNO", 1);
	PlayerPrefs.SetInt("GroupID", 1);
	}
}
