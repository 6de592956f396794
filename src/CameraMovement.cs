using UnityEngine;
/** Camera movment to follow the ball around.
 * */
public class CameraMovement : MonoBehaviour {
	private GameObject ball;
	public Vector2 minMaxX = Vector2.zero, minMaxY = Vector2.zero;
	Vector3 camVel = Vector3.zero;
	// Use this for initialization
	void Start () {
		ball = GameObject.Find("BallWithModel");
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		// Both bounds left at zero turn following off entirely; set either range in the inspector
		// to enable it.
		if (minMaxX != Vector2.zero || minMaxY != Vector2.zero) {
			transform.position = Vector3.SmoothDamp(transform.position, ball.transform.position, ref camVel, 0.1f);
			// Z is forced to 0 after clamping, so the camera's own depth is never kept.
			transform.position = new Vector3(Mathf.Clamp(transform.position.x, minMaxX.x, minMaxX.y), Mathf.Clamp(transform.position.y, minMaxY.x, minMaxY.y), 0);  // Make sure we don't move past the set camera background.
		}
	}
}
