/*
 * Fetches, caches and shows a full-screen image ad drawn with immediate-mode GUI. Once
 * interstitialActive is set, Update runs a one-time setup that picks the per-platform endpoints
 * and starts getIntersticials. That coroutine posts the app's query fields, reads an image name
 * and two image URLs, and loads the portrait and/or landscape texture from disk, Resources or the
 * network, leaving the name in isReady. showKcInterstitial moves that name into
 * myRedirectFilename, disables UI raycasting and starts the spin-in that OnGUI draws. Closing
 * restores the canvas, prefetches the next ad and calls AdPlayer, while tapping the image runs
 * getRedirect.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI; // wird für den disable des canvas interacting benötigt!!!
using System.IO;

public class qualatraInterstitial : MonoBehaviour {

	/// <summary>
	/// When true, getIntersticials loads both orientations. It is also forced to true once both
	/// textures exist, or when the screen shape changes while an ad is ready.
	/// </summary>
	public bool autoRotateScreenOrientation = false;
	/// <summary>
	/// Name of a loaded ad image waiting to be shown; empty means nothing is ready. It is cleared
	/// when a fetch starts and when the ad is shown.
	/// </summary>
	public string isReady = string.Empty;
	
	string myInterstitialUrlAndroid = "https://android.ads.example/android/ad/interstitial/interstitial_unity.pl";
	string myRedirectURLAndroid = "https://android.ads.example/android/ad/interstitial/interstitial_redirect_unity.pl";

	string myInterstitialUrlIos = "https://iphone.ads.example/games/ad/interstitial/interstitial.pl";
	string myRedirectURLIos = "https://iphone.ads.example/games/ad/interstitial/interstitial_redirect.pl";

	string myInterstitialUrlWindowsPhone = "https://wp.ads.example/games/wp/ad/interstitial/interstitial.pl";
	string myRedirectURLWindowsPhone = "https://wp.ads.example/games/wp/ad/interstitial/interstitial_redirect.pl";

	/// <summary>
	/// True while the ad is on screen. OnGUI draws only then, and OnApplicationPause uses it to
	/// close the ad when the app resumes.
	/// </summary>
	private bool readyToShow = false;

	private Texture2D ImagePortrait;
	
	private Texture2D ImageLandscape;

	/// <summary>
	/// Divisor of the drawn size during the zoom-in: 1000 at show time, shrinking to 1, where the
	/// image fills 90% of the screen.
	/// </summary>
	private float sizeInterstitial;

	/// <summary>
	/// Last orientation loaded: "Landscape", "Portrait", or "Autorotate" once both textures exist.
	/// Update and OnGUI compare it against the current screen shape.
	/// </summary>
	private string orientation = string.Empty;

	/// <summary>
	/// Assigned to GUI.depth; lower depth values draw on top of other OnGUI output.
	/// </summary>
	public int setToFront = -999995;

	/// <summary>
	/// Guards the one-time setup in Update; setting it back to false makes Update run that setup
	/// again.
	/// </summary>
	private bool started = false;
	
	/// <summary>
	/// Raycasters disabled by blockCanvas. Entries that were already disabled are set to null so
	/// resumeCanvas leaves them off.
	/// </summary>
	private GraphicRaycaster[] grObjects;
	
	/// <summary>
	/// Smaller of the screen-to-image ratios, used to scale the close buttons with the drawn image.
	/// </summary>
	float myProportion;


	string myInterstitialUrl ;
	
	string myRedirectURL ;
	[HideInInspector]
	public string myRedirectFilename;

	public bool interstitialActive = false;

	public GameObject GlobalVariables;
	
	/// <summary>
	/// Spin angle of the zoom-in animation, stepped in 25 degree increments.
	/// </summary>
	private float rotAngle  = 0f;
	/// <summary>
	/// Real time of the next animation tick. The value 1000000000000 marks the animation as
	/// finished and makes OnGUI draw the buttons.
	/// </summary>
	private float savedTime = 0f;

	private bool premiumApp = false;

	public GUIStyle myGuiStyle;
	
	public bool debugMessages = false;



	/// <summary>
	/// Needs the global variables object with a non-empty app name and query; it polls for them
	/// once per frame before doing any network work.
	/// </summary>
	IEnumerator getIntersticials() {

		// Cleared first so that a stale name is not shown while the new fetch runs or after it
		// fails.
		isReady = string.Empty;

		while (!GameObject.Find("_KC Global Variable - do not destroy")) {
			yield return new WaitForEndOfFrame();
		}
		while (GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_name == string.Empty) {
			yield return new WaitForEndOfFrame();
		}
		while (GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query == string.Empty) {
			yield return new WaitForEndOfFrame();
		}
		string query = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query;
		
		WWWForm wwwf = new WWWForm();	
		
		// Splits the query into form fields; for example "a=1&b=2" becomes fields a=1 and b=2, and
		// parts with an empty key, such as after a trailing "&", are skipped.
		string[] qualatraQueryParts = query.Split ("&"[0]);
		foreach (string part in qualatraQueryParts) {
			string[] qualatraQuery = part.Split ("="[0]);
			if (qualatraQuery[0] != string.Empty) {
				wwwf.AddField(qualatraQuery[0], qualatraQuery[1]);
			}
		}


		// GameObjects whose names mark a premium variant add spottype=p to the request.
		if (transform.gameObject.name.Contains("IOS Premium") ||
		    transform.gameObject.name.Contains("WP Premium") ||
		    transform.gameObject.name.Contains("Android Premium")) {
			wwwf.AddField("spottype", "p");
		}

		wwwf.AddField ("pl","y");

		QualatraWeb.KCWeb kcWebRetrieveText = QualatraWeb.KCWeb.Instance;

		// KCWeb is used as a shared instance: the coroutine polls status once per frame and
		// destroys the instance once its result has been read.
		kcWebRetrieveText.retrieveText (myInterstitialUrl, wwwf, 2, 5, true);
		
		while (!kcWebRetrieveText.status) {
			yield return null;
		}

		// The reply is split on '§' and must have more than four parts: part 0 is the image name,
		// part 2 the portrait URL and part 4 the landscape URL.
		if (kcWebRetrieveText.error == null && kcWebRetrieveText.textResult.Split('§').Length > 4) {

			string allDaResult = kcWebRetrieveText.textResult;
			string[] resArray = allDaResult.Split('§');
			string myImageName = resArray[0];
			string myDownloadUrlPortrait = resArray[2];
			string myDownloadUrlLandscape = resArray[4];

			kcWebRetrieveText.destroyInstance ();
			
			
			// The landscape image loads when autoRotate is set, when the screen is wider than tall
			// under AutoRotation/Unknown, or when it is in a landscape orientation. A square
			// screen under AutoRotation/Unknown matches neither this test nor the portrait one, so
			// no image loads.
			if (autoRotateScreenOrientation || (((Screen.orientation == ScreenOrientation.AutoRotation ||
			                                       Screen.orientation == ScreenOrientation.Unknown) &&
			                                       Screen.width > Screen.height
			                                       ) ||
			    
			                                      (Screen.orientation == ScreenOrientation.LandscapeLeft ||
			                                      Screen.orientation == ScreenOrientation.Landscape ||
			                                      Screen.orientation == ScreenOrientation.LandscapeRight
			                                      ))) {
				string savedPath = KCSave.createdirectories("interstitial");
				var myFilenameLandscape = Path.Combine(savedPath, myImageName + "_landscape.jpg");
				
				
				orientation = "Landscape";
				
				// Lookup order: first the cached file in the interstitial directory, then a
				// TextAsset under Resources, then a download. Only downloaded bytes are written to
				// the cache.
				if(!File.Exists(myFilenameLandscape)){

					TextAsset imglandscape = Resources.Load("_QualatraBasic/it/" + myImageName + "_landscape.jpg") as TextAsset;
					if(debugMessages){Debug.Log("KInt -----------  found int Resources???? _QualatraBasic/it/" + myImageName + "_landscape.jpg");}

					if(imglandscape != null){
						
						if(debugMessages){Debug.Log("KInt -----------  found in Resources: _QualatraBasic/it/" + myImageName + "_landscape.jpg");}
						ImageLandscape = new Texture2D(4, 4);
						ImageLandscape.LoadImage(imglandscape.bytes);

						if(ImageLandscape != null){
							isReady = myImageName;
						}

					}else{

						QualatraWeb.KCWeb kcWebRetrieveImageLandscape = QualatraWeb.KCWeb.Instance;

						kcWebRetrieveImageLandscape.retrieveBinary(myDownloadUrlLandscape, wwwf, 4, 15, true);
						
						while (!kcWebRetrieveImageLandscape.status) {
							yield return null;
						}
						
						if (kcWebRetrieveImageLandscape.error == null){
							
							// The bytes are cached on disk under the same name, so the next fetch
							// of this ad reads the file instead of downloading again.
							FileStream imagefile = File.OpenWrite( Path.Combine( savedPath, myImageName + "_landscape.jpg" ));
							imagefile.Write( kcWebRetrieveImageLandscape.bytesResult, 0, kcWebRetrieveImageLandscape.bytesResult.Length );
							imagefile.Close();
							
							ImageLandscape = new Texture2D(4, 4);
							ImageLandscape.LoadImage(kcWebRetrieveImageLandscape.bytesResult);
							if(debugMessages){Debug.Log("KInt ----------- L download image 2 :" + kcWebRetrieveImageLandscape.textResult + " lenght: " + kcWebRetrieveImageLandscape.bytesResult.Length);}

							if(ImageLandscape != null){
								isReady = myImageName;
							}
							
						}
						
						kcWebRetrieveImageLandscape.destroyInstance ();

					}

					
				}else{
					
					
					FileStream imagefile = File.OpenRead(myFilenameLandscape );
					byte[] data = new byte[imagefile.Length];
					imagefile.Read(data, 0, (int)imagefile.Length);
					imagefile.Close();
					ImageLandscape = new Texture2D(4, 4);
					ImageLandscape.LoadImage(data);

					if(ImageLandscape != null){
						isReady = myImageName;
					}
					
					if(debugMessages){Debug.Log("KInt ----------- L intern image 2 :" + data.Length);}
					
				}
				
				
				
				
			}
			
			// Mirror of the landscape branch; the portrait file name has no suffix.
			if (autoRotateScreenOrientation || (((Screen.orientation == ScreenOrientation.AutoRotation ||
			                                         Screen.orientation == ScreenOrientation.Unknown) &&
			                                         Screen.width < Screen.height) ||
			
			                                      (Screen.orientation == ScreenOrientation.Portrait ||
			                                       Screen.orientation == ScreenOrientation.PortraitUpsideDown))) {
				
				string savedPath = KCSave.createdirectories("interstitial");
				var myFilenamePortrait = Path.Combine(savedPath, myImageName+".jpg");
				
				orientation = "Portrait";
				if(!File.Exists(myFilenamePortrait)){

					TextAsset imgportrait = Resources.Load("_QualatraBasic/it/" + myImageName + ".jpg") as TextAsset;
					if(debugMessages){Debug.Log("KInt -----------  found int Resources???? _QualatraBasic/it/" + myImageName + ".jpg");}
					if(imgportrait != null){
						
						ImagePortrait = new Texture2D(4, 4);
						if(debugMessages){Debug.Log("KInt -----------  found in Resources: _QualatraBasic/it/" + myImageName + ".jpg");}
						ImagePortrait.LoadImage(imgportrait.bytes);

						if(ImagePortrait != null){
							isReady = myImageName;
						}

					}else{

						QualatraWeb.KCWeb kcWebRetrieveImagePortrait = QualatraWeb.KCWeb.Instance;
						
						kcWebRetrieveImagePortrait.retrieveBinary(myDownloadUrlPortrait, wwwf, 4, 15, true);
						
						while (!kcWebRetrieveImagePortrait.status) {
							yield return null;
						}
						
						if (kcWebRetrieveImagePortrait.error == null){
							
							FileStream imagefile = File.OpenWrite( Path.Combine( savedPath, myImageName + ".jpg" ));
							imagefile.Write( kcWebRetrieveImagePortrait.bytesResult, 0, kcWebRetrieveImagePortrait.bytesResult.Length );
							imagefile.Close();
							
							ImagePortrait = new Texture2D(4, 4);
							ImagePortrait.LoadImage(kcWebRetrieveImagePortrait.bytesResult);
							if(debugMessages){Debug.Log("KInt ----------- download image 2 :" + kcWebRetrieveImagePortrait.textResult + " lenght: " + kcWebRetrieveImagePortrait.bytesResult.Length);}
							
							if(ImagePortrait != null){
								isReady = myImageName;
							}
						}
						
						
						kcWebRetrieveImagePortrait.destroyInstance ();

					}
					
					
				}else{
					
					
					FileStream imagefile = File.OpenRead(myFilenamePortrait);
					byte[] data = new byte[imagefile.Length];
					imagefile.Read(data, 0, (int)imagefile.Length);
					imagefile.Close();
					ImagePortrait = new Texture2D(4, 4);
					ImagePortrait.LoadImage(data);
					
					if(debugMessages){Debug.Log("KInt ----------- intern image 2 :" + data.Length);}

					if(ImagePortrait != null){
						isReady = myImageName;
					}
					
				}
				
				
				
				
			}
			
			
			
			// With both textures loaded, orientation becomes "Autorotate", which the Update and
			// OnGUI shape checks never match, so later rotations need no reload.
			if(ImagePortrait != null && ImageLandscape != null){
				orientation = "Autorotate";
				autoRotateScreenOrientation = true;
			}
			
			
			
			
		} else {
			
			
			// On an error or a short reply, only the instance is released and isReady stays empty.
			kcWebRetrieveText.destroyInstance ();
			
		}
		
		
		
		
	}
	
	
	/// <summary>
	/// On resume while the ad is showing, for example after its link opened in another app, the ad
	/// is closed as the close button would close it. The parent must have an AdPlayer.
	/// </summary>
	public void OnApplicationPause(bool pauseStatus) {
		
		if(!pauseStatus){

			if(myRedirectURL != null && readyToShow){

				resumeCanvas();

				readyToShow = false;
				StartCoroutine(getIntersticials());
				transform.parent.gameObject.GetComponent<AdPlayer>().QualatraInterstitial();

			}
		
		}

	}

	void Update () {

		if (!started && interstitialActive == true) {

			started = true;

			
			// If two or more instances exist, this one destroys its GameObject.
			UnityEngine.Object[] objs = FindObjectsOfType(GetType());
			if (objs.Length >= 2)
			{
				Destroy(gameObject);
			}
			
			// Android endpoints are the default for any platform not matched below.
			myInterstitialUrl = myInterstitialUrlAndroid;
			myRedirectURL = myRedirectURLAndroid;
			
			if(Application.platform == RuntimePlatform.Android){
				
				myInterstitialUrl = myInterstitialUrlAndroid;
				myRedirectURL = myRedirectURLAndroid;
				
			}else if(Application.platform == RuntimePlatform.IPhonePlayer){
				
				
				myInterstitialUrl = myInterstitialUrlIos;
				myRedirectURL = myRedirectURLIos;
				
				
			}else if(Application.platform == RuntimePlatform.MetroPlayerARM || 
			         Application.platform == RuntimePlatform.MetroPlayerX64 ||
			         Application.platform == RuntimePlatform.MetroPlayerX86 ){
				
				
				myInterstitialUrl = myInterstitialUrlWindowsPhone;
				myRedirectURL = myRedirectURLWindowsPhone;
				
				
			}
			
			
			
			
			// For a premium app, interstitialActive is switched off, so no fetch starts.
			if(GameObject.Find("_KC Global Variable - do not destroy") == true){
				
				premiumApp = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().premiumApp;

				if(premiumApp == true){
					interstitialActive = false;
				}
			}
			
			if(interstitialActive == true){
				StartCoroutine(getIntersticials());
			}

		}



		// A ready image no longer matches the screen shape. Resetting started reruns the setup on
		// the next Update, and autoRotate makes the new fetch load both orientations.
		if( (orientation == "Landscape" && Screen.width < Screen.height) || 
		   (orientation == "Portrait" && Screen.width > Screen.height) ){

			if(isReady != string.Empty && autoRotateScreenOrientation == false){

				started = false;
				readyToShow = false;
				myRedirectFilename = string.Empty;
				autoRotateScreenOrientation = true;

			}
		}

	}
	
	
	
	
	
	
	
	/// <summary>
	/// Does nothing unless an image is ready. The name moves into myRedirectFilename and isReady is
	/// cleared so the same ad is not shown twice. The animation state is reset: savedTime 0 makes
	/// the first OnGUI tick fire at once.
	/// </summary>
	public void showKcInterstitial(){
		
		
		if(isReady != string.Empty){

			readyToShow = true;
			myRedirectFilename = isReady;
			isReady = string.Empty;

			sizeInterstitial = 1000;
			savedTime = 0;
			rotAngle = 0;
			blockCanvas();
		}
		
		
		
	}

	/// <summary>
	/// Disables every enabled GraphicRaycaster so UI canvases ignore taps while the ad covers the
	/// screen.
	/// </summary>
	public void blockCanvas(){

		grObjects = GameObject.FindObjectsOfType(typeof(GraphicRaycaster)) as GraphicRaycaster[];	
		if(grObjects != null && grObjects.Length > 0){
			
			int index = 0;
			
			foreach (GraphicRaycaster grObject in grObjects) {

				if(grObject.enabled == true){
					grObject.enabled = false;
				}else{
					grObjects[index] = null;
				}
				
				index++;
			}
		}
	}

	/// <summary>
	/// The Unity object test skips entries that were set to null and raycasters destroyed since
	/// blocking.
	/// </summary>
	void resumeCanvas(){
		
		if(grObjects != null && grObjects.Length > 0){
			foreach(GraphicRaycaster grObject in grObjects){
				if(grObject){
					grObject.enabled = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Draws only while readyToShow is true and the app is not premium.
	/// </summary>
	void OnGUI() {
		
		if (readyToShow && !premiumApp) {

			// Skips drawing while the loaded orientation no longer matches the screen shape and a
			// new image name is pending.
			if( (orientation == "Landscape" && Screen.width < Screen.height) || 
			   (orientation == "Portrait" && Screen.width > Screen.height) ){

				if(isReady != string.Empty){

					// die Grafik im Hintergrund muss neu geladen werden
					return;
				}
			}


			GUI.depth = setToFront;
			
			float heightInterstitial = 0;
			float widthInterstitial = 0;
			
			// With one orientation's image only (the screen turned while the ad shows), that one is drawn.
			if (((Screen.orientation == ScreenOrientation.AutoRotation || 
			     Screen.orientation == ScreenOrientation.Unknown) && 
			    Screen.width > Screen.height || 
			    
			    (Screen.orientation == ScreenOrientation.LandscapeLeft ||
			 Screen.orientation == ScreenOrientation.Landscape ||
			 Screen.orientation == ScreenOrientation.LandscapeRight)) && ImageLandscape != null || ImagePortrait == null) {

				heightInterstitial = ImageLandscape.height;
				widthInterstitial = ImageLandscape.width;
				
				
			}else {
				heightInterstitial = ImagePortrait.height;
				widthInterstitial = ImagePortrait.width;
			}
			
			
			
			
			// Fit scale of the image. For example, on a 1920x1080 screen with a 1024x768 image,
			// ratioY is about 1.406 and ratioX is 1.875, so myProportion is 1.406 and the 60 px
			// close button becomes about 84 px.
			float ratioY = Screen.height / heightInterstitial;
			float ratioX = Screen.width / widthInterstitial;

			if (ratioY < ratioX) {
				
				myProportion = ratioY;
				
			} else {
				myProportion = ratioX;
			}
			
			
			GUI.color = new Color(1,1,1,1);
			// An empty full-screen box is drawn as a backdrop behind the image.
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
			
			
			// The matrix is saved because RotateAroundPivot changes GUI.matrix; it is restored at
			// the end so other GUI drawing is not rotated.
			Matrix4x4 savedMatrix = GUI.matrix;
			
			
			// Ticks at most every 0.03 s of real time: +25 degrees and size divided by 1.2.
			// Starting from 1000, it takes 38 ticks to reach 1 or below (1000/1.2^38 ≈ 0.98), so
			// at least about 1.1 s. The angle then resets to 0.
			if(savedTime < Time.realtimeSinceStartup){
				
				rotAngle +=  25f;
				
				if(rotAngle >= 360){
					rotAngle = 0;
				}
				savedTime = Time.realtimeSinceStartup + 0.03f;
				
				sizeInterstitial = sizeInterstitial/1.2f ;
				
				if(sizeInterstitial<=1f){
					sizeInterstitial = 1f;
					savedTime = 1000000000000f;
					
					rotAngle = 0;
				}
				
			}
			
			Vector2 center = new Vector2(Screen.width/2, Screen.height/2);
			GUIUtility.RotateAroundPivot(rotAngle, center);
			
			
			GUI.color = new Color(1,1,1,1);

			// Centres an area 90% of screen/size in each axis. For example, with width 1000 and
			// size 1, x is 500-500+50=50 and the width is 900; with size 10, x is 455 and the
			// width is 90.
			Rect pos = new Rect(Screen.width / 2f - Screen.width / sizeInterstitial / 2 + (Screen.width / sizeInterstitial / 2) / 100 * 10 , 
			                    Screen.height / 2f - Screen.height / sizeInterstitial / 2 + (Screen.height / sizeInterstitial / 2) / 100 * 10,
			                    Screen.width / sizeInterstitial - Screen.width / sizeInterstitial / 100 * 10,
			                    Screen.height / sizeInterstitial - Screen.height / sizeInterstitial / 100 * 10);
			
			
			if (((Screen.orientation == ScreenOrientation.AutoRotation || 
			     Screen.orientation == ScreenOrientation.Unknown) && 
			    Screen.width > Screen.height ||
			    
			    (Screen.orientation == ScreenOrientation.LandscapeLeft ||
			 Screen.orientation == ScreenOrientation.Landscape ||
			 Screen.orientation == ScreenOrientation.LandscapeRight)) && ImageLandscape != null || ImagePortrait == null) {

				GUI.DrawTexture(pos,ImageLandscape, ScaleMode.ScaleToFit, false);

			} else {

				GUI.DrawTexture(pos,ImagePortrait, ScaleMode.ScaleToFit, false);
			}
			
			
			
			// Buttons appear only after the animation has finished.
			if(savedTime == 1000000000000f){
				
				bool myClick = false;
				
				GUI.color = new Color(1,1,1,1);
				// Visible close button in the top-right corner, drawn with myGuiStyle.
				if (GUI.Button(new Rect(Screen.width - 60f * myProportion , 0f, 60f * myProportion  , 60f * myProportion ), string.Empty, myGuiStyle)) {
					myClick = true;

				}
				
				
				// An invisible, larger 100*myProportion area, the Escape key, or the visible
				// button closes the ad. Closing restores the canvas, prefetches the next ad and
				// notifies AdPlayer.
				GUI.color = new Color(1,1,1,0);
				if (GUI.Button(new Rect(Screen.width - 100f * myProportion , 0f, 100f * myProportion  , 100f * myProportion ), string.Empty) || Input.GetKeyUp(KeyCode.Escape) || myClick == true) {
					readyToShow = false;
					resumeCanvas();
					StartCoroutine(getIntersticials());
					myClick = true;
					transform.parent.gameObject.GetComponent<AdPlayer>().QualatraInterstitial();
				}
				
				GUI.color = new Color(1,1,1, 0);
				// A tap anywhere else opens the ad link. myClick stops a close from also
				// triggering the redirect in the same pass.
				if (GUI.Button(new Rect(0f,0f,Screen.width, Screen.height), string.Empty)) {
					if(myClick == false){
						
						StartCoroutine(getRedirect(myRedirectURL, myRedirectFilename));
						
					}
					
					
					
				}
				GUI.color = new Color(1,1,1,1);
			}
			GUI.matrix = savedMatrix;
			
			
		}
		
		
	}
	
	
	
	
	
	
	
	/// <summary>
	/// Posts the app query fields plus the ad id, then opens the URL returned by the server.
	/// </summary>
	IEnumerator getRedirect(string url, string query){

		// Removes "_landscape" so both orientations report the same id; for example,
		// "abc_landscape" becomes "abc", giving a URL ending in "?abc".
		query = query.Replace("_landscape", string.Empty);

		url = url + "?" + query;

		WWWForm wwwf = new WWWForm();	
		
		string appQuery = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query;
		
		string[] qualatraQueryParts = appQuery.Split ("&"[0]);
		foreach (string part in qualatraQueryParts) {
			string[] qualatraQuery = part.Split ("="[0]);
			if (qualatraQuery[0] != string.Empty) {
				wwwf.AddField(qualatraQuery[0], qualatraQuery[1]);
			}

		}

		QualatraWeb.KCWeb kcWebRetrieveText = QualatraWeb.KCWeb.Instance;

		wwwf.AddField("pl", "y");
		wwwf.AddField("qualatraadid", query);
		
		kcWebRetrieveText.retrieveText (url, wwwf, 2, 7, true);
		
		while (!kcWebRetrieveText.status) {
			yield return null;
		}
		
		if (kcWebRetrieveText.error == null) {
			// Any "/?" in the returned URL is turned into "?" before it is opened.
			Application.OpenURL(kcWebRetrieveText.textResult.Replace("/?", "?"));

		} 
		
		
		kcWebRetrieveText.destroyInstance ();
	}
	
	
}
