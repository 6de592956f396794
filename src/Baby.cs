/*
 * Drives a baby character that reacts to balls and ends the level when one touches it. Each frame
 * it counts nearby balls to choose between the Close and Idle animations. On the first ball
 * trigger it destroys that ball, swaps to the hugging models, pans the camera to the face and
 * plays three smile sounds in turn before calling GameClear.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class Baby : MonoBehaviour {
	/// <summary>
	/// World-space distance under which a ball counts as near for the Close animation.
	/// </summary>
	public float closeTriggerDistance = 7f;
	
	public GameObject birdHugged;
	public GameObject babyHugging;
	public GameObject ballPoof;
	public AudioClip[] smileSounds;
	public AudioClip getBird;
	
	public SkinnedMeshRenderer babyRender;
	
	private BallManager ballManager;
	private GameManager manager;
	
	private GameObject restartButton;
	
	void Start(){
		//start him off on a different frame
		GetComponent<Animation>()["Idle"].normalizedTime = Random.Range(0f, 1f);
		
		birdHugged.SetActive(false);
		babyHugging.SetActive(false);
		
		// Update reads ballManager every frame, so a BallManager must exist in the scene.
		manager = (GameManager)FindObjectOfType(typeof(GameManager));
		ballManager = (BallManager)FindObjectOfType(typeof(BallManager));
	}
	
	void Update () {
		// Counts active children of the BallManager within range, plus the real ball; for example
		// two near children and a near real ball give 3, and any count above zero picks Close.
		int closePoints = 0;
		
		for(int i = 0; i < ballManager.transform.childCount; i++){
			if(ballManager.transform.GetChild(i).gameObject.activeSelf && Vector3.Magnitude(ballManager.transform.GetChild(i).position - transform.position) < closeTriggerDistance){
				closePoints ++;
			}
		}
		if(ballManager.realBall){
			if(Vector3.Magnitude(ballManager.realBall.transform.position - transform.position) < closeTriggerDistance){
				closePoints ++;
			}
		}
		
		if(closePoints > 0){
			GetComponent<Animation>().CrossFade("Close");
		}else{
			GetComponent<Animation>().CrossFade("Idle");
		}
		
	}
	
	void OnTriggerEnter(Collider col){
		// The bird shows once the first ball is hugged, so a later ball does not clear the level again.
		if(col.GetComponent<Ball>() && !birdHugged.activeSelf){
			//Baby is in it
			GameObject poofClone = Instantiate(ballPoof, transform.position + new Vector3(0f, 2f, -1f), Quaternion.Euler(0f, 180f, 0f));
			Destroy(col.gameObject);
			
			//get rid of them all
			GameObject[] otherBalls = GameObject.FindGameObjectsWithTag("AffectedByWind");
			// Leftover balls are hidden and frozen only when more than one tagged object is found.
			if(otherBalls.Length > 1){
				foreach(GameObject otherBall in otherBalls){
					Instantiate(ballPoof, otherBall.transform.position, Quaternion.identity);
					otherBall.GetComponent<Ball>().animator.transform.GetChild(1).GetComponent<Renderer>().enabled = false;
					// Making the body kinematic stops physics from moving the hidden balls.
					otherBall.GetComponent<Rigidbody>().isKinematic = true;
				}
			}
			
			StartCoroutine(HugBird());
		}
	}
	
	IEnumerator HugBird(){
		Vector3 vel = Vector3.zero;
		
		birdHugged.SetActive(true);
		babyHugging.SetActive(true);
		babyRender.enabled = false;
		
		float seconds = 0f;
		
		StartCoroutine(BabySmile());
		
		//camera pans to baby's face
		while(Vector3.Magnitude((transform.position + new Vector3(0f, 3f, -5f)) - Camera.main.transform.position) > 0.1f){
			Camera.main.transform.position = Vector3.SmoothDamp(Camera.main.transform.position, transform.position + new Vector3(0f, 3f, -5f), ref vel, 0.5f);
			
			seconds += Time.deltaTime;
			yield return null;
		}
	}
	
	IEnumerator BabySmile(){
		if(manager.soundEnabled){
			GetComponent<AudioSource>().PlayOneShot(smileSounds[0]);
		}
		
		// Each wait lasts the clip length even with sound off, so GameClear comes at the same
		// time; smileSounds needs at least three clips.
		yield return new WaitForSeconds(smileSounds[0].length);
		
		if(manager.soundEnabled){
			GetComponent<AudioSource>().PlayOneShot(smileSounds[1]);
		}
		
		yield return new WaitForSeconds(smileSounds[1].length);
		
		if(manager.soundEnabled){
			GetComponent<AudioSource>().PlayOneShot(smileSounds[2]);
		}
		
		yield return new WaitForSeconds(smileSounds[2].length);
		manager.GameClear();
	}
}
