/*
 * Pools nut objects for Squirrel shooters. Awake fills the pool with maxNutsInGame inactive nuts,
 * SpawnNut reuses an inactive nut or grows the pool by one, and DespawnNut hands a nut back.
 * nutsInGame counts the active nuts between those calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class NutManager : MonoBehaviour {

	public GameObject nutPrefab;
	List<GameObject> copyNuts;
	int nutsInGame;
	public int maxNutsInGame = 20;
	public float nutVelocity = 20;
	
	void Awake () {
		copyNuts = new List<GameObject>();
		
		//Initial instantition of nuts
		for(int i = 0; i < maxNutsInGame; i++) {
			GameObject go = Instantiate(nutPrefab);
			go.transform.parent = this.transform;
			go.SetActive(false);
			copyNuts.Add(go);
		}
		
		//Disable first particle system, used by pause button
		GameObject.Find("NutParticle").SetActive(false);
	}
	
	public void SpawnNut(Squirrel shooter) {
		//Search for an avilable nut declared
		GameObject nut = SearchForAviableNut();
		//If there is not any nuts instantiated nurrently, then instantiate a new one.
		if (nut) {
			ActivateNut(nut, shooter);
		} else {
			InstantiateNut();
			nut = SearchForAviableNut();
			ActivateNut(nut, shooter);
		}
	}
	
	GameObject SearchForAviableNut() {
		GameObject nutToReturn = null;
		// There is no early exit, so this returns the last inactive nut in the list, or null when
		// every nut is active.
		foreach(GameObject nut in copyNuts) {
			if (nut.activeInHierarchy) {
				continue;
			} else {
				nutToReturn = nut;
			}
		}
		return nutToReturn;
	}
	
	void ActivateNut(GameObject nut, Squirrel shooter) {
		nut.transform.position = shooter.shootPost.position;
		float yRotation = (shooter.orientation == 1) ? 0 : 180;
		// The tilt follows the shooter's Move animation: a normalizedTime of 0.25 gives
		// 0.25*60/0.5 = 30 degrees.
		float zRotation = shooter.GetComponent<Animation>()["Move"].normalizedTime*60 / 0.5f;
		nut.transform.localEulerAngles = (Vector3.up*yRotation + Vector3.forward*zRotation);
		nut.SetActive(true);
		nutsInGame++;
		// Relative force pushes along the nut's own rotated x axis, so a yaw of 180 fires it
		// leftward.
		nut.GetComponent<Rigidbody>().AddRelativeForce(Vector3.right*nutVelocity);
	}
	
	void InstantiateNut() {
		GameObject go = Instantiate(nutPrefab);
		go.transform.parent = this.transform;
		go.SetActive(false);
		copyNuts.Add(go);
		// The cap grows with the pool, so maxNutsInGame keeps matching the number of pooled nuts.
		maxNutsInGame++;
	}
	
	//Send the nut to pool
	public void DespawnNut(GameObject nut) {
		// Clearing the velocity keeps a reused nut from carrying old motion into its next launch.
		nut.GetComponent<Rigidbody>().velocity = Vector3.zero;
		nut.SetActive(false);
		nutsInGame--;
	}
	
	public int GetNutsInGame() {
		return nutsInGame;
	}
}
