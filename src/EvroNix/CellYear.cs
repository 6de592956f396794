/*
 * A clickable year cell that saves its year to PlayerPrefs under
 * AgeModule.Instance.playerPrefsTag, resets every listed cell to white with black text, marks
 * itself blue with white text, and shows the play button.
 */
using UnityEngine;
using UnityEngine.UI;


namespace EvroNix{
public class CellYear: MonoBehaviour{

    public int year; 
   
    public Text text;
	public Image image;
    
	void Awake(){
		
		image = GetComponent<Image>();
		text = GetComponentInChildren<Text>();
		
	}


	public void OnClick(){
        
        PlayerPrefs.SetInt(AgeModule.Instance.playerPrefsTag, year);
		PlayerPrefs.Save();

            foreach(CellYear cell in AgeModule.Instance.cells){
                
                // Each color keeps its current alpha, so the reset changes only the hue of faded
                // cells.
                cell.image.color = new Color(1,1,1, cell.image.color.a);
                cell.text.color = new Color(0,0,0, cell.text.color.a);
            
            }
            
            image.color = new Color(0,0,1, image.color.a);
            text.color = new Color(1,1,1, text.color.a);
            
            AgeModule.Instance.playButton.gameObject.SetActive(true);
        
    }
    
}

}
