/*
 * Writes an Inspector-configured list of PlayerPrefs entries only in builds whose bundle
 * identifier contains ".underground.", or when emulation is on, and only while a stored flag is
 * below 1. Start applies each entry according to its type, either replacing the stored value or
 * adding to it, then sets the flag so later launches skip the pass. A test switch clears the flag
 * first so the pass runs again.
 */
using UnityEngine;

public class undergroundSettings : MonoBehaviour{
    
    public enum valuetype{Float, Integer, String}
    
    /// <summary>
    /// One entry: name is the PlayerPrefs key, usedValue selects which value field is written, and
    /// addValue combines the configured value with the stored one instead of replacing it.
    /// </summary>
    [System.Serializable]
    public class setPlayerPrefs{
        
        public string  name = "";
        public valuetype usedValue;
        public int intValue;
        public float floatValue;
        public string stringValue = "";
        public bool addValue = false;
        
    }
    
    //Settings
    public setPlayerPrefs[] playerPrefSettings;
    [Space(20)]
    public bool debugOn = false;
    public bool emulateUnderground = false;
    public bool QualatraUndergroundValueResetForTest = false;
    
    void Start(){
        
        // Runs before the build check, so the flag is cleared even when the rest of Start returns
        // early.
        if(QualatraUndergroundValueResetForTest){
            PlayerPrefs.SetInt("QualatraUndergroundValuesSetted", 0);
        }
        
        if(!Application.bundleIdentifier.Contains(".underground.") && !emulateUnderground){
            return;
        }
        
        // GetInt returns 0 for a missing key, so a first launch passes this guard.
        if(PlayerPrefs.GetInt("QualatraUndergroundValuesSetted") >= 1){
            return;
        }
        
        for(int i = 0; i < playerPrefSettings.Length; i++){
            
            if(playerPrefSettings[i].usedValue == valuetype.String){
                
                string newStringValue = "";
                
                // With addValue, the configured string goes before the stored one: stored "b" and
                // stringValue "a" give "ab".
                if(playerPrefSettings[i].addValue){
                    newStringValue = PlayerPrefs.GetString(playerPrefSettings[i].name);
                }
                
                PlayerPrefs.SetString(playerPrefSettings[i].name, playerPrefSettings[i].stringValue + newStringValue);
                
                if(debugOn){
                    Debug.Log("Underground Settings (String): " + PlayerPrefs.GetString(playerPrefSettings[i].name));
                }
            }
            
            if(playerPrefSettings[i].usedValue == valuetype.Float){
                
                float newFloatValue = 0f;
                
                if(playerPrefSettings[i].addValue){
                    newFloatValue = PlayerPrefs.GetFloat(playerPrefSettings[i].name, 0f);
                }
                
                PlayerPrefs.SetFloat(playerPrefSettings[i].name, playerPrefSettings[i].floatValue + newFloatValue);
                
                if(debugOn){
                    Debug.Log("Underground Settings (Float): " + PlayerPrefs.GetFloat(playerPrefSettings[i].name));
                }
                
            }
            
            if(playerPrefSettings[i].usedValue == valuetype.Integer){
                
                int newIntValue = 0;
                
                // Example: stored 5 and intValue 3 give 8 with addValue, and 3 without it.
                if(playerPrefSettings[i].addValue){
                    newIntValue = PlayerPrefs.GetInt(playerPrefSettings[i].name, 0);
                }
                
                PlayerPrefs.SetInt(playerPrefSettings[i].name, playerPrefSettings[i].intValue + newIntValue);
                
                if(debugOn){
                    Debug.Log("Underground Settings (Int):" + PlayerPrefs.GetInt(playerPrefSettings[i].name));
                }
                
            }
            
        }
        
        PlayerPrefs.SetInt("QualatraUndergroundValuesSetted", 1);

    }
}
