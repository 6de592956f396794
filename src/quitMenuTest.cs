/*
 * Draws a quit dialog and a resume dialog through IMGUI, each an image with invisible buttons.
 * Start sizes and places the image once. Update opens the quit dialog when Escape is released, and
 * OnApplicationPause switches to the resume dialog. While a dialog is open, time can be frozen and
 * a large collider placed in front of the camera; each closing button restores the saved time
 * scale and, with rayban set, removes the collider. PlayerPrefs FromEnrty steers quitting: 1 means
 * opened from the entry page, 2 means quit was chosen, 99 is the reset value.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class quitMenuTest : MonoBehaviour
{
	
	public bool printDebug;
	public Texture2D imageBackground;
	public bool quitActive;
	public Texture2D imageBackgroundResume;
	private bool resumeActive;
	public int nextLevel = 1;
	public int setToFront = -2000000;
	
	private float guiRatio;
	private float placingx;
	private float placingy;
	private float sWidth;
	private float sHeigth;
	
	public bool LeftTop;
	public bool MiddleTop;
	public bool RightTop;
	public bool LeftMiddle;
	public bool Middle;
	public bool RightMiddle;
	public bool LeftBottom;
	public bool MiddleBottom;
	public bool RightBottom;
	
	public int marginOverall;
	public int marginLeft;
	public int marginRight;
	public int marginTop;
	public int marginBottom;
	
	public float imageSizeLandscape;
	public float imageSizePortrait;
	private float imageSize;
	private float myProportion;
	private float adX;
	private float adY;
	
	private float imageSizeY;
	private float imageSizeX;
	
	public int gotoQuitLevel;
	
	private Camera m_Camera;
	private bool amActive;
	private GameObject myContainer;
	private float savedTimeScale;
	public bool rayban;
	public float raybanDistance = 5f;
	public bool timeFreeze = true;
	private bool setTimeFreeze;
	
	
	/// <summary>
	/// Cached copy of FromEnrty, re-read in Start, on pause and on each Escape release.
	/// </summary>
	private int fromEntryValue = 99;
	
	private bool dieApp;
	
	void Start ()
	{
		fromEntryValue = PlayerPrefs.GetInt("FromEnrty");

		sWidth = Screen.width;
		sHeigth = Screen.height;
		
		placingx = sWidth/2;
		placingy = sHeigth/2;
		
		// Orientation is read only here, so the image size does not follow a later rotation.
		if(sWidth > sHeigth)
		{
			imageSize = imageSizeLandscape;
		}
		else
		{
			imageSize = imageSizePortrait;
		}
		
		// myProportion is the smaller screen-to-texture ratio, and the image is drawn at half its
		// pixel size times imageSize. Example: a 512x256 texture on a 1920x1080 screen with
		// imageSize 1 gives ratios 4.22 and 3.75, so myProportion is 3.75 and the image is drawn
		// at 960x480.
		float myProportionheight = ((float)Screen.height/imageBackground.height);
		float myProportionwidth = ((float)Screen.width/imageBackground.width);
		
		imageSizeY = (imageBackground.height/2f)*imageSize;
		imageSizeX = (imageBackground.width/2f)*imageSize;
		
		if(myProportionheight < myProportionwidth)
		{
			myProportion = myProportionheight;
		}
		else
		{
			myProportion = myProportionwidth;
		}
		
		createImage();
	}
	
	/// <summary>
	/// Sets the image's top-left corner from the anchor flags, with margins scaled by myProportion.
	/// Each set flag overwrites the one before it, so the last set flag in order wins, and with
	/// none set the corner stays at 0,0. Example for Middle with the sizes above: adX = 960 -
	/// 128*3.75 = 480, which centres the 960-wide image.
	/// </summary>
	void createImage()
	{
		if(LeftTop)
		{
			adX = (marginOverall + marginLeft) * myProportion;
			adY = (marginOverall + marginTop) * myProportion;
		}
		if(MiddleTop)
		{
			adX = placingx - imageSizeX/2*myProportion;
			adY = (marginOverall + marginTop) * myProportion;
		}
		if(RightTop)
		{
			adX = sWidth - (imageSizeX + marginOverall + marginRight)*myProportion;
			adY = (marginOverall + marginTop)* myProportion;
		}
		if(LeftMiddle)
		{
			adX = (marginOverall + marginLeft)*myProportion;
			adY = placingy - imageSizeY/2*myProportion;
		}
		if(Middle)
		{
			adX = placingx - imageSizeX/2*myProportion;
			adY = placingy - imageSizeY/2*myProportion;
		}
		if(RightMiddle)
		{
			adX = sWidth - (imageSizeX + marginOverall + marginRight)*myProportion;
			adY = placingy - imageSizeY/2*myProportion;
		}
		if(LeftBottom)
		{
			adX = (marginOverall + marginLeft)*myProportion;
			adY = sHeigth - (imageSizeY + marginOverall + marginBottom) * myProportion;
		}
		if(MiddleBottom)
		{
			adX = placingx - imageSizeX/2*myProportion;
			adY = sHeigth - (imageSizeY + marginOverall + marginBottom) * myProportion;
		}
		if(RightBottom)
		{
			adX = sWidth - (imageSizeX + marginOverall + marginRight)*myProportion;
			adY = sHeigth - (imageSizeY + marginOverall + marginBottom) * myProportion;
		}
	}
	
	/// <summary>
	/// With no quit dialog showing, switches to the resume dialog and, depending on rayban and
	/// timeFreeze, adds the blocker and arms the freeze that OnGUI applies.
	/// </summary>
	public void OnApplicationPause()
	{
		if(!quitActive)
		{
			fromEntryValue = PlayerPrefs.GetInt("FromEnrty");
			
			resumeActive = true;
			
			if(rayban)
			{
				RayBanObject();
			}
			if (timeFreeze)
			{
				setTimeFreeze = true;
			}
		}
		
	}
	
	
	/// <summary>
	/// dieApp blocks a second start; one frame passes before Application.Quit.
	/// </summary>
	IEnumerator QuitWait ()
	{
		if(printDebug)
		{
			Debug.Log("IEnumerator QuitWait()");
		}
		if(!dieApp)
		{
			dieApp = true;
			for(int i = 0 ; i < 1 ; i++)
			{
				yield return null;
			}
			Application.Quit ();
		}
	}
	
	void OnApplicationQuit()
	{
		if(printDebug)
		{
			Debug.Log("void OnApplicationQuit()");
		}
		
		PlayerPrefs.SetInt("FromEnrty", 99);
		
		fromEntryValue = PlayerPrefs.GetInt("FromEnrty");
		
		PlayerPrefs.Save();
		System.Diagnostics.Process.GetCurrentProcess().Kill();
		
		
	}
	
	
	/// <summary>
	/// Creates the blocker only when no object with its name exists: an empty object with a
	/// BoxCollider, scaled to 1000x1000x0.1 so it forms a thin, wide wall in front of Camera.main,
	/// which must exist.
	/// </summary>
	void RayBanObject()
	{
		if(!GameObject.Find("RayBan Object (Quit Menu)"))
		{
			
			m_Camera = Camera.main;
			
			amActive = true;
			
			myContainer = new GameObject();
			myContainer.name = "RayBan Object (Quit Menu)";
			myContainer.transform.localScale = new Vector3(1000f,1000f, 0.1f);
			myContainer.transform.position = transform.position;
			myContainer.AddComponent<BoxCollider> ();
			
			
			myContainer.transform.position = m_Camera.transform.position;
			// Moves the blocker near-plane + 5 in front of the camera, along its view axis.
			myContainer.transform.position = myContainer.transform.position + m_Camera.transform.forward * (m_Camera.nearClipPlane + 5.000001f);
			
		}
		
		
		
	}
	
	
	
	void OnGUI()
	{
		if(quitActive)
		{
			// The quit dialog is drawn only when the cached flag is 99 or the scene is not build
			// index 0.
			if(fromEntryValue == 99 || Application.loadedLevel != 0)
			{
				GUI.depth = setToFront;
				
				GUI.DrawTexture(new Rect(adX, adY, imageSizeX*myProportion, imageSizeY*myProportion), imageBackground);
				
				GUI.color = new Color(1,1,1,0);
				
				// Button rectangles are measured on the half-size image and scaled by
				// myProportion*imageSize; the three buttons start at 8, 88 and 168 across and 68
				// down. At scale 3.75 the quit button starts 30 pixels right of adX and is 300
				// wide.
				if(GUI.Button(new Rect(adX +(8*myProportion*imageSize), adY+(68*myProportion*imageSize), (80*myProportion*imageSize),(56*myProportion*imageSize)), "quit"))
				{
					// The saved scale is restored only when positive, since it is recorded only
					// while time is running.
					if(savedTimeScale>0)
					{
						Time.timeScale = savedTimeScale;	
					}
					
					setTimeFreeze = false;
					
					amActive = false;
					
					if(rayban)
					{
						Destroy(myContainer);
					}
					
					quitActive = false;
					
					
					
					// On build index 0 the choice is stored as 2 and the app quits; on any later
					// scene gotoQuitLevel is loaded instead.
					if(Application.loadedLevel == 0 && fromEntryValue == 1)
					{
						if(printDebug)
						{
							Debug.Log("FromEntryValue = " + fromEntryValue + " -- QuitWait");
						}
						PlayerPrefs.SetInt("FromEnrty", 2);
						fromEntryValue = 2;
						StartCoroutine(QuitWait());
					}
					else if(Application.loadedLevel > 0)
					{
						if(printDebug)
						{
							Debug.Log("FromEntryValue = " + fromEntryValue + " -- GoToPostAd");
						}
						Application.LoadLevelAsync(gotoQuitLevel);
					}
					else
					{
						if(printDebug)
						{
							Debug.Log("ELSE FromEntryValue = " + fromEntryValue + " -- QuitWait");
						}
						
						PlayerPrefs.SetInt("FromEnrty", 2);
						fromEntryValue = 2;
						StartCoroutine(QuitWait());
					}
				}
				
				if(GUI.Button(new Rect(adX +(88*myProportion*imageSize), adY+(68*myProportion*imageSize), (80*myProportion*imageSize), (56*myProportion*imageSize)), "more"))
				{
					if(savedTimeScale>0)
					{
						Time.timeScale = savedTimeScale;	
					}
					
					setTimeFreeze = false;
					
					amActive = false;
					
					if(rayban)
					{
						Destroy(myContainer);
					}
					
					quitActive = false;
					
					Application.OpenURL("market://details?id=com.example.gingerbreadrun");
				}
				
				if(GUI.Button(new Rect(adX +(168*myProportion*imageSize), adY+(68*myProportion*imageSize), (81*myProportion*imageSize),(56*myProportion*imageSize)), "cancel"))
				{
					if(savedTimeScale>0)
					{
						Time.timeScale = savedTimeScale;	
					}
					
					setTimeFreeze = false;
					
					amActive = false;
					
					if(rayban)
					{
						Destroy(myContainer);
					}
					
					quitActive = false;
					
					
					
					// Cancel resets FromEnrty to 99 either way. Outside the entry-page case, if a
					// QuitController object is active, this menu's GameObject is deactivated.
					if(Application.loadedLevel == 0 && fromEntryValue == 1)
					{
						PlayerPrefs.SetInt("FromEnrty", 99);
					}
					else
					{
						PlayerPrefs.SetInt("FromEnrty", 99);
						
						if(GameObject.Find("QuitController"))
						{
							gameObject.SetActive(false);
							return;
						}
					}
				}
				else
				{
					// Runs on each OnGUI call while cancel is not clicked: it records the running
					// time scale and, with the freeze armed, stops time behind the open dialog.
					if(Time.timeScale >0)
					{
						savedTimeScale = Time.timeScale;
						
						if(setTimeFreeze)
						{
							Time.timeScale = 0.0f;
						}
					}
				}
			}
		}
		
		
		
		
		
		
		if(resumeActive)
		{
			GUI.depth = setToFront;
			
			GUI.DrawTexture(new Rect(adX, adY, imageSizeX*myProportion, imageSizeY*myProportion), imageBackgroundResume);
			
			GUI.color = new Color(1,1,1,0.7f);
			
			// With timeFreeze the first frame freezes time; the resume button then appears once
			// timeScale is 0.
			if(Time.timeScale > 0 && setTimeFreeze)
			{
				savedTimeScale = Time.timeScale;	
				
				if(setTimeFreeze)
				{
					Time.timeScale = 0.0f;
				}
			}
			else
			{
				// The resume button closes both dialogs and restores time like the quit dialog's
				// buttons do.
				if(GUI.Button(new Rect(adX +(49*myProportion*imageSize), adY+(56*myProportion*imageSize), (154*myProportion*imageSize), (51*myProportion*imageSize)), " "))
				{
					if(savedTimeScale>0)
					{
						Time.timeScale = savedTimeScale;	
					}
					
					setTimeFreeze = false;
					
					amActive = false;
					
					if(rayban)
					{
						Destroy(myContainer);
					}
					
					
					
					quitActive = false;
					
					
					resumeActive = false;
					
					
					
					
					
				}
			}
		}
	}
	
	void Update ()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			
			// Escape opens the quit dialog only while the resume dialog is hidden, arming the
			// blocker and freeze the same way the pause handler does.
			if(!resumeActive)
			{
				quitActive = true;
				
				if(rayban)
				{
					RayBanObject();
				}
				if (timeFreeze)
				{
					setTimeFreeze = true;
				}
			}
			
			
			fromEntryValue = PlayerPrefs.GetInt("FromEnrty");
			
			// A flag of 2, or of 1 on build index 0, resets the flag to 99 and quits.
			// fromEntryValue keeps the value read before that write, so the load check below does
			// not also fire on the same press.
			if(fromEntryValue == 2 || (Application.loadedLevel == 0 && fromEntryValue == 1))
			{
				if(fromEntryValue != 99)
				{
					if(printDebug)
					{
						Debug.Log("Update ----- Quit Pressed");
					}
					
					PlayerPrefs.SetInt("FromEnrty", 99);
					StartCoroutine(QuitWait());
				}
			}
			
			// On build index 0 with the flag at 99, Escape loads nextLevel unless a load is
			// already running.
			if(Application.loadedLevel == 0 && fromEntryValue == 99)
			{
				if (!Application.isLoadingLevel) {
					Application.LoadLevel(nextLevel);
				}
			}
		}
		
		// Keeps the blocker's flat face toward the camera: its forward axis points opposite the
		// camera's view and its up matches the camera's up.
		if(amActive)
		{
			myContainer.transform.LookAt(myContainer.transform.position + m_Camera.transform.rotation * -Vector3.forward,
			                             m_Camera.transform.rotation * Vector3.up);
		}
		
		
	}
	
	
}
