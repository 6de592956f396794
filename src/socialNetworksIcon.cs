/*
 * Draws a square icon button through the immediate-mode GUI and opens the social networks menu
 * when it is pressed, unless a global settings object marks the app as premium. Start reads the
 * premium and family flags once and saves the inspector size. OnGUI then calls createIcon on every
 * GUI pass, so the screen size, the shrinking by physical diagonal and the anchor position are all
 * recomputed from scratch each time, and shared through adX, adY, iconSize and myProportion.
 */
using UnityEngine;

public class socialNetworksIcon : MonoBehaviour
{
    #region Fields

    public Texture2D facebookIcon;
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
    public float iconSize;
    /// <summary>
    /// Keeps the inspector value of iconSize from Start, because createIcon overwrites iconSize
    /// with the shrunken size.
    /// </summary>
    private float inspectorIconSize;
    /// <summary>
    /// Screen pixels per icon-texture pixel on the limiting axis; margins and iconSize are both
    /// multiplied by it.
    /// </summary>
    private float myProportion;

    private float adX;
    private float adY;

    private bool premiumApp;

    private float iconHeight;
    private float iconWidth;
    
    [Space(20)]
    public bool DeactivateOnFamilyApp;

    [Space(20)]
    public GUIStyle myGuiStyle;

    [Space(20)]
    public int setToFront = -1000000;
    public bool SimulatePhoneInEditor = true;

    #endregion Fields

    #region Methods

    private void Start()
    {
        // facebookIcon must be assigned before Start, because its texture size drives all the
        // scaling.
        iconHeight = facebookIcon.height;
        iconWidth = facebookIcon.width;

        if (GameObject.Find("_KC Global Variable - do not destroy"))
        {
            premiumApp =  GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().premiumApp;            
        }
        
        // Disabling the object stops OnGUI, so a family app never shows the button when this
        // option is set.
        if (GameObject.Find("_KC Global Variable - do not destroy") && GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().familyApp && DeactivateOnFamilyApp){
            gameObject.SetActive(false);
        }

        inspectorIconSize = iconSize;
        createIcon();
    }

    private void createIcon()
    {
        sWidth = Screen.width;
        sHeigth = Screen.height;
        float dpi = Screen.dpi;

        // Screen.dpi is 0 when unknown, so 300 is assumed to keep the diagonal finite.
        if (dpi == 0f) dpi = 300f;

        placingx = sWidth/2f;
        placingy = sHeigth/2f;

        // Physical diagonal in millimetres: at 1080x1920 and 300 dpi the sides are 91.4 and 162.6,
        // about 186.5 in all, below every band, so the size stays whole. At 2560x1440 and 96 dpi
        // it is about 777, so iconSize/2.1 applies.
        float diagonalPhysicalSize = Mathf.Sqrt(Mathf.Pow(sWidth*25.4f/dpi, 2f) + Mathf.Pow(sHeigth*25.4f/dpi, 2f));
        // Each band is worked out from the inspector's size, since createIcon runs every frame.
        iconSize = inspectorIconSize;
        float tempIconSize = iconSize;
        
        // Bands are checked in rising order, so the last threshold passed wins.
        if (diagonalPhysicalSize > 200f) tempIconSize = iconSize/1.5f;
        if (diagonalPhysicalSize > 250f) tempIconSize = iconSize/1.7f;
        if (diagonalPhysicalSize > 300f) tempIconSize = iconSize/1.8f;
        if (diagonalPhysicalSize > 400f) tempIconSize = iconSize/1.9f;
        if (diagonalPhysicalSize > 500f) tempIconSize = iconSize/2f;
        if (diagonalPhysicalSize > 600f) tempIconSize = iconSize/2.1f;
        if (diagonalPhysicalSize > 800f) tempIconSize = iconSize/2.3f;

        if (SimulatePhoneInEditor)
        {
            // In the Windows and macOS editors only, the shrink is undone and the phone-sized icon
            // is shown.
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                tempIconSize = iconSize;
            }
        }

        iconSize = tempIconSize;
        sWidth = Screen.width;
        sHeigth = Screen.height;
        placingx = sWidth/2f;
        placingy = sHeigth/2f;
        float heightRatio = Screen.height/iconHeight;
        float widthRatio = Screen.width/iconWidth;

        // The smaller ratio is used: a 1920x1080 screen with a 128x128 texture gives 8.44 from
        // height and 15 from width, so an iconSize of 10 draws about 84 pixels wide.
        if (heightRatio < widthRatio)
        {
            myProportion = heightRatio;
        }
        else
        {
            myProportion = widthRatio;
        }

        // Flags are tested in order, so the last true one decides; with none set, adX and adY keep
        // their last values, which start at zero.
        if (LeftTop)
        {
            adX = (marginOverall + marginLeft)*myProportion;
            adY = (marginOverall + marginTop)*myProportion;
        }

        if (MiddleTop)
        {
            // Centre anchors subtract half the scaled icon from the screen middle and ignore
            // margins on that axis.
            adX = placingx - (iconSize/2f)*myProportion;
            adY = (marginOverall + marginTop)*myProportion;
        }

        if (RightTop)
        {
            // Right and bottom anchors subtract the scaled icon plus margins from the screen edge.
            adX = sWidth - (iconSize + marginOverall + marginRight)*myProportion;
            adY = (marginOverall + marginTop)*myProportion;
        }

        if (LeftMiddle)
        {
            adX = (marginOverall + marginLeft)*myProportion;
            adY = placingy - (iconSize/2f)*myProportion;
        }

        if (Middle)
        {
            adX = placingx - (iconSize/2f)*myProportion;
            adY = placingy - (iconSize/2f)*myProportion;
        }

        if (RightMiddle)
        {
            adX = sWidth - (iconSize + marginOverall + marginRight)*myProportion;
            adY = placingy - (iconSize/2f)*myProportion;
        }

        if (LeftBottom)
        {
            adX = (marginOverall + marginLeft)*myProportion;
            adY = sHeigth - (iconSize + marginOverall + marginBottom)*myProportion;
        }

        if (MiddleBottom)
        {
            adX = placingx - (iconSize/2f)*myProportion;
            adY = sHeigth - (iconSize + marginOverall + marginBottom)*myProportion;
        }

        if (RightBottom)
        {
            adX = sWidth - (iconSize + marginOverall + marginRight)*myProportion;
            adY = sHeigth - (iconSize + marginOverall + marginBottom)*myProportion;
        }
    }

    private void OnGUI()
    {
        if (!premiumApp)
        {
            GUI.depth = setToFront;
            createIcon();
            myGuiStyle.normal.background = facebookIcon;

            if (GUI.Button(new Rect(adX, adY, iconSize*myProportion, iconSize*myProportion), string.Empty, myGuiStyle))
            {
                // Needs an object with this name that carries socialNetworks; otherwise Find
                // returns null and this access throws.
                GameObject.Find("Social Networks Menu").GetComponent<socialNetworks>().socialActive = true;
            }
        }
    }

    private void OpenFacebookPage()
    {
        float timeSinceLevelLoad = Time.timeSinceLevelLoad;
        Application.OpenURL("facebook://www.facebook.com/qualatra");
        if (Time.timeSinceLevelLoad - timeSinceLevelLoad <= 1f)
        {
            Application.OpenURL("http://www.facebook.com/qualatra");
        }
    }

    #endregion Methods

}
