using UnityEngine;

public class CogWheel : MonoBehaviour {

	public GameObject objectTrigerred;
	public float velocity;

	private GameManager manager;
	private bool touched;

	// Use this for initialization
	void Start () {
		manager = FindObjectOfType (typeof(GameManager)) as GameManager;
		
		// A random start point on the idle loop keeps several cogs out of step.
		transform.GetChild (0).GetComponent<Animation> () ["Idle"].normalizedTime = Random.Range (0f, 1f);
	}
	
	// Update is called once per frame
	void Update () {

		// Runs in Update so no touch's Began or Ended is missed; the torque is scaled by the frame's
		// share of a physics step, so it is applied at the physics rate while the finger stays down.
		if (Input.touches.Length > 0) {
		
			RaycastHit hit;
		
			if (Physics.Raycast( Camera.main.ScreenPointToRay( Input.GetTouch(0).position ), out hit, Mathf.Infinity) ){

				if(hit.collider == GetComponent<Collider>()) {

					if (Input.GetTouch (0).phase == TouchPhase.Began) {

						touched = true;

						transform.GetChild(0).GetComponent<Animation>().CrossFade("Move");

						if(manager.soundEnabled){
							GetComponent<AudioSource>().Play();
						}
					}

					if (Input.GetTouch (0).phase == TouchPhase.Ended) {
						
						touched = false;
						
						transform.GetChild (0).GetComponent<Animation> ().CrossFade ("Idle");

					}
				}
			}

			// Torque keeps being added on every frame until a touch ends on this cog.
			if (touched) {
				GetComponent<Rigidbody> ().AddRelativeTorque (Vector3.forward * velocity * Time.deltaTime / Time.fixedDeltaTime);
			}

		}
	}

	void OnCollisionEnter(Collision col){

		if (col.collider.GetComponent<Ball>()) {
		
			// The ball is stopped on contact so the cog's spin carries it.
			col.rigidbody.velocity = Vector3.zero;

			if(objectTrigerred){
				// RequireReceiver makes Unity log an error if the linked object has no Activate
				// method.
				objectTrigerred.SendMessage("Activate", SendMessageOptions.RequireReceiver);
			}
		}
	}

	public void Activate(){

		transform.GetChild(0).GetComponent<Animation>().CrossFade("Move");
		
		if(manager.soundEnabled){
			GetComponent<AudioSource>().Play();
		}

		GetComponent<Rigidbody>().AddRelativeTorque (Vector3.forward * velocity);
	}

	/// <summary>
	/// Adds one step of torque and leaves the animation alone, so the caller must call it again on
	/// each step.
	/// </summary>
	public void StillActive(){
	
		GetComponent<Rigidbody>().AddRelativeTorque (Vector3.forward * velocity);
	}

	public void EndActive(){

		transform.GetChild (0).GetComponent<Animation> ().CrossFade ("Idle");
	}
}
