/*
 * Switches a wind zone's collider on or off. Start sets its first state from interactionLimit, on
 * only for none. In total mode, a touch that begins on this object's own collider toggles the zone
 * through Activate, which other objects may also call.
 */
using UnityEngine;

public class Blower : MonoBehaviour {
	
	public bool isDebugging;
	public InteractionLimit interactionLimit;
	public Collider blowZone;
	
	// Use this for initialization
	void Start () {
		
		// Debug tint by mode: red for none, yellow for limited, green for total.
		if (isDebugging) {
			
			switch (interactionLimit){
				
			case InteractionLimit.none:
				GetComponent<Renderer> ().material.color = Color.red;
				break;
				
			case InteractionLimit.limited:
				GetComponent<Renderer> ().material.color = Color.yellow;
				break;
				
			case InteractionLimit.total:
				GetComponent<Renderer> ().material.color = Color.green;
				break;	
			}
		}
		
		switch (interactionLimit){
			
		case InteractionLimit.none:
			blowZone.enabled = true;
			break;
			
		case InteractionLimit.limited:
			blowZone.enabled = false;
			break;
			
		case InteractionLimit.total:
			blowZone.enabled = false;
			break;	
		}
	}

	void Update() {
	
		if (Input.touches.Length > 0) {
		
			RaycastHit hit;
		
			if (Physics.Raycast( Camera.main.ScreenToWorldPoint( Input.GetTouch(0).position ), new Vector3(0,0,1), out hit, Mathf.Infinity) ){
						
				// Only total mode lets a touch toggle the zone; in the other modes the state set
				// in Start stays until Activate is called from elsewhere.
				if (interactionLimit == InteractionLimit.total) {
		
					if (hit.collider == GetComponent<Collider> ()) {
					
						if (Input.GetTouch (0).phase == TouchPhase.Began) {
		
							Activate ();

						}
					}

				}
			}
		}
	}

	public void Activate(){
	
		if (blowZone.enabled) {

			blowZone.enabled = false;

		} else {

			blowZone.enabled = true;
		}
	}
}
