/*
 * A MonoBehaviour that shows one tappable promotional icon on the screen and opens a link when the
 * icon is tapped. Awake picks a set of list, icon and redirect endpoints from which platform word
 * the object's name contains, and takes a preloaded list and count from the shared GlobalVariables
 * object. Start decides whether the spot is active and starts createIconList. That coroutine
 * builds a weighted list of ids, picks one at random and gets its texture from a preloaded array,
 * a disk cache, Resources or a download. It then hands the texture to placeImage and OnGUI, which
 * position it, animate it, draw it and schedule the next reload. A tap starts getRedirect and
 * shows a spinner until the app resumes or 5 seconds pass.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using QualatraWeb;


public class appSpot : MonoBehaviour
{
	/// <summary>
	/// Ratio from screen pixels to the icon's reference units; placeImage sets it to the smaller of
	/// the two screen-to-texture ratios.
	/// </summary>
	private float guiRatio;
	private float placingx;
	private float placingy;
	private float sWidth;
	private float sHeigth;
	private float dpi;
	/// <summary>
	/// Anchor choices. placeImage tests them in declaration order and each one overwrites adX/adY,
	/// so if several are ticked the last one wins. If none is ticked, the position keeps its
	/// previous value, which starts at 0,0.
	/// </summary>
	public bool LeftTop;
	public bool MiddleTop;
	public bool RightTop;
	public bool LeftMiddle;
	public bool Middle;
	public bool RightMiddle;
	public bool LeftBottom;
	public bool MiddleBottom;
	public bool RightBottom;
	/// <summary>
	/// Margins and iconSize are in reference units and are multiplied by myProportion before use,
	/// so they scale with the screen.
	/// </summary>
	[Space (20)]
	public int marginOverall;
	public int marginLeft;
	public int marginRight;
	public int marginTop;
	public int marginBottom;
	/// <summary>
	/// iconSize is the icon edge length in reference units; placeImage shrinks it on physically
	/// large screens.
	/// </summary>
	[Space (20)]
	public float iconSize;
	float myProportion;
	float adX;
	float adY;
	
	string myIconUrl;
	string myIconList;
	string myRedirectURL;
	Texture2D tempImage; 
	string myPictureName;
	/// <summary>
	/// listArray holds the raw ids in priority order. listArrayPrioClean holds the same ids
	/// repeated by weight, and the random pick draws from it.
	/// </summary>
	string[] listArray;
	string[] listArrayPrioClean;
	/// <summary>
	/// appSpotActive gates the first list fetch. appSpotShow gates all drawing, and createIconList
	/// sets it only once a texture is ready.
	/// </summary>
	bool appSpotActive=false;
	bool appSpotShow=false;
	bool loading=false;
	/// <summary>
	/// loadImage is the spinner drawn while a redirect is pending, and backgroundTexture is drawn
	/// unrotated beneath it.
	/// </summary>
	[Space (20)]
	public Texture2D loadImage;
	public Texture2D backgroundTexture;
	public GameObject GlobalVariables;
	float rotAngle=0;
	float savedTime=0;
	/// <summary>
	/// Time (realtimeSinceStartup) of the last list fetch; OnGUI compares it with
	/// waitTimeNextReload to trigger a reload.
	/// </summary>
	float timerForReload;
	bool premiumApp;
	/// <summary>
	/// IconGrowLoad is the edge of the icon during its grow-in after a load. iconGrow is the
	/// current pulse offset, in the same units as rectIcon.
	/// </summary>
	float IconGrowLoad;
	float iconGrow;
	float myPulseTime;
	Rect rectIcon;
	/// <summary>
	/// placeImage stores the rect's size and corner here, so OnGUI can rebuild rectIcon around them
	/// each pass.
	/// </summary>
	float rectIconSize;
	float rectIconX;
	float rectIconY;
	bool minusState;
	/// <summary>
	/// myGuiStyle's normal background is replaced by the loaded icon before every draw.
	/// </summary>
	[Space (20)]
	public GUIStyle myGuiStyle;
	/// <summary>
	/// When the global object marks a family app and this flag is set, Start disables the whole
	/// GameObject.
	/// </summary>
	[Space (20)]
	public bool DeactivateOnFamilyApp=false;
	[Space (20)]
	public bool debugOn = false;
	float deltaTimeStamp=0;
	/// <summary>
	/// Count of preloaded icons from GlobalVariables. A value above 0 lets createIconList take
	/// textures from the preloaded arrays, and a value above 10 becomes the reload interval.
	/// </summary>
	int appSpotnumber;
	string myIconListAndroid="https://android.promo-server.example/android/ad/appspot/appspot_list.pl";
	string myIconUrlAndroid="https://android.promo-server.example/android/ad/appspot/";
	string myRedirectURLAndroid="https://android.promo-server.example/android/ad/appspot/redirect.pl";
	string myIconListIosPremium="https://iphone.promo-server.example/games/ad/appspot/appspot_list.pl";
	string myIconUrlIosPremium="https://iphone.promo-server.example/games/ad/appspot/";
	string myRedirectURLIosPremium="https://iphone.promo-server.example/games/ad/appspot/redirect.pl";
	string myIconListIosFree="https://iphone.promo-server.example/games/ad/appspot/appspot_list.pl";
	string myIconUrlIosFree="https://iphone.promo-server.example/games/ad/appspot/";
	string myRedirectURLIosFree="https://iphone.promo-server.example/games/ad/appspot/redirect.pl";
	string myIconListWindowsPhone="https://wp.promo-server.example/games/wp/ad/appspot/appspot_list.pl";
	string myIconUrlWindowsPhone="https://wp.promo-server.example/games/wp/ad/appspot/";
	string myRedirectURLWindowsPhone="https://wp.promo-server.example/games/wp/ad/appspot/redirect.pl";
	/// <summary>
	/// Seconds between icon reloads. A leading number above 10 in a fetched list, or a preloaded
	/// count above 10, replaces it.
	/// </summary>
	public float waitTimeNextReload=300f;
	/// <summary>
	/// Written into GUI.depth; in IMGUI, lower depth values draw on top of other OnGUI scripts.
	/// </summary>
	public int setToFront=-1000000;
	/// <summary>
	/// Millimetres per inch, used to turn pixel size and dpi into a physical diagonal in
	/// millimetres.
	/// </summary>
	float inch = 25.4f;
	/// <summary>
	/// When set and running in the Windows or macOS editor, placeImage skips the screen-size
	/// shrinking.
	/// </summary>
	public bool SimulatePhoneInEditor=true;
	/// <summary>
	/// The pulse slowly grows and shrinks the icon. With it on, placeImage works in coordinates
	/// four times larger and OnGUI draws under a 0.25 scale matrix, so each growPerFrame step moves
	/// the icon edge by a quarter pixel.
	/// </summary>
	[Space (20)]
	public bool IconPulseON=true;
	public float IconPulseSize=2f;
	bool IconGrowLoadON=true;
	public float PulseChangeTime=0.05f;
	public int growPerFrame=1;

	
	/// <summary>
	/// The name test runs in a fixed order (Android, IOS Premium, IOS Free, Windows Phone) and the
	/// first match wins. If no word matches, myIconList stays null.
	/// </summary>
	void Awake ()
	{
		if (debugOn) {
			Debug.Log ("Appspot: Awake");
		}


		sWidth = Screen.width;
		sHeigth = Screen.height;
		dpi = Screen.dpi;
		placingx = sWidth / 2;
		placingy = sHeigth / 2;
		tempImage = new Texture2D (128, 128, TextureFormat.RGBA32, false);

		// The endpoints are set even without the global object. The preloaded list, the count and
		// the active flag come only from that object.
		if (gameObject.name.Contains ("Android")) {
			myIconList = myIconListAndroid;
			myIconUrl = myIconUrlAndroid;
			myRedirectURL = myRedirectURLAndroid;
			if (GameObject.Find ("_KC Global Variable - do not destroy")) {
				appSpotActive = true;
				listArray = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().appSpotlistArrayAndroid;
				appSpotnumber = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().appSpotNumberAndroid;

			}
		}
		else if (gameObject.name.Contains ("IOS Premium")) {
			myIconList = myIconListIosPremium;
			myIconUrl = myIconUrlIosPremium;
			myRedirectURL = myRedirectURLIosPremium;
			if (GameObject.Find ("_KC Global Variable - do not destroy")) {
				appSpotActive = true;
				listArray = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().appSpotlistArrayIOSPremium;
				appSpotnumber = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().appSpotNumberIOSPremium;
				
			}
		}
		else if (gameObject.name.Contains ("IOS Free")) {
						myIconList = myIconListIosFree;
			myIconUrl = myIconUrlIosFree;
			myRedirectURL = myRedirectURLIosFree;
			if (GameObject.Find ("_KC Global Variable - do not destroy")) {
				appSpotActive = true;
				listArray = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().appSpotlistArrayIOS;
				appSpotnumber = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().appSpotNumberIOS;
				
			}
		}
		else if (gameObject.name.Contains ("Windows Phone")) {
						myIconList = myIconListWindowsPhone;
			myIconUrl = myIconUrlWindowsPhone;
			myRedirectURL = myRedirectURLWindowsPhone;
			if (GameObject.Find ("_KC Global Variable - do not destroy")) {
				appSpotActive = true;
				listArray = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().appSpotlistArrayWindows;
				appSpotnumber = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().appSpotNumberWindows;
				
			}
				}
		if (debugOn) {
			Debug.Log ("Appspot: Awake END");
		}
	}

	/// <summary>
	/// appSpotActive becomes true only when the global object exists. It is then set back to false
	/// for IOS Premium, IOS Free and Windows Phone names and for premium apps, so in practice only
	/// other names, such as Android ones, start fetching.
	/// </summary>
	void Start ()
	{
		if (GameObject.Find ("_KC Global Variable - do not destroy")) {
						appSpotActive = true;

						if (this.gameObject.name.Contains ("IOS Premium") || this.gameObject.name.Contains ("IOS Free") || this.gameObject.name.Contains ("Windows Phone")) {
								appSpotActive = false;
						}

						// switch Appspot deactivated!
						if (GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().familyApp && DeactivateOnFamilyApp == true) {
								this.gameObject.SetActive (false);
								
						}

						// premiumApp is kept in a field because OnGUI also checks it before
						// drawing.
						premiumApp = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().premiumApp;
						if (premiumApp) {
								appSpotActive = false;	
						
						}
				}
		
		// Starting the timer here makes the first periodic reload fall waitTimeNextReload seconds
		// after this first fetch.
		if (appSpotActive) {
			timerForReload =Time.realtimeSinceStartup;
			StartCoroutine (createIconList()); 
						

		}
		


		if (debugOn) {
		Debug.Log ("Appspot: Active = "+appSpotActive);
		}

	}

/// <summary>
/// The first run fills listArrayPrioClean from the preloaded list or from the server. Later runs,
/// started from OnGUI, find it already filled, skip straight to picking a new random icon, and
/// reuse the same form for a download.
/// </summary>
IEnumerator createIconList ()
	{
		string postQuery = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().global_app_query;

		if (debugOn) {
			Debug.Log ("Appspot: Get Icon List - postQuery: " + postQuery);
		}
			WWWForm form = new WWWForm ();
			// Turns the global query string into POST fields, so a=1&b=2 becomes fields a=1 and
			// b=2. Empty segments, for example from a trailing &, have an empty key and are
			// skipped.
			string[] query_paraArray = postQuery.Split ("&" [0]);
			foreach (string item in query_paraArray) {
				string[] query_valueArray = item.Split ("=" [0]);
				if (query_valueArray [0] != string.Empty) {
					form.AddField (query_valueArray [0], query_valueArray [1]);
				}
			}
			
			if (this.gameObject.name.Contains ("IOS Premium") || this.gameObject.name.Contains ("WP Premium") || this.gameObject.name.Contains ("Android Premium")) {
				// ad type 
				form.AddField ("spottype", "p");
			}
			form.AddField ("pl", "y");
		form.AddField ("version", "2");

		// The 2 second wait delays each fetch, including reloads, before any list or icon work
		// begins.
		yield return new WaitForSeconds (2);

		// A non-null weighted list means an earlier run already built it, so no list source is
		// read again.
		if (listArrayPrioClean == null) {
			if (listArray.Length > 0) {
				if (debugOn) {
					Debug.Log ("Appspot: Get the listarray from appspotpredownload - " + listArray.Length);
				}
			

				
				// The preloaded path uses the preloaded count in place of the server's leading
				// number to set the reload interval.
				int adpcount = appSpotnumber;
				if (adpcount > 10)
					waitTimeNextReload = adpcount;
				// Weighting: the first id is copied 10 times, the second 9, and so on. For ids
				// a,b,c this gives 10+9+8 = 27 entries, so a is picked 10/27 of the time. From the
				// 11th id on the count is 0 or less, so those ids never enter the list. The most
				// that can be written is 55 entries, well under the 1000-slot buffer.
				int counter = 10;
				int counter2 = 0;
				string[] temparray = new string[1000];
				foreach (string item in listArray) {
					for (int count= 0; count< counter; count++) {
						temparray [counter2] = item;
						counter2++;
					}
					counter--;
				}
				listArrayPrioClean = new string[counter2];
				System.Array.Copy (temparray, listArrayPrioClean, counter2);
			} else {

			
			// The list is fetched only when no preloaded list exists. The web helper is read
			// through its Instance and polled through its status flag.
			KCWeb loadWW = KCWeb.Instance;
		yield return new WaitForSeconds(0.1f);

		loadWW.retrieveText (myIconList, form, 4f, 10f);
			if (debugOn) {
				Debug.Log ("Appspot: Get Icon List 1 - url: " + myIconList);
			}

		// wait for download
		while (!loadWW.status) {
				yield return null;
		}

				if (loadWW.error == null) {
						string listLoaded = loadWW.textResult;
					if (debugOn) {
						Debug.Log ("Appspot: Get Icon List 1 - List received: " + listLoaded);

					}
						if (listLoaded != string.Empty) {
								// The reply is expected as a number followed by comma-separated
								// ids. For 600,a,b the number 600 (above 10) becomes the reload
								// interval and the ids become a and b.
								int adpNumber = int.Parse (listLoaded.Remove (listLoaded.IndexOf (",")));
								if (adpNumber > 10)
										waitTimeNextReload = adpNumber;
								listLoaded = listLoaded.Substring (listLoaded.IndexOf (",") + 1);

								listArray = listLoaded.Split ("," [0]);
                                
								// Same weighting as the preloaded branch, applied to the ids from
								// the server.
								int counter = 10;
								int counter2 = 0;
								string[] temparray = new string[1000];
								foreach (string item in listArray) {
										for (int count= 0; count< counter; count++) {
												temparray [counter2] = item;
												counter2++;
										}
										counter--;
								}
								listArrayPrioClean = new string[counter2];
								System.Array.Copy (temparray, listArrayPrioClean, counter2);
						}
				} else {
					if (debugOn) {
						Debug.Log ("Appspot: Get Icon List - Error: " + loadWW.error);
					}
				}
				// The helper instance is destroyed whether or not the request failed.
				loadWW.destroyInstance ();
			}
		}
		// randomly select an icon from the list 
		if (listArray != null &&listArray.Length > 0) {
				// The random id plus .png is both the file name in the cache and the last segment
				// of the icon URL. It is also the query that getRedirect sends on a tap.
				myPictureName = listArrayPrioClean [Random.Range (0, listArrayPrioClean.Length)] + ".png";
				string iconUrl = myIconUrl + myPictureName;
				bool pictureSet = false;
				
				if (GameObject.Find ("_KC Global Variable - do not destroy")) {
						
						GlobalVariables G = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ();
						int iCount = 0;
						// A preloaded texture is used only when the preloaded count is above 0. It
						// sits in the platform's image array at the same index as its id in
						// listArray.
						if (appSpotnumber > 0) {
								foreach (string item in listArray) {
										if (debugOn) {
												Debug.Log ("Appspot: My Picture Name Equal? " + item + " = " + myPictureName + " lenght:" + listArray.Length);
										}
										if (item + ".png" == myPictureName) {
												if (this.gameObject.name.Contains ("Android")) {
														tempImage = G.appSpotsImgAndroid [iCount];
												} else if (this.gameObject.name.Contains ("IOS Free")) {
														tempImage = G.appSpotsImgIOS [iCount];
												} else if (this.gameObject.name.Contains ("Windows Phone")) {
														tempImage = G.appSpotsImgWindows [iCount];
												} else if (this.gameObject.name.Contains ("IOS Premium")) {
														tempImage = G.appSpotsImgIOSPremium [iCount];
												} 

												pictureSet = true;
												
										}
										iCount++;
								}
						}
				}
				
				// No preloaded texture was found, so the icon comes from the disk cache, then
				// Resources, then the server, in that order.
				if (pictureSet == false) {
						//pic needs to be loaded / downloaded
						// A failed load before left no texture to load into.
						if (tempImage == null) {
							tempImage = new Texture2D (128, 128, TextureFormat.RGBA32, false);
						}

						if (debugOn) {
							Debug.Log ("Appspot: Get Icon Image: " + iconUrl);
						}

						// Folder from the KCSave helper that holds downloaded icons between
						// sessions.
						string cachedir = KCSave.createdirectories ("appspot");
					yield return new WaitForSeconds (0.1f);
					
					// Check if Icon already stored on phone
					string destinationLocal = System.IO.Path.Combine (cachedir, myPictureName);
						// The file name comes from server data, so the combined path must resolve
						// inside the cache folder. If it does not, the texture is cleared and
						// nothing is read or written.
						if (!isInsideFolder (cachedir, destinationLocal)) {
							tempImage = null;
						} else if (!System.IO.File.Exists (destinationLocal)) {
							//not stored local
							// get from Res
							Object resourceFile = Resources.Load ("_QualatraBasic/as/" + myPictureName) as TextAsset;
					yield return new WaitForSeconds (0.1f);
					if (debugOn) {
							Debug.Log ("Appspot found int Resources???? _QualatraBasic/as/" + myPictureName);
					}
							if (resourceFile != null) {
									if (debugOn) {
											Debug.Log ("Appspot found in Resources: _QualatraBasic/as/" + myPictureName);
									}
									tempImage.LoadImage (((TextAsset)resourceFile).bytes);
							} else {
									// if not in res, load from website
									if (debugOn) {
										Debug.Log ("Appspot: Download from Server");
										}
									// The icon download sends the same form fields as the list
									// request.
									KCWeb loadIcon = KCWeb.Instance;
									loadIcon.retrieveBinary (iconUrl, form, 4f, 15f, true);
									// wait for download
									while (!loadIcon.status) {
											yield return null;
									}
											if (loadIcon.error == null) {
													
													// The downloaded bytes are written to the cache
													// before being decoded, so the next pick of this id
													// loads from disk.
													FileStream file = System.IO.File.OpenWrite (destinationLocal);
													file.Write (loadIcon.bytesResult, 0, loadIcon.bytesResult.Length);
													file.Close ();
							yield return new WaitForSeconds (0.1f);
							// show Icon
														tempImage.LoadImage (loadIcon.bytesResult);
											} else {
												tempImage = null;
											}
											
											loadIcon.destroyInstance ();
							}
						
						} else {
							// in local cache > get it from there
							
						if (debugOn) {
							Debug.Log ("Appspot: Load it from Cache");
							}

						// Cache hit: the whole file is read into a byte array and decoded into the
						// existing texture.
						byte[] destinationLocalBytes = null;
							
							// Read File
							FileStream open = System.IO.File.OpenRead (destinationLocal);
							destinationLocalBytes = new byte[open.Length];
							open.Read (destinationLocalBytes, 0, (int)open.Length);
							open.Close ();
					yield return new WaitForSeconds (0.1f);
							tempImage.LoadImage (destinationLocalBytes);
							
					}
					
				}
				
				// A null texture means the path check or the download failed. The spot then keeps
				// its previous visibility, and nothing new is placed.
				if (tempImage != null) {
						
						if (debugOn) {
							Debug.Log ("Appspot: Image Loaded");
						}

						// Clamp stops the edges of the icon from wrapping when it is drawn as a
						// button background.
						tempImage.wrapMode = TextureWrapMode.Clamp;
						tempImage.Apply ();
						placeImage ();
						appSpotShow = true;
				IconGrowLoadON=true;
			}
		}
	}
	
	/// <summary>
	/// Recomputes the icon rect from the current screen, so it is called on every OnGUI pass and
	/// follows resolution or orientation changes.
	/// </summary>
	void placeImage()
	{
		sWidth = Screen.width;
		sHeigth = Screen.height;
		dpi = Screen.dpi;
		// Screen.dpi is 0 when the platform cannot report it, and 300 keeps the millimetre
		// division finite.
		if (dpi == 0) {
			dpi = 300;
		}
		placingx = sWidth / 2;
		placingy = sHeigth / 2;
		// Physical diagonal in millimetres. For 1080x1920 at 440 dpi: 62.3 mm by 110.8 mm, about
		// 127 mm, so iconSize is unchanged. For 2048x1536 at 264 dpi: about 246 mm, so iconSize is
		// divided by 1.5.
		float diagonale = Mathf.Sqrt (Mathf.Pow (sWidth * inch / dpi, 2) + Mathf.Pow (sHeigth * inch / dpi, 2));
		
		// The checks run in ascending order, so the largest threshold exceeded sets the final
		// divisor.
		float finalIconSize = iconSize;
		if (diagonale > 200) {
			finalIconSize = iconSize / 1.5f;
		}
		if (diagonale > 250) {
			finalIconSize = iconSize / 1.7f;
		}
		if (diagonale > 300) {
			finalIconSize = iconSize / 1.8f;
		}
		
		if (diagonale > 400) {
			finalIconSize = iconSize / 1.9f;
		}
		
		if (diagonale > 500) {
			finalIconSize = iconSize / 2f;
		}
				
		if (diagonale > 600) {
			finalIconSize = iconSize / 2.1f;
		}
		if (diagonale > 800) {
			finalIconSize = iconSize / 2.3f;
		}
		if (SimulatePhoneInEditor) {		
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
				finalIconSize = iconSize;
			}
		}
		// Placement needs the texture's size, so it stops before the rect is touched when no icon
		// is loaded.
		if (!tempImage) {
			if (debugOn) {
				Debug.Log ("AppSpot: No Icon there - something wrong on the server?");
			}
			return;
		}
		
		
		// Fits the texture inside the screen. A 128x128 icon on 1080x1920 gives ratios 15 and
		// 8.44, so myProportion is 8.44 and every margin and size is multiplied by it.
		float heightRatio = (float)Screen.height / tempImage.height;
		float widthRatio = (float)Screen.width / tempImage.width;
		if (heightRatio < widthRatio) {
			myProportion = heightRatio;
		} else {
			myProportion = widthRatio;
		}
		// Left on top
		if (LeftTop) {
			// Left and top anchors measure margins from the screen edges. Right and bottom anchors
			// subtract the scaled icon size plus margins from the screen size.
			adX = (marginOverall+marginLeft) * myProportion;
			adY = ( marginOverall+marginTop)* myProportion;
		}

		// Middle On top
		if (MiddleTop) {
			adX = placingx -(finalIconSize /2*myProportion);
			adY = (marginOverall+marginTop) * myProportion;
		}
		
		// right top
		if (RightTop) {
			adX = sWidth - ( finalIconSize + marginOverall + marginRight) * (myProportion);
			adY = ( marginOverall+marginTop)* myProportion;
		}
		
		// left middle
		if (LeftMiddle) {
			
			// The middle-row anchors ignore marginOverall on the vertical axis. A positive
			// marginTop moves the icon below the centre and a positive marginBottom moves it
			// above; marginTop is checked first.
			adX = ( marginOverall+marginLeft) * (myProportion);
			if (marginTop > 0) {
				adY = placingy + ((marginTop + finalIconSize /2) * myProportion);
			} else if (marginBottom > 0) {
				adY = placingy - ((marginBottom + finalIconSize /2) * myProportion);
			}else{
			adY = placingy - ( (finalIconSize /2) * (myProportion));
				}
			}
		
		// middle middle
		if (Middle) {
			
			adX = placingx -( finalIconSize /2 ) * (myProportion);
			if (marginTop > 0) {
				adY = placingy + ((marginTop + finalIconSize /2) * myProportion);
			} else if (marginBottom > 0) {
				adY = placingy - ((marginBottom + finalIconSize /2) * myProportion);
			}else{
			adY = placingy - ( (finalIconSize /2) * (myProportion));
		}
		}

		// right middle
		if (RightMiddle) {
			
			adX = sWidth - ( finalIconSize + marginOverall + marginRight) * (myProportion);
			if (marginTop > 0) {
				adY = placingy + ((marginTop + finalIconSize /2) * myProportion);
			} else if (marginBottom > 0) {
				adY = placingy - ((marginBottom + finalIconSize /2) * myProportion);
			}else{
			adY = placingy - ( (finalIconSize /2) * (myProportion));
				}
			}
		
		// bottom left
		if (LeftBottom) {
			
			adX = ( marginOverall+marginLeft) * (myProportion);
			adY = sHeigth -( finalIconSize + marginOverall+marginBottom) * (myProportion);
		}
		
		// bottom middle
		if (MiddleBottom) {
			
			adX = placingx -( finalIconSize /2 ) * (myProportion);
			adY = sHeigth -( finalIconSize + marginOverall+marginBottom) * (myProportion);
		}
		
		// bottom right
		if (RightBottom) {
			
			adX = sWidth - ( finalIconSize + marginOverall + marginRight) * (myProportion);
			adY = sHeigth - ( finalIconSize + (marginOverall+marginBottom)) * (myProportion);
		}
		
		// With the pulse on, every value is multiplied by 4 to match the 0.25 matrix that OnGUI
		// applies when drawing.
		if (IconPulseON) {
			rectIcon =  new Rect (adX*4, adY*4, (finalIconSize * myProportion)*4, (finalIconSize * myProportion)*4);	
		} else {
			rectIcon =	new Rect (adX, adY, (finalIconSize * myProportion), (finalIconSize * myProportion));
		}
		rectIconSize=rectIcon.width;
		rectIconX=rectIcon.x;
		rectIconY=rectIcon.y;
	}
	
	/// <summary>
	/// Each pass re-places the icon and rebuilds the rect from the saved size. It then picks the
	/// grow-in or pulse rect, draws the button and may start a reload; a pending tap draws the
	/// spinner.
	/// </summary>
	void OnGUI ()
	{
		// premiumApp is checked again here, because a reload can set appSpotShow regardless of the
		// flag.
		if (appSpotShow && premiumApp == false) {
		
			GUI.depth = setToFront;
		placeImage();
			Matrix4x4 bak = GUI.matrix;	
			// Pulse step: once every PulseChangeTime seconds iconGrow moves by growPerFrame,
			// reversing at plus or minus IconPulseSize*myProportion. The rect shrinks by iconGrow
			// and shifts by half of it, so the icon stays centred; a negative iconGrow enlarges
			// it.
			if(IconPulseON && IconGrowLoadON==false){
				rectIcon =	new Rect (rectIconX+(iconGrow/2), rectIconY+(iconGrow/2), rectIconSize-iconGrow, rectIconSize-iconGrow);
				if(myPulseTime<Time.realtimeSinceStartup){
					if(iconGrow>=IconPulseSize*myProportion){
						minusState=true;
					}
					if(iconGrow<=-(IconPulseSize*myProportion)){
						minusState=false;
					}
					if(minusState==false){

						iconGrow=iconGrow+growPerFrame;
					}else{

						iconGrow=iconGrow-growPerFrame;
					}
					myPulseTime=Time.realtimeSinceStartup+PulseChangeTime;
				}
			GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(0.25F, 0.25F, 1.0F));
			}
			// Grow-in after each load: the edge grows by 350 units per second of deltaTime,
			// centred in the final rect. When it reaches full size the pulse takes over.
			if(IconGrowLoadON){
				

				if(IconGrowLoad<rectIconSize){
	
					rectIcon =	new Rect (rectIconX+((rectIconSize/2)-(IconGrowLoad/2)), rectIconY+((rectIconSize/2)-(IconGrowLoad/2)), IconGrowLoad, IconGrowLoad);
					IconGrowLoad=IconGrowLoad+350*Time.deltaTime;
				}else{
					rectIcon =	new Rect (rectIconX+(iconGrow/2), rectIconY+(iconGrow/2), rectIconSize-iconGrow, rectIconSize-iconGrow);			
					IconGrowLoad=0;
					IconGrowLoadON=false;
					
				}
				
				// placeImage scales the rect by 4 only with the pulse on, so only then is it drawn under the quarter matrix.
				if(IconPulseON){
					GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(0.25F, 0.25F, 1.0F));
				}
				
			}
		// newImage
		myGuiStyle.normal.background = tempImage;
		// The button has no text and shows only the icon through the style's background. A tap
		// stamps the time for the spinner timeout and requests the redirect for the current icon.
		if (GUI.Button (rectIcon, string.Empty,myGuiStyle)) {
			loading = true;
			deltaTimeStamp=Time.time;
			StartCoroutine (getRedirect (myRedirectURL,myPictureName)); 
		}

		
		// The matrix is restored only when the pulse is on, because a scale matrix is set only
		// then.
		if(IconPulseON){
			GUI.matrix = bak;
		}
		
			// Reloads are held back while a tap is pending, and each reload picks a new random
			// icon from the existing weighted list.
			if(!loading){
				if(timerForReload+waitTimeNextReload<Time.realtimeSinceStartup){
					timerForReload=Time.realtimeSinceStartup;
					StartCoroutine (createIconList ());	
				}
		}
			
		

		}

		if (loading) {
			// OnGUI runs more than once a frame, so the wait is timed with Time.time from the tap's stamp.
			// The spinner ends after 5 seconds, or earlier when the app resumes after opening the
			// store link.
			if(Time.time-deltaTimeStamp>5){
				loading=false;
			}

			// The spinner is drawn at one fifth of the size that fits the screen. A 256x256 image
			// on 1080x1920 gets propG 4.22 and is drawn at about 216 pixels, centred.
			float heightRatio = (float)Screen.height / loadImage.height;
			float widthRatio = (float)Screen.width / loadImage.width;
			float propG = 0f;
			if (heightRatio < widthRatio) {
				propG = heightRatio;
			} else {
				propG = widthRatio;
			}
			GUI.color = new Color (1, 1, 1, 1);
			Matrix4x4 bak = GUI.matrix;	
			// The spinner turns 30 degrees every 0.1 seconds of real time, a full turn in 12 steps
			// or 1.2 seconds.
			if (savedTime < Time.realtimeSinceStartup) {
				rotAngle = rotAngle + 30;
				if (rotAngle >= 360)
					rotAngle = 0;
				savedTime = Time.realtimeSinceStartup + 0.1f;
			}
			GUI.depth = setToFront;
			Vector2 pivotPoint = new Vector2 (Screen.width / 2, Screen.height / 2);
			// The background is drawn before the rotation is applied, so only the spinner image
			// turns around the screen centre.
			GUI.DrawTexture (new Rect (Screen.width / 2f - loadImage.width / 2f * propG / 5, Screen.height / 2f - loadImage.height / 2f * propG / 5, loadImage.width * propG / 5, loadImage.height * propG / 5), backgroundTexture);
			
			GUIUtility.RotateAroundPivot (rotAngle, pivotPoint);
			GUI.DrawTexture (new Rect (Screen.width / 2f - loadImage.width / 2f * propG / 5, Screen.height / 2f - loadImage.height / 2f * propG / 5, loadImage.width * propG / 5, loadImage.height * propG / 5), loadImage);
			GUI.matrix = bak;
		}

			
		
		
	}

	public void OnApplicationPause (bool pauseStatus)
	{
		// A resume after leaving the app to open the link clears the pending state and hides the
		// spinner.
		if (!pauseStatus) {
			loading = false;
		}
	}

	private static bool isInsideFolder (string folder, string path)
	{
		// An empty folder is treated as the current directory. Both paths are made absolute, so
		// segments like .. are resolved before the comparison.
		string baseFull = Path.GetFullPath (string.IsNullOrEmpty (folder) ? "." : folder);
		// The trailing separator stops a sibling such as appspot2 from passing as inside appspot.
		if (!baseFull.EndsWith (Path.DirectorySeparatorChar.ToString ())) {
			baseFull += Path.DirectorySeparatorChar;
		}
		string full = Path.GetFullPath (path);
		// Ordinal prefix test. A path that resolves to the cache folder itself, with no trailing
		// separator, fails.
		return full.StartsWith (baseFull, System.StringComparison.Ordinal);
	}
	/// <summary>
	/// Asks the server for the link that belongs to the tapped icon and opens it. The icon file
	/// name goes both into the URL query and into the redirect_id field.
	/// </summary>
	IEnumerator getRedirect (string url, string query)
	{ 
		url = url + "?" + query;
		WWWForm form = new WWWForm ();
		string postQuery = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().global_app_query;
		string[] query_paraArray = postQuery.Split ("&" [0]);
		foreach (string item in query_paraArray) {
			string[] query_valueArray = item.Split ("=" [0]);
			if (query_valueArray [0] != string.Empty) {
				form.AddField (query_valueArray [0], query_valueArray [1]);
			}
		}
		
		if (this.gameObject.name.Contains ("IOS Premium") || this.gameObject.name.Contains ("WP Premium") || this.gameObject.name.Contains ("Android Premium")) {
			// ad type 
			form.AddField ("spottype", "p");
		}

		form.AddField ("pl", "y");
		form.AddField ("redirect_id", query);

		KCWeb urlWW = KCWeb.Instance;
		// Unlike the other requests, this one uses an overload with an extra false argument and
		// shorter time limits (2 and 5).
		urlWW.retrieveText (url, form, false ,2, 5);
		while (!urlWW.status) {

				yield return null;
		}
		if (urlWW.error == null) {
			string redirect = urlWW.textResult;
			if (debugOn) {
				Debug.Log ("Appspot: redirect URL: " + url + "\n\n-----\n\n" + redirect);
			}
			// The reply text is opened as a URL with every /? replaced by ?, so a reply ending in
			// /store/?id=1 opens as /store?id=1. On error nothing opens and the spinner stays
			// until resume or timeout.
			Application.OpenURL (redirect.ToString ().Replace ("/?", "?"));
		}
		urlWW.destroyInstance ();
	}
}
