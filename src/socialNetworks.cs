/*
 * Draws a social-links popup with IMGUI: a background texture sized from the screen's physical
 * diagonal and placed by one of nine anchor flags, with four invisible link buttons and a cancel
 * button laid over it. Setting socialActive shows it. On its first active frame, Update can build
 * a large collider in front of the camera, disable the enabled GraphicRaycasters, and request a
 * time freeze that OnGUI then applies. Every close path restores the saved time scale, destroys
 * that collider and re-enables only the raycasters it disabled. The fourth button posts form data
 * to a server and opens the text it returns as a URL.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class socialNetworks : MonoBehaviour
{

    public Texture2D imageBackground;
    private float guiRatio;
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

    [Space(20)]
    public float imageSizeLandscape;
    public float imageSizePortrait;
    private float imageSize;

    private float myProportion;
    private float adX;
    private float adY;
    private float imageSizeY;
    private float imageSizeX;
    public int gotoQuitLevel;
    public bool SimulatePhoneInEditor = true;

    private Camera m_Camera;
    /// <summary>
    /// While true, Update turns myContainer each frame to stay square to the camera.
    /// </summary>
    private bool amActive = false;
    private GameObject myContainer;
    /// <summary>
    /// Last positive Time.timeScale seen while the popup is open, captured before the freeze sets
    /// the scale to 0 and restored on close.
    /// </summary>
    private float savedTimeScale;
    [Space(20)]
    public bool rayban = false;
    public float raybanDistance = 5f;
    public bool timeFreeze = true;
    private bool setTimeFreeze;
    public bool socialActive = false;
    /// <summary>
    /// Stays false until Update runs the one-time setup for the current opening; every close path
    /// clears it, so the next opening repeats the setup.
    /// </summary>
    private bool fistTime;
    /// <summary>
    /// Assigned to GUI.depth; lower depth draws on top of other OnGUI scripts, so a large negative
    /// value keeps the popup in front.
    /// </summary>
    public int setToFront = -1500000;
    [Space(20)]
    public GameObject GlobalVariables; // the SM Global Variables 1.2 object

    /// <summary>
    /// Picks the base size by orientation; Start then scales it by the physical screen size.
    /// </summary>
    void Awake()
    {
        sWidth = Screen.width;
        sHeigth = Screen.height;
        placingx = sWidth / 2;
        placingy = sHeigth / 2;

        // if aspectratio is set to portrait or landscape the imagesize will be different
        if (sWidth > sHeigth)
        {
            imageSize = imageSizeLandscape;
        }
        else
        {
            imageSize = imageSizePortrait;
        }

    }
    // Use this for initialization
    void Start()
    {
        sWidth = Screen.width;
        sHeigth = Screen.height;

        float ahDpi = Screen.dpi;
        // Screen.dpi returns 0 when it is unknown; 300 is used then, so the diagonal below is
        // never a division by zero.
        if (ahDpi == 0)
        {
            ahDpi = 300;
        }
        // work on google nexus 7 - ebook reader or tabvlet like devices that return 0 for ahDpi

        placingx = sWidth / 2;
        placingy = sHeigth / 2;

        // Pixels divided by dpi give inches, and times 25.4 give millimetres. For example,
        // 1920x1080 at 300 dpi gives 162.6 x 91.4 mm, a diagonal of about 186.5 mm, which is below
        // every threshold, so the size stays unchanged.
        float diagonalPhysicalSize = Mathf.Sqrt(Mathf.Pow((sWidth * 25.4f / ahDpi), 2) + Mathf.Pow((sHeigth * 25.4f / ahDpi), 2));

        float setImageSize = imageSize;

        // These checks run in ascending order with no else, so the last threshold exceeded wins.
        // For example, a 450 mm diagonal passes 200, 250, 300 and 400 and ends at imageSize / 1.9.
        if (diagonalPhysicalSize > 200)
        {
            setImageSize = imageSize / 1.5f;
        }

        if (diagonalPhysicalSize > 250)
        {
            setImageSize = imageSize / 1.7f;
        }

        if (diagonalPhysicalSize > 300)
        {
            setImageSize = imageSize / 1.8f;
        }

        if (diagonalPhysicalSize > 400)
        {
            setImageSize = imageSize / 1.9f;
        }

        if (diagonalPhysicalSize > 500)
        {
            setImageSize = imageSize / 2f;
        }

        if (diagonalPhysicalSize > 600)
        {
            setImageSize = imageSize / 2.2f;
        }

        if (diagonalPhysicalSize > 800)
        {
            setImageSize = imageSize / 2.5f;
        }


        // On the Windows editor or player, this discards the diagonal scaling and keeps the
        // orientation size.
        if (SimulatePhoneInEditor)
        {
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                setImageSize = imageSize;
            }
        }

        imageSize = setImageSize;

        // myProportion is the smaller of the two screen-to-texture ratios, so the image and its
        // margins scale by the tighter dimension. For example, a 1920x1080 screen with a 512x512
        // texture gives 2.11 and 3.75 and picks 2.11.
        float heightRatio = (float)Screen.height / imageBackground.height;
        float widthRatio = (float)Screen.width / imageBackground.width;

        // The unscaled size is half the texture's pixel size times imageSize; myProportion is
        // applied later in createImage and OnGUI.
        imageSizeY = imageBackground.height / 2f * imageSize;
        imageSizeX = imageBackground.width / 2f * imageSize;

        if (heightRatio < widthRatio)
        {
            myProportion = heightRatio;
        }
        else
        {
            myProportion = widthRatio;
        }

        createImage();

    }

    /// <summary>
    /// Sets the top-left corner adX, adY for the selected anchor. The flags are tested in order
    /// with no else, so if several are true the last one wins, and if none is true both stay 0.
    /// Right and bottom anchors subtract the scaled size plus margins from the screen edge, while
    /// middle anchors subtract half the scaled size from the screen centre.
    /// </summary>
    private void createImage()
    {
        if (LeftTop == true)
        {
            adX = ((marginOverall + marginLeft) * myProportion);
            adY = ((marginOverall + marginTop) * myProportion);
        }

        if (MiddleTop == true)
        {
            adX = placingx - (imageSizeX / 2) * myProportion;
            adY = ((marginOverall + marginTop) * myProportion);
        }

        if (RightTop == true)
        {
            adX = (sWidth - ((imageSizeX + marginOverall + marginRight) * myProportion));
            adY = ((marginOverall + marginTop) * myProportion);
        }

        if (LeftMiddle == true)
        {
            adX = ((marginOverall + marginLeft) * myProportion);
            adY = placingy - (imageSizeY / 2) * myProportion;
        }

        if (Middle == true)
        {
            adX = placingx - (imageSizeX / 2) * myProportion;
            adY = placingy - (imageSizeY / 2) * myProportion;
        }

        if (RightMiddle == true)
        {
            adX = (sWidth - ((imageSizeX + marginOverall + marginRight) * myProportion));
            adY = placingy - ((imageSizeY) / 2) * myProportion;
        }

        if (LeftBottom == true)
        {
            adX = ((marginOverall + marginLeft) * myProportion);
            adY = (sHeigth - ((imageSizeY + marginOverall + marginBottom) * myProportion));
        }

        if (MiddleBottom == true)
        {
            adX = placingx - (imageSizeX / 2) * myProportion;
            adY = (sHeigth - ((imageSizeY + marginOverall + marginBottom) * myProportion));
        }

        if (RightBottom == true)
        {
            adX = (sWidth - ((imageSizeX + marginOverall + marginRight) * myProportion));
            adY = (sHeigth - ((imageSizeY + marginOverall + marginBottom) * myProportion));
        }
    }

    void OnGUI()
    {

        if (socialActive)
        {
            // Set on every pass, since GUI.depth only orders this script against other OnGUI
            // scripts for the current frame.
            GUI.depth = setToFront;
            GUI.DrawTexture(new Rect(adX, adY, imageSizeX * myProportion, imageSizeY * myProportion), imageBackground);
            // Alpha 0 makes the buttons drawn after this line invisible, so only the texture shows
            // and the buttons act as hit areas over it. Their rectangles use offsets scaled by the
            // same myProportion and imageSize as the image.
            GUI.color = new Color(1, 1, 1, 0);

            // google plus
            if (GUI.Button(new Rect(adX + (88 * myProportion) * imageSize, adY + (7 * myProportion) * imageSize, (80 * myProportion) * imageSize, (56 * myProportion) * imageSize), "google"))
            {
                // Same close steps as resumeAgain, followed by an immediate hide and opening the
                // link.
                if (savedTimeScale > 0)
                {
                    Time.timeScale = savedTimeScale;
                }
                setTimeFreeze = false;
                amActive = false;
                if (rayban)
                {
                    Destroy(myContainer);

                    if (grObjects != null && grObjects.Length > 0)
                    {
                        foreach (GraphicRaycaster element in grObjects)
                        {
                            if (element)
                            {
                                element.enabled = true;
                            }
                        }
                    }
                }
                socialActive = false;
                fistTime = false;
                Application.OpenURL("https://plus.google.com/000000000000000000000/posts");

            }

            // facebook
            if (GUI.Button(new Rect(adX + (8 * myProportion) * imageSize, adY + (7 * myProportion) * imageSize, (80 * myProportion) * imageSize, (56 * myProportion) * imageSize), "facebook"))
            {

                if (savedTimeScale > 0)
                {
                    Time.timeScale = savedTimeScale;
                }
                setTimeFreeze = false;
                amActive = false;
                if (rayban)
                {
                    Destroy(myContainer);

                    if (grObjects != null && grObjects.Length > 0)
                    {


                        foreach (GraphicRaycaster element in grObjects)
                        {
                            if (element)
                            {
                                element.enabled = true;
                            }
                        }
                    }
                }
                socialActive = false;
                fistTime = false;
                Application.OpenURL("http://www.facebook.com/examplestudio");

            }
            // twitter
            if (GUI.Button(new Rect(adX + (8 * myProportion) * imageSize, adY + (68 * myProportion) * imageSize, (80 * myProportion) * imageSize, (56 * myProportion) * imageSize), "twitter"))
            {

                if (savedTimeScale > 0)
                {
                    Time.timeScale = savedTimeScale;
                }
                setTimeFreeze = false;
                amActive = false;
                if (rayban)
                {
                    Destroy(myContainer);

                    if (grObjects != null && grObjects.Length > 0)
                    {


                        foreach (GraphicRaycaster element in grObjects)
                        {
                            if (element)
                            {
                                element.enabled = true;
                            }
                        }
                    }
                }
                socialActive = false;
                fistTime = false;
                Application.OpenURL("http://www.twitter.com/examplestudio");

            }

            // more 
            if (GUI.Button(new Rect(adX + (88 * myProportion) * imageSize, adY + (68 * myProportion) * imageSize, (80 * myProportion) * imageSize, (56 * myProportion) * imageSize), "more"))
            {
                if (savedTimeScale > 0)
                {
                    Time.timeScale = savedTimeScale;
                }
                setTimeFreeze = false;
                amActive = false;
                if (rayban)
                {
                    Destroy(myContainer);

                    if (grObjects != null && grObjects.Length > 0)
                    {

                        foreach (GraphicRaycaster element in grObjects)
                        {
                            if (element)
                            {
                                element.enabled = true;
                            }
                        }
                    }
                }
                socialActive = false;
                fistTime = false;


                // a little bit more code to check the destination of the url and sending more info to our server for better tracking detail
                StartCoroutine(getRedirect("https://wp.studio-apps.example/android/ad/quit/more_apps.pl?socialnetworks"));

            }


            // cancel
            if (GUI.Button(new Rect(adX + (168 * myProportion) * imageSize, adY + (68 * myProportion) * imageSize, (81 * myProportion) * imageSize, (56 * myProportion) * imageSize), "cancel"))
            {
                // Cancel hides the popup only after doSocialActive's short delay, unlike the link
                // buttons, which hide it at once.
                resumeAgain();
                StartCoroutine(doSocialActive());
            }
            else
            {
                // save the current timescale outside the gui if needed
                if (Time.timeScale > 0)
                {
                    savedTimeScale = Time.timeScale;

                    if (setTimeFreeze)
                    {
                        Time.timeScale = 0;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Builds only when no object with this name exists, so repeated calls do not stack containers.
    /// The result is a 1000x1000x0.1 box collider placed raybanDistance beyond the camera's near
    /// plane along its forward axis.
    /// </summary>
    void RayBanObject()
    {
        if (!GameObject.Find("RayBan Object (Social Menu)"))
        {
            if (Camera.main)
            {
                m_Camera = Camera.main;
            }
            else
            {
                // Falls back to any Camera when none is tagged as main.
                m_Camera = FindObjectOfType<Camera>().GetComponent<Camera>();
            }
            amActive = true;
            myContainer = new GameObject();
            myContainer.name = "RayBan Object (Social Menu)";
            myContainer.transform.localScale = new Vector3(1000f, 1000f, 0.1f);
            myContainer.transform.position = this.transform.position;
            myContainer.AddComponent<BoxCollider>();
            // set position before dad
            myContainer.transform.position = m_Camera.transform.position;
            // translate in camera Z
            myContainer.transform.position += m_Camera.transform.forward * (m_Camera.nearClipPlane + raybanDistance);


            
            // Raycasters that were already disabled are set to null in the array, so the close
            // paths re-enable only the ones this method turned off. Their `if (element)` checks
            // skip those nulls and any destroyed raycasters.
            grObjects = FindObjectsOfType(typeof(GraphicRaycaster)) as GraphicRaycaster[];
            
            if (grObjects != null && grObjects.Length > 0)
            {
                int count = 0;
                // Store raycaster state and disable the GraphicRaycaster components
                foreach (GraphicRaycaster element in grObjects)
                {
                    if (element.enabled)
                    {
                        element.enabled = false;
                    }
                    else
                    {
                        // clear
                        grObjects[count] = null;
                    }
                    count++;
                }
            }
        }
    }


    // Update is called once per frame
    void Update()
    {

        if (socialActive)
        {
            // One-time setup for each opening: it builds the collider if rayban is set and asks
            // OnGUI to freeze time if timeFreeze is set.
            if (fistTime == false)
            {
                if (rayban)
                {
                    RayBanObject();
                }

                if (timeFreeze)
                {
                    setTimeFreeze = true;
                }
                fistTime = true;
            }

            // Escape closes the popup the same way as cancel, including the delayed hide.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                resumeAgain();
                StartCoroutine(doSocialActive());
            }
        }

        if (amActive)
        {
            // Points the container's forward axis along the camera's backward direction, with its
            // up matching the camera's up, so it stays parallel to the view plane as the camera
            // turns.
            myContainer.transform.LookAt(myContainer.transform.position + m_Camera.transform.rotation * Vector3.back,
                                m_Camera.transform.rotation * Vector3.up);
        }


    }
    /// <summary>
    /// Raycasters disabled by RayBanObject; null entries mark ones that were already off.
    /// </summary>
    private GraphicRaycaster[] grObjects;
    /// <summary>
    /// Restores time and input without hiding the popup; callers hide it through doSocialActive.
    /// The time scale is restored only if a positive value was saved.
    /// </summary>
    void resumeAgain()
    {
        if (savedTimeScale > 0)
        {
            Time.timeScale = savedTimeScale;
        }
        setTimeFreeze = false;
        amActive = false;
        if (rayban)
        {
            Destroy(myContainer);

            if (grObjects != null && grObjects.Length > 0)
            {


                foreach (GraphicRaycaster element in grObjects)
                {
                    if (element)
                    {
                        element.enabled = true;
                    }
                }
            }
        }
    }

    IEnumerator doSocialActive()
    {
        // we need a delay to prevent a problem with a quit menu on escape when social is opened
        yield return new WaitForSeconds(0.02f);
        // WaitForSeconds counts scaled time, and both callers run resumeAgain first, so the scale
        // is restored before this wait.
        socialActive = false;
        fistTime = false;
    }


    IEnumerator getRedirect(string url)
    {
        // Builds a POST form from the global app query, adds three fixed fields, waits for the
        // KCWeb singleton to finish, and opens the returned text as a URL.
        WWWForm form = new WWWForm();

        if (GameObject.Find("_KC Global Variable - do not destroy") != null)
        {
            // split string for wwwform
            string appQuery = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query;
            // The query is split on & and each pair on =. For example, a=1&b=2 adds the fields a=1
            // and b=2, and an empty segment, such as one left by a trailing &, is skipped because
            // its key is empty.
            string[] parts = appQuery.Split(new string[] { "&" }, System.StringSplitOptions.None);
            foreach (string element in parts)
            {
                string[] bparts = element.Split(new string[] { "=" }, System.StringSplitOptions.None);
                if (bparts[0] != string.Empty)
                {
                    form.AddField(bparts[0], bparts[1]);
                }
            }
        }


        form.AddField("pl", "y");
        form.AddField("os", "android");
        form.AddField("appquitmenu", "appquitmenu");

        QualatraWeb.KCWeb kcweb = QualatraWeb.KCWeb.Instance;

        // connect data and get url
        kcweb.retrieveText(url, form, 5f, 15f);

        // Polls once per frame until KCWeb reports status as true.
        while (!kcweb.status)
        {
            yield return null;
        }

        if (kcweb.error == null)
        {

            // Replacing /? with ? drops the slash before the query string of the returned URL; on
            // an error, nothing is opened.
            Application.OpenURL(kcweb.textResult.Replace("/?", "?"));

        }//else do nothing with the error

        // The instance is destroyed whether or not the request failed.
        kcweb.destroyInstance();
    }
}
