using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Values shared by every screen, on the "_KC Global Variable - do not destroy" object that
/// CallJavaBridge makes from its prefab and keeps across scene loads.
/// </summary>
public class GlobalVariables : MonoBehaviour {

	// Empty until CallJavaBridge fills them; qualatraInterstitial waits while they are empty.
	public string global_postpread = string.Empty;
	public string global_app_name = string.Empty;
	public string global_app_build_id = string.Empty;
	public string global_app_query = string.Empty;

	public bool premiumApp;
	public bool familyApp;
	public bool ageVerification;
	public int ageVerifYear;

	// Set by OptimizeScreen: the first screen size, and the smaller one chosen for slow devices.
	public bool optimizeAppSlow;
	public int optimizeOriginalWidth;
	public int optimizeOriginalHeight;
	public int newResolutionWidth;
	public int newResolutionHeight;

	// The app spot lists, counts and icons appSpotPreDownload fetches, one set per platform.
	// The icon lists follow the name lists by index.
	public string[] appSpotlistArrayAndroid = new string[0];
	public int appSpotNumberAndroid;
	public List<Texture2D> appSpotsImgAndroid = new List<Texture2D>();

	public string[] appSpotlistArrayIOS = new string[0];
	public int appSpotNumberIOS;
	public List<Texture2D> appSpotsImgIOS = new List<Texture2D>();

	public string[] appSpotlistArrayWindows = new string[0];
	public int appSpotNumberWindows;
	public List<Texture2D> appSpotsImgWindows = new List<Texture2D>();

	public string[] appSpotlistArrayIOSPremium = new string[0];
	public int appSpotNumberIOSPremium;
	public List<Texture2D> appSpotsImgIOSPremium = new List<Texture2D>();
}
