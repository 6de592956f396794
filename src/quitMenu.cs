/*
 * Shows an immediate-mode GUI quit panel when Escape is released and a resume panel when the
 * application pauses. It can freeze Time.timeScale and block input behind the panel. Update and
 * OnApplicationPause raise the quitActive or resumeActive flags. OnGUI then draws the panel, reads
 * its invisible buttons and, while a panel is up, saves the current time scale and sets it to
 * zero. createImage works out the panel rectangle from the texture size, screen size, physical
 * diagonal and placement flags. Each panel button and resumeAgain restore the saved scale, remove
 * the blocking collider and re-enable the raycasters that were switched off.
 */
using UnityEngine;
using System.Collections;
using QualatraWeb;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class quitMenu : MonoBehaviour {
  /// <summary>
  /// When true and running in the Windows or macOS editor, createImage skips the shrink based on
  /// physical size and uses the full imageSize.
  /// </summary>
  public bool SimulatePhoneInEditor = true;
  // Quit Menu Image
  public Texture2D imageBackground;
  /// <summary>
  /// Escape sets this in Update. While it is true, OnGUI draws the quit panel and recomputes its
  /// layout on every GUI call.
  /// </summary>
  public bool quitActive;
  public Texture2D imageBackgroundResume;
  /// <summary>
  /// OnApplicationPause sets this. While it is true, OnGUI draws the resume panel using the layout
  /// that createImage last computed.
  /// </summary>
  public bool resumeActive;
  /// <summary>
  /// When true, the next resume happens at once without drawing the panel, and the flag is then
  /// cleared.
  /// </summary>
  public bool doNotShowResume;
  // Responsiveness
  private float guiRatio;
  private float placingx;
  private float placingy;
  private float sWidth;
  private float sHeigth;
  // Placement
  [Space(20f)]
  public bool LeftTop;
  public bool MiddleTop;
  public bool RightTop;
  public bool LeftMiddle;
  public bool Middle;
  public bool RightMiddle;
  public bool LeftBottom;
  public bool MiddleBottom;
  public bool RightBottom;
  [Space(20f)]
  public int marginOverall;
  /// <summary>
  /// Margins are in texture pixels and are scaled by myProportion. marginOverall is added to each
  /// side's own margin.
  /// </summary>
  public int marginLeft;
  public int marginRight;
  public int marginTop;
  public int marginBottom;
  // Image Size
  [Space(20f)]
  public float imageSizeLandscape;
  /// <summary>
  /// createImage picks one of these by orientation before it applies any shrink based on physical
  /// size.
  /// </summary>
  public float imageSizePortrait;
  private float imageSize;
  /// <summary>
  /// The smaller of the screen-to-texture height and width ratios. Every panel size and offset is
  /// multiplied by it.
  /// </summary>
  private float myProportion;
  private float adX;
  private float adY;
  private float imageSizeY;
  private float imageSizeX;
  // Go to quit Level
  public int gotoQuitLevel;
  private Camera m_Camera;
  private bool amActive;
  private GameObject myContainer;
  /// <summary>
  /// Captured from a positive Time.timeScale while a panel is up. A value of 0 means nothing has
  /// been captured yet.
  /// </summary>
  float savedTimeScale;
  [Space(20f)]
  public bool rayban;
  /// <summary>
  /// The blocking collider is placed this far beyond the camera's near clip plane.
  /// </summary>
  public float raybanDistance = 5f;
  /// <summary>
  /// Raised when a panel opens with timeFreeze on. While it is raised, OnGUI holds Time.timeScale
  /// at 0.
  /// </summary>
  bool setTimeFreeze;
  public bool timeFreeze = true;
  [Space(20f)]
  public GameObject GlobalVariables;
  /// <summary>
  /// Raycasters that RayBanObject disabled. Entries it did not disable are nulled, so the exit
  /// paths re-enable only these.
  /// </summary>
  GraphicRaycaster [] grObjects;
  /// <summary>
  /// Makes rateWaitLoadScene load the quit scene at most once.
  /// </summary>
  bool rateDone;
  /// <summary>
  /// GUI.depth for both panels. Lower depths draw on top of other OnGUI content.
  /// </summary>
  public int setToFront = -2000000;

  void Start () {
    createImage ();
  }

  /// <summary>
  /// Recomputes myProportion, imageSize, the panel size imageSizeX and imageSizeY, and the top-left
  /// corner adX and adY from the current screen. Start calls it, and so does every OnGUI call while
  /// the quit panel is shown.
  /// </summary>
  void createImage () {
    sWidth = Screen.width;
    sHeigth = Screen.height;
    placingx = sWidth / 2;
    placingy = sHeigth / 2;
    // imageSize is reset from the orientation setting on every call, so the shrink at the end
    // never compounds across calls.
    if (sWidth > sHeigth) {
      imageSize = imageSizeLandscape;
    } else {
      imageSize = imageSizePortrait;
    }
    var heightRatio = (float)Screen.height / imageBackground.height;
    var widthRatio = (float)Screen.width / imageBackground.width;
    // Example: a 1080x1920 screen and a 540x320 texture give a heightRatio of 6 and a widthRatio
    // of 2, so myProportion is 2.
    if (heightRatio < widthRatio) {
      myProportion = heightRatio;
    } else {
      myProportion = widthRatio;
    }
    var myDPI = Screen.dpi;
    // Screen.dpi is 0 when the platform cannot report it, so 300 is used instead.
    if (myDPI == 0) {
      myDPI = 300f;
    }
    // This is the diagonal in millimetres (pixels*25.4/dpi). A 1080x1920 screen
    // at 300 dpi gives about 187, so the image is not shrunk.
    var diagonalPhysicalSize = Mathf.Sqrt (Mathf.Pow ((sWidth * 25.4f) / myDPI, 2) + Mathf.Pow ((sHeigth * 25.4f) / myDPI, 2));
    var tempImageSize = imageSize;
    // The thresholds only grow, so the last one passed wins. A 450 mm diagonal passes 200, 250,
    // 300 and 400 and ends at imageSize / 1.9.
    if (diagonalPhysicalSize > 200) {
      tempImageSize = imageSize / 1.5f;
    }
    if (diagonalPhysicalSize > 250) {
      tempImageSize = imageSize / 1.7f;
    }
    if (diagonalPhysicalSize > 300) {
      tempImageSize = imageSize / 1.8f;
    }
    if (diagonalPhysicalSize > 400) {
      tempImageSize = imageSize / 1.9f;
    }
    if (diagonalPhysicalSize > 500) {
      tempImageSize = imageSize / 2f;
    }
    if (diagonalPhysicalSize > 600) {
      tempImageSize = imageSize / 2.2f;
    }
    if (diagonalPhysicalSize > 800) {
      tempImageSize = imageSize / 2.5f;
    }
    if (SimulatePhoneInEditor) {
      if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
        tempImageSize = imageSize;
      }
    }
    imageSize = tempImageSize;
    // This is half the texture size times imageSize. At an imageSize of 1, a 540x320 texture gives
    // a 270x160 panel before myProportion is applied.
    imageSizeY = imageBackground.height / 2f * imageSize;
    imageSizeX = imageBackground.width / 2f * imageSize;
    // Each flag sets both coordinates, and later checks overwrite earlier ones, so when several
    // flags are set the last in this list wins. With none set, adX and adY keep their earlier
    // values, which are zero at first.
    if (LeftTop) {
      adX = (marginOverall + marginLeft) * myProportion;
      adY = (marginOverall + marginTop) * myProportion;
    }
    if (MiddleTop) {
      adX = placingx - imageSizeX / 2 * myProportion;
      adY = (marginOverall + marginTop) * myProportion;
    }
    if (RightTop) {
      adX = sWidth - (imageSizeX + marginOverall + marginRight) * myProportion;
      adY = (marginOverall + marginTop) * myProportion;
    }
    if (LeftMiddle) {
      adX = (marginOverall + marginLeft) * myProportion;
      adY = placingy - imageSizeY / 2 * myProportion;
    }
    if (Middle) {
      adX = placingx - imageSizeX / 2 * myProportion;
      adY = placingy - imageSizeY / 2 * myProportion;
    }
    if (RightMiddle) {
      adX = sWidth - (imageSizeX + marginOverall + marginRight) * myProportion;
      adY = placingy - imageSizeY / 2 * myProportion;
    }
    if (LeftBottom) {
      adX = (marginOverall + marginLeft) * myProportion;
      adY = sHeigth - (imageSizeY + marginOverall + marginBottom) * myProportion;
    }
    if (MiddleBottom) {
      adX = placingx - imageSizeX / 2 * myProportion;
      adY = sHeigth - (imageSizeY + marginOverall + marginBottom) * myProportion;
    }
    if (RightBottom) {
      adX = sWidth - (imageSizeX + marginOverall + marginRight) * myProportion;
      adY = sHeigth - (imageSizeY + marginOverall + marginBottom) * myProportion;
    }
  }

  /// <summary>
  /// Opens the resume panel on pause unless the quit panel or the social networks menu is already
  /// up.
  /// </summary>
  public void OnApplicationPause () {
    bool otherActive = false;
    if (GameObject.Find ("Social Networks Menu")) {
      otherActive = GameObject.Find ("Social Networks Menu").GetComponent<socialNetworks> ().socialActive;
    }
    if (!otherActive && !quitActive) {
      resumeActive = true;
      if (rayban) {
        RayBanObject ();
      }
      if (timeFreeze) {
        setTimeFreeze = true;
      }
    }
  }

  void RayBanObject () {
    // The lookup by name keeps a second blocker from being built while one exists.
    if (!GameObject.Find ("RayBan Object (Quit Menu)")) {
      if (Camera.main) {
        m_Camera = Camera.main;
      } else {
        // Falls back to any camera when none is tagged MainCamera.
        m_Camera = FindObjectOfType<Camera> ().GetComponent<Camera> ();
      }
      amActive = true;
      myContainer = new GameObject ();
      myContainer.name = "RayBan Object (Quit Menu)";
      // A flat 1000x1000 box with a collider, set in front of the camera, catches physics raycasts
      // aimed at the scene behind the panel.
      myContainer.transform.localScale = new Vector3 (1000f, 1000f, 0.1f);
      myContainer.transform.position = transform.position;
      myContainer.AddComponent<BoxCollider> ();
      myContainer.transform.position = m_Camera.transform.position;
      myContainer.transform.position += m_Camera.transform.forward * (m_Camera.nearClipPlane + raybanDistance);
      // Disables every enabled GraphicRaycaster, so uGUI canvases stop taking input while the
      // panel is up.
      grObjects = FindObjectsOfType (typeof(GraphicRaycaster)) as GraphicRaycaster[];
      if (grObjects != null && grObjects.Length > 0) {
        int i = 0;
        foreach (var grObject in grObjects) {
          if (grObject.enabled) {
            grObject.enabled = false;
          } else {
            // Raycasters that were already disabled are nulled, so the exit paths do not switch on
            // ones that were off before.
            grObjects [i] = null;
          }
          i++;
        }
      } 
    }
  }

  void OnGUI () {
    if (quitActive) {
      createImage ();
      GUI.depth = setToFront;
      GUI.DrawTexture (new Rect (adX, adY, imageSizeX * myProportion, imageSizeY * myProportion), imageBackground);
      // Alpha 0 makes the buttons below invisible. They act as hit areas over the artwork drawn
      // just above.
      GUI.color = new Color (1f, 1f, 1f, 0f);
      // Button rectangles are in texture pixels scaled by myProportion * imageSize. The three
      // buttons sit side by side, starting at x 8, 88 and 168, all at y 68.
      if (GUI.Button (new Rect (adX + 8 * myProportion * imageSize, adY + 68 * myProportion * imageSize, 80f * myProportion * imageSize, 56f * myProportion * imageSize), "quit")) {
        // A saved value of 0 means no scale was captured, so the current one is left as it is.
        if (savedTimeScale > 0.0f) {
          Time.timeScale = savedTimeScale;
        }
        setTimeFreeze = false;
        amActive = false;
        if (rayban) {
          Destroy (myContainer);
          if (grObjects != null && grObjects.Length > 0) {
            foreach (var grObject in grObjects) {
              if (grObject) {
                grObject.enabled = true;
              }
            } 
          }
        }
        quitActive = false;
        if (GameObject.Find ("QuitController")) {
          Destroy (GameObject.Find ("QuitController"));
        }
        // When the video ad object exists, any active ads are told to shut down and the scene load
        // waits 2 seconds.
        var loadDelay = 0f;
        if (GameObject.Find ("QualatraVideoAds")) {
          if (GameObject.Find ("QualatraVideoAds").GetComponent<AdPlayer> ().AdColonyActive || GameObject.Find ("QualatraVideoAds").GetComponent<AdPlayer> ().AdColonyActive) {
            GameObject.Find ("QualatraVideoAds").SendMessage ("KillAllAds", gameObject);
          }
          loadDelay = 2f;
        }
        if (GameObject.Find ("Rate It Automatic")) {
          // If quitRating returns true, the quit scene is not loaded here.
          if (GameObject.Find ("Rate It Automatic").GetComponent<RateItAutomatic> ().quitRating ()) {
            quitActive = false;
            return;
          }
        }
        StartCoroutine (waitLoadScene (loadDelay));
      }
      if (GUI.Button (new Rect (adX + 88 * myProportion * imageSize, adY + 68 * myProportion * imageSize, 80f * myProportion * imageSize, 56f * myProportion * imageSize), "more")) {
        if (savedTimeScale > 0.0f) {
          Time.timeScale = savedTimeScale;
        }
        setTimeFreeze = false;
        amActive = false;
        if (rayban) {
          Destroy (myContainer);
          if (grObjects != null && grObjects.Length > 0) {
            foreach (var grObject in grObjects) {
              if (grObject) {
                grObject.enabled = true;
              }
            } 
          }
        }
        quitActive = false;
        // The panel closes first. The coroutine then fetches the target URL and opens it.
        StartCoroutine (getRedirect ("https://wp.adserver.example/andro" + "id/ad/quit/more_apps.pl?appquitmenu"));
      }
      if (GUI.Button (new Rect (adX + 168 * myProportion * imageSize, adY + 68 * myProportion * imageSize, 81f * myProportion * imageSize, 56f * myProportion * imageSize), "cancel")) {
        if (savedTimeScale > 0.0f) {
          Time.timeScale = savedTimeScale;
        }
        setTimeFreeze = false;
        amActive = false;
        if (rayban) {
          Destroy (myContainer);
          if (grObjects != null && grObjects.Length > 0) {
            foreach (var grObject in grObjects) {
              if (grObject) {
                grObject.enabled = true;
              }
            } 
          }
        }
        quitActive = false;
      } else {
        if (Time.timeScale > 0.0f) {
          savedTimeScale = Time.timeScale;
          if (setTimeFreeze) {
            Time.timeScale = 0f;
          }
        }
      }
    }
    if (resumeActive) {
      if (!doNotShowResume) {
        GUI.depth = setToFront;
        GUI.DrawTexture (new Rect (adX, adY, imageSizeX * myProportion, imageSizeY * myProportion), imageBackgroundResume);
        GUI.color = new Color (1f, 1f, 1f, 0.7f);
      }
      if (Time.timeScale > 0.0f) {
        savedTimeScale = Time.timeScale;
        if (setTimeFreeze) {
          Time.timeScale = 0f;
        }
      }
      // With doNotShowResume set, the panel is skipped once. The flag is cleared first, so the
      // next pause shows the panel.
      if (doNotShowResume) {
        doNotShowResume = false;
        resumeAgain ();
      } else if (GUI.Button (new Rect (adX + 49 * myProportion * imageSize, adY + 56 * myProportion * imageSize, 154f * myProportion * imageSize, 51f * myProportion * imageSize), " ")) {
        resumeAgain ();
      }
    }
  }

  /// <summary>
  /// Closes the quit panel, yields once in real time, and loads gotoQuitLevel only on the first
  /// call, because rateDone is set just before the load.
  /// </summary>
  public IEnumerator rateWaitLoadScene (float time) {
    quitActive = false;
    yield return new WaitForSecondsRealtime (0f);
    if (!rateDone) {
      if (GameObject.Find ("QualatraVideoAds")) {
        if (GameObject.Find ("QualatraVideoAds").GetComponent<AdPlayer> ().AdColonyActive || GameObject.Find ("QualatraVideoAds").GetComponent<AdPlayer> ().AdColonyActive) {
          GameObject.Find ("QualatraVideoAds").SendMessage ("KillAllAds", gameObject);
        }
        // When the video ad object exists, the requested delay is replaced with 2 seconds.
        time = 2f;
      }
      yield return new WaitForSecondsRealtime (time);
      rateDone = true;
      SceneManager.LoadSceneAsync (gotoQuitLevel);
    }
  }

  public IEnumerator waitLoadScene (float time) {
    // This is a real-time wait, so the delay still runs out while Time.timeScale is 0.
    yield return new WaitForSecondsRealtime (time);
    SceneManager.LoadSceneAsync (gotoQuitLevel);
  }

  /// <summary>
  /// Shared exit for the resume panel. It restores the saved time scale, removes the blocker,
  /// re-enables the disabled raycasters and clears both panel flags.
  /// </summary>
  void resumeAgain () {
    if (savedTimeScale > 0.0f) {
      Time.timeScale = savedTimeScale;
    }
    setTimeFreeze = false;
    amActive = false;
    if (rayban) {
      Destroy (myContainer);
      if (grObjects != null && grObjects.Length > 0) {
        foreach (var grObject in grObjects) {
          if (grObject) {
            grObject.enabled = true;
          }
        } 
      }
    }
    quitActive = false;
    resumeActive = false;
  }

  void Update () {
    // Escape opens the quit panel unless the social networks menu or the resume panel is up.
    if (Input.GetKeyUp (KeyCode.Escape)) {
      bool otherActive = false;
      if (GameObject.Find ("Social Networks Menu")) {
        otherActive = GameObject.Find ("Social Networks Menu").GetComponent<socialNetworks> ().socialActive;
      }
      if (!otherActive && !resumeActive) {
        quitActive = true;
        if (rayban) {
          RayBanObject ();
        }
        if (timeFreeze) {
          setTimeFreeze = true;
        }
      }
    }
    if (amActive) {
      // While the blocker exists, it is turned every frame so that it faces the camera squarely.
      myContainer.transform.LookAt (myContainer.transform.position + m_Camera.transform.rotation * Vector3.back, m_Camera.transform.rotation * Vector3.up);
    }
  }

  /// <summary>
  /// Posts a form to url and opens, as a link, the text the server returns.
  /// </summary>
  IEnumerator getRedirect (string url) {
    WWWForm myForm = new WWWForm ();
    if (GameObject.Find ("_KC Global Variable - do not destroy")) {
      string i_query = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().global_app_query;
      // Example: a global_app_query of a=1&b=2 adds the fields a=1 and b=2. Pairs with an empty
      // key, such as one left by a trailing &, are skipped.
      string[] i_querySplit = i_query.Split ("&" [0]);
      foreach (string pair in i_querySplit) {
        string[] keyValue = pair.Split ("=" [0]);
        if (keyValue [0] != string.Empty) {
          myForm.AddField (keyValue [0], keyValue [1]);
        }
      }
	}
    myForm.AddField ("pl", "y");
    myForm.AddField ("os", "android");
    myForm.AddField ("appquitmenu", "appquitmenu");
    var kcweb = KCWeb.Instance;
    kcweb.retrieveText (url, myForm, 5f, 15f);
    // Polls once per frame until the KCWeb request reports that it is done.
    while (!kcweb.status) {
      yield return null;
    }
    if (kcweb.error == null) {
      // "/?" is collapsed to "?" in the returned text before it is opened.
      Application.OpenURL (kcweb.textResult.Replace ("/?", "?"));
    }
    // The shared instance is destroyed whether or not the request failed.
    kcweb.destroyInstance ();
  }
}
