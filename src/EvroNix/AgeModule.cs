/*
 * Fills the content transform with one year cell per year, from the current year down to 1901, and
 * records each cell in cells; Instance points to the most recently awakened component.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace EvroNix {
	public class AgeModule : MonoBehaviour{
      
		private static AgeModule _instance;

		[HideInInspector]
		public Transform content;
		[HideInInspector]
		public GameObject cellYearPrefab;
		[HideInInspector]
		public Button playButton;
		[HideInInspector]
		public List<CellYear> cells;

		public string playerPrefsTag = "EVRONIX_TAG";

		public GameObject scrollBarPrefab;

		private CellYear _cellYear;
		private int _currentYear;

		public static AgeModule Instance {
			get {
				return _instance;
			}
		}

		void Awake() {
			_instance = this;
			cells = new List<CellYear> ();
			this.playButton.gameObject.SetActive (false);
		}

		void Start() {

			_currentYear = System.DateTime.Now.Year;

			const int LAST_YEAR = 1900;
			// For a current year of 2024, range is 124, so i runs 0 to 123 and the cells cover
			// 2024 down to 1901, leaving out 1900.
			int range = _currentYear - LAST_YEAR;

			for (int i = 0; i < range; i++) {
				GameObject cellObject = Instantiate(cellYearPrefab);
				cellObject.GetComponent<RectTransform> ().SetParent (this.content.transform);
				cellObject.name = "YEAR " + (_currentYear - i);
				// SetParent keeps the world transform by default, so the prefab's local scale is
				// restored afterwards.
				cellObject.transform.localScale = cellYearPrefab.transform.localScale;

				_cellYear = cellObject.GetComponent<CellYear> ();
				_cellYear.year = _currentYear - i;

				this.cells.Add (_cellYear);

				cellObject.transform.GetChild (0).GetComponent<Text> ().text = (_currentYear - i).ToString ();
			}


			scrollBarPrefab.GetComponent<Scrollbar> ().value = 0.86844f;
		}


	}
}
