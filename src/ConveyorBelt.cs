/*
 * Moves balls along world +X while they rest on the belt, and animates its child model. A ball
 * that lands is stopped dead and starts the belt sound. Each physics step of contact pushes it and
 * keeps Move playing, and leaving returns to Idle and stops the sound. A touch plays the Touch
 * clip, which Update times out.
 */
using UnityEngine;

public class ConveyorBelt : MonoBehaviour {

	public AudioClip touchClip;
	public float velocity;

	private GameManager manager;
	private float time;
	public float endTouchAnimTime = 3.1f; 
	
	// Use this for initialization
	void Start () {

		manager = FindObjectOfType (typeof(GameManager)) as GameManager;

		// A random start phase keeps several belts from idling in step.
		transform.GetChild (0).GetComponent<Animation> () ["Idle"].normalizedTime = Random.Range (0f, 1f);
	}
	
	// Update is called once per frame
	void Update () {
	
		if (Input.touches.Length > 0) {
		
			RaycastHit hit;
		
			if (Physics.Raycast( Camera.main.ScreenPointToRay( Input.GetTouch(0).position ), out hit, Mathf.Infinity) ){

				if(hit.collider == GetComponent<Collider>()) {

					if (Input.GetTouch (0).phase == TouchPhase.Began) {

						if(manager.soundEnabled){
							GetComponent<AudioSource>().PlayOneShot(touchClip);
						}

						// Rewind restarts Touch from its beginning even if it is already playing;
						// time records when it began.
						transform.GetChild(0).GetComponent<Animation>().Rewind("Touch");
						transform.GetChild(0).GetComponent<Animation>().CrossFade("Touch");
						time = Time.time;
					}
				}
			}
		}

		// Example: touched at 10 s with endTouchAnimTime 3.1, Idle returns on the first frame
		// after 13.1 s.
		if (transform.GetChild(0).GetComponent<Animation>().IsPlaying("Touch") && Time.time - time > endTouchAnimTime) {
			transform.GetChild(0).GetComponent<Animation>().CrossFade("Idle");
		}
	}

	void OnCollisionEnter(Collision col){
		
		if (col.collider.GetComponent<Ball>()) {

			col.rigidbody.velocity = Vector3.zero;

			if (manager.soundEnabled) {
				GetComponent<AudioSource>().Play ();
			}
		}
	}

	void OnCollisionStay(Collision col){

		if (col.collider.GetComponent<Ball>()) {
			
			col.rigidbody.AddForce (Vector3.right * velocity);

			if(!transform.GetChild (0).GetComponent<Animation> ().IsPlaying ("Move")){
				transform.GetChild(0).GetComponent<Animation>().CrossFade("Move");
			}
		}
	}

	void OnCollisionExit(Collision col){
		
		if (col.collider.GetComponent<Ball>()) {

			transform.GetChild(0).GetComponent<Animation>().CrossFade("Idle");

			if (manager.soundEnabled) {
				GetComponent<AudioSource>().Stop ();
			}
		}
	}
}
