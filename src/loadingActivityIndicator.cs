/*
 * Draws a spinning loading image, with optional background and caption, while Unity reports a
 * level loading. Awake keeps a single instance alive across scene loads; Update sets the
 * ObjectActive flag each frame, and OnGUI only draws while it is set, restoring the GUI matrix
 * after rotating.
 */
using UnityEngine;

public class loadingActivityIndicator : MonoBehaviour
{
	
	bool ObjectActive;
	public Texture2D loadImage;
		
	public Texture2D backgroundTexture;
	public bool fullScreenBackground;
	
	public Font myFont;
	
	float guiRatio;
	
	float sWidth;
	float sHeigth;
	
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
	public int setToFront = -3000000; //Default depth of GUI messages is 0; -3000000 makes sure to be in front of other GUI elements
	
	float myProportion;
	
	float imageSizeY;
	float imageSizeX;
	
	float rotAngle;
	float savedTime;
	
	public bool timeOut;
	int timeCount = 4;
	
	public bool DontDestroyOnLoadActive = true;

		
	
	void Awake()
	{
		
		Object[] objs = FindObjectsOfType(GetType());
		// When another instance already exists this new one is destroyed, so only the first
		// survives.
		if (objs.Length >= 2)
		{
			Destroy (gameObject);
		}

		if (DontDestroyOnLoadActive)
		{
			DontDestroyOnLoad (this);
		}
	}
	
	void OnGUI()
	{
		
		if (ObjectActive)
		{
			
			//define Proportions	
			float hProportion = ((float)Screen.height) / loadImage.height;
			float wProportion = ((float)Screen.width) / loadImage.width;
			
			// The smaller ratio fits the image on screen; for example a 1920x1080 screen and a
			// 256x256 image give 4.22, and the image is drawn at a fifth of that, about 216
			// pixels.
			if (hProportion < wProportion){
				myProportion = hProportion;
			}else{
				myProportion = wProportion;
			}
		
		Matrix4x4 guiMatrixBackup = GUI.matrix;
		
		// Real time is used so the spinner advances 30 degrees every 0.1 seconds, a full turn in
		// 1.2 seconds, independent of Time.timeScale.
		if (savedTime < Time.realtimeSinceStartup){
			rotAngle = rotAngle + 30f;
			
			if(rotAngle >= 360){
				rotAngle = 0;
			}
			
			savedTime = Time.realtimeSinceStartup + 0.1f;
		}
		
		GUI.depth = setToFront;
		
		
		if (fullScreenBackground && backgroundTexture != null){
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundTexture);
		}
		
		if (myFont != null){
			GUIStyle newStyle = new GUIStyle();
			newStyle.font = myFont;
			newStyle.fontSize = (int)(7f * myProportion);
			newStyle.normal.textColor = Color.white;
			GUI.Label(new Rect(Screen.width/2f - 200 * myProportion / 5 / 2f, Screen.height/2f + 180 * myProportion / 5  / 2f, 300 * myProportion , 160 * myProportion), "LOADING ...", newStyle);
		}

		
		Vector2 pivotPoint = new Vector2(Screen.width / 2, Screen.height / 2);
		
		if (!fullScreenBackground && backgroundTexture != null){
		GUI.DrawTexture(new Rect(Screen.width/2f - loadImage.width/2f * myProportion / 5, Screen.height/2f - loadImage.height/2f * myProportion / 5, loadImage.width * myProportion / 5, loadImage.height * myProportion / 5), backgroundTexture);
		}
		GUIUtility.RotateAroundPivot(rotAngle, pivotPoint);
		GUI.DrawTexture(new Rect(Screen.width/2f - loadImage.width/2f * myProportion / 5, Screen.height/2f - loadImage.height/2f * myProportion / 5, loadImage.width * myProportion / 5, loadImage.height * myProportion / 5), loadImage);
		// Restoring the saved matrix keeps the rotation from applying to GUI drawn afterwards.
		GUI.matrix = guiMatrixBackup;
		
		}
	}
	
	
	void Update () {
		if (Application.isLoadingLevel)
		{
			ObjectActive = true;
		}
		
		if (!Application.isLoadingLevel)
		{
			ObjectActive = false;
		}
		
		// Starting from 4, the flag hides the indicator for three frames, then on the fourth
		// resets the counter and clears timeOut.
		if (timeOut)
		{
			timeCount = timeCount - 1;
			if (timeCount > 0)
			{
				ObjectActive = false;
			}else{
				timeCount = 4;
				timeOut = false;
			}	
			
		}
		
	}
}
