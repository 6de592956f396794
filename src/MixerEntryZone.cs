/*
 * Catches a ball entering the trigger: freezes it, hides one of its child renderers, moves it into
 * the mixer and starts the mixer's ShootBall coroutine.
 */
using UnityEngine;

public class MixerEntryZone : MonoBehaviour {
	
	public Mixer mixer;

	void OnTriggerEnter(Collider col){
		
		if (col.GetComponent<Ball>()) {

			col.GetComponent<Rigidbody>().isKinematic = true;

			col.transform.GetChild(1).GetChild(1).GetComponent<Renderer>().enabled = false;

			GetComponent<Animation>().CrossFade("Move");

			col.transform.position = mixer.transform.position;

			StartCoroutine(mixer.ShootBall(col.gameObject));
		}
	}
}
