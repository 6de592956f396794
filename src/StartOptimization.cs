/*
 * Calls optimizeScreenResolutionNow on the object named "Optimize Screen Resolution" from both
 * Awake and Start, so it runs twice per instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartOptimization : MonoBehaviour {
	public bool startOnAwake = false;
	public bool startOnStart = true;

	private void Awake(){
		GameObject.Find("Optimize Screen Resolution").GetComponent<OptimizeScreen>().optimizeScreenResolutionNow();	
	}
	
	private void Start(){
		GameObject.Find("Optimize Screen Resolution").GetComponent<OptimizeScreen>().optimizeScreenResolutionNow();	
	}

}
