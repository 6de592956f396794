/*
 * Handles the Escape key for the whole app from one persistent object, and acts only on the frame
 * the key is released. In the ad scenes it quits after one frame. In other scenes it waits half a
 * second, and then myloadLevel picks a target from the named GameObjects it finds: it opens the
 * quit menu, returns the level manager to its first group page, or loads the entry scene or a
 * fixed build index. The PlayerPrefs key FromEnrty is shared with the quit menu and the ad screen;
 * Start resets it to 0 and opening a quit menu sets it to 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace JalbeNor
{
	public class QuitButtonController : MonoBehaviour {
		
		public bool printDebug;
		private bool dieApp;
		public bool isScenesGame;
		public int nextLevel;
		public string sceneName = "Entry_Page";
		public string activatePrefabInScene = "ENTRY_PAGE";
		public int setToFront = -20000000;
		/// <summary>
		/// Set to 1 when isScenesGame is on and the scene loaded at Start is the combined entry
		/// page and level manager scene, otherwise 0. It is computed once in Start and kept for the
		/// object's lifetime, so loading later scenes does not change it.
		/// </summary>
		private int sceneGameWithEntryManagerInSameScene;
		private bool escapeClicked;
		
		
		/// <summary>
		/// Keeps one instance across scene loads: a copy that wakes while another already exists
		/// destroys its own GameObject, so the instance kept by DontDestroyOnLoad survives.
		/// </summary>
		void Awake ()
		{
			Object[] qc = FindObjectsOfType (GetType ());
			if (qc.Length >= 2) {
				Destroy (gameObject);
			}	
		}
		
		void Start ()
		{
			DontDestroyOnLoad(gameObject);

			if(isScenesGame && Application.loadedLevelName == "Entry_Page and Level_Manager")
			{
				sceneGameWithEntryManagerInSameScene = 1;
			}
			else
			{
				sceneGameWithEntryManagerInSameScene = 0;
			}

			// Clears the shared flag at startup so that a quit menu opened later can mark itself
			// with 1.
			PlayerPrefs.SetInt("FromEnrty", 0);
		}

		void Update ()
		{
			// escapeClicked is recomputed every frame. A frame in which Escape goes down returns
			// at once, so a press and release in the same frame is ignored and only the release
			// frame continues.
			escapeClicked = false;

			if(Input.GetKeyDown(KeyCode.Escape))
			{
				return;
			}
			
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				escapeClicked = true;
			}
			else
			{
				return;
			}

			if(escapeClicked)
			{
				if(printDebug)
				{
					Debug.Log("Update() escape");
				}



				// Ad scenes skip the routing and quit the app; every other scene goes through
				// WaitMe first.
				if(Application.loadedLevelName == "PrePostAd" || Application.loadedLevelName == "PreAd" || Application.loadedLevelName == "PreAdPostAd")
				{
					StartCoroutine(QuitWait());
				}
				else
				{
					if(printDebug)
					{
						Debug.Log("Update() myloadLevel");
					}
					StartCoroutine(WaitMe());
				}
			}
		}

		/// <summary>
		/// WaitForSeconds counts scaled time, so the 0.5 s delay before myloadLevel stretches with
		/// Time.timeScale and does not end while it is 0.
		/// </summary>
		IEnumerator WaitMe()
		{
			yield return new WaitForSeconds(0.5f);
			myloadLevel();
		}

		void OnApplicationPause(bool isPaused)
		{
			if(printDebug)
			{
				Debug.Log("OnApplicationPause");
			}
		}

		/// <summary>
		/// dieApp makes repeated Escape presses start the quit only once and is never cleared; the
		/// loop yields a single frame before Application.Quit.
		/// </summary>
		IEnumerator QuitWait ()
		{
			if(printDebug)
			{
				Debug.Log("QuitWait()");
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
				Debug.Log("OnApplicationQuit()");
			}
		}
		
		/// <summary>
		/// Routes Escape by what the scene contains. The first branch covers a single-scene setup
		/// (not a scenes game, both tool objects found, or the combined-scene flag). It checks in
		/// order for a visible entry page, a visible level manager, and then the in-game case, and
		/// returns after the first match. The else branch covers separate scenes and routes by
		/// scene name.
		/// </summary>
		void myloadLevel ()
		{
			if (isScenesGame == false || (isScenesGame == true && GameObject.Find ("ENTRY_PAGE_TOOL") && GameObject.Find ("LEVEL_MANAGER_TOOL")) || sceneGameWithEntryManagerInSameScene == 1) {
				
				if(printDebug)
				{
					Debug.Log("t0");
				}



				// Entry page visible with its tool: opens the quit menu and stops routing.
				if(GameObject.Find("ENTRY_PAGE_PORTRAIT") || GameObject.Find("ENTRY_PAGE_LANDSCAPE"))
				{
					if(GameObject.Find ("ENTRY_PAGE_TOOL"))
					{
						if(GameObject.Find ("LEVEL_MANAGER_TOOL") || !GameObject.Find ("LEVEL_MANAGER_TOOL") )
						{
							
							if(printDebug)
							{
								Debug.Log("ENTRY_PAGE found");
							}
							
							// Every object named Quit Menu or Quit Menu Test is shown, and its
							// menu component, where present, is marked active. FromEnrty 1 records
							// that the menu was opened from the entry page.
							foreach (GameObject go in Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[])
							{
								
								if("Quit Menu" == go.name || "Quit Menu Test" == go.name)
								{
									PlayerPrefs.SetInt("FromEnrty", 1);
									
									
									go.SetActive(true);
									if(go.GetComponent<quitMenu>()) { go.GetComponent<quitMenu>().quitActive = true; }
									if(go.GetComponent<quitMenuTest>()) { go.GetComponent<quitMenuTest>().quitActive = true; }
								}
								
							}
							
							return;
						}
					}
				}



				// Level manager visible, its tool present and no entry page visible: decides
				// between going back to the group list and loading the entry scene.
				if(GameObject.Find("LEVEL_MANAGER_PORTRAIT") || GameObject.Find("LEVEL_MANAGER_LANDSCAPE"))
				{
					if(GameObject.Find ("LEVEL_MANAGER_TOOL") )
					{
						if(!GameObject.Find("ENTRY_PAGE_PORTRAIT") && !GameObject.Find("ENTRY_PAGE_LANDSCAPE"))
						{
							if(printDebug)
							{
								Debug.Log("LEVEL_MANAGER/TOOL found");
							}
							
							bool activateEntryPage = false;
							
							bool doWeHaveLevel_Manager = false;
							
							bool levelSelection = false;
							
							bool groupSelection = false;
							
							bool wehavetesteditand = false;
							
							int countNotActiveGroups = 0;
							
							// The scan shows the objects named activatePrefabInScene plus
							// _LANDSCAPE, _PORTRAIT or _TOOL (ENTRY_PAGE_LANDSCAPE and so on by
							// default) and reads the state of the level page.
							foreach (GameObject go in Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[])
							{
								if(activatePrefabInScene+"_LANDSCAPE" == go.name || activatePrefabInScene+"_PORTRAIT" == go.name || activatePrefabInScene+"_TOOL" == go.name)
								{
									go.SetActive(true);
									doWeHaveLevel_Manager = true;
								}
								
								if(go.name == "LEVEL_MANAGER")
								{
									activateEntryPage = true;
								}
								
								
								// Only the first object named Level_PAGE decides, because
								// wehavetesteditand blocks later matches: active means the level
								// list is showing, inactive means the group list is.
								if(go.name == "Level_PAGE" && go.activeSelf == true && wehavetesteditand == false)
								{
									
									if(printDebug)
									{
										Debug.Log("---- We are in Levels Selection! -- " + go.activeSelf);
									}
									
									levelSelection = true;
									groupSelection = false;
									wehavetesteditand = true;
								}
								
								
								if(go.name == "Level_PAGE" && go.activeSelf == false && wehavetesteditand == false)
								{
									
									if(printDebug)
									{
										Debug.Log("---- We are in Group Selection! -- " + go.activeSelf);
									}
									
									levelSelection = false;
									groupSelection = true;
									wehavetesteditand = true;
									
								}
								
								
							}
							
							if(levelSelection || groupSelection)
							{
								
								if(printDebug)
								{
									Debug.Log("---- countNotActiveGroups = " + countNotActiveGroups);
								}
								
								// From the level list, goes back to the group list at page 1 of
								// groupPages.Count pages, then deactivates any entry page object
								// that is active.
								if(levelSelection == true && groupSelection == false &&  LevelManager.instance.levelPage.activeSelf)
								{
									
									if(printDebug)
									{
										Debug.Log("LEVEL_MANAGER found -> activate Levels");
									}
									if(GameObject.Find("LEVEL_MANAGER_PORTRAIT"))
									{
										GameObject.Find("LEVEL_MANAGER_PORTRAIT").SetActive(true);
									}
									if(GameObject.Find("LEVEL_MANAGER_LANDSCAPE"))
									{
										GameObject.Find("LEVEL_MANAGER_LANDSCAPE").SetActive(true);
									}
									
									LevelManager.instance.currentPage = 1;
									LevelManager.instance.countPages = LevelManager.instance.groupPages.Count;
									LevelManager.instance.EnableGroupShowing(true);
									
									if(GameObject.Find("ENTRY_PAGE_PORTRAIT"))
									{
										GameObject.Find("ENTRY_PAGE_PORTRAIT").SetActive(false);
									}
									if(GameObject.Find("ENTRY_PAGE_LANDSCAPE"))
									{
										GameObject.Find("ENTRY_PAGE_LANDSCAPE").SetActive(false);
									}
									
								}
								else if(levelSelection == false && groupSelection == true)
								{
									if(printDebug)
									{
										Debug.Log("t0 - LEVEL_MANAGER found -> activate ????");
									}
									
									if(printDebug)
									{
										Debug.Log("t1 - LEVEL_MANAGER found -> load entryPage");
									}
									
									// From the group list, Escape loads the scene named by
									// sceneName asynchronously.
									Application.LoadLevelAsync(sceneName);
								}
								else
								{
									if(printDebug)
									{
										Debug.Log("t1 - LEVEL_MANAGER found -> activate ???? entry????");
									}
									
									if(printDebug)
									{
										Debug.Log("t1 - LEVEL_MANAGER found -> load entryPage");
									}
									
									Application.LoadLevelAsync(sceneName);
								}
							}
							else
							{
								// No Level_PAGE object was found, so the entry scene is loaded
								// here as well.
								if(printDebug)
								{
									Debug.Log("t1 - LEVEL_MANAGER found -> load entryPage");
								}
								
								Application.LoadLevelAsync(sceneName);
							}
							
							// Returning here keeps the in-game checks below from running after a
							// level manager decision.
							return;
						}
					}
				}

				

				// No entry page prefab and no level manager visible, and not the combined scene:
				// this is treated as in game, and build index 2 is loaded.
				if(!GameObject.Find(activatePrefabInScene+"_LANDSCAPE") && !GameObject.Find(activatePrefabInScene+"_PORTRAIT") && !GameObject.Find("LEVEL_MANAGER_PORTRAIT") && !GameObject.Find("LEVEL_MANAGER_LANDSCAPE") && sceneGameWithEntryManagerInSameScene != 1)
				{
					if(printDebug)
					{
						Debug.Log(" WE ARE IN GAME!");
					}
					
					if(sceneGameWithEntryManagerInSameScene == 1)
					{
						Application.LoadLevel(1);
					}
					else
					{
						Application.LoadLevel(2); 
					}
				}
				else if(GameObject.Find("LEVEL_MANAGER_PORTRAIT") || GameObject.Find("LEVEL_MANAGER_LANDSCAPE"))
				{
					// Level manager visible but its level page hidden, meaning the group list is
					// showing: in a scene whose name contains Entry_Page the quit menu opens, and
					// elsewhere nothing happens.
					if(!LevelManager.instance.levelPage.activeSelf)
					{
						if(printDebug)
						{
							Debug.Log("if(!LevelManager.instance.levelPage.activeSelf) -> GOTO POSTAD");
						}

						if(Application.loadedLevelName.Contains("Entry_Page"))
						{
							foreach (GameObject go in Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[])
							{
								
								if("Quit Menu" == go.name || "Quit Menu Test" == go.name)
								{	
									PlayerPrefs.SetInt("FromEnrty", 1);
									
									
									go.SetActive(true);
									if(go.GetComponent<quitMenu>()) { go.GetComponent<quitMenu>().quitActive = true; }
									if(go.GetComponent<quitMenuTest>()) { go.GetComponent<quitMenuTest>().quitActive = true; }
								}
							}
						}
					}
					
				}
				else
				{
					// Reached when the entry page prefab is visible or the combined-scene flag is
					// set, with no level manager visible. The combined scene records a home press
					// and loads build index 1; otherwise the level manager is reset to its first
					// group page.
					if(sceneGameWithEntryManagerInSameScene == 1)
					{
						PlayerPrefs.SetInt("HomeButtonPressedInGame", 1);
						Application.LoadLevelAsync(1);
					}
					else
					{
						if(printDebug)
						{
							Debug.Log("Position LEVELMANAGER AND SHOW 1. PAGE!");
						}
						
						LevelManager.instance.currentPage = 1;
						LevelManager.instance.countPages = LevelManager.instance.groupPages.Count;
						
						LevelManager.instance.EnableGroupShowing(true);
					}
				}
				
				
				return;
			} 
			else 
			{	
				
				if(printDebug)
				{
					Debug.Log ("t1");
				}
				
				// Separate-scene setup: Level_Manager goes back to Entry_Page, Entry_Page opens
				// the quit menu, and any other non-ad scene goes to Level_Manager.
				if(Application.loadedLevelName == "Level_Manager")
				{
					if(printDebug)
					{
						Debug.Log ("Scenes Level_Manager -> Entry_Page");
					}
					
					
					// The isLoadingLevel check keeps a second Escape during a load from starting
					// another one.
					if (!Application.isLoadingLevel) {
						Application.LoadLevel ("Entry_Page");
					}
				}
				else if(Application.loadedLevelName == "Entry_Page")
				{
					if(printDebug)
					{
						Debug.Log ("Scenes Entry_Page -> Start QuitMenu");
					}
					
					// FindObjectsOfTypeAll also finds the quit menu while it is inactive; an active one
					// opens on Escape by itself.
					foreach (GameObject go in Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[])
					{
						if("Quit Menu" == go.name && !go.activeSelf)
						{
							go.SetActive(true);
							go.GetComponent<quitMenu>().quitActive = true;
						}
					}
				}
				else if(Application.loadedLevelName != "Level_Manager" && Application.loadedLevelName !="Entry_Page" && Application.loadedLevelName !="PreAd" && Application.loadedLevelName !="PrePostAd"  && Application.loadedLevelName !="PreAdPostAd")
				{
					if(printDebug)
					{
						Debug.Log ("Scenes Game -> Start Level_Manager");
					}
					
					if (!Application.isLoadingLevel) {
						Application.LoadLevel ("Level_Manager");
					}
				}
				else
				{
					// Only the ad scene names are left for this branch.
					if(printDebug)
					{
						Debug.Log ("All The Rest -> Start QuitMenu");
					}
					
					if(GameObject.Find("Quit Menu"))
					{
						GameObject.Find("Quit Menu").gameObject.SetActive(true);
					}
				}
			}
			
			
		}
		
	}
}
