/*
 * Downloads a banner image through QualatraWeb.KCWeb, draws it with the immediate-mode GUI at one
 * of nine screen anchors, and on a click fetches a redirect address and opens it. ShowAd and
 * RefreshAd go through createBanner, which starts the createBannerReal coroutine. That coroutine
 * polls the connection every frame, then fills in the texture, image size and flags that OnGUI
 * reads. OnGUI draws only while _bannerCreated and showBanner are set and premiumApp is not, and
 * it recomputes the layout each frame through placeBanner. RemoveAd clears loadingStatus, so a
 * download still in flight finishes without showing the banner.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QualatraBanner : MonoBehaviour
{	

	public bool printDebug;
	public bool showTestGUIButtons;
	private float guiRatio;
    [Space(20)]
	public float bannerSizeWidth = 320;
	public float bannerSizeHeight = 50;
    /// <summary>
    /// In the Windows or macOS editor this keeps the unreduced scale that placeBanner computes
    /// before applying the screen-diagonal divisors.
    /// </summary>
    public bool SimulatePhoneInEditor = true;

    private float placingx;
    private float placingy;

    private float sWidth;
    private float sHeigth;

    [Space(20)]	
	public bool LeftTop;
	public bool MiddleTop;
	public bool RightTop;
	public bool LeftMiddle;
	public bool Middle;
	public bool RightMiddle;
	public bool LeftBottom;
	public bool MiddleBottom;
	public bool RightBottom;
    [Space(20)]

	public int marginOverall;
	public int marginLeft;
	public int marginRight;
	public int marginTop;
	public int marginBottom;	
    private float myProportion;

	private float adX;
	private float adY;
	private float adBackgroundX;
	private string myBannerUrl;
	private string myBannerUrlAndroid = "https://ads.example/android/ad/houseads/houseads.pl";


	private string myRedirectURL;
	private string myRedirectURLAndroid = "https://ads.example/android/ad/appspot/redirect.pl";

	private Texture2D tempImage;
	private string myPictureName;

	private bool _bannerCreated;
	public Texture2D kcStandardImage;
	public Texture2D loadImage;
	public Texture2D backgroundTexture;

	public GameObject GlobalVariables;
	private bool premiumApp;

	private Rect rectBanner;
	public GUIStyle myGuiStyle;

    public int countBannerTry;

    public List<int>dontShowBannerOnLevel;

    /// <summary>
    /// Set true only by a download that succeeds while loadingStatus is still true, or by the test
    /// button.
    /// </summary>
    private bool showBanner;
    
	public bool bannerShowed;

	private bool error;

	private bool adOK;

	private float imageHeight;
	private float imageWidth;

    [Space(20)]
	public float waitTimeNextReload = 300;


	/// <summary>
	/// Assigned to GUI.depth, where lower values draw on top, so a large negative value puts the
	/// banner in front of other GUI.
	/// </summary>
	public int setToFront = -1000000;


	/// <summary>
	/// True while a download runs; RemoveAd clears it so a late result will not turn showBanner on.
	/// </summary>
	private bool loadingStatus;

    public bool KCAdsmanagerUsed = true;


	/// <summary>
	/// Keeps a 320x50 placeholder texture until a download replaces it, and reads premiumApp only
	/// if the global object exists.
	/// </summary>
	void Start(){
		sWidth = Screen.width;
		sHeigth = Screen.height;
		placingx = sWidth / 2;
		placingy = sHeigth / 2;
		tempImage = new Texture2D(320,50,TextureFormat.ARGB32,false);

		if (GameObject.Find ("_KC Global Variable - do not destroy")) {
			premiumApp = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().premiumApp;
		}

		myBannerUrl = myBannerUrlAndroid;
		myRedirectURL = myRedirectURLAndroid;
	
	} 


	/// <summary>
	/// Zeroing the image size makes OnGUI skip placeBanner until the new image arrives.
	/// </summary>
	public void createBanner(){
		_bannerCreated = true;
		imageHeight = 0;
		imageWidth = 0;

		if (printDebug) {
			Debug.Log ("Qualatra Banner --- create banner");
		}
		StartCoroutine (createBannerReal ());
	}

	public void RemoveAd(){
		error = false;
		showBanner = false;
        loadingStatus = false;
	}

	/// <summary>
	/// Clearing adOK makes CheckAd report "adNotOK" until this download succeeds; RefreshAd keeps
	/// the previous adOK.
	/// </summary>
	public void ShowAd(){

		adOK = false;
		error = false;

		createBanner ();

	}

	public void RefreshAd(){
		error = false;
		createBanner ();
	}

	/// <summary>
	/// error takes precedence over adOK.
	/// </summary>
	public string CheckAd(){
		if (error) {
			return "error";
		} else {
			if (adOK) {
				return "adOK";
			} else {
				return "adNotOK";
			}
		}

	}

	/// <summary>
	/// Only "top" and "bottom" set an anchor; any other string leaves all nine false, and
	/// placeBanner then keeps the last computed position.
	/// </summary>
	public void SetPosition(string position){

		LeftTop = false;
		MiddleTop = false;
		RightTop = false;
		LeftMiddle = false;
		Middle = false;
		RightMiddle = false;
		LeftBottom = false;
		MiddleBottom = false;
		RightBottom = false;


		if (position == "top") {
			MiddleTop = true;
		} else if (position == "bottom") {
			MiddleBottom = true;
		}

	}
    


	IEnumerator createBannerReal (){			

		if (printDebug) {
			  Debug.Log ("Qualatra Banner---t create banner");
			  DebugStreamer.messages.Add ("KcBanner---t create banner");
		}

		loadingStatus = true;

		WWWForm postRequest = new WWWForm ();
		// Start shows the banner without the global object too; its query is then empty.
		String globalQuery = GameObject.Find ("_KC Global Variable - do not destroy") ? GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().global_app_query : string.Empty;
		// Splits the query on '&' and each pair on '='; empty keys are skipped, so an empty query
		// adds no fields. For example "a=1&b=2" adds a=1 and b=2.
		string[] globalQueryArray = globalQuery.Split ("&" [0]);

		foreach (string kvp in globalQueryArray) {		
			string[] kvpArray = kvp.Split ("=" [0]);
			if (kvpArray [0] != string.Empty) {					
				postRequest.AddField (kvpArray [0], kvpArray [1]);
			}
		}

		postRequest.AddField ("pl", "y");

		QualatraWeb.KCWeb myCachedLocalConnection = QualatraWeb.KCWeb.Instance;

		myCachedLocalConnection.retrieveImage(myBannerUrl,postRequest,2,7,true);

		// Waits a frame at a time until the connection reports status true.
		while (myCachedLocalConnection.status == false) {		
			yield return null;
		}

		if (myCachedLocalConnection.error == null) {	
			if (printDebug) {
				Debug.Log ("Qualatra Banner---t create banner - i have connection");
				DebugStreamer.messages.Add ("KcBanner---t create banner - i have connection");
			}
			myPictureName = myCachedLocalConnection.filename;
			// The earlier texture is freed before the downloaded one replaces it.
			Destroy(tempImage);
			tempImage = myCachedLocalConnection.imageResult;		
			// Repeat wrap and Apply are set on the new texture before its size is read; a nonzero
			// imageHeight then lets OnGUI call placeBanner.
			tempImage.wrapMode = TextureWrapMode.Repeat;
			tempImage.Apply();
			imageHeight = tempImage.height;
			imageWidth = tempImage.width;
			_bannerCreated = true;
			bannerShowed = true;
            if (loadingStatus)
            {
                showBanner = true;
            }
			adOK = true;
		} else {
			imageHeight = 0;
			imageWidth = 0;
			if (printDebug) {
				Debug.Log ("Qualatra Banner---t create banner - i have NO connection : " + myCachedLocalConnection.error);
				DebugStreamer.messages.Add ("KcBanner---t create banner - i have NO connection");
			}
			error = true;
		}
		// Runs after the result fields have been read, on success and on failure.
		myCachedLocalConnection.destroyInstance ();		
		
		loadingStatus = false;


	}

	/// <summary>
	/// Scale is the smaller of screen/image ratios; in landscape the image sides are swapped so the
	/// scale matches portrait. For a 320x50 image, 1080x1920 gives ratios 38.4 and 3.375, and
	/// 1920x1080 gives 3.375 and 38.4, so both yield 3.375.
	/// </summary>
	void placeBanner(){
 
 
		sWidth = Screen.width;
		sHeigth = Screen.height;
		placingx = sWidth / 2;
		placingy = sHeigth / 2;


		float heightRatio = sHeigth / imageHeight;
		float widthRatio = sWidth / imageWidth;

		if (sHeigth < sWidth) {
			heightRatio = sHeigth / imageWidth;
			widthRatio = sWidth / imageHeight;
		}

		if (heightRatio < widthRatio) {
			myProportion = heightRatio;
		} else {
			myProportion = widthRatio;
		}




        // Diagonal in millimetres is pixels*25.4/dpi, with an unknown dpi of 0 taken as 300. The
        // checks run in ascending order, so the largest threshold passed wins. For example,
        // 1080x1920 at 160 dpi gives about 350 mm, so the divisor is 1.8 and 3.375 becomes 1.875.
        float dpi = Screen.dpi;
        if (dpi == 0) { dpi = 300; }
        float diag = Mathf.Sqrt(Mathf.Pow(sWidth * 25.4f / dpi, 2) + Mathf.Pow(sHeigth * 25.4f / dpi, 2));

        float tempprop = myProportion;
        if (diag > 200) { tempprop = myProportion / 1.5f; }
        if (diag > 250) { tempprop = myProportion / 1.7f; }
        if (diag > 300) { tempprop = myProportion / 1.8f; }
        if (diag > 400) { tempprop = myProportion / 1.9f; }
        if (diag > 500) { tempprop = myProportion / 2; }
        if (diag > 600) { tempprop = myProportion / 2.1f; }
        if (diag > 800) { tempprop = myProportion / 2.3f; }

        if (SimulatePhoneInEditor) {
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
                tempprop = myProportion;                
            }
        }
        // Recomputed from the screen on every call, so repeated frames do not compound the
        // divisor.
        myProportion = tempprop;

		if (LeftTop) {
			adX = (marginOverall + marginLeft) * myProportion;
			adY = (marginOverall + marginTop) * myProportion;
		}

		// Centred anchors subtract half the scaled design size from the screen centre. For
		// example, 540 - 160*3.375 = 0, so a 1080-pixel-wide screen is spanned exactly.
		if (MiddleTop) {
			adX = placingx - ((bannerSizeWidth / 2) * myProportion);
			adY = (marginOverall + marginTop) * myProportion;
		}

		if (RightTop) {
			adX = sWidth - ((bannerSizeWidth + marginOverall + marginRight) * myProportion);
			adY = (marginOverall + marginTop) * myProportion;
		}

		if (LeftMiddle) {
			adX = (marginOverall + marginLeft) * myProportion;
			adY = placingy - ((bannerSizeHeight / 2) * myProportion);
		}

		if (Middle) {
			adX = placingx - ((bannerSizeWidth / 2) * myProportion);
			adY = placingy - ((bannerSizeHeight / 2) * myProportion);
		}

		if (RightMiddle) {
			adX = sWidth - ((bannerSizeWidth + marginOverall + marginRight) * myProportion);
			adY = placingy - ((bannerSizeHeight / 2) * myProportion);
		}

		if (LeftBottom) {
			adX = (marginOverall + marginLeft) * myProportion;
			adY = sHeigth - ((bannerSizeHeight + marginOverall + marginBottom) * myProportion);
		}

		if (MiddleBottom) {
			adX = placingx - ((bannerSizeWidth / 2) * myProportion);
			adY = sHeigth - ((bannerSizeHeight + marginOverall + marginBottom) * myProportion);
		}

		if (RightBottom) {
			adX = sWidth - ((bannerSizeWidth + marginOverall + marginRight) * myProportion);
			adY = sHeigth - ((bannerSizeHeight + marginOverall + marginBottom) * myProportion);
		}

		// With scale 3.375, a 320x50 design becomes 1080x168.75 pixels.
		rectBanner = new Rect(adX, adY, bannerSizeWidth * myProportion, bannerSizeHeight * myProportion);

		if (printDebug) {
			Debug.Log ("Qualatra Banner---Show banner: rectBanner=" + rectBanner);
		}

	}

	void OnGUI() {	

		// Test buttons only toggle showBanner; they neither load nor place anything.
		if (showTestGUIButtons) {
			if (GUI.Button (new Rect (250, 147, 90, 50), "Hide KcB")) {
				showBanner = false;
			}
			if (GUI.Button (new Rect (250, 200, 90, 50), "Show KcB")) {
				showBanner = true;
			}
		}


		if (_bannerCreated && !premiumApp && showBanner == true) {
			GUI.depth = setToFront;
			GUIStyle labelStyle = new GUIStyle ();
			// Font size is 2.5% of the smaller screen side, floored; 1080x1920 gives min(27, 48) =
			// 27.
			labelStyle.fontSize = Mathf.Min (Mathf.FloorToInt ((Screen.width * 25) / 1000), Mathf.FloorToInt ((Screen.height * 25) / 1000));
			labelStyle.normal.textColor = new Color (0.9f, 0.9f, 0.9f, 1.0f);
			GUI.color = new Color (1f, 1f, 1f, 0.5f);
			if (MiddleBottom) {
				GUI.Label (new Rect (0f, Screen.height - labelStyle.fontSize - 1, 200f, 20f), "kci", labelStyle);
			}
			if (MiddleTop) {
				GUI.Label (new Rect (0f, 0, 200f, 20f), "kci", labelStyle);
			}

			Matrix4x4 svMatrix = GUI.matrix;
			// Until an image height is known, rectBanner keeps its previous value, which starts as
			// an empty rect.
			if (imageHeight > 0) {
				placeBanner ();
			}			
			myGuiStyle.normal.background = tempImage;
			GUI.color = new Color (0f, 0f, 0f, 1f);
			// A black strip starting at adBackgroundX spans the full width, extending 2 pixels
			// above and below the banner, and is itself clickable. It is drawn first so the banner
			// button lies on top.
			if (GUI.Button (new Rect (adBackgroundX, rectBanner.y - 2, Screen.width, rectBanner.height + 4), string.Empty)) {
				bannerShowed = true;
				if (printDebug) {
					Debug.Log ("Qualatra Banner CLICKED myRedirectURL=" + myRedirectURL + "///myPictureName=" + myPictureName);
				}
				StartCoroutine (getRedirect (myRedirectURL, myPictureName));
			}			
			GUI.color = new Color (1f, 1f, 1f, 1f);
			// The banner button draws with myGuiStyle, whose background is the downloaded texture.
			if (GUI.Button (rectBanner, string.Empty, myGuiStyle)) {
				bannerShowed = true;
				StartCoroutine (getRedirect (myRedirectURL, myPictureName));
			}
			GUI.matrix = svMatrix;
		}

	}

	/// <summary>
	/// Sends the picture name both as the URL query and as redirect_id, together with the global
	/// fields. On success it opens the returned text with "/?" collapsed to "?", so "a/?b=1"
	/// becomes "a?b=1".
	/// </summary>
	IEnumerator getRedirect (string url, string query){

		url = url + "?" + query;

		WWWForm postRequest = new WWWForm ();
		String globalQuery = GameObject.Find ("_KC Global Variable - do not destroy") ? GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().global_app_query : string.Empty;
		string[] globalQueryArray = globalQuery.Split ("&" [0]);

		foreach (string kvp in globalQueryArray) {		
			string[] kvpArray = kvp.Split ("=" [0]);
			if (kvpArray [0] != string.Empty) {							
				postRequest.AddField (kvpArray [0], kvpArray [1]);					
			}
		}
		postRequest.AddField ("redirect_id", query);
		postRequest.AddField ("pl", "y");
		QualatraWeb.KCWeb myCachedLocalConnection = QualatraWeb.KCWeb.Instance;

		myCachedLocalConnection.retrieveText (url, postRequest, 2, 5,true);
		while (myCachedLocalConnection.status == false) {
			yield return null;
		}

		if (myCachedLocalConnection.error == null) {
			Application.OpenURL (myCachedLocalConnection.textResult.Replace("/?","?"));
		}		

		myCachedLocalConnection.destroyInstance ();



	}
}
