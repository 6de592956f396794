using UnityEngine;
using System.Collections.Generic;

namespace JalbeNor
{
	/// <summary>
	/// The level select: a level page and numbered group pages, one shown at a time, and the group
	/// and level LoadStreamedLevel stores.
	/// </summary>
	public class LevelManager : MonoBehaviour {

		public static LevelManager instance;

		public GameObject levelPage;
		public List<GameObject> groupPages = new List<GameObject>();
		// Counted from 1.
		public int currentPage = 1;
		public int countPages;

		void Awake() {
			instance = this;
		}

		/// <summary>True shows group page currentPage and hides the level page; false the other way round.</summary>
		public void EnableGroupShowing(bool show) {
			for (int i = 0; i < groupPages.Count; i++) {
				if (groupPages[i]) {
					groupPages[i].SetActive(show && i == currentPage - 1);
				}
			}
			if (levelPage) {
				levelPage.SetActive(!show);
			}
		}

		public static int GetCurrentGroup() {
			return PlayerPrefs.GetInt("GroupID", 1);
		}

		public static int GetCurrentLevelInCurrentGroup() {
			return PlayerPrefs.GetInt("LevelNO", 1);
		}
	}
}
