/*
 * Shows a full-screen ad image either at launch (pread) or before the app quits (postad), then
 * moves on to the next scene, the age gate or Application.Quit. Awake picks the mode by whether
 * the persistent global-variables object already exists. It also settles the premium, family and
 * age-verification flags and builds a key=value query of app and device details, which Start
 * extends and stores on that object. GetAndroidPreAd posts that query and fills preAdImage from a
 * downloaded, bundled or cached image. OnGUI draws a spinner until the image is ready, then the
 * image with invisible buttons, and every exit leads to QuitWait, ageVerif or myloadLevel, chosen
 * by prePostAd, familyApp and ageVerification.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

using QualatraWeb;
using EvroNix;
using QualatraSave;

public class CallJavaBridge : MonoBehaviour {

	/// <summary>
	/// Request and click-through endpoints used in launch mode; Awake copies the postad pair below
	/// over both fields when the mode is postad, so later code reads only these two.
	/// </summary>
	private string myPreADUrl = "https://ads.vendor.example/android/ad/pread/pread.pl";
	private string myRedirectURL = "https://ads.vendor.example/android/ad/pread/redirect.pl";
	
	private string myPostADUrl = "https://ads.vendor.example/android/ad/postad/postad.pl";
	private string myPostRedirectURL = "https://ads.vendor.example/android/ad/pread/redirect.pl";

	private string myProdName;
	/// <summary>
	/// Holds either "pread" or "postad". It is set in Awake, switched back to "pread" when the app
	/// resumes, and read by every exit path to choose between quitting and moving on.
	/// </summary>
	private string prePostAd;
	/// <summary>
	/// Image file name without ".jpg", or null when there is no image; getRedirect sends it as the
	/// raw query of the click request.
	/// </summary>
	private string myPictureName;
	
	public GameObject GlobalVariables;
	
	/// <summary>
	/// Null until GetAndroidPreAd decodes an image; OnGUI shows the spinner while it is null, and
	/// ageVerif sets it back to null.
	/// </summary>
	private Texture2D preAdImage;
	public Texture2D loadingImage;
	
	public Texture exitButton;
	public Texture backgroundTexture;
	
	/// <summary>
	/// Fit scale of the current image: the smaller of the height and width ratios, so button sizes
	/// and offsets follow the drawn image. E.g. a 1280x720 screen and a 640x480 image give 720/480
	/// = 1.5 and 1280/640 = 2, so 1.5.
	/// </summary>
	private float myProportion = 1F;
	
	private GameObject ageVerificationCanvas;
	public string myAppName;
	public string myAppVersion;
	
	/// <summary>
	/// Set to "l" or "p" from the orientation; sent as r_adtype and used to pick cached files with
	/// or without "_landscape" in their names.
	/// </summary>
	private string requestedAdType;
	
	public string myBundleIdentifierAndroid;
	public string myBundleVersion;
	public int myBundleVersionCode;
	
	/// <summary>
	/// Top edge of the image in the portrait layout; rotAngle and savedTime step the spinner, and
	/// savedTime is reset to 0 once the ad shows.
	/// </summary>
	private float calculatePosition;
	private float rotAngle;
	private float savedTime;
	
	public int nextLevel;
	
	public string URLpage = "http://www.vendor.example";
	
	/// <summary>
	/// A single form shared by the ad request, the image download and the click request, so fields
	/// added by one request remain on it for the next.
	/// </summary>
	private WWWForm form;
	/// <summary>
	/// Query in key=value&amp;key=value form, split back into form fields later, so a value holding
	/// '&amp;' or '=' would break apart; the regex cleaning in Awake removes these from the name
	/// and device strings.
	/// </summary>
	private string myQuery = string.Empty;
	
	[Space(8)]
	public bool premiumApp;			// If it is not free (and does not SHOW ADS, so you have to set that up here)
	public bool familyApp;			// If it is a Kids app (so NO ADS will show no matter what you set at premiumApp), e.g. cat and cloud, ninja kids, superkittydog
	public bool ageVerification;		// If the app has INAPP or is a gambling app and needs the Age Verification, for example the Slots, HoKuPoKer
    public bool ageVerificationSamsung;     // ***Age Verification for Samsung***
	public bool ageVerificationHuawei;     // ***Age Verification for Huawei***
    public bool ageVerificationAmazon;     // ***Age Verification for Amazon***
	public bool noAgeGateShow;		// If you want that the entire 'Age Gate' window never shows. Here you can for example set that the higher Age gets automatically verified.
	
	private bool dieApp = false;
	
	/// <summary>
	/// Set by myloadLevel when optimizeAppSlow is on; it hides the image and its buttons while the
	/// background and label still draw.
	/// </summary>
	private bool StopShowingPread = false;
	/// <summary>
	/// Latches on the first frame the image is shown, so later frame-time spikes cannot bring the
	/// spinner back.
	/// </summary>
	private bool preadAlreadyShown = false;
	
	public bool useOptimizer = true;
	/// <summary>
	/// Counts OnGUI calls made while an image exists; the image appears only after more than 10 of
	/// them.
	/// </summary>
	private int waitFrames = 0;
	
	private int screenWidth;
	private int screenHeight;
	
	/// <summary>
	/// Set by ageVerif when it opens the age canvas; OnGUI then draws nothing and Escape is
	/// ignored.
	/// </summary>
	private bool stopGUI = false;
	
	/// <summary>
	/// Name of a cached image picked at random when the server gave no usable image. It stays empty
	/// when the image came from the download, the resources or the file cached under the reply's
	/// name. getRedirect passes longer waits when it is set.
	/// </summary>
	private string redirect_cache_id = string.Empty;
	
	private string versionQualatra = string.Empty;
	/// <summary>
	/// versionPatch and KGPVersion make up the small label OnGUI draws in a corner.
	/// </summary>
	private string versionPatch = string.Empty;
	private string KGPVersion = string.Empty;

    [Space(20)]
	public bool debugOn;			// Shows debug.log
	
	void Awake(){
		
		// The empty branch lets Android and the desktop editors continue; on any other platform
		// the component disables itself, so Start, Update and OnGUI never run.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor){
			
		}else{
			enabled = false;
			return;
		}
		
		// If another copy of this component already exists, this copy destroys its own object.
		// Destroy takes effect at the end of the frame, so the rest of Awake still runs for it.
		if(FindObjectsOfType(GetType()).Length >= 2){
			Destroy(gameObject);
		}
		
		// Without the optimizer both optimizer objects are switched off, and myloadLevel loads the
		// level itself instead of going through OptimizeScreen.
		if(!useOptimizer){
			if(GameObject.Find("Optimize Screen Resolution")){
				GameObject.Find("Optimize Screen Resolution").SetActive(false);
			}
			if(GameObject.Find("Background Screen Optimizer")){
				GameObject.Find("Background Screen Optimizer").SetActive(false);
			}
		}
		
		form = new WWWForm();
		
		// An empty identifier gets a fixed default, so the store checks below and the app_id field
		// always have text to work on.
		if(myBundleIdentifierAndroid == string.Empty){
		    Debug.LogWarning("NO myBundleIdentifierAndroid in CallJavaBridge.cs FOUND!!!! - Setting id to standard id.");
			
			if(myBundleIdentifierAndroid == string.Empty){
			    myBundleIdentifierAndroid = "com.vendor.preadplugintest";
			}
		}
        
		// Age Verification, Family
		if(myBundleIdentifierAndroid.Contains(".amazon.")){	// Age Verification for Amazon
			// Store builds are recognised by a segment of the bundle id: that store's own flag
			// replaces ageVerification and family mode is dropped. If several segments match, the
			// later check wins.
			ageVerification = ageVerificationAmazon;
			familyApp = false;
		}

		if(myBundleIdentifierAndroid.Contains(".samsung.")){	// Age Verification for Samsung
			ageVerification = ageVerificationSamsung;
			familyApp = false;
		}

		if(myBundleIdentifierAndroid.Contains(".huawei.")){	// Age Verification for Huawei
			ageVerification = ageVerificationHuawei;
			familyApp = false;
		}

		// Premium builds and ids containing ".underground" drop both the age gate and family mode,
		// overriding whatever the store checks set.
		if(myBundleIdentifierAndroid.Contains(".underground") || premiumApp == true){
			ageVerification = false;
			familyApp = false;
		}
		
		// The canvas reference is kept for ageVerif to show later; when no verification is needed
		// the canvas is switched off.
		if(ageVerification == true){
			if(GameObject.Find("Qualatra Age Verification")){
				GameObject.Find("Qualatra Age Verification").SetActive(true);
				ageVerificationCanvas = GameObject.Find("Qualatra Age Verification");
			}
			
		}else{
			if(GameObject.Find("Qualatra Age Verification")){
				GameObject.Find("Qualatra Age Verification").SetActive(false);
			}
		}
		
		// Missing version and name fields get placeholder values and a warning, so the query below
		// never has an empty app field.
		if(myAppVersion == string.Empty){
		    Debug.LogWarning("NO myAppVersion in CallJavaBridge.cs FOUND!!!! - Setting id to standard id.");
			myAppVersion = "1.0";
		}
		
		if(myBundleVersion == string.Empty){
		    Debug.LogWarning("NO myBundleVersion in CallJavaBridge.cs FOUND!!!! - Setting id to standard id.");
			
			if(myBundleVersion == string.Empty){
			    myBundleVersion = "1.0";
			}
		}
		
		if(myBundleVersionCode == 0){
		    Debug.LogWarning("NO myBundleVersionCode in CallJavaBridge.cs FOUND!!!! - Setting id to standard id.");
			
			if(myBundleVersionCode == 0){
			    myBundleVersionCode = 0;
			}
		}
		
		if(myAppName == string.Empty){
		    Debug.LogWarning("NO myAppName in CallJavaBridge.cs FOUND!!!! - Setting id to standard id.");
			
			if(myAppName == string.Empty){
			    myAppName = "Test";
			}
		}
		
		
		// The global object is created once and survives scene loads. Its absence therefore marks
		// the first pass at launch (pread), and its presence any later pass (postad). It carries
		// the flags and the query to the coroutine and other scenes.
		GameObject global = GameObject.Find ("_KC Global Variable - do not destroy");
		if(!global){
			global = Instantiate (GlobalVariables) as GameObject;
			global.name = "_KC Global Variable - do not destroy";
			DontDestroyOnLoad(global);
			
			prePostAd = "pread";
		
			GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_postpread = "pread";
			
		}else{
			
			prePostAd = "postad";
			GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_postpread = "postad";
		}
		
		// The postad endpoints replace the launch ones here, so the coroutine and getRedirect need
		// no mode check of their own.
		if(prePostAd == "postad"){
			myPreADUrl = myPostADUrl;
			myRedirectURL = myPostRedirectURL;
		}
		
		// Set Premium App Value
		if(premiumApp == true){
			// Only true is written, so a premium or family flag set by an earlier pass stays set.
			GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().premiumApp = true;
		}
			
		// Family App Value
		if(familyApp == true){
			GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().familyApp = true;
		}

		// Age Verification
		GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().ageVerification = ageVerification;

		// The name is lowercased and reduced to a-z and 0-9 before it goes into the query, e.g.
		// "My App 2!" becomes "myapp2".
		myAppName = myAppName.ToLower();
		myAppName = Regex.Replace(myAppName, @"[^a-z0-9]+", string.Empty);
		GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_name = myAppName;
		
		// The id and device strings keep only letters, digits and dots, e.g. a device name "Pixel
		// 7 (Test)" becomes "Pixel7Test".
		myBundleIdentifierAndroid = Regex.Replace(myBundleIdentifierAndroid, @"[^a-zA-Z0-9\.]+", string.Empty);
        string clean_device_name_string    = Regex.Replace(SystemInfo.deviceName, @"[^a-zA-Z0-9\.]+", string.Empty);
		string clean_device_model_string   = Regex.Replace(SystemInfo.deviceModel, @"[^a-zA-Z0-9\.]+", string.Empty);
		string clean_device_type_string    = Regex.Replace(SystemInfo.deviceType.ToString(), @"[^a-zA-Z0-9\.]+", string.Empty);
		string clean_operatingSystem_string= Regex.Replace(SystemInfo.operatingSystem, @"[^a-zA-Z0-9\.]+", string.Empty);
		
        // The brand field reuses the cleaned device name, and the fingerprint block starts with
        // its own '&' so it joins straight onto the app_la value.
        string brand = clean_device_name_string;
        string build_fingerprint = "&build_fingerprint=device:" + clean_device_name_string + ".model:" + clean_device_model_string + ".type:" + clean_device_type_string + "&build_model=" + clean_device_model_string + "&build_brand=" + brand + "&app_code=" + myBundleVersionCode;
		
		// Order of the query: app fields, fingerprint block, user id and OS, then CPU count and
		// the two memory sizes on the next line.
		myQuery = "own_apps=&app_ver=" + myAppVersion + "&app_name=" + myAppName + "&app_id=" + myBundleIdentifierAndroid + "&app_la=" + Application.systemLanguage + build_fingerprint + "&user_id=" + SystemInfo.deviceUniqueIdentifier + "&sysos=" + clean_operatingSystem_string;
		
		myQuery = myQuery + "&cpus=" + SystemInfo.processorCount + "&smemory=" + SystemInfo.systemMemorySize + "&gmemory=" + SystemInfo.graphicsMemorySize;
		
		GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_build_id = myBundleIdentifierAndroid;
		
		// App Version
		versionQualatra = "V" + GameObject.Find ("About").GetComponent<About>().verQualatra.ToString();
		// This line needs an active object named About with an About component in the scene.
		versionPatch = GameObject.Find ("About").GetComponent<About>().patchVersion().ToString();
		
	// The loading indicator stays off while the ad screen is up; myloadLevel turns it back on.
	if(GameObject.Find("Loading Indicator")){
		GameObject.Find("Loading Indicator").GetComponent<loadingActivityIndicator>().enabled = false;
	}
	
	}
	
	/// <summary>
	/// Asks Google Play services through JNI whether they can be used with the current Unity
	/// activity; result code 0 means available. It needs an Android runtime with these Java classes
	/// present.
	/// </summary>
	public bool IsPlayServicesAvailable()
	{
		AndroidJavaClass GoogleApiAvailability = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
		AndroidJavaObject googleApiObject = GoogleApiAvailability.CallStatic<AndroidJavaObject>("getInstance");
		AndroidJavaClass UnityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject context = UnityClass.GetStatic<AndroidJavaObject>("currentActivity");
		//Check for Play Services
		int resultCode = googleApiObject.Call<int>("isGooglePlayServicesAvailable", context);
		if (resultCode == 0) return true;
		else return false;
	}
	
	void Start () {
		if(debugOn){ Debug.Log ("Pread ----- Start");}
		
		// With noAgeGateShow, a stored age of zero or less is replaced by 1900 in PlayerPrefs and
		// the global object. ageVerif then finds a non-zero value and skips the canvas. A year
		// already stored is kept.
		if(noAgeGateShow == true && PlayerPrefs.GetInt(AgeModule.Instance.playerPrefsTag, 0) <= 0){
			PlayerPrefs.SetInt(AgeModule.Instance.playerPrefsTag, 1900);
			GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().ageVerifYear = 1900;
		}
		
		// The bundled version text loses its newlines and tabs for the label; without the asset
		// the label shows a fixed fallback.
		TextAsset textAsset = (TextAsset)(Resources.Load("KGPversion"));

		if(textAsset != null){
			if(debugOn){ Debug.Log ("Pread -----KGP VERSION: " + textAsset.text.ToString());}
			KGPVersion = textAsset.text.ToString();
			KGPVersion = KGPVersion.Replace("\n", string.Empty);
			KGPVersion = KGPVersion.Replace("\t", string.Empty);
		}else{
			KGPVersion = "<=14";
		}

		if(GameObject.Find("About")){
			// The About string is added after a '&', so it must already be in key=value&... form
			// for the split in GetAndroidPreAd.
			myQuery = myQuery + "&" + GameObject.Find ("About").GetComponent<About>().alltogether;
		}
		// The finished query is stored on the global object, and the coroutine reads it back from
		// there.
		GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query = myQuery;
		
		PlayerPrefs.SetInt ("HomeButtonPressedInGame", 0);

		if(debugOn){ Debug.Log ("Pread ----- Start at the End");}
		
		StartCoroutine(GetAndroidPreAd());
        
	}

	/// <summary>
	/// Requests an ad and either sets preAdImage or sends the screen straight down its exit path.
	/// With a reply URL, the sources are tried in order: the file cached under the URL's last
	/// segment, a bundled resource of that name, a fresh download, then a random cached file. With
	/// a failed request, a random cached file matching the orientation is used.
	/// </summary>
	IEnumerator GetAndroidPreAd(){
			string url;
			string query = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query;
			// Landscape ("l") when the screen is wider than tall under auto or unknown
			// orientation, or when orientation is fixed to landscape; otherwise portrait. E.g.
			// 1920x1080 with AutoRotation gives "l".
			if( ( Screen.width > Screen.height && (Screen.orientation == ScreenOrientation.AutoRotation || Screen.orientation == ScreenOrientation.Unknown) ) || (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight || Screen.orientation == ScreenOrientation.LandscapeLeft) ){
			requestedAdType = "l";
			}else{
			requestedAdType = "p";
			}
			query = query + "&r_adtype=" + requestedAdType;
			// Each '&' piece becomes a form field, e.g. "app_ver=1.0" gives field app_ver with
			// value 1.0. Only the text between the first and second '=' is kept as the value. A
			// piece with an empty key, such as the one after a trailing '&', is skipped.
			string [] qValue = query.Split('&');
			foreach(string s in qValue){
				string [] split  = s.Split('=');
				if(split[0] != string.Empty){
				form.AddField(split[0] ,split[1]);
				}
			}
			form.AddField("pl","y");
	
			KCWeb myWeb = KCWeb.Instance;
			// KCWeb runs the request; the coroutine polls its status flag once per frame, then
			// reads error and textResult.
			myWeb.retrieveText(myPreADUrl, form, true, 2f, 3f);
			while(!myWeb.status){
				yield return null;
			}
				
				// Premium and family builds still send the request but never show an ad. In postad
				// they quit. In pread they go to the next level, or to ageVerif when age
				// verification is on.
				if(premiumApp == true || familyApp == true){
					if(ageVerification == false){
						if(prePostAd == "postad"){
							StartCoroutine(QuitWait());
						}else{
							myloadLevel();
						}
						yield break;
					}
				}
		
				if(premiumApp == true || familyApp == true){
				if(ageVerification == true){
						if(prePostAd == "postad"){
							StartCoroutine(QuitWait());
						}else{
							ageVerif();
						}
						yield break;
					}
				}
				
			if(premiumApp == false && familyApp == false){
			// Only free, non-family builds reach the image search; a failed request goes to the
			// cached-file branch further down.
			if(myWeb.error == null){
			
				url = myWeb.textResult;
			
				if(url.Contains("http:/") || url.Contains("https:/")){

				// The reply is an image URL, and its last path segment names the cache file, e.g.
				// ".../ads/com.example.game.jpg" gives "com.example.game.jpg".
				string filename = url.Replace ("\n", string.Empty);
                string myFileName = null;
				if (filename.Contains ("http:/") || filename.Contains ("https:/")) {
					int lastIndex = filename.LastIndexOf ('/');
					if (lastIndex != -1) {
						myFileName = filename.Substring (lastIndex + 1);
					}
				}
                
                // KCSave returns the cache folder; its files are the fallback pool below.
                string pathString = KCSave.createdirectories("prepostad");

                string myPath = Path.Combine(pathString, myFileName);
				
				if(debugOn){ Debug.Log ("Pread ----- myPath exists?: " + myPath + " filename: " + myFileName);}
					
				// A file already cached under that name is read directly. Otherwise a bundled
				// resource in the pp folder is tried, loaded as a TextAsset so its raw bytes can
				// be decoded.
				if(File.Exists(myPath) == false || myFileName == null){
					
					TextAsset assetFile = Resources.Load("_QualatraBasic/pp/"+myFileName) as TextAsset;
					if(debugOn){ Debug.Log ("Pread ----- Prepostad found int Resources???? _QualatraBasic/pp/"+myFileName+".jpg");}
					if(assetFile != null){
					if(debugOn){ Debug.Log ("Pread ----- Prepostad found in Resources: _QualatraBasic/pp/"+myFileName+".jpg");}
						// The 4x4 texture is only a starting size; LoadImage resizes it to the
						// decoded image.
						preAdImage = new Texture2D(4, 4, TextureFormat.RGB24, false);
						preAdImage.LoadImage (assetFile.bytes);
						myPictureName = myFileName.Replace ( ".jpg", string.Empty);
						
					}else{
					
					if(debugOn){ Debug.Log ("Pread ----- File does NOT exist");}
					KCWeb myWeb2 = KCWeb.Instance;
					// The download reuses the shared form, and a successful result is written to
					// the cache under its name, so a later run takes the cached branch.
					myWeb2.retrieveBinary(filename, form, 2f, 7f, true);
					while(!myWeb2.status){
						yield return null;
					}

					if(myWeb2.error == null){
					File.WriteAllBytes(myPath,myWeb2.bytesResult);

					preAdImage = new Texture2D(4, 4, TextureFormat.RGB24, false);
					preAdImage.LoadImage (myWeb2.bytesResult);
					
					myPictureName = myFileName.Replace ( ".jpg", string.Empty);
					if(debugOn){ Debug.Log ("Pread ----- File loaded: " + myPictureName);}
					}else{
					if(debugOn){ Debug.Log ("Pread ----- 1 Get Random Local File");}
						// When the download fails, a random cached file whose name contains "com."
						// and ".jpg" is shown instead; this pool ignores orientation.
						DirectoryInfo dir = new DirectoryInfo(pathString);
						FileInfo[] info = dir.GetFiles();
						int j = 0;
						// At most 1001 names are collected: j is checked after each add and the
						// loop stops once it passes 1000, so the 1003-slot array never overflows.
						string[] ad = new string [1003];
						foreach (FileInfo f in info)
						{
							if(f.Name.Contains("com.") && f.Name.Contains(".jpg")){
								ad[j] = f.Name;
								j++;
								if(j > 1000){
									break;
								}
							}
						}
						
						if(j > 0){
						// Random.Range on ints excludes the upper bound, so with j = 3 the index
						// is 0, 1 or 2.
						myPictureName = ad[UnityEngine.Random.Range(0, j)];
						byte[] imageData = File.ReadAllBytes(pathString + "/" + myPictureName);
						
						preAdImage = new Texture2D(4, 4, TextureFormat.RGB24, false);
						preAdImage.LoadImage (imageData);
					    myPictureName = myPictureName.Replace ( ".jpg", string.Empty);
						redirect_cache_id = myPictureName; 
						if(debugOn){ Debug.Log ("Pread ----- 2 Get Random Local File: " + myPictureName);}
						
						}else{
						redirect_cache_id = string.Empty;
						preAdImage = null;
						myPictureName = null;
						
						}
					}
					myWeb2.destroyInstance();
					}

		
				}else if(myFileName != null){
						byte[] imageData = File.ReadAllBytes(myPath);
						preAdImage = new Texture2D(4, 4, TextureFormat.RGB24, false);
						preAdImage.LoadImage (imageData);
					    myPictureName = myFileName.Replace ( ".jpg", string.Empty);
						if(debugOn){ Debug.Log ("Pread ----- 3 Get Local File: " + myPictureName);}
				}
				}
				// In pread mode with the optimizer, the next level goes to
				// OptimizeScreen.LoadLevel now, while the ad is still up; closing the ad later
				// goes through LoadLevelAndOptimize in myloadLevel.
				if(useOptimizer == true && prePostAd == "pread"){
					GameObject.Find("Optimize Screen Resolution").GetComponent<OptimizeScreen>().LoadLevel(nextLevel);
				}
				// Without an image, the screen moves on as it does with no reply and no cached image.
				if(preAdImage == null){
					if(prePostAd == "postad"){
						StartCoroutine(QuitWait());
					}else{
						myloadLevel();
					}
				}
					
			}else{
			// After a failed request only cached files matching the requested orientation count:
			// names with "_landscape" for "l", names without it for "p".
			if(debugOn){ Debug.Log ("Pread ----- Are Local Files avaiable?");}
                
                string pathString = KCSave.createdirectories("prepostad");
                
                DirectoryInfo dir = new DirectoryInfo(pathString);
				FileInfo[] info = dir.GetFiles();
				int j = 0;
			    string[] ad = new string [1003];
			    foreach (FileInfo f in info)
				{
				    if(f.Name.Contains("com.")  && f.Name.Contains(".jpg")){
                        if((requestedAdType == "l" && f.Name.Contains("_landscape")) || (requestedAdType == "p" && !f.Name.Contains("_landscape"))){
						    ad[j] = f.Name;
						    j++;
						    if(j > 1000){
							    break;
						    }
                        }
					}
			    }
					
				if(j > 0){
					myPictureName = ad[UnityEngine.Random.Range(0, j)];
					byte[] imageData = File.ReadAllBytes(pathString + "/" + myPictureName);
					preAdImage = new Texture2D(4, 4, TextureFormat.RGB24, false);
					preAdImage.LoadImage (imageData);
					myPictureName = myPictureName.Replace ( ".jpg", string.Empty);
					redirect_cache_id = myPictureName;
					if(debugOn){ Debug.Log ("Pread ----- Are Local Files awayable? yes " + myPictureName);}
				}else{
					// With no cached file at all there is nothing to show, so the screen leaves at
					// once.
					preAdImage = null;
					myPictureName = null;
					redirect_cache_id = string.Empty;
					if(prePostAd == "postad"){
						StartCoroutine(QuitWait());
					}else{
						myloadLevel();
					}
				}
			}
			 		
			myWeb.destroyInstance();
				}else{
					if(prePostAd == "postad"){
						StartCoroutine(QuitWait());
					}else{
						myloadLevel();
					}
				}
	}
	
	
	
	void OnGUI(){
		if(stopGUI == true){
			return;
		}
		// These start as the real screen size and are swapped below when the screen's shape
		// disagrees with the orientation.
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		
		GUI.depth = 0;
		
		if(preAdImage){
		waitFrames = waitFrames + 1;
		}
		
		Matrix4x4 matrixBackup = GUI.matrix;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundTexture);
		
		GUIStyle myStyle = new GUIStyle();
		// Font size is 2.5% of the shorter side in integer arithmetic, e.g. 1920x1080 gives
		// min(48, 27) = 27.
		myStyle.fontSize = Mathf.Min(Mathf.FloorToInt(Screen.width * 25 / 1000), Mathf.FloorToInt(Screen.height * 25 / 1000));
        myStyle.normal.textColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
		
		// If landscape is expected but the screen reports portrait, the sizes are swapped and the
		// resolution is set to the swapped values. The label is then drawn rotated 90 degrees
		// about the bottom-right corner.
		if((Screen.width > Screen.height && (Screen.orientation == ScreenOrientation.AutoRotation || Screen.orientation == ScreenOrientation.Unknown)) || (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight || Screen.orientation == ScreenOrientation.LandscapeLeft)){
			if(Screen.width < Screen.height){
				screenWidth = Screen.height;
				screenHeight = Screen.width;
				Screen.SetResolution(Screen.height, Screen.width, true);
			}
			
            float angle = 90.0f;
            Vector2 screenSize = new Vector2(screenWidth, screenHeight);
            GUIUtility.RotateAroundPivot(angle, screenSize);

			GUI.Label(new Rect(screenWidth - (myStyle.fontSize * 7), screenHeight, 200, 50), versionPatch + " " + KGPVersion, myStyle);
			
		}else{
			if(Screen.width > Screen.height){
				screenWidth = Screen.height;
				screenHeight = Screen.width;
				Screen.SetResolution(Screen.height, Screen.width, true);
			}
			GUI.Label(new Rect(0, screenHeight - myStyle.fontSize - 1, 200, 20), versionPatch + " " + KGPVersion, myStyle);
		}
		// Restoring the matrix keeps the label rotation from reaching the ad and its buttons.
		GUI.matrix = matrixBackup;
		
		// The ad replaces the spinner only when the image exists and the frame time is steady:
		// smoothDeltaTime under 0.1 s after more than 10 counted frames. After the first time,
		// preadAlreadyShown keeps it up.
		if(preAdImage && ((Time.smoothDeltaTime < 0.1f && waitFrames > 10) || (preadAlreadyShown == true))){
			preadAlreadyShown = true;
			savedTime = 0;
			
		if(StopShowingPread == false){
			// Landscape layout: the image is fitted to the screen with a visible exit button at
			// top right. A clear button over the upper half, below a 25-unit strip, opens the
			// redirect; the lower half closes.
			if((Screen.width > Screen.height && (Screen.orientation == ScreenOrientation.AutoRotation || Screen.orientation == ScreenOrientation.Unknown)) || (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight || Screen.orientation == ScreenOrientation.LandscapeLeft)){
	
				float resizeHeight = (float) screenHeight / preAdImage.height;
				float resizeWidth  = (float) screenWidth / preAdImage.width;
				if(resizeHeight < resizeWidth){
					myProportion = resizeHeight;
				}else{
					myProportion = resizeWidth;
				}
				
				GUI.DrawTexture(new Rect(0, 0, screenWidth, screenHeight), preAdImage, ScaleMode.ScaleToFit, false);

				
				GUI.color = Color.white;

				// The exit button is 20 by 20 scaled units, 1 unit from the top and right edges.
				// Closing quits in postad, goes to ageVerif when age checks apply outside family
				// mode, and otherwise calls myloadLevel.
				if(GUI.Button(new Rect(screenWidth - (21 * myProportion), 1 * myProportion, 20 * myProportion, 20 * myProportion), exitButton, GUIStyle.none)){
					if(prePostAd == "postad"){
						StartCoroutine(QuitWait());
					}else if(familyApp == false && ageVerification == true){
						ageVerif();
					}else{
						myloadLevel();
					}
					
                }
				// Alpha 0 hides the following buttons and their labels while they still take
				// clicks.
				GUI.color = new Color(1f, 1f, 1f, 0f);
				if(GUI.Button(new Rect(0, 25 * myProportion, (screenWidth), ((screenHeight / 2) - (25 * myProportion))), "1 Button")){
					StartCoroutine(getRedirect(myRedirectURL, myPictureName));
				}
				
				if(GUI.Button(new Rect(0, (screenHeight / 2), (screenWidth), (screenHeight / 2)), "2 Button")){
					if(prePostAd == "postad"){
						StartCoroutine(QuitWait());
					}else if(familyApp == false && ageVerification == true){
						ageVerif();
					}else{
						myloadLevel();
					}
				}
			
			}else{
				
			GUI.DrawTexture(new Rect(0, 0, screenWidth, screenHeight), preAdImage, ScaleMode.ScaleToFit, false);
			float resizeHeight = (float) screenHeight / preAdImage.height;
			float resizeWidth  = (float) screenWidth / preAdImage.width;
			if(resizeHeight < resizeWidth){
					myProportion = resizeHeight;
				}else{
					myProportion = resizeWidth;
				}
				
				// The fitted image is centred vertically, so this is its top edge. E.g. a 720x1280
				// screen and a 480x800 image give proportion 1.5 and 640 - 400*1.5 = 40. The click
				// area then runs from y 640 to 662.5, and close starts at 664.
				calculatePosition = (screenHeight / 2) - ((preAdImage.height / 2) * myProportion);
				
				GUI.color = Color.white;
				if(GUI.Button(new Rect(screenWidth - (21 * myProportion), 1 * myProportion, 20 * myProportion, 20 * myProportion), exitButton, GUIStyle.none)){
					if(prePostAd == "postad"){
						StartCoroutine(QuitWait());
					}else if(familyApp == false && ageVerification == true){
						ageVerif();
					}else{
						myloadLevel();
					}
					
                }
				GUI.color = new Color(1f, 1f, 1f, 0f);
				// A larger transparent 30 by 30 close button overlaps the visible exit button.
				if(GUI.Button(new Rect(screenWidth - (31 * myProportion), 1 * myProportion, 30 * myProportion, 30 * myProportion), "HHHHHHHHHALO")){
					if(prePostAd == "postad"){
						StartCoroutine(QuitWait());
					}else if(familyApp == false && ageVerification == true){
						ageVerif();
					}else{
						myloadLevel();
					}
					
                }
				
				GUI.color = new Color(1f, 1f, 1f, 0f);
				if(GUI.Button(new Rect(0, (screenHeight / 2), (screenWidth), (calculatePosition -(screenHeight / 2)) + (415 * myProportion)), "1 Button")){
					StartCoroutine(getRedirect(myRedirectURL, myPictureName));
				}
				
				if(GUI.Button(new Rect(0, calculatePosition + (416 * myProportion), (screenWidth), (screenHeight)), "2 Button")){
					if(prePostAd == "postad"){
						StartCoroutine(QuitWait());
					}else if(familyApp == false && ageVerification == true){
						ageVerif();
					}else{
						myloadLevel();
					}
				}
			}
		}
		}else{
			// Spinner: loadingImage at one fifth of its fitted size, centred, and turned 30
			// degrees each 0.1 s of real time, wrapping to 0 at 360.
			float resizeHeight = (float) screenHeight / loadingImage.height;
			float resizeWidth  = (float) screenWidth / loadingImage.width;
			if(resizeHeight < resizeWidth){
				myProportion = resizeHeight;
			}else{
				myProportion = resizeWidth;
			}
			
			Matrix4x4 matrixBackup2 = GUI.matrix;
				if(savedTime < Time.realtimeSinceStartup){
					rotAngle = rotAngle + 30;
					if(rotAngle >= 360){
						rotAngle = 0;
					}
					savedTime = Time.realtimeSinceStartup + 0.1f;
				}
			Vector2 screenSize = new Vector2(screenWidth / 2, screenHeight / 2);
			GUIUtility.RotateAroundPivot(rotAngle, screenSize);
			
			GUI.DrawTexture(new Rect((screenWidth / 2f) - ((loadingImage.width / 2f) * myProportion / 5), (screenHeight / 2f) - ((loadingImage.height / 2f) * myProportion / 5), (loadingImage.width * myProportion / 5), (loadingImage.height * myProportion / 5)), loadingImage);
			GUI.matrix = matrixBackup2;
		}
	}
	
	/// <summary>
	/// With no stored age (0), the age canvas is shown and the ad GUI stops, leaving the rest to
	/// that canvas. Otherwise the stored year goes to the global object and the next level loads.
	/// </summary>
	public void ageVerif(){
			if(PlayerPrefs.GetInt(AgeModule.Instance.playerPrefsTag, 0) == 0){
				ageVerificationCanvas.SetActive(true);
				preAdImage = null;
				stopGUI = true;
			}else{
				GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().ageVerifYear = PlayerPrefs.GetInt(AgeModule.Instance.playerPrefsTag);
				myloadLevel();
			}
	}
	/// <summary>
	/// Sends a click on the ad. The image name, minus "_landscape", is the raw query of the
	/// redirect URL, e.g. "com.example.game_landscape" gives "?com.example.game". A text reply is
	/// opened as a URL with "/?" shortened to "?". Then the screen leaves the same way as the close
	/// button, whether or not the request worked.
	/// </summary>
	private IEnumerator getRedirect(string url, string query){
			query = query.Replace ("_landscape", string.Empty);
			url = url + "?" + query;
			
			KCWeb myWeb = KCWeb.Instance;

			// myForm is the shared form, so the click also carries the ad request fields;
			// redirect_cache_id is added even when empty.
			form.AddField("pl","y");
			WWWForm myForm = form;
			myForm.AddField("redirect_cache_id",redirect_cache_id);
			// A click on a randomly cached image passes 8f and 10f to retrieveText instead of 3f
			// and 7f.
			if(redirect_cache_id != string.Empty){
			myWeb.retrieveText(url, myForm, 8f, 10f);
			}else{
			myWeb.retrieveText(url, myForm, 3f, 7f);
			}
			while(!myWeb.status){
				yield return null;
			}
			
			if(myWeb.error == null){
				string loadURL = myWeb.textResult;

				Application.OpenURL(loadURL.Replace("/?","?"));
			}
				
		myWeb.destroyInstance();
		
		if(prePostAd == "postad"){
						StartCoroutine(QuitWait());
		}else if(familyApp == false && ageVerification == true){
						ageVerif();
					}else{
						myloadLevel();
					}
	}
	
	/// <summary>
	/// Escape, which is also the Android back key, closes the ad like the exit button unless the
	/// age canvas has taken over.
	/// </summary>
	void Update () {
		if(Input.GetKeyUp(KeyCode.Escape)){
			if(stopGUI == false){
				if(prePostAd == "postad"){
					StartCoroutine(QuitWait());
				}else if(familyApp == false && ageVerification == true){
						ageVerif();
					}else{
						myloadLevel();
					}
			}
		}
	}
	
	/// <summary>
	/// On resume the mode becomes "pread", so later closes lead to the next level or the age gate
	/// instead of quitting; the endpoints chosen in Awake stay unchanged.
	/// </summary>
	void OnApplicationPause(bool isPaused) {
		if(!isPaused) {
			prePostAd = "pread";
		}
	}
	
	/// <summary>
	/// Quits in its first step and never yields; Application.Quit has no effect in the editor.
	/// </summary>
	private IEnumerator QuitWait(){
		if(debugOn){ Debug.Log("CallJavaBridge: quit now");}
        dieApp = true;
        Application.Quit();
		yield break;
	}
	
	/// <summary>
	/// Turns the loading indicator back on and loads nextLevel. With the optimizer it goes through
	/// LoadLevelAndOptimize, which needs the optimizer object, and hides the ad first when
	/// optimizeAppSlow is set. Without it, optimizeAppSlow is cleared and an async load starts
	/// unless a level is already loading, so repeated clicks start no second load.
	/// </summary>
	private void myloadLevel(){
		
		if(GameObject.Find("Loading Indicator")){
		GameObject.Find("Loading Indicator").GetComponent<loadingActivityIndicator>().enabled = true;
		}
		
		if(useOptimizer == true){
			if(GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeAppSlow == true){
				StopShowingPread = true;
			}
			GameObject.Find("Optimize Screen Resolution").GetComponent<OptimizeScreen>().LoadLevelAndOptimize(nextLevel);
		}else{
			if(GameObject.Find ("_KC Global Variable - do not destroy")){
				GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeAppSlow = false;
			}

			if (!Application.isLoadingLevel) {
				Application.LoadLevelAsync (nextLevel);
			}
		}
	}
}
