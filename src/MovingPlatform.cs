/*
 * Lets a touch drag a movable platform along world X within minMaxDragX. It runs in FixedUpdate. A
 * touch held on the platform grabs it, and each step moves it halfway toward the finger's world X
 * and then clamps it. Lifting the finger releases it.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour {

	public bool isMovable;
	public Vector2 minMaxDragX;
	private bool touched;

	// Update is called once per frame
	void FixedUpdate () {
	
		if (Input.touches.Length > 0 && isMovable) {
		
			RaycastHit hit;
		
			if (Physics.Raycast( Camera.main.ScreenPointToRay( Input.GetTouch(0).position ), out hit) ){
		
				if(hit.collider == GetComponent<Collider>()) {
		
					if (Input.GetTouch (0).phase == TouchPhase.Moved || Input.GetTouch (0).phase == TouchPhase.Stationary) {
					
						if(!touched){

							touched = true;
						}
					}
				}
			}
			
			if (Input.GetTouch (0).phase == TouchPhase.Moved || Input.GetTouch (0).phase == TouchPhase.Stationary) {
			
				if(touched){
				
					Vector3 touchPos = Vector3.zero;

					if(Camera.main.orthographic){

						touchPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);

					} else {

						// A perspective camera needs a depth, so the point is taken 20 units in
						// front of the camera.
						touchPos = Camera.main.ScreenToWorldPoint( new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 20));
					}

				 	// Example: at x 0 with the finger at 4, successive steps give 2, 3, 3.5,
				 	// closing half the gap each time.
				 	transform.position = Vector3.Lerp(transform.position, new Vector3(touchPos.x, transform.position.y, transform.position.z), 0.5f);

					transform.position = new Vector3(Mathf.Clamp(transform.position.x, minMaxDragX.x, minMaxDragX.y), transform.position.y, transform.position.z);
				}
			}
			
			if (Input.GetTouch (0).phase == TouchPhase.Ended && touched) {
				
				touched = false;
			}
		}
	}
}
