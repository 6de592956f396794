using UnityEngine;

/// <summary>
/// Component of every ball: the player's ball tagged AffectedByWind and BallManager's copies.
/// The model is the ball's second child, with the Animator and the legacy Animation; the model's
/// second child holds the renderer that Baby, FireCol and the Mixer hide.
/// </summary>
public class Ball : MonoBehaviour {

	public Animator animator;

	private Vector3 initialPos;
	private Quaternion initialRot;

	void Awake () {

		if (!animator) {
			animator = GetComponentInChildren<Animator>();
		}

		// The starting place is kept so Restart can put the ball back.
		initialPos = transform.position;
		initialRot = transform.rotation;
	}

	public void ResizeBall (Vector3 scale) {

		transform.localScale = scale;
	}

	/// <summary>
	/// Brings a half-size ball back to full size.
	/// </summary>
	public void ResizeBall () {

		ResizeBall(Vector3.one);
	}

	/// <summary>
	/// Puts the ball back where it started, still, visible and under physics again.
	/// </summary>
	public void Restart () {

		transform.position = initialPos;
		transform.rotation = initialRot;

		Rigidbody body = GetComponent<Rigidbody>();
		body.isKinematic = false;
		body.velocity = Vector3.zero;
		body.angularVelocity = Vector3.zero;

		Renderer ballRenderer = GetComponent<Renderer>();
		if (ballRenderer) {
			ballRenderer.enabled = true;
		}
		GetComponent<Collider>().enabled = true;
		if (animator) {
			animator.transform.GetChild(1).GetComponent<Renderer>().enabled = true;
		}
	}
}
