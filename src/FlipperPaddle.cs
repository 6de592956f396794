using UnityEngine;

/// <summary>
/// The paddle a Flipper moves: PaddleUp turns it upAngle degrees about z from its resting
/// rotation, PaddleDown puts it back to rest.
/// </summary>
public class FlipperPaddle : MonoBehaviour {

	public float upAngle = 45f;

	private Quaternion restRot;

	void Awake () {

		restRot = transform.localRotation;
	}

	public void PaddleUp () {

		transform.localRotation = restRot * Quaternion.Euler(0, 0, upAngle);
	}

	public void PaddleDown () {

		transform.localRotation = restRot;
	}
}
