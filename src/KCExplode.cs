/*
 * On the first frame the global object exists with optimizeAppSlow false, explodes the attached
 * mesh and destroys this GameObject.
 */
using UnityEngine;

public class KCExplode : MonoBehaviour {

	void Update () {
		if (GameObject.Find("_KC Global Variable - do not destroy") && !GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeAppSlow)
		{
			KCBasicMeshExploder explo = gameObject.GetComponent<KCBasicMeshExploder>();
			explo.Explode();
			
			if (gameObject)
			{	
				Destroy(gameObject);
			}
		}
		
	}
}
