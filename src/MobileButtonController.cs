using UnityEngine;

public class MobileButtonController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
		// A value of -1 keeps the screen from dimming while the game runs.
		Screen.sleepTimeout = -1;
	}
	
	// Update is called once per frame
	void Update () {
	
		if (Input.touches.Length > 0) {
			
			RaycastHit hit;
			
			// The ray is cast along +Z from the touch's world point, so buttons must lie in front
			// of the camera on that axis.
			if (Physics.Raycast( Camera.main.ScreenToWorldPoint( Input.GetTouch(0).position ), new Vector3(0,0,1), out hit, Mathf.Infinity) ) {
				
				if( hit.collider.GetComponent<MenuButtons>() ) {
				
					hit.collider.SendMessage("Activate");
				}
			}
		}
	}
}
