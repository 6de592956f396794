/*
 * Destroys its GameObject once waitTime seconds have passed after Start.
 */
using UnityEngine;
using System.Collections;

public class DestroyAfterTime : MonoBehaviour {
		
	public float waitTime;
	
    IEnumerator Start() {
        yield return new WaitForSeconds(waitTime);
        Destroy(gameObject);
    }
}
