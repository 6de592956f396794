/*
 * Each physics step, pushes objects tagged AffectedByWind that stay inside this trigger with
 * windForce.
 */
using UnityEngine;

public class BlowZone : MonoBehaviour {

	public Vector3 windForce;

	void OnTriggerStay(Collider col){	

		if (col.tag == "AffectedByWind") {

			col.GetComponent<Rigidbody> ().AddForce (windForce);

		}
	}
}
