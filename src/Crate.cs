/*
 * A breakable crate that can be reset. Start records its pose and durability. A touch breaks it at
 * once, and each collision subtracts the impact speed from durability until it breaks. Breaking
 * spawns debris, hides the crate, turns off its collider and freezes its body. Restart, also
 * reached through EndActive, restores the recorded values.
 */
using UnityEngine;

public class Crate : MonoBehaviour {

	public AudioClip contactSound;
	public float durability = 10;
	public GameObject debrisParticleExplode;
	public GameObject debrisParticle;

	private Vector3 initialPos;
	private Quaternion initialRot;
	private float initialDurability;
	private GameManager manager;

	// Use this for initialization
	void Start () {

		manager = FindObjectOfType (typeof(GameManager)) as GameManager;

		initialDurability = durability;
		initialPos = transform.position;
		initialRot = transform.rotation;
		// Sleep leaves the body at rest until something disturbs it.
		GetComponent<Rigidbody> ().Sleep ();
	}
	
	public void Restart(){

		durability = initialDurability;
		transform.position = initialPos;
		transform.rotation = initialRot;

		GetComponent<Renderer> ().enabled = true;
		GetComponent<Rigidbody> ().isKinematic = false;
		GetComponent<Collider> ().enabled = true;
		GetComponent<Rigidbody> ().Sleep ();
	}
	
	void Update () {

		if (Input.touches.Length > 0) {
		
			RaycastHit hit;
		
			if (Physics.Raycast( Camera.main.ScreenPointToRay( Input.GetTouch(0).position ), out hit, Mathf.Infinity) ){
			
				if(hit.collider == GetComponent<Collider>()) {

					if (Input.GetTouch (0).phase == TouchPhase.Began) {

						Activate (true);

					}
				}
			}
		}
	}
	
	void OnCollisionEnter(Collision col){

		// Example: with durability 10, hits at speed 6 and then 5 leave 4 and then -1, so the
		// second hit breaks the crate.
		durability -= col.relativeVelocity.magnitude;

		if (durability <= 0) {
			Activate(false);
		} else if (contactSound) {

			// Soft contacts, at relative speed 2 or less, make no sound.
			if(col.relativeVelocity.magnitude > 2 && manager.soundEnabled){
				GetComponent<AudioSource>().PlayOneShot (contactSound);
			}
		} 
	}

	public void Activate(){

		if (manager.soundEnabled) {
			Instantiate (debrisParticleExplode, transform.position, transform.rotation);
		} else {
			Instantiate (debrisParticle, transform.position, transform.rotation);
		}

		GetComponent<Renderer> ().enabled = false;
		GetComponent<Rigidbody> ().isKinematic = true;
		GetComponent<Collider> ().enabled = false;
	}

	public void Activate(bool touched){

		// Only a touch with sound on spawns the exploding debris; a break by collision always uses
		// the plain debris.
		if (touched && manager.soundEnabled) {
			Instantiate (debrisParticleExplode, transform.position, transform.rotation);
		} else {
			Instantiate (debrisParticle, transform.position, transform.rotation);
		}

		GetComponent<Renderer> ().enabled = false;
		GetComponent<Rigidbody> ().isKinematic = true;
		GetComponent<Collider> ().enabled = false;
	}

	public void EndActive(){

		Restart ();
	}
}
