using UnityEngine;
/** This scripts allow you to pick one (or some) backgrounds to use in your level.
 * If you want to use more than one, attach an additional camera with this script behaving
 * the same as the original for each additional layer.
 * */
public class BackgroundChange : MonoBehaviour {
	
	public int bgSelect;
	public Texture2D [] bgrounds;
	/// <summary>
	/// Each extra layer needs its own depth value so the layers sort in front of or behind each
	/// other.
	/// </summary>
	public float backgroundDepth = 1.0f;			//  If you have more than one background, this is set to greater or lesser numbers based on the layer you're trying to make.
	// Use this for initialization
	void Start () {
		// Random.Range with ints excludes the upper bound, so with 3 textures this picks 0, 1 or
		// 2.
		bgSelect = Random.Range(0, bgrounds.Length);		//  Chooses a random background based on how many are in the Backgrounds Array.
		
	}
	
	// Update is called once per frame
	void Update () {
		//Check if the current background is different from the selected.
		if(GetComponent<Renderer>().material.mainTexture != bgrounds[bgSelect]) {
			//Update the material's texture.
			GetComponent<Renderer>().material.mainTexture = bgrounds[bgSelect];
		}
		// Depth is reapplied every frame and x and y are reset to 0, so this object stays centred
		// behind the camera.
		transform.position = Vector3.forward * backgroundDepth;
	}
}
