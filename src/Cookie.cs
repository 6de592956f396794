/*
 * Ends a level when a ball reaches the cookie trigger. OnTriggerEnter removes the other
 * wind-tagged objects, freezes the ball and shows the restart button. ChompWaterMelon then runs
 * the eating sequence frame by frame: it pulls the ball and camera in while the chomp clip plays
 * and swaps the cookie for its eaten child model. It calls GameClear only after the happy clip has
 * run its full length.
 */
using UnityEngine;
using System.Collections;

public class Cookie : MonoBehaviour {
	
	public GameObject chompParticle;
	public GameObject finalChomp;
	public GameObject ballPoof;
	private GameManager manager;
	/// <summary>
	/// Found by name in Start, and made visible and clickable when a ball arrives.
	/// </summary>
	private GameObject restartButton;

	// Use this for initialization
	void Start () {

		manager = FindObjectOfType (typeof(GameManager)) as GameManager;
		restartButton = GameObject.Find ("Restart");
	}

	void OnTriggerEnter(Collider col){
		
		if (col.GetComponent<Ball>()) {
			
			GameObject[] windballs =  GameObject.FindGameObjectsWithTag("AffectedByWind");
			
			// With one or no tagged objects there is nothing else to remove; the loop skips the
			// entering object, so only others are destroyed.
			if(windballs.Length>1){
				
				foreach(GameObject ball in windballs){
					
					if(ball != col.gameObject){
				
						Instantiate(ballPoof, ball.transform.position, Quaternion.identity);
						Destroy(ball);
					
					}
				}
			}
			
			col.GetComponent<Ball>().animator.Play("chomp");
			// Kinematic, so physics stops moving the ball while the coroutine positions it.
			col.GetComponent<Rigidbody>().isKinematic = true;
			// Exact float compare: only a ball whose x scale is exactly 0.5 gets ResizeBall.
			if(col.transform.localScale.x == 0.5f){col.SendMessage("ResizeBall");}
			restartButton.GetComponent<Renderer>().enabled = true;
			restartButton.GetComponent<Collider>().enabled = true;
			
			Instantiate(chompParticle, transform.position + new Vector3(0,1f,-2), Quaternion.Euler(325,0,0));
			col.GetComponent<Ball>().animator.GetComponent<Animation>().Play("chomp");
			
			StartCoroutine(ChompWaterMelon(col.GetComponent<Ball>()));
		}
	
	}
	
	IEnumerator ChompWaterMelon(Ball character){

		Vector3 vel = Vector3.zero;
		Vector3 camVel = Vector3.zero;
		
		character.GetComponent<AudioSource>().Play();

		// Runs once per frame until the chomp clip is 99% done; vel and camVel carry SmoothDamp's
		// velocity from frame to frame.
		while (character.animator.GetComponent<Animation> ()["chomp"].normalizedTime < 0.99f) {

			character.transform.position = Vector3.SmoothDamp(character.transform.position, transform.position + new Vector3(0, 1.5f, 0), ref vel, 0.1f);
			character.transform.rotation = Quaternion.Slerp(character.transform.rotation, Quaternion.Euler(325,0,0),0.1f);
			
			Camera.main.transform.position = Vector3.SmoothDamp(Camera.main.transform.position, character.transform.position + new Vector3(0,0.5f,-10), ref camVel, 1);

			// Checking that the renderer is still enabled makes the swap and the finalChomp spawn
			// happen once.
			if(character.animator.GetComponent<Animation> ()["chomp"].normalizedTime > 0.9f && GetComponent<Renderer>().enabled){
				
				GetComponent<Renderer>().enabled = false;
				transform.GetChild(0).GetComponent<Renderer>().enabled = true;
				
				Instantiate(finalChomp, transform.position, Quaternion.Euler(325,0,0));
			}

			yield return null;
		}
		
		character.transform.rotation = Quaternion.identity;
		character.GetComponent<AudioSource>().Stop();
		character.GetComponent<AudioSource>().PlayOneShot(manager.gameClearClip);
		character.animator.Play("happy");
		character.animator.GetComponent<Animation>().Play("happy");

		yield return new WaitForSeconds(character.animator.GetComponent<Animation>()["happy"].length);
		
		manager.GameClear();
		
		character.animator.Play("idle");
		character.animator.GetComponent<Animation>().CrossFade("idle");
	}
}
