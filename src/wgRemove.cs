/*
 * Deactivates its GameObject in Awake unless the bundle identifier contains a fixed prefix.
 */
using UnityEngine;

public class wgRemove : MonoBehaviour {
    
	public void Awake(){
		
		string id = Application.bundleIdentifier;
		
		if(!id.Contains("com.bluepeak")){
			gameObject.SetActive(false);
		}
		
	}
	
}
