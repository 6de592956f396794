using UnityEngine;
/** Facial animation script, using Mega Morphing.
 * */
// This requires some set up. In Maya, you'll need all blend shapes to be included on the model.
// The base model remains in the default pose. In the script under character manager,
// set Morph targets to the first one (450) and the target time to the amount of blend shapes +1 (450 + oneshape = two shapes '2').
// There are a few ways to do this, Play Clip is a direct way that it's actually working.
// In Morph start up, click load clips and select your clips file in Unity's Select Clips To Load fialog.
// Press Add Clip. Enter a clip name back in Play Clip. Set the start and end frame values back on play clips.
public class FaceControl : MonoBehaviour {
	MegaMorphAnimator animator;
	public int randomizer;
	
	
	// Use this for initialization
	void Start () {
		animator = GetComponent<MegaMorphAnimator>();
		
	}
	
	// Update is called once per frame
	void Update () {	
		// Tell megamorphanimator which number in Mega clips to play
		if (Input.GetKeyDown(KeyCode.A)) {
				
			// The A key replays whichever clip index randomizer holds; it is set in the inspector,
			// not chosen here.
			animator.PlayClip(randomizer);				
		}	
		// If the animation is over, play the default clip on morph clips, unless the default clip
		// itself is playing.
		if (animator.GetTime() >= animator.clips[randomizer].end && (animator.GetTime() < animator.clips[7].start || animator.GetTime() >= animator.clips[7].end)) {
			
				// Clip index 7 is the default pose, so the clips list needs at least eight
				// entries.
				animator.PlayClip(7);
		}
		
		
	}
}
