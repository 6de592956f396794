/*
 * Counts ShowtimePreLogo down each frame; once it reaches zero, hides PreLogo and shows PostLogo
 * if assigned.
 */
using UnityEngine;

public class ChangeLogo : MonoBehaviour {

	public GameObject PreLogo;
	public GameObject PostLogo;
	public float ShowtimePreLogo = 2f;
	
	void Update () {
	
		ShowtimePreLogo = ShowtimePreLogo - Time.deltaTime;
		
		if (ShowtimePreLogo <= 0){
			PreLogo.SetActive(false);
			if (PostLogo)
			{
				PostLogo.SetActive(true);
			}
		}
	
	}
}
