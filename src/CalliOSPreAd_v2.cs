/*
 * Holds settings and run state for an iOS pre-roll ad screen as a MonoBehaviour: the ad and
 * redirect endpoints, textures for the ad, loading image, exit button and background, the app and
 * bundle identity, device-permission flags and debug switches. The class declares fields only, so
 * its values come from Inspector assignments or from code that reads them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;
using System;
using Object = UnityEngine.Object;
using System.Security.Policy;

public class CalliOSPreAd_v2 : MonoBehaviour {
	private string myPreADUrl = "https://iphone.adserver.example/games/ad/pread/pread_unity.pl";
	private string myRedirectURL = "https://iphone.adserver.example/games/ad/pread/redirect.pl";
	/// <summary>
	/// Starts at 1, a neutral scale multiplier.
	/// </summary>
	private float myProportion = 1f;
	public string URLpage = "http://www.shop.example";
	string prePostAd = "pread";
	public bool useOptimizer = true;
	private string myProdName;
	private string myAppNativeInfos;
	private string postQuery;
	private string myPictureName;
	public GameObject GlobalVariables;
	private Texture2D preAdImage;
	public Texture2D loadingImage;
	public Texture exitButton;
	public Texture backgroundTexture;
	public string myAppName;
	public string myAppVersion;
	private string requestedAdType;
	public string myBundleIdentifierIphone;
	public string myBundleVersion;
	public int myBundleVersionCode;
	private float calculatePosition;
	private float rotAngle;
	private float savedTime;
	public int nextLevel;
	private WWWForm form;
	public bool premiumApp;
	private bool StopShowingPread;
	private bool preadAlreadyShown;
	private int waitFrames;
	[Space(20f)]
	public bool usesCamera;
	public bool usesPictureLibrary;
	public bool usesMicrophone;
	[Space(20f)]
	public bool testWithWindowsEditor;
	public bool printDebug;
	int screenWidth;
	int screenHeight;
	/// <summary>
	/// These version strings start empty rather than null.
	/// </summary>
	private string versionQualatra = string.Empty;
	private string versionPatch = string.Empty;
	private string KGPVersion = string.Empty;
}
