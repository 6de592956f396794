/*
 * A pull rope that drives a flipper paddle. A touch held on the rope marks it dragged. While it is
 * dragged, a frame in which the finger moves down by more than activateFlipperdistance screen
 * pixels raises the paddle, any other frame lowers it, and lifting the finger lowers it. Activate
 * and EndActive do the same without touch.
 */
using UnityEngine;

public class Flipper : MonoBehaviour {

	public FlipperPaddle flipper;
	public float activateFlipperdistance = 1;
	private bool dragged;
	private Vector3 ropeTouchedPos =	Vector3.zero;
	private Vector3 initialPos =  Vector3.zero;

	// Use this for initialization
	void Start () {
	
		initialPos = transform.position;
	}
	
	// Update is called once per frame, so no touch's Ended is missed
	void Update () {
	
		if (Input.touches.Length > 0) {
		
			RaycastHit hit;
		
			if (Physics.Raycast( Camera.main.ScreenPointToRay( Input.GetTouch(0).position ), out hit, Mathf.Infinity) ){
		
				if(hit.collider == GetComponent<Collider>()) {
		
					if (Input.GetTouch (0).phase == TouchPhase.Moved || Input.GetTouch (0).phase == TouchPhase.Stationary) {
					
						if(!dragged){

							dragged = true;
							
							ropeTouchedPos = transform.position;
						}
					}
				}
			}

			// This check sits outside the hit test, so the drag continues after the finger slides
			// off the rope.
			if (Input.GetTouch (0).phase == TouchPhase.Moved || Input.GetTouch (0).phase == TouchPhase.Stationary) {

				if(dragged){
				
					if(Input.GetTouch(0).deltaPosition.y < -activateFlipperdistance){
					
						GetComponent<Animation>().Play("Move");
						flipper.PaddleUp();
					
					} else {

						flipper.PaddleDown();
					}
				}
			}
			
			if (Input.GetTouch (0).phase == TouchPhase.Ended && dragged) {
				
				dragged = false;
				
				flipper.PaddleDown();
			}
		}
	}

	void Activate(){

		GetComponent<Animation>().Play("Move");
		flipper.PaddleUp ();
	}

	void EndActive(){

		flipper.PaddleDown ();
	}
}
