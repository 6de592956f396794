/*
 * When fire particles hit a ball, spawns a fried ball 1.5 units above it and hides the ball's
 * renderer and collider and one child renderer of its animator.
 */
using UnityEngine;

public class FireCol : MonoBehaviour {

	public GameObject friedBall;

	void OnParticleCollision(GameObject other) {

		if (other.GetComponent<Ball>()) {

			Instantiate(friedBall, other.transform.position + Vector3.up * 1.5f, Quaternion.Euler(270,0,0));

			other.GetComponent<Ball>().GetComponent<Renderer>().enabled = false;
			other.GetComponent<Ball>().GetComponent<Collider>().enabled = false;
			other.GetComponent<Ball>().animator.transform.GetChild(1).GetComponent<Renderer>().enabled = false;
		}
	}
}
