using UnityEngine;
using System.Collections;

public class FireTrap : MonoBehaviour {

	public bool isHorizontal;
	public float startDelay;
	public float activeTime;
	public float unactiveTime;
	public ParticleEmitter emitter;
	private GameManager manager;
	private float time = Mathf.Infinity;

	// Use this for initialization
	IEnumerator Start () {

		manager = FindObjectOfType (typeof(GameManager)) as GameManager;

		// A random idle phase keeps several traps out of step.
		GetComponent<Animation> ()["Idle"].normalizedTime = Random.Range(0,1f);
		
		// Nothing switches before this delay, so traps can be staggered.
		yield return new WaitForSeconds (startDelay);
		
		SwitchTrap ();
	}
	
	// Update is called once per frame
	void Update () {
	
		// No switch is due until Start's first one sets the time.
		if (Time.time >= time) {
			SwitchTrap();
		}
	}

	void SwitchTrap(){

		// Turning off sets the next switch for unactiveTime from now; turning on sets it in
		// StartSpitFire once the wind-up ends, and none is due while it winds up.
		time = Mathf.Infinity;
		if (emitter.emit) {

			GetComponent<Animation>().CrossFade("Idle");

			emitter.emit = false;

			time = Time.time + unactiveTime;

			if(manager.soundEnabled){
				transform.parent.GetComponent<AudioSource>().Stop();
			}

		} else if (isHorizontal) {

			GetComponent<Animation> ().CrossFade ("Move2");

			StartCoroutine (StartSpitFire ("Move2"));
		
		} else {
		
			GetComponent<Animation> ().CrossFade ("Move1");

			StartCoroutine (StartSpitFire ("Move1"));
		}
	}

	IEnumerator StartSpitFire(string animationName){
	
		// Fire starts only near the end of the wind-up animation.
		while (GetComponent<Animation> ()[animationName].normalizedTime < 0.95f) {
			yield return null;
		}

		if (manager.soundEnabled) {
			transform.parent.GetComponent<AudioSource>().Play();
		}

		emitter.emit = true;

		time = Time.time + activeTime;
	}
}
