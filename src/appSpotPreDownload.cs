/*
 * Fetches a list of promotional icon names from a backend once, two seconds after start, and loads
 * each icon into the shared global-variables object unless the user is premium. Start picks the
 * list and image URLs and the target name, then runs startWork. startWork posts the app query and
 * stores the count and names in GlobalVariables. For each name it loads the PNG from the local
 * appspot cache, else from a bundled resource, else downloads and caches it, appending one texture
 * or null to the target list.
 */
using UnityEngine;
using FlurryAdLib;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using QualatraWeb;

public class appSpotPreDownload : MonoBehaviour
{
	string myIconListAndroid = "https://android.promohost.example/android/ad/appspot/appspot_list.pl";
	string myIconUrlAndroid = "https://android.promohost.example/android/ad/appspot/";
	
	string myIconListIosPremium = "https://iphone.promohost.example/games/ad/appspot/appspot_list.pl";
	string myIconUrlIosPremium = "https://iphone.promohost.example/games/ad/appspot/";
	
	string myIconListIosFree = "https://iphone.promohost.example/games/ad/appspot/appspot_list.pl";
	string myIconUrlIosFree = "https://iphone.promohost.example/games/ad/appspot/";
	
	string myIconListWindowsPhone = "https://wp.promohost.example/games/wp/ad/appspot/appspot_list.pl";
	string myIconUrlWindowsPhone = "https://wp.promohost.example/games/wp/ad/appspot/";
	
	string myIconUrl;
	string myIconList;
	
	bool appSpotActive = true;
	string IconArray = string.Empty;
	
	string myPictureName;
	
	[Space(20)]
	GameObject GlobalVariables;
	

	
	bool premiumApp;
	

	[Space(20)]
	Rect rectIcon;
	float rectIconSize;
	float rectIconX;
	float rectIconY;
	
	
	public string[] listArray;
	

	[Space(20)]
	public bool debugOn = false;
	bool done = false;
	/// <summary>
	/// A copy created while another instance exists destroys its GameObject; the survivor persists
	/// across scene loads, so its coroutine keeps running through scene changes.
	/// </summary>
	void Awake()
	{
		var checkCount = FindObjectsOfType(this.GetType());
		if (checkCount.Length >= 2)
		{
			Destroy(this.gameObject);
		}
		else
		{
			DontDestroyOnLoad(this.gameObject);
		}
	}
	
    void Start()
    {
		if (debugOn)
		{ Debug.Log("Appspot Predownload: Start"); }
		if (GameObject.Find("_KC Global Variable - do not destroy"))
		{
			appSpotActive = true;
		}
		
		//Android default
		myIconList = myIconListAndroid;
		myIconUrl = myIconUrlAndroid;
		// IconArray selects which GlobalVariables fields receive the list and textures; only this
		// Android value is ever assigned, so the Android fields are the ones filled.
		IconArray = "appSpotsImgAndroid";
		
		if (GameObject.Find("_KC Global Variable - do not destroy"))
		{
			//Has this user ever upgraded to premium?
			premiumApp = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().premiumApp;
			// A premium user never starts the coroutine, so no list or icons are fetched.
			if (premiumApp)
			{
				appSpotActive = false;
			}
		}
		
		//Start check module
		if (appSpotActive)
		{ StartCoroutine(startWork()); }
			
		if (debugOn)
		{ Debug.Log("Appspot Predownload: Active = " + appSpotActive); }
    }
	

	
	IEnumerator startWork()
	{
        //wait a few more seconds so the app don't look frozen
        yield return new WaitForSeconds(2f);
		
		
        //wait some more seconds so the game ready before we set variables
        yield return new WaitForSeconds(0);
		// Without the global object there is no query to send and nowhere to keep the icons.
		if (!GameObject.Find("_KC Global Variable - do not destroy"))
		{ yield break; }


		//Start getting all icons as textures, and also getting a list of the icon names
		
		//Get Icon List
			if (debugOn)
			{ Debug.Log("START WORK"); }
			
			string postQuery = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query;
			if (debugOn)
			{ Debug.Log("Appspot Predownload: Get Icon List - postQuery: " + postQuery ); }
			
			WWWForm form = new WWWForm();
			// The query string becomes form fields, e.g. "id=7&lang=de" gives id=7 and lang=de; a
			// pair with an empty key, as from a trailing "&", is skipped, and every other pair
			// needs an "=" to supply keyValue[1].
			string[] queryPairs = postQuery.Split('&');
			foreach (string pair in queryPairs) 
			{
			 	string[] keyValue = pair.Split('=');
			 	if (keyValue[0] != string.Empty)
			 	{
			 		form.AddField(keyValue[0], keyValue[1]);
			 	}
			}
			form.AddField("pl", "y");		//Send info to backend, to know, this is from a preinstalled app
			form.AddField ("version","2");
			KCWeb kcWeb2 = KCWeb.Instance;
			kcWeb2.retrieveText(myIconList, form, 4f, 10f);
			if (debugOn)
			{ Debug.Log("Appspot Predownload: Get Icon List - url: " + myIconList ); }
			
		// Polls once per frame until the request reports completion; error and textResult are read
		// only after that.
		while (!kcWeb2.status)
		{
			yield return null;
		}
		
		//Icon List received
		
			if (kcWeb2.error == null)
			{
				string listText = kcWeb2.textResult;
				if (debugOn)
				{ Debug.Log("Appspot Predownload: Get Icon List - List received: " + listText); }
				if (listText != string.Empty)
				{
					// The reply is a count, a comma, then comma-separated names: "3,a,b,c" gives
					// listCounter 3 and listArray {a,b,c}. The text must contain a comma, and the
					// count is stored as sent, not checked against the array length.
					int listCounter = int.Parse(listText.Remove(listText.IndexOf(",")));
					listText = listText.Substring(listText.IndexOf(",")+1);
					listArray = listText.Split(',');
					if (IconArray == "appSpotsImgAndroid")
					{
						GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().appSpotNumberAndroid = listCounter;
						GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().appSpotlistArrayAndroid = listArray;
					}
					if (IconArray == "appSpotsImgIOS")
					{
						GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().appSpotNumberIOS = listCounter;
						GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().appSpotlistArrayIOS = listArray;
					}
					if (IconArray == "appSpotsImgWindows")
					{
						GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().appSpotNumberWindows = listCounter;
						GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().appSpotlistArrayWindows = listArray;
					}
					if (IconArray == "appSpotsImgIOSPremium")
					{
						GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().appSpotNumberIOSPremium = listCounter;
						GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().appSpotlistArrayIOSPremium = listArray;
					}
				}
			}
			else
			{
				if (debugOn)
				{ Debug.Log("Appspot Predownload: Get Icon List - Error: " + kcWeb2.error); }
			}
			// The list request's instance is released before the loop fetches KCWeb.Instance again
			// for each download.
			kcWeb2.destroyInstance();
			
			
			
		//PreDownload all files
		
			//go step by step thought our list and get every icon by its name
			if (listArray != null && listArray.Length > 0)
			{
				if (debugOn)
				{ Debug.Log("Appspot Predownload: Predownload: List size: " + listArray.Length); }
				
				for (int i = 0; i < listArray.Length; i++) 
				{
					//new icon
					myPictureName = listArray[i] + ".png";
					string getIconUrl = myIconUrl + myPictureName;
					if (debugOn)
					{ Debug.Log("Appspot Predownload: Predownload: Get Icon Image: " + getIconUrl); }
					
					//Check with cache local save or resources
					//Icon not in cache or resource now get it from net
						string myDocuments = KCSave.createdirectories("appspot");
						string myFilename = Path.Combine(myDocuments, myPictureName);
						// The 128x128 size is only a starting point; LoadImage replaces it with
						// the decoded image's size.
						Texture2D wwwIcon = new Texture2D(128,128,TextureFormat.ARGB32,false);
						
						// Names come from the server, so a name resolving outside the cache
						// folder, such as one containing "../", is never read, written or loaded
						// and yields a null entry.
						if (!IsInsideFolder(myDocuments, myFilename))
						{
							if (debugOn)
							{ Debug.Log("Appspot Predownload: Icon name outside of cache folder: " + myPictureName); }
							wwwIcon = null;
						}
						else if (!File.Exists(myFilename))
						{
							// Only an asset imported as a TextAsset matches; its raw bytes are
							// decoded as the PNG, and a bundled icon is not copied into the cache.
							var resourceFile = Resources.Load("_QualatraBasic/as/" + myPictureName) as TextAsset;
							if (debugOn)
							{ Debug.Log("Appspot Predownload: Appspot found int Resources???? _QualatraBasic/as/" + myPictureName); }
							if (resourceFile != null)
							{
								if (debugOn)
								{ Debug.Log("Appspot Predownload: Appspot found in Resources: _QualatraBasic/as/" + myPictureName); }
								wwwIcon.LoadImage(resourceFile.bytes);
							}
							else
							{
								kcWeb2 = KCWeb.Instance;
								kcWeb2.retrieveBinary(getIconUrl, form, 4f, 15f, true);
								
								while (!kcWeb2.status)
								{
									yield return null;
								}
								if (kcWeb2.error == null)
								{
									if (debugOn)
									{ Debug.Log("Appspot Predownload: Predownload: Downloaded/Saving Icon: " + myFilename); }
									// Saving the bytes first lets a later run take the cache
									// branch below and skip the network; a failed download writes
									// nothing, so it is retried next time.
									FileStream fileSave = File.OpenWrite(myFilename);
									fileSave.Write(kcWeb2.bytesResult,0,kcWeb2.bytesResult.Length);
									fileSave.Close();
									wwwIcon.LoadImage(kcWeb2.bytesResult);
								}
								else
								{
									wwwIcon = null;
								}
								kcWeb2.destroyInstance();
							}
						}
						else
						{
							if (debugOn)
							{ Debug.Log("Appspot Predownload: Load it from Cache: " + myFilename); }
							byte[] fileData = null;
							FileStream fileRead = File.OpenRead(myFilename);
							fileData = new byte[fileRead.Length];
							fileRead.Read(fileData,0,(int)fileRead.Length);
							fileRead.Close();
							wwwIcon.LoadImage(fileData);
						}

					Texture2D tempImage = wwwIcon;
					if (debugOn)
					{ Debug.Log("Appspot Predownload: Temp Image - " + (tempImage ? tempImage.name : "none") + " Array: " + IconArray + " i=" + i); }
					// Exactly one entry is appended per name, null when the icon could not be
					// loaded, keeping the texture list in step with listArray.
					if (IconArray == "appSpotsImgAndroid")
					{ GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().appSpotsImgAndroid.Add(tempImage); }
					if (IconArray == "appSpotsImgIOS")
					{ GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().appSpotsImgIOS.Add(tempImage); }
					if (IconArray == "appSpotsImgWindows")
					{ GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().appSpotsImgWindows.Add(tempImage); }
					if (IconArray == "appSpotsImgIOSPremium")
					{ GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().appSpotsImgIOSPremium.Add(tempImage); }
				}
			}
	}
	
	/// <summary>
	/// Resolves both paths to absolute form and checks the prefix with a trailing separator, so
	/// folder "/c/appspot" accepts "/c/appspot/a.png" but not "/c/appspot2/a.png" or "/c/x.png"; an
	/// empty folder means the current directory, and the comparison is case-sensitive.
	/// </summary>
	private static bool IsInsideFolder(string folder, string path)
	{
		string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
		if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{ baseFull += Path.DirectorySeparatorChar; }
		string full = Path.GetFullPath(path);
		return full.StartsWith(baseFull, StringComparison.Ordinal);
	}
}
