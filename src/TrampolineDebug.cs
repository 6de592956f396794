/*
 * Debug trigger for the trampoline. Pressing A while idle plays the trampoline clip and morph clip
 * 1, and endAnimTime seconds later it returns to idle and morph clip 0.
 */
using UnityEngine;

public class TrampolineDebug : MonoBehaviour {

	private MegaMorphAnimator animator;
	private float time;
	public float endAnimTime = 4.0f;
	
	// Use this for initialization
	void Start () {
		animator = GetComponent<MegaMorphAnimator> ();
	}
	
	// Update is called once per frame
	void Update () {
	
		if (Input.GetKeyDown (KeyCode.A) && GetComponent<Animation> ().IsPlaying ("idle")) {
			GetComponent<Animation> ().Play ("trampoline");
			animator.PlayClip(1);
			time = Time.time;
		} 

		if (GetComponent<Animation> ().IsPlaying ("trampoline") && Time.time - time > endAnimTime) {
			GetComponent<Animation> ().CrossFade ("idle");
			animator.PlayClip(0);
		}
	}

}
