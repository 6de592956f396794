/*
 * Opens a privacy-policy page on click, choosing between two fixed URLs by substrings of the app's
 * bundle identifier, with the second URL as the default.
 */
using UnityEngine;

namespace EvroNix{
public class PrivacyPolicyButton: MonoBehaviour{
    
    private string KCPrivacyLink = "http://www.northwind.example/cgi-bin/privacy_policy_coppa.pl"; 
    private string WGPrivacyLink = "http://www.bluepeak.example/privacy_policy_coppa.html";
	
	public void OnClick(){
	
		string url = WGPrivacyLink;
		string bundleId = Application.bundleIdentifier;
		
		if(bundleId.Contains("com.northwind") || bundleId.Contains("ch.northwind")){ 
			
			url = KCPrivacyLink;
		}
		
		// This check runs second, so an identifier that matches both patterns ends with the second
		// URL.
		if(bundleId.Contains("com.bluepeak")){
			url = WGPrivacyLink;
		}
	
		Application.OpenURL (url);
	}

}

}
