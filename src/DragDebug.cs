using UnityEngine;

public class DragDebug : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Debug.Log(Camera.main.ScreenPointToRay(Input.mousePosition));
		Ray newRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		// The ray is drawn one unit long and lingers for one second, so fast pointer moves leave a
		// trail.
		Debug.DrawRay(newRay.origin, newRay.direction, Color.red, 1.0f);
	}
}
