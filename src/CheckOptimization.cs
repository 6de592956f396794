/*
 * Optionally fills and drops a block of managed memory, waits a set number of frames, then asks
 * the OptimizeScreen component to calculate its optimization once and removes itself. Both steps
 * depend on the global-variables object: Start only begins when its global_postpread is "pread"
 * and optimizeAppSlow is false, and Update only counts down while optimizeAppSlow stays false.
 */
using UnityEngine;

public class CheckOptimization : MonoBehaviour {
	
	private bool checkDone;
	
	
	public bool ActiveMemoryCheck;
	private bool memoryFreed;
	private bool doOptimize = true;
	
	public int passedFrames = 10;
	public int preLoadMemoryMB = 20;
	
	void Start () {
		
		if (GameObject.Find("_KC Global Variable - do not destroy") && GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_postpread == "pread" && !GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeAppSlow)
		{
			StartOptimizationProcess();	
		}
	}
	
	void StartOptimizationProcess () {
	
		if (ActiveMemoryCheck)
		{
			//FREE Memory
			object[] oarray = new object[1024*preLoadMemoryMB];
			
			// With the default 20, this fills 20480 one-kilobyte arrays, about 20 MB, before the
			// reference is dropped.
			for(int I = 0; I < 1024*preLoadMemoryMB; I++)
			{
			    oarray[I] = new byte[1024];
			}
			
			oarray = null;
		}
	
		memoryFreed = true;
	}
	
	void Update () {
		
		if (memoryFreed && GameObject.Find("_KC Global Variable - do not destroy") && !GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeAppSlow)
		{
			passedFrames = passedFrames - 1;

			if (passedFrames <= 0 && doOptimize && !checkDone)
			{
				GameObject.Find("Optimize Screen Resolution").GetComponent<OptimizeScreen>().calculateOptimization();
				checkDone = true;
				
				if (GameObject.Find("Exploding Object (Mesh Explosion)")){
					Destroy(GameObject.Find("Exploding Object (Mesh Explosion)"));
				}
				
				Destroy(this.gameObject);
			}
		}
		
	}
}
