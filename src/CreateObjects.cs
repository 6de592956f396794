/*
 * Builds extra objects under this transform at start: optionally a number of randomly placed
 * yellow cubes, then a copy of each non-null prefab in yourObjects.
 */
using UnityEngine;

public class CreateObjects : MonoBehaviour {
	
	public GameObject[] yourObjects;
	
	public bool generateOwnObjects = true;
	public float howManyDrawCalls = 30;
	public bool deactivateForWindows = true;
	
	private Texture2D blackTexture;

	void Start () {
	
		blackTexture = new Texture2D(1,1);
    	blackTexture.SetPixel(0,0,Color.black);
    	blackTexture.Apply();
		
		
		if (generateOwnObjects)
		{
			// The float count is compared directly, so 30 yields 30 cubes and 2.5 yields three.
			for (int i = 0; i < howManyDrawCalls; i++)
			{
				
				GameObject thisGameObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
				thisGameObject.transform.parent = this.transform;
				thisGameObject.transform.position = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
				thisGameObject.transform.localScale = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
				
				// Accessing material gives each cube its own material instance, so the colour
				// change applies per cube.
				thisGameObject.GetComponent<Renderer>().material.color = Color.yellow;
				
				
				
			}
		}
		
		if (yourObjects.Length > 0)
		{
			foreach (GameObject oneObjects in yourObjects)
			{
				if (oneObjects != null)
				{
				GameObject objectUsed = GameObject.Instantiate(oneObjects);
				objectUsed.transform.parent = this.transform;
				}
			}
		}
	
	}

}
