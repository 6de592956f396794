using UnityEngine;

/// <summary>
/// Nut shooter: its looping Move animation is the aim, and a tap on it or an Activate message
/// shoots a nut from shootPost through the scene's NutManager. orientation 1 shoots right, any
/// other value left.
/// </summary>
public class Squirrel : MonoBehaviour {

	public Transform shootPost;
	public int orientation = 1;

	private NutManager nutManager;

	void Awake () {

		nutManager = FindObjectOfType (typeof(NutManager)) as NutManager;
	}

	void Start () {

		GetComponent<Animation>().Play("Move");
	}

	void Update () {

		if (Input.touches.Length > 0) {

			RaycastHit hit;

			if (Physics.Raycast( Camera.main.ScreenPointToRay( Input.GetTouch(0).position ), out hit, Mathf.Infinity) ){

				if(hit.collider == GetComponent<Collider>()) {

					if (Input.GetTouch (0).phase == TouchPhase.Began) {

						Activate ();
					}
				}
			}
		}
	}

	public void Activate () {

		nutManager.SpawnNut(this);
	}
}
