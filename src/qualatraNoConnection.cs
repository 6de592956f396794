/*
 * Shows a no-connection ad canvas for a countdown and reports to the parent's AdPlayer when it
 * ends. showNoConnectionInterstitial starts a coroutine that primes the qualatraTimer, activates
 * adCanvas and polls each frame until the countdown runs out or the network becomes reachable.
 */
using UnityEngine;
using System.Collections;

public class qualatraNoConnection : MonoBehaviour {

	public float timerSeconds = 15;

	private bool started = false;

	public GameObject adCanvas;
	public GameObject timer;
	
	
	private bool premiumApp = false;

	public bool debugMessages = false;

	bool pauseCounting = false;



	void Start(){

		if (!started) {

			started = true;
			
			
			// If two or more instances exist, this one destroys its GameObject.
			UnityEngine.Object[] objs = FindObjectsOfType(GetType());
			if (objs.Length >= 2)
			{
				Destroy(gameObject);
			}
			
		}

			
		if(GameObject.Find("_KC Global Variable - do not destroy") == true){
			
			premiumApp = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().premiumApp;
		}

	}



	public void showNoConnectionInterstitial(){

		if(debugMessages){
			Debug.Log("VAD*qualatra No Connection Function -- Start");
		}

		StartCoroutine (CoroutineshowNoConnectionInterstitial ());
		
	}


	IEnumerator CoroutineshowNoConnectionInterstitial(){

		// Skipped for premium apps and whenever the time scale is below 1.
		if (!premiumApp && Time.timeScale >= 1 ) {

			if(debugMessages){
				Debug.Log("VAD*qualatra No Connection Function -- 1");
			}
			
			started = true;
			// The duration is set before the canvas is activated, so a timer enabled by that
			// activation reads it in OnEnable.
			timer.GetComponent<qualatraTimer>().time = timerSeconds;
			
			adCanvas.SetActive (true);

			if(debugMessages){
				Debug.Log("VAD*qualatra No Connection Function -- 2");
			}


			float nextStopTime = Time.time + timerSeconds;
			while(nextStopTime > Time.time){
				
				if(pauseCounting == false){
					
					yield return new WaitForSeconds(Time.deltaTime);

					// Once the network becomes reachable, setting the deadline to 0 ends the loop
					// early.
					if(Application.internetReachability != NetworkReachability.NotReachable){

						if(debugMessages){
							Debug.Log("VAD*qualatra No Connection Function -- is online again 1");
						}


						nextStopTime = 0;
					}
					
				}else{
					// While the app is paused, the deadline keeps moving forward, so the countdown
					// restarts on resume.
					nextStopTime = Time.time + timerSeconds;
					yield return new WaitForSeconds(Time.deltaTime);
				}

			} 


			adCanvas.SetActive (false);
			transform.parent.gameObject.GetComponent<AdPlayer>().QualatraNoConnection();

			if(debugMessages){
				Debug.Log("VAD*qualatra No Connection Function -- 3");
			}


		}
		
	}





	public void OnApplicationPause(bool pauseStatus) {

		pauseCounting = pauseStatus;

	}


}
