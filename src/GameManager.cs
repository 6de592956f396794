/*
 * Tracks the stars collected in a level and, on GameClear, turns stars and elapsed time into a
 * score. It hands that score to LevelCompleted and then spawns the completion prefab. The timer
 * starts at GameStart or ResetStars, and sound and music follow stored preferences that default to
 * on.
 */
using UnityEngine;
using QualatraLevelCompleted;

public class GameManager : MonoBehaviour {

	public GameObject levelCompletedPrefab;
	
	public AudioClip gameClearClip;
	
	public GameState gameState;
	
	public int inGameStars;
	public float score; 
	public tk2dSprite[] starSprites;
	
	public bool soundEnabled;
	
	float time;
		
	void Awake() {
		if (PlayerPrefs.GetInt("SoundsActive", 1) == 1) {
			soundEnabled = true;
		} else {
			soundEnabled = false;
		}
		
		if (PlayerPrefs.GetInt("MusicActive", 1) == 0) {
			GetComponent<AudioSource>().Stop();
		}
	}
	
	void Start() {
		// Screens whose width-to-height ratio is 0.6 or less get a larger orthographic view.
		if (GetComponent<Camera>().aspect <= 0.6f) {
			GetComponent<Camera>().orthographicSize = 14.5f;
		}
	}
	
	public void GameStart() {
		time = Time.time;
	}
	
	public void AddStar() {
		// inGameStars is used as the array index, so it must stay below the length of starSprites.
		if (starSprites[inGameStars]) {
			starSprites[inGameStars].spriteId = starSprites[inGameStars].GetSpriteIdByName("star_full");
		}
		inGameStars++;
	}
	
	public void ResetStars() {
		inGameStars = 0;
		for(int i = 0; i < 3; i++) {
			starSprites[i].spriteId = starSprites[i].GetSpriteIdByName("star");
		}
		time = Time.time;
	}
	
	public void GameClear() {
		gameState = GameState.gameClear;
		
		// Two stars after 30 seconds gives 2000 + 700 = 2700. Past 100 seconds the time part turns
		// negative.
		score = (inGameStars * 1000) + ((100 - (Time.time - time)) * 10);
		
		LevelCompleted.stars = inGameStars;
		LevelCompleted.score = (int)score;
		LevelCompleted.secondsCountPoints = 3;
		LevelCompleted.success = true;
		
		Instantiate(levelCompletedPrefab);
	}
	
}
