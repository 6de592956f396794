/*
 * Drives a five-star rating widget: clicking a star lights it and every star before it, fades the
 * rest, and switches between a rate button and an OK button.
 */
using UnityEngine;
using UnityEngine.UI;

public class KCStars : MonoBehaviour {
  public Image[] starImages;
  public GameObject buttonRate;
  public GameObject buttonOK;

  /// <summary>
  /// star is a zero-based index, and starImages needs at least five entries. For example, click(2)
  /// lights stars 0 to 2, shows OK and stores 3 under kcstars.
  /// </summary>
  public void click (int star) {
    for (int i = 0; i <= 4; i++) {
      if (i <= star) {
        starImages [i].GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
      } else {
        starImages [i].GetComponent<Image> ().color = new Color32 (255, 0, 0, 55);
      }
    }
    if (star == 4) {
      if (buttonRate) {
        buttonRate.SetActive (true);
      }
      if (buttonOK) {
        buttonOK.SetActive (false);
      }
    } else {
      if (buttonRate) {
        buttonRate.SetActive (false);
      }
      if (buttonOK) {
        buttonOK.SetActive (true);
      }
    }
    PlayerPrefs.SetInt ("kcstars", star + 1);
  }
}
