/*
 * Fills the attached UI Image from 0 toward 1 over time seconds each time the object is enabled,
 * and restarts the deadline while the app is paused.
 */
using UnityEngine;
using System.Collections;


public class qualatraTimer : MonoBehaviour {

	[HideInInspector]
	public float time = 15;

	
	[HideInInspector]
	public bool pauseCounting = false;

	void OnEnable(){

		StartCoroutine(UpdateProgres());

	}


	IEnumerator UpdateProgres(){

		float nextStopTime = Time.time + time; //a specific moment in the future
		float StartedTime = Time.time;

		var img = GetComponent<UnityEngine.UI.Image>();
		while(nextStopTime > Time.time){

			if(pauseCounting == false){

				// Fraction of the span elapsed; for example, with time 15 and 6 s passed,
				// fillAmount is 0.4.
				float per = (Time.time - StartedTime)/(nextStopTime - StartedTime);
				
				img.fillAmount = per;
				yield return new WaitForSeconds(Time.deltaTime);
			}else{

				nextStopTime = Time.time + time;
				yield return new WaitForSeconds(Time.deltaTime);

			}

		} 
	}

	public void OnApplicationPause(bool pauseStatus) {
		pauseCounting = pauseStatus;
	}
		

}
