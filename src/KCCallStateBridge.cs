/*
 * Pauses all audio while the reported call state is "1" or "2"; any other value resumes it.
 */
using UnityEngine;

public class KCCallStateBridge : MonoBehaviour {

	public void OnCallStateChange(string state) {
		if (state == "0") {
			AudioListener.pause = false;
		} else if (state == "1") {
			AudioListener.pause = true;
		} else if (state == "2") {
			AudioListener.pause = true;
		} else{
			AudioListener.pause = false;
		}
		
	}
}
