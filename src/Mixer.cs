/*
 * Launches a ball captured by MixerEntryZone. ShootBall waits until the Move clip reaches 90%,
 * places the ball at shootZone, shows it again and fires it along shootZone.forward with an
 * impulse. Update then fades back to Idle.
 */
using UnityEngine;
using System.Collections;

public class Mixer : MonoBehaviour {

	public Transform shootZone;
	public float shootForce;

	void Update () {

		if(GetComponent<Animation>()["Move"].normalizedTime >= 0.9f){
			GetComponent<Animation>().CrossFade("Idle");
		}
	}
	
	public IEnumerator ShootBall(GameObject ball){

		while (GetComponent<Animation>()["Move"].normalizedTime < 0.9f) {
			yield return null;
		}

		ball.transform.position = shootZone.position;

		ball.GetComponent<Rigidbody>().isKinematic = false;
		ball.transform.GetChild (1).GetChild (1).GetComponent<Renderer>().enabled = true;
		ball.GetComponent<Rigidbody>().AddForce(shootZone.forward * shootForce, ForceMode.Impulse);

		yield return null;
	}
}
