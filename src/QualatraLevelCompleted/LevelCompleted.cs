using UnityEngine;

namespace QualatraLevelCompleted {
	/// <summary>
	/// The level-completed screen's component; GameManager.GameClear sets the result before it
	/// makes the screen.
	/// </summary>
	public class LevelCompleted : MonoBehaviour {

		public static int stars;
		public static int score;
		public static float secondsCountPoints;
		public static bool success;
	}
}
