/*
 * Lowers the screen resolution when frame time is too high, then loads a scene with its activation
 * held back until the new resolution is set. On Android and in the Windows editor it also picks a
 * named quality setting by processor count. The slow flag, the chosen resolution and the original
 * resolution are kept on a GlobalVariables component, found by object name. A later instance's
 * Awake uses these to reapply the lower resolution or restore the original one.
 * StartSceneAfterWait is the shared path: it starts or reuses the async load, saves the sizes,
 * calls Screen.SetResolution and then lets the scene activate. OnGUI draws a spinning load image
 * while that path runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class OptimizeScreen : MonoBehaviour {
	
	/// <summary>
	/// Static, so one pending load is shared by every instance and survives scene changes; while
	/// it is pending, later load requests reuse it instead of starting another.
	/// </summary>
	public static AsyncOperation async = null;
	public GameObject GlobalVariables;
	
	/// <summary>
	/// True once a reduction has been decided. Awake seeds it from GlobalVariables, and both
	/// threshold methods pick a divider only while it is false, so the resolution is reduced once
	/// at most.
	/// </summary>
	private bool optimizeAppSlow = false;
	/// <summary>
	/// Original screen size read back from GlobalVariables in Awake, used to restore it in ad
	/// scenes or when resetToOriginalResolution is set.
	/// </summary>
	private int myOriginalWidth;
	private int myOriginalHeight;

	/// <summary>
	/// When set, Awake restores the stored original resolution instead of reapplying the reduced
	/// one, as it does in the PrePostAd and VideoAd scenes.
	/// </summary>
	public bool resetToOriginalResolution = false;


	[Space(20)]
	public bool androidLowActive = false;
	
	/// <summary>
	/// A processorCount at or below this uses the low setting; the low tier is checked before the
	/// middle one, so a count matching both picks low.
	/// </summary>
	public int androidLowProcessors = 2;
	/// <summary>
	/// Matched exactly against QualitySettings.names; if no name matches, the quality level is left
	/// unchanged.
	/// </summary>
	public string androidLowQualitySettingName = "Fastest";
	

	
	[Space(20)]
	public bool androidMiddleActive = false;
	
	public int androidMiddleProcessors = 4;
	public string androidMiddleQualitySettingName = "Simple";
	

	
	[Space(20)]
	public bool androidHighActive = false;
		
	/// <summary>
	/// The high tier applies only above androidMiddleProcessors, and only when the middle or low
	/// tier is also active (see calculateOptimization).
	/// </summary>
	public string androidHighQualitySettingName = "Good";
	
	

	[Space(20)]
	public bool testSlowVersionLevel1 = false;
	public bool testSlowVersionLevel2 = false;
	public bool testSlowVersionLevel3 = false;
	public bool testSlowVersionLevel4 = false;

	
	
	[Space(20)]
	public bool activateLevel1 = true;
	public float level1MemoryUnder = 100;
	/// <summary>
	/// Frame-time limit in seconds. Width and height are divided by the divider, so 1920x1080 / 1.5
	/// gives 1280x720.
	/// </summary>
	public float level1DeltaTime = 0.04f;
	public float level1ResolutionDivider = 1.5f;
	
	/// <summary>
	/// The _IOS and _WP8 values replace the defaults in Awake on iPhone and Windows Store players.
	/// </summary>
	public float level1DeltaTime_IOS = 0.04f;
	public float level1ResolutionDivider_IOS = 1.1f;
	
	public float level1DeltaTime_WP8 = 0.04f;
	public float level1ResolutionDivider_WP8 = 1.1f;
	
	
	
	[Space(20)]
	public bool activateLevel2 = true;
	public float level2MemoryUnder = 80;
	public float level2DeltaTime = 0.05f;
	public float level2ResolutionDivider = 2.0f;
	
	public float level2DeltaTime_IOS = 0.05f;
	public float level2ResolutionDivider_IOS = 1.2f;
	
	public float level2DeltaTime_WP8 = 0.05f;
	public float level2ResolutionDivider_WP8 = 1.2f;
	
	
	[Space(20)]
	public bool activateLevel3 = true;
	public float level3MemoryUnder = 60;
	public float level3DeltaTime = 0.06f;
	public float level3ResolutionDivider = 2.0f;
	
	public float level3DeltaTime_IOS = 0.06f;
	public float level3ResolutionDivider_IOS = 1.3f;
	
	public float level3DeltaTime_WP8 = 0.06f;
	public float level3ResolutionDivider_WP8 = 1.3f;
	
	
	[Space(20)]
	public bool activateLevel4 = true;
	public float level4MemoryUnder = 50;
	public float level4DeltaTime = 0.07f;
	public float level4ResolutionDivider = 2.5f;
	
	public float level4DeltaTime_IOS = 0.07f;
	public float level4ResolutionDivider_IOS = 1.5f;
	
	public float level4DeltaTime_WP8 = 0.07f;
	public float level4ResolutionDivider_WP8 = 1.5f;

	[Space(20)]
	public bool debugShowSpeed = false;
	
	/// <summary>
	/// Set again after SetResolution, so OnGUI lays out against the new size.
	/// </summary>
	float GUIwidth = Screen.width;
	float GUIheight = Screen.height;
	
	private bool showOptimize = false;
	public Texture2D backgroundTexture;
	public Texture2D loadImage;
	/// <summary>
	/// Turns 30 degrees each time realtime passes savedTime, which is pushed 0.1 s ahead after each
	/// step.
	/// </summary>
	private float rotAngle = 0;
	private float savedTime = 0f;
	
	private float myProportion;
	/// <summary>
	/// Lower GUI.depth draws on top, so this large negative value keeps the spinner above other
	/// OnGUI content.
	/// </summary>
	public int optimizeScreenGUIDepth = -10000000;
	
	
	/// <summary>
	/// Target resolution from calculateOptimization or from GlobalVariables. If both are zero, no
	/// reduction has been decided.
	/// </summary>
	private int calculatedWidth;
	private int calculatedHeight;
	/// <summary>
	/// Build index to load. Zero or below reloads the active scene by name.
	/// </summary>
	private int levelNumber;
	
	/// <summary>
	/// Set just before the resolution change; it hides the spinner for good on this instance.
	/// </summary>
	private bool RemoveGUI = false;
	
	/// <summary>
	/// Applies the platform overrides first, so every later threshold check uses them. levelNumber
	/// is still zero here, so any StartSceneAfterWait started by Awake reloads the active scene by
	/// name.
	/// </summary>
	private void Awake(){
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			level1ResolutionDivider = level1ResolutionDivider_IOS;
			level2ResolutionDivider = level2ResolutionDivider_IOS;
			level3ResolutionDivider = level3ResolutionDivider_IOS;
			level4ResolutionDivider = level4ResolutionDivider_IOS;
			
			level1DeltaTime = level1DeltaTime_IOS;
			level2DeltaTime = level2DeltaTime_IOS;
			level3DeltaTime = level3DeltaTime_IOS;
			level4DeltaTime = level4DeltaTime_IOS;
		}
		if (Application.platform == RuntimePlatform.WSAPlayerARM || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerX86) {
			level1ResolutionDivider = level1ResolutionDivider_WP8;
			level2ResolutionDivider = level2ResolutionDivider_WP8;
			level3ResolutionDivider = level3ResolutionDivider_WP8;
			level4ResolutionDivider = level4ResolutionDivider_WP8;
			
			level1DeltaTime = level1DeltaTime_WP8;
			level2DeltaTime = level2DeltaTime_WP8;
			level3DeltaTime = level3DeltaTime_WP8;
			level4DeltaTime = level4DeltaTime_WP8;
		}
	
		if(GameObject.Find("_KC Global Variable - do not destroy")){
			optimizeAppSlow = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeAppSlow;
		}
		
		if(optimizeAppSlow){
			if(SceneManager.GetActiveScene().name == "PrePostAd" || SceneManager.GetActiveScene().name == "VideoAd" || resetToOriginalResolution){
				if(GameObject.Find("_KC Global Variable - do not destroy")){
					myOriginalWidth = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeOriginalWidth;
					myOriginalHeight = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeOriginalHeight;
					// Skips the restore reload if the screen is already at the original size.
					if(Screen.width != myOriginalWidth || Screen.height != myOriginalHeight){
						StartCoroutine(StartSceneAfterWait(myOriginalWidth, myOriginalHeight, true));
					}
				}
				
			}else{ //Set new resolution
				if(GameObject.Find("_KC Global Variable - do not destroy")){
					int myNewWidth = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().newResolutionWidth;
					int myNewHeight = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().newResolutionHeight;
					// Width and height must both differ from the screen; a saved size that changes
					// only one dimension is not reapplied.
					if(myNewWidth != Screen.width && myNewHeight != Screen.height && myNewWidth > 0 && myNewHeight > 0){
						StartCoroutine(StartSceneAfterWait(myNewWidth, myNewHeight, false));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Measures frame time and stores the reduced size in calculatedWidth/Height without applying
	/// it; LoadLevelAndOptimizeNoNetwork applies it. It also sets the Android quality tier. If a
	/// "PreAd" object exists, it starts a held-back load of that object's nextLevel.
	/// </summary>
	public void calculateOptimization(){
		if(debugShowSpeed){
			Debug.Log("----------> calculateOptimization: SystemInfo.graphicsMemorySize: " + SystemInfo.graphicsMemorySize);
		}
		if(debugShowSpeed){
			Debug.Log("----------> calculateOptimization: SystemInfo.graphicsMultiThreaded: " + SystemInfo.graphicsMultiThreaded);
		}
		if(debugShowSpeed){
			Debug.Log("----------> calculateOptimization: SystemInfo.processorCount: " + SystemInfo.processorCount);
		}
		if(debugShowSpeed){
			Debug.Log("----------> calculateOptimization: SystemInfo.systemMemorySize: " + SystemInfo.systemMemorySize);
		}
		if(debugShowSpeed){
			Debug.Log("----------> calculateOptimization: SystemInfo.processorType: " + SystemInfo.processorType);
		}
		
		
		if(debugShowSpeed){
			Debug.Log("----------> calculateOptimization: ShowSpeed Message: Time.smoothDeltaTime: " + Time.smoothDeltaTime + " Time.deltaTime: " + Time.deltaTime + " <----------");
		}
	
		// smoothDeltaTime can read zero, so the raw deltaTime is used instead.
		float myTime = Time.smoothDeltaTime;
		if(myTime == 0){
			myTime = Time.deltaTime;
		}
		// && binds tighter than ||, so any test flag enters this block even when optimizeAppSlow
		// is already true; the inner check stops the divider from being chosen again.
		if(optimizeAppSlow == false && ((activateLevel1 && myTime > level1DeltaTime) || (activateLevel2 && myTime > level2DeltaTime) || (activateLevel3 && myTime > level3DeltaTime) || (activateLevel4 && myTime > level4DeltaTime) ) || testSlowVersionLevel1 || testSlowVersionLevel2 || testSlowVersionLevel3 || testSlowVersionLevel4){
			
			if((testSlowVersionLevel1 || testSlowVersionLevel2 || testSlowVersionLevel3 || testSlowVersionLevel4)){
				Debug.LogWarning("testSlowVersion is still active for test in Optimize Screen Resolution!!!!");
			}
			
			if(!optimizeAppSlow){ //Set new resolution
				optimizeAppSlow = true;
				if(GameObject.Find("_KC Global Variable - do not destroy")){
					GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeAppSlow = true;
				}
				float myDivider = 1;
				int myLevel = 0;
				// Levels are checked in ascending order, and each pass overwrites the last, so the
				// highest passing level wins. With the defaults, 0.065 s passes levels 1 to 3 but
				// not 4, giving divider 2.0: 1920x1080 becomes 960x540.
				if((activateLevel1 && myTime > level1DeltaTime) || testSlowVersionLevel1){
					myDivider = level1ResolutionDivider;
					myLevel = 1;
				}
				if((activateLevel2 && myTime > level2DeltaTime) || testSlowVersionLevel2){
					myDivider = level2ResolutionDivider;
					myLevel = 2;
				}
				if((activateLevel3 && myTime > level3DeltaTime) || testSlowVersionLevel3){
					myDivider = level3ResolutionDivider;
					myLevel = 3;
				}
				if((activateLevel4 && myTime > level4DeltaTime) || testSlowVersionLevel4){
					myDivider = level4ResolutionDivider;
					myLevel = 4;
				}
				if(debugShowSpeed){
					Debug.Log("----------> calculateOptimization: I'm using Level " + myLevel + " and the divider is " + myDivider + " <----------");
				}

				// The int cast truncates, so 1080 / 1.5 = 720 and 1080 / 1.3 = 830.
				calculatedWidth = (int)(Screen.width/myDivider);
				calculatedHeight = (int)(Screen.height/myDivider);
			}
			
			optimizeAppSlow = true;
			
				
			
		}
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor){
			int myProcessCount = SystemInfo.processorCount;
			if(myProcessCount <= androidLowProcessors && androidLowActive){
				int myQualitySettingCount = 0;
				// The counter tracks the position in QualitySettings.names because SetQualityLevel
				// takes an index. With duplicate names, each match is applied and the last one
				// wins.
				foreach (string myQualitySetting in QualitySettings.names) {
					if(myQualitySetting == androidLowQualitySettingName){
						QualitySettings.SetQualityLevel(myQualitySettingCount,true);
						if(debugShowSpeed){
							Debug.Log("Optimizer: level low " + myQualitySettingCount);
						}
					}
					myQualitySettingCount++;
				}
			}else if(myProcessCount <= androidMiddleProcessors && androidMiddleActive){
				int myQualitySettingCount = 0;
				foreach (string myQualitySetting in QualitySettings.names) {
					if(myQualitySetting == androidMiddleQualitySettingName){
						QualitySettings.SetQualityLevel(myQualitySettingCount,true);
						if(debugShowSpeed){
							Debug.Log("Optimizer: level middle " + myQualitySettingCount);
						}
					}
					myQualitySettingCount++;
				}
				
			}else if((myProcessCount > androidMiddleProcessors && androidMiddleActive && androidHighActive) || (myProcessCount > androidMiddleProcessors && androidLowActive && !androidMiddleActive && androidHighActive)){
				int myQualitySettingCount = 0;
				foreach (string myQualitySetting in QualitySettings.names) {
					if(myQualitySetting == androidHighQualitySettingName){
						QualitySettings.SetQualityLevel(myQualitySettingCount,true);
						if(debugShowSpeed){
							Debug.Log("Optimizer: level high " + myQualitySettingCount);
						}
					}
					myQualitySettingCount++;
				}
				
			}
		}
		// LoadLevel holds the scene before activation; StartSceneAfterWait later reuses that
		// pending async.
		if(GameObject.Find("PreAd")){
			LoadLevel(GameObject.Find("PreAd").GetComponent<CallJavaBridge>().nextLevel);	
		}		
		

	}

	
	/// <summary>
	/// Uses a computed or stored target size if there is one. Otherwise it measures after a short
	/// wait in LoadLevelAndOptimizeNoNetwork and returns at once.
	/// </summary>
	public void LoadLevelAndOptimize(int level){
		Application.backgroundLoadingPriority = ThreadPriority.Normal;
		
		levelNumber = level;
		if(calculatedWidth == 0 && calculatedHeight == 0){
			if(GameObject.Find("_KC Global Variable - do not destroy")){
				int myNewWidth = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().newResolutionWidth;
				int myNewHeight = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().newResolutionHeight;
				if(myNewWidth != Screen.width && myNewHeight != Screen.height){
					calculatedWidth = myNewWidth;
					calculatedHeight = myNewHeight;
				}
			}
			if(calculatedWidth == 0 && calculatedHeight == 0){
				StartCoroutine(LoadLevelAndOptimizeNoNetwork(levelNumber));
				return;
			}
		}
		
		if(calculatedWidth > 0 && calculatedHeight > 0){
			StartCoroutine(StartSceneAfterWait(calculatedWidth, calculatedHeight, false));
		}else{					
			// Loads directly when no async is pending. This load is not stored in async, so its
			// activation is not held. isloading blocks a second start.
			if(async == null || async.isDone){	
				if(levelNumber > 0){
					if(!isloading){
						isloading = true;
						SceneManager.LoadSceneAsync(levelNumber);
					}
				}else{
					if(!isloading){
						isloading = true;
						SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name);
					}
				}
				
			}else{
				// A pending held-back load exists, so it is finished through StartSceneAfterWait
				// at the current resolution.
				StartCoroutine(StartSceneAfterWait(Screen.width, Screen.height, false));
			}
		}		
	}
		
	/// <summary>
	/// Waits ten frames so Time.smoothDeltaTime covers running frames before calculateOptimization
	/// reads it.
	/// </summary>
	IEnumerator LoadLevelAndOptimizeNoNetwork(int level){
		levelNumber = level;
		
		
		
		for(int i=0;i<10;i++){
			yield return null;
		}
		
		
		if(calculatedWidth == 0 && calculatedHeight == 0){
			calculateOptimization();
		}
		
		
		if(calculatedWidth > 0 && calculatedHeight > 0){
			StartCoroutine(StartSceneAfterWait(calculatedWidth, calculatedHeight, false));
		}else{					
			if(async == null || async.isDone){	
				if(levelNumber > 0){
					if(!isloading){
						isloading = true;
						SceneManager.LoadSceneAsync(levelNumber);
					}
				}else{
					if(!isloading){
						isloading = true;
						SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name);
					}
				}
				
			}else{
				StartCoroutine(StartSceneAfterWait(Screen.width, Screen.height, false));
			}
		}		
	}
	
	
	/// <summary>
	/// Starts the load at low background priority with activation held, then resets the priority to
	/// Normal. It never sets isloading, but it starts nothing while isloading is true or a load is
	/// pending.
	/// </summary>
	public void LoadLevel(int level){
		levelNumber = level;
		if(async == null || async.isDone){
			if(!isloading){
				Application.backgroundLoadingPriority = ThreadPriority.Low;
				if(levelNumber > 0){
					async = SceneManager.LoadSceneAsync(levelNumber);
				}else{
					async = SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name);
				}
				
				Application.backgroundLoadingPriority = ThreadPriority.Normal;
				async.allowSceneActivation = false;
			}
		}
	
	}
	
	/// <summary>
	/// Applies a reduction at once, using smoothDeltaTime with no fallback. PrePostAd and VideoAd
	/// are skipped. The reload goes to levelNumber, which is the active scene if levelNumber was
	/// never set.
	/// </summary>
	public void optimizeScreenResolutionNow(){		
		if(debugShowSpeed){
			Debug.Log("----------> ShowSpeed Message: Time.smoothDeltaTime: " + Time.smoothDeltaTime + " <----------");
		}
		if(optimizeAppSlow == false && ((activateLevel1 && Time.smoothDeltaTime > level1DeltaTime) || (activateLevel2 && Time.smoothDeltaTime > level2DeltaTime) || (activateLevel3 && Time.smoothDeltaTime > level3DeltaTime) || (activateLevel4 && Time.smoothDeltaTime > level4DeltaTime) ) || testSlowVersionLevel1 || testSlowVersionLevel2 || testSlowVersionLevel3 || testSlowVersionLevel4){
			
			if((testSlowVersionLevel1 || testSlowVersionLevel2 || testSlowVersionLevel3 || testSlowVersionLevel4)){
				Debug.LogWarning("testSlowVersion is still active for test in Optimize Screen Resolution!!!!");
			}
			if(SceneManager.GetActiveScene().name != "PrePostAd"){
				if(SceneManager.GetActiveScene().name != "VideoAd"){ //Set new resolution
					if(!optimizeAppSlow){
					
						optimizeAppSlow = true;
						if(GameObject.Find("_KC Global Variable - do not destroy")){
							GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeAppSlow = true;
						}
						int myLevel = 0;
						float myDivider = 1;
						if((activateLevel1 && Time.smoothDeltaTime > level1DeltaTime) || testSlowVersionLevel1){
							myDivider = level1ResolutionDivider;
							myLevel = 1;
						}
						if((activateLevel2 && Time.smoothDeltaTime > level2DeltaTime) || testSlowVersionLevel2){
							myDivider = level2ResolutionDivider;
							myLevel = 2;
						}
						if((activateLevel3 && Time.smoothDeltaTime > level3DeltaTime) || testSlowVersionLevel3){
							myDivider = level3ResolutionDivider;
							myLevel = 3;
						}
						if((activateLevel4 && Time.smoothDeltaTime > level4DeltaTime) || testSlowVersionLevel4){
							myDivider = level4ResolutionDivider;
							myLevel = 4;
						}
						if(debugShowSpeed){
							Debug.Log("----------> calculateOptimization: I'm using Level " + myLevel + " and the divider is " + myDivider + " <----------");
						}
						int myWidth = (int)(Screen.width / myDivider);
						int myHeight = (int)(Screen.height / myDivider);
						StartCoroutine(StartSceneAfterWait(myWidth, myHeight, false));
					}
				}
			}
			// Set even in the skipped ad scenes, so later calls on this instance do not reduce. In
			// that case the flag is not written to GlobalVariables.
			optimizeAppSlow = true;
		}
	}
	
	/// <summary>
	/// Blocks overlapping calls from starting a second LoadSceneAsync. StartSceneAfterWait clears
	/// it.
	/// </summary>
	private bool isloading = false;
	IEnumerator StartSceneAfterWait(int width, int height, bool doNotSave) {
		
		Application.backgroundLoadingPriority = ThreadPriority.Normal;
		if(async == null || async.isDone){	
			showOptimize = true;
			// Lets OnGUI draw the spinner before the load starts.
			yield return new WaitForEndOfFrame();
			if(levelNumber > 0){
				if(!isloading){
					isloading = true;
					async = SceneManager.LoadSceneAsync(levelNumber);
				}
			}else{
				if(!isloading){
					isloading = true;
					async = SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name);
				}
			}
			// Holds the loaded scene back until the resolution is changed at the end of this
			// coroutine.
			async.allowSceneActivation = false;
		}
		// Yielding a bool only waits one frame; it does not wait for the load to finish.
		yield return async.isDone;
		isloading = false;
		if(GameObject.Find("_KC Global Variable - do not destroy")){
			// Restores pass doNotSave so the saved reduced size is kept for later scenes.
			if(!doNotSave){
				GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().newResolutionWidth = width;
				GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().newResolutionHeight = height;
			}
			// The original size is recorded once, before any SetResolution, so later restores
			// return to it.
			if(GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeOriginalHeight == 0){
				GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeOriginalHeight = Screen.height;
				GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeOriginalWidth = Screen.width;
			}
		}
			
		RemoveGUI = true;

		if(GameObject.Find("_KC Global Variable - do not destroy") && GameObject.Find("Loading Indicator")){
			GameObject.Find("Loading Indicator").GetComponent<loadingActivityIndicator>().timeOut = true;
		}
		
		// Waits one frame and then to the end of the next, before changing resolution.
		yield return 0;
		yield return new WaitForEndOfFrame();
		if(debugShowSpeed){
			Debug.Log("----------> calculateOptimization: Set screen resolution " + width + ", " + height + " Screen.width: " + Screen.width + " Screen.height: " +  Screen.height);
		}
		
		// The true argument keeps the screen fullscreen.
		Screen.SetResolution(width, height, true);
		yield return new WaitForEndOfFrame();
		
		GUIheight = height;
		GUIwidth = width;
		
		// Activation is allowed last, so the new scene starts at the new resolution.
		async.allowSceneActivation = true;
	}
	
	
	/// <summary>
	/// Scales loadImage by the smaller screen-to-image ratio, then draws it at a fifth of that
	/// size, centred. With a 1280x720 screen and a 256x256 image, the ratios are 2.8125 and 5, so
	/// the image is drawn 144 px square at x 568, y 288.
	/// </summary>
	public void OnGUI(){
		if(!RemoveGUI){
			if(showOptimize){
				float heightRatio = GUIheight/loadImage.height;
				float widthRatio = GUIwidth/loadImage.width;
				if(heightRatio < widthRatio){
					myProportion = heightRatio;
				}else{
					myProportion = widthRatio;
				}
				// RotateAroundPivot changes GUI.matrix, so the matrix is restored afterwards. The
				// background is drawn before the rotation, so only loadImage spins.
				Matrix4x4 matrixBackup = GUI.matrix;
				if (savedTime < Time.realtimeSinceStartup){
					rotAngle += 30;
					if (rotAngle >= 360){
						rotAngle = 0;
					}
					savedTime = Time.realtimeSinceStartup + 0.1f;
				}
				GUI.depth = optimizeScreenGUIDepth;
				Vector2 pivot = new Vector2(GUIwidth/2, GUIheight/2);
				GUI.DrawTexture(new Rect((GUIwidth/2)-(loadImage.width/2f)*myProportion/5,(GUIheight/2)-(loadImage.height/2f)*myProportion/5,loadImage.width*myProportion/5,loadImage.height*myProportion/5), backgroundTexture);
				GUIUtility.RotateAroundPivot(rotAngle, pivot);
				GUI.DrawTexture(new Rect((GUIwidth/2)-(loadImage.width/2f)*myProportion/5,(GUIheight/2)-(loadImage.height/2f)*myProportion/5,loadImage.width*myProportion/5,loadImage.height*myProportion/5), loadImage);
				GUI.matrix = matrixBackup;
			}
		}
	}
	
}
