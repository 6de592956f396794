using UnityEngine;

/// <summary>
/// Breaks its object into small cubes that fly apart from its centre, and hides its renderer.
/// </summary>
public class KCBasicMeshExploder : MonoBehaviour {

	const float Speed = 5f;
	const float PieceLifetime = 2f;

	public void Explode() {
		Vector3 centre = transform.position;
		Vector3 size = transform.lossyScale;
		// One piece in each corner of the object's box, each moving away from the centre.
		for (int i = 0; i < 8; i++) {
			Vector3 dir = new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1);
			GameObject piece = GameObject.CreatePrimitive(PrimitiveType.Cube);
			piece.name = gameObject.name + " piece";
			piece.transform.position = centre + transform.rotation * Vector3.Scale(dir, size) * 0.25f;
			piece.transform.rotation = transform.rotation;
			piece.transform.localScale = size * 0.3f;
			Rigidbody body = piece.AddComponent<Rigidbody>();
			body.velocity = (transform.rotation * dir).normalized * Speed;
			Destroy(piece, PieceLifetime);
		}
		Renderer own = GetComponent<Renderer>();
		if (own) {
			own.enabled = false;
		}
	}
}
