/*
 * Copies the saved age-verification year from PlayerPrefs into the global variables object, then
 * starts a coroutine that, when online, posts that year and the global app query parameters to an
 * age-gate URL. It then calls ageVerif on the PreAd object's bridge without waiting for the
 * coroutine.
 */
using UnityEngine;
using System.Collections;

namespace EvroNix {
public class PlayButton : MonoBehaviour {
	public void OnClick() {	
		if (GameObject.Find ("_KC Global Variable - do not destroy")) {
			// PlayerPrefs.GetInt gives 0 if the key was never saved.
			GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().ageVerifYear=PlayerPrefs.GetInt(AgeModule.Instance.playerPrefsTag);
		}	
		StartCoroutine(ageLog());
		GameObject.Find("PreAd").GetComponent<CallJavaBridge>().ageVerif();
	}
	IEnumerator ageLog() {
		if (KCNetwork.KCOnline() && GameObject.Find("_KC Global Variable - do not destroy")) {
				string url = "https://apps.example/android/ad/pread/age_gate.pl";
				WWWForm req=new WWWForm();
				req.AddField("y",GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().ageVerifYear);
				
				//adding tags and values from global_app_query
				string kcApQ=GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query;
				// Pairs like "a=1&own_apps=x&b" add only a=1, since own_apps and value-less parts
				// are skipped.
				string[] globalGet = kcApQ.Split("&"[0]);
				foreach (string getTag in globalGet) {
						string[] addTag=getTag.Split("="[0]);
						if (addTag.Length>1 && addTag[0]!=string.Empty && addTag[0]!="own_apps") {
								req.AddField(addTag[0],addTag[1]);
						}
				}
				
				QualatraWeb.KCWeb kcWeb;
				kcWeb=QualatraWeb.KCWeb.Instance;
				kcWeb.retrieveText(url,req,5,15,true);
				//loop until it is completed
				while (!kcWeb.status) {
					// Checks once per frame until the request reports done, then releases the
					// shared instance.
					yield return null;
				}
				kcWeb.destroyInstance();
		}
	}
}
}
