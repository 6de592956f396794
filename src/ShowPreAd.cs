/*
 * Shows a full-screen ad image through IMGUI, with invisible buttons laid over it. In landscape,
 * the top half of the screen opens a store page and the bottom half loads build index nextLevel.
 * In portrait, a top strip opens a store search. A full-screen button then either quits the app,
 * when FromEnrty is 1 because the quit menu was opened from the entry page, or loads nextLevel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShowPreAd : MonoBehaviour
{
	public bool printDebug;

	public int nextLevel = 1;
	public Texture2D preAdImagePortrait;
	public Texture2D preAdImageLandscape;
	private float calculatePosition;
	public bool landscape;
	private float myProportion;
	private Rect rectIcon;
	private float rectIconSize;
	private float rectIconX;
	private float rectIconY;
	public GUIStyle myGuiStyle;
	private float myProportionheight;
	private float myProportionwidth;
	private bool dieApp;

	void Start()
	{
		dieApp = false;
		// Clears the home-press flag that QuitButtonController sets before it loads build index 1.
		PlayerPrefs.SetInt("HomeButtonPressedInGame", 0);
	}

	void OnGUI()
	{
		GUI.depth = 0;




		if(Screen.width > Screen.height)
		{
			GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), preAdImageLandscape, ScaleMode.ScaleToFit, false);
			// Alpha 0 makes the buttons drawn after this invisible, while the image drawn before
			// stays visible.
			GUI.color = new Color(1,1,1, 0);
			
			if (GUI.Button(new Rect(0, 0, Screen.width, Screen.height/2), "1 Button"))
			{
				if(printDebug)
				{
					Debug.Log("Go to Store");
				}
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.talking.a3headeddragon");
			}
			
			if (GUI.Button(new Rect(0, Screen.height/2, Screen.width, Screen.height/2), "1 Button"))
			{
				if(printDebug)
				{
					Debug.Log("Load Entry Page");
				}
				
				Application.LoadLevelAsync(nextLevel);
				
				
				
				
			}
		}
		else
		{
			GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), preAdImagePortrait, ScaleMode.ScaleToFit, false);
			
			// myProportion is the smaller of the two screen-to-image ratios, the scale ScaleToFit
			// uses, and calculatePosition is the top edge of the fitted image. Example: a 540x960
			// image on a 1080x2160 screen gives ratios 2.25 and 2, so the scale is 2 and the top
			// is 1080 - 480*2 = 120.
			float myProportionheight = ((float)Screen.height/preAdImagePortrait.height);
			float myProportionwidth = ((float)Screen.width/preAdImagePortrait.width);
			
			if(myProportionheight < myProportionwidth)
			{
				myProportion = myProportionheight;
			}
			else
			{
				myProportion = myProportionwidth;
			}
			
			
			calculatePosition = (Screen.height/2)-(preAdImagePortrait.height/2)*myProportion;
			
			GUI.color = new Color(1,1,1, 0);
			
			// The store strip runs from the screen top down to 415 image pixels below the image
			// top: 120 + 415*2 = 950 in the example above.
			if (GUI.Button(new Rect(0, 0, Screen.width, calculatePosition+415*myProportion), "1 Button"))
			{
				if(printDebug)
				{
					Debug.Log("Go to Store");
				}
				Application.OpenURL("market://search?q=qualatra");
			}
			
			
			if (GUI.Button(new Rect(0, 0, Screen.width, Screen.height), "2 Button"))
			{
				if(printDebug)
				{
					Debug.Log("Load Entry Page");
				}
				
				int fromEntryValue = PlayerPrefs.GetInt("FromEnrty");
				
				// 1 means the quit menu was opened from the entry page; the flag becomes 99 before
				// the app quits.
				if(fromEntryValue == 1)
				{
					PlayerPrefs.SetInt("FromEnrty", 99);
					StartCoroutine(QuitWait());
				}
				else
				{
					Application.LoadLevelAsync(nextLevel);
				}
			}
		}
	}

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
		
		// Kill ends the process before Unity's normal shutdown, which would save PlayerPrefs; the
		// flag is written and saved first so it is stored.
		PlayerPrefs.SetInt("FromEnrty", 99);
		PlayerPrefs.Save();
		
		System.Diagnostics.Process.GetCurrentProcess().Kill();
		
		
	}
}
