/*
 * Holds configuration and state for a Windows Phone pre-ad and post-ad screen: separate endpoints
 * for the pre-ad and post-ad requests and their redirects, display textures, app and bundle
 * identity, manifest language lists and debug switches. Awake turns the component off on any
 * platform other than the Windows Store ARM, x64 and x86 players and the Windows and macOS
 * editors, so Unity stops calling its per-frame callbacks on those platforms.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;
using System;
using Object = UnityEngine.Object;
using QualatraWeb;

public class PostPreAdWindowsPhone : MonoBehaviour {
	private string myPreADUrl = "https://wp.adserver.example/games/wp/ad/pread/pread.pl";
	private string myRedirectURL = "https://wp.adserver.example/games/wp/ad/pread/redirect.pl";
	private string myPostADUrl = "https://wp.adserver.example/games/wp/ad/postad/postad.pl";
	private string myPostRedirectURL = "https://wp.adserver.example/games/wp/ad/pread/redirect.pl";
	private float myProportion = 1f;
	public string URLpage = "http://www.shop.example";
	/// <summary>
	/// Starts empty rather than null, as do the version strings below.
	/// </summary>
	string myQuery = string.Empty;
	public bool useOptimizer = true;
	private string myProdName;
	private string prePostAd;
	private string myPictureName;
	public GameObject GlobalVariables;
	private Texture2D preAdImage;
	public Texture2D loadingImage;
	public Texture exitButton;
	public Texture backgroundTexture;
	public string myAppName;
	public string myAppVersion;
	private string requestedAdType;
	public string myBundleIdentifier;
	public string myBundleVersion;
	public int myBundleVersionCode;
	private float calculatePosition;
	private float rotAngle;
	private float savedTime;
	public int nextLevel;
	private WWWForm form;
	public bool premiumApp;
	private bool dieApp;
	private bool StopShowingPread;
	private bool preadAlreadyShown;
	private int waitFrames;
	//Manifest Record Setting
	[Space(20f)]
	public bool ManifestRecordSetting;
	/// <summary>
	/// Multiline makes these three language lists editable as multi-line text boxes in the
	/// Inspector.
	/// </summary>
	[Multiline]
	public string manifestLanguagesPhone = string.Empty;
	[Multiline]
	public string manifestLanguagesStore = string.Empty;
	[Multiline]
	public string manifestLanguagesNames = string.Empty;
	int screenWidth;
	int screenHeight;
	private string versionQualatra = string.Empty;
	private string versionPatch = string.Empty;
	// Debug
	[Space(20f)]
	public bool printDebug;
	private string KGPVersion = string.Empty;

	void Awake () {
		// The editors are in the list, so the component also stays enabled in play mode inside the
		// Windows and macOS editors. The return leaves Awake right after the component is
		// disabled.
		if (Application.platform != RuntimePlatform.WSAPlayerARM && Application.platform != RuntimePlatform.WSAPlayerX64 && Application.platform != RuntimePlatform.WSAPlayerX86 && Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor) {
			this.enabled = false;
			return;
		}
	}
}
