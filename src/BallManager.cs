/*
 * Keeps a fixed pool of inactive ball copies under this object and turns some on when
 * SpawnCopyBall is called, launching them from the object whose collider is passed in. The pool
 * size is set once in Awake from maxBallsInGame. ballsInGame counts active copies: SpawnCopyBall
 * raises it and DespawnCopyBall lowers it, so each spawned copy must come back through
 * DespawnCopyBall for the count to stay right. realBall is looked up by tag and supplies the scale
 * given to each copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallManager : MonoBehaviour {

	public GameObject ballPrefab;
	public GameObject realBall;
	List<GameObject> copyBalls;
	int ballsInGame;
	public int maxBallsInGame = 6;
	
	void Awake () {
		copyBalls = new List<GameObject>();
		
		//Initial instantition of balls
		for(int i = 0; i < maxBallsInGame; i++) {
			GameObject go = MegaCopyObject.DeepCopy(ballPrefab);
			go.transform.parent = this.transform;
			go.SetActive(false);
			copyBalls.Add(go);
		}
		realBall = GameObject.FindWithTag("AffectedByWind");
	}
	
	/// <summary>
	/// A destroyed or missing realBall tests false in Unity, so the tag lookup repeats every frame
	/// until a tagged object exists again.
	/// </summary>
	void Update() {
		if (realBall) {
			return;
		} else {
			realBall = GameObject.FindWithTag("AffectedByWind");
		}
	}
	
	public void SpawnCopyBall(Collider col, int copyNumber, MultiplierType multiplierType, float actualForce) {
		int copysGenerated = 0;
		//Search for an avilable ball declared
		for(int i = 0; i < copyBalls.Count; i++) {
			// Spawning stops once every pooled copy counts as active or copyNumber copies have
			// launched.
			if (ballsInGame < copyBalls.Count && copysGenerated < copyNumber) {
				// Even slots push along positive y or x, and odd slots push the opposite way and
				// then halve the force. With copyNumber 2, force 10 and all slots idle, the copies
				// get +10 and then -10, and a later pair would use 5.
				if (i % 2 == 0 && !copyBalls[i].gameObject.activeInHierarchy) {
					copyBalls[i].gameObject.SetActive(true);	
					copyBalls[i].transform.position = col.transform.position;
					copyBalls[i].GetComponent<Rigidbody>().isKinematic = false;
					copyBalls[i].GetComponent<Rigidbody>().velocity = col.GetComponent<Rigidbody>().velocity;
					copyBalls[i].GetComponent<Ball>().ResizeBall(realBall.transform.localScale);
					if (multiplierType == MultiplierType.yMultiply) {
						copyBalls[i].GetComponent<Rigidbody>().AddForce(Vector3.up*actualForce, ForceMode.Impulse);
					} else {
						copyBalls[i].GetComponent<Rigidbody>().AddForce(Vector3.right*actualForce, ForceMode.Impulse);
					}
					ballsInGame++;
					copysGenerated++;
				} else if (i % 2 == 1 && !copyBalls[i].gameObject.activeInHierarchy){
					copyBalls[i].gameObject.SetActive(true);	
					copyBalls[i].transform.position = col.transform.position;
					copyBalls[i].GetComponent<Rigidbody>().isKinematic = false;
					copyBalls[i].GetComponent<Rigidbody>().velocity = col.GetComponent<Rigidbody>().velocity;
					copyBalls[i].GetComponent<Ball>().ResizeBall(realBall.transform.localScale);
					if (multiplierType == MultiplierType.yMultiply) {
						copyBalls[i].GetComponent<Rigidbody>().AddForce(Vector3.up*-actualForce, ForceMode.Impulse);
					} else {
						copyBalls[i].GetComponent<Rigidbody>().AddForce(Vector3.right*-actualForce, ForceMode.Impulse);
					}
					actualForce /= 2;
					ballsInGame++;
					copysGenerated++;
				} else {
					continue;
				}
			} else {
				break;
			}
		}
	}
	
	public void DespawnCopyBall(GameObject copyBall) {
		copyBall.SetActive(false);
		ballsInGame--;
	}
	
	public int GetBallsInGame() {
		return ballsInGame;
	}
}
