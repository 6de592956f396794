/*
 * Sets a UI Text prompt asking for the birth year, in the device language. Start first writes the
 * English prompt, then compares Application.systemLanguage with a series of SystemLanguage values
 * and overwrites the text with the version for the one that matches. The branches are separate if
 * statements with no else, so every check runs, but each tests equality against a different enum
 * value, so at most one fires. Untested languages keep the English default, and the text is set
 * only once, so a language change while running is not picked up.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Must sit on a GameObject that also has a UnityEngine.UI.Text component, because every assignment
/// fetches it through transform.GetComponent&lt;Text&gt;() and would throw a NullReferenceException
/// without one.
/// </summary>
public class AgeText : MonoBehaviour {

    /// <summary>
    /// Unity calls Start once, before the first frame this component is enabled, and the prompt is
    /// never refreshed afterwards. For example, with systemLanguage German the English default line
    /// runs first, every other check fails, and the German branch replaces the text, leaving the
    /// German prompt.
    /// </summary>
    void Start () {
    
    //Default string 
    transform.GetComponent<Text>().text = "What year were you born in?";
    
    //Afrikaans
    if (Application.systemLanguage == SystemLanguage.Afrikaans) {
    // The Text component is looked up again in each branch rather than cached; in practice the
    // lookup happens twice, once for the default and once for the matching branch, since the other
    // branches skip their body.
    transform.GetComponent<Text>().text = "In watter jaar is jy gebore?"; }
    
    //Arabic
    if (Application.systemLanguage == SystemLanguage.Arabic) {
    // The string literals are the only per-language data, so a translation is changed by editing
    // the literal in its branch, and the source file must keep an encoding that preserves these
    // non-ASCII characters.
    transform.GetComponent<Text>().text = "في أي عام ولدت؟"; }
    
    //Basque
    if (Application.systemLanguage == SystemLanguage.Basque) {
    transform.GetComponent<Text>().text = "Zein urtean jaio zinen?"; }            
    
    //Belarusian
    if (Application.systemLanguage == SystemLanguage.Belarusian) {
    transform.GetComponent<Text>().text = "У якім годзе вы нарадзіліся?"; }
    
    //Bulgarian
    if (Application.systemLanguage == SystemLanguage.Bulgarian) {
    transform.GetComponent<Text>().text = "Кога си роден?"; }   
    
    //Catalan
    if (Application.systemLanguage == SystemLanguage.Catalan) {
    transform.GetComponent<Text>().text = "En quin any has nascut?"; }    
    
    //Chinese
    if (Application.systemLanguage == SystemLanguage.Chinese) {
    // Only SystemLanguage.Chinese is tested here; any other enum value the platform reports for a
    // Chinese setting falls through to the English default.
    transform.GetComponent<Text>().text = "你是哪一年出生的？";}    
    
    //Czech
    if (Application.systemLanguage == SystemLanguage.Czech) {
    transform.GetComponent<Text>().text = "V jakém roce jste se narodil(a)?"; }    
    
    //Danish
    if (Application.systemLanguage == SystemLanguage.Danish) {
    transform.GetComponent<Text>().text = "Hvornår er du født?"; }    
    
    //Dutch
    if (Application.systemLanguage == SystemLanguage.Dutch) {
    transform.GetComponent<Text>().text = "In welk jaar ben je geboren?"; }    
    
    //English
    if (Application.systemLanguage == SystemLanguage.English) {
    // Sets the same text as the default, so English behaves the same with or without this branch.
    transform.GetComponent<Text>().text = "What year were you born in?"; }    
    
    //Estonian
    if (Application.systemLanguage == SystemLanguage.Estonian) {
    transform.GetComponent<Text>().text = "Mis aastal sa sündisid?"; }    
    
    //Faroese
    if (Application.systemLanguage == SystemLanguage.Faroese) {
    transform.GetComponent<Text>().text = "Hvat ár ert tú føddur?"; }    
   
    //Finnish
    if (Application.systemLanguage == SystemLanguage.Finnish) {
    transform.GetComponent<Text>().text = "Minä vuonna olet syntynyt?"; }  
    
    //French
    if (Application.systemLanguage == SystemLanguage.French) {transform.GetComponent<Text>().text = "En quelle année es-tu né?";}    
    
    //German
    if (Application.systemLanguage == SystemLanguage.German) {
    transform.GetComponent<Text>().text = "In welchem Jahr bist du geboren?"; }    
    
    //Greek
    if (Application.systemLanguage == SystemLanguage.Greek) {
    transform.GetComponent<Text>().text = "Πότε γεννήθηκες;?"; }    
    
    //Hebrew
    if (Application.systemLanguage == SystemLanguage.Hebrew) {
    transform.GetComponent<Text>().text = "באיזו שנה נולדת?";}    
    
    //Hungarian
    if (Application.systemLanguage == SystemLanguage.Hungarian) {transform.GetComponent<Text>().text = "Melyik évben születtél?";}    
    
    //Icelandic
    if (Application.systemLanguage == SystemLanguage.Icelandic) {
    transform.GetComponent<Text>().text = "Hvaða ár fæddist þú?"; }   
    
    //Indonesian
    if (Application.systemLanguage == SystemLanguage.Indonesian) {transform.GetComponent<Text>().text = "Kapan kamu dilahirkan?";}    
    
    //Italian
    if (Application.systemLanguage == SystemLanguage.Italian) {
    transform.GetComponent<Text>().text = "In quale anno sei nato?";}    
    
    //Japanese
    if (Application.systemLanguage == SystemLanguage.Japanese) {
    transform.GetComponent<Text>().text = "あなたは何年生まれですか？";}    
    
    //Korean
    if (Application.systemLanguage == SystemLanguage.Korean) {
    transform.GetComponent<Text>().text = "당신은 몇년생이세요";}    
    
    //Latvian
    if (Application.systemLanguage == SystemLanguage.Latvian) {
    transform.GetComponent<Text>().text = "Kurā gadā tu esi dzimis?"; }  
    
    //Lithuanian
    if (Application.systemLanguage == SystemLanguage.Lithuanian) {
    transform.GetComponent<Text>().text = "Kuriais metais tu gimei?"; }  
    
    //Norwegian
    if (Application.systemLanguage == SystemLanguage.Norwegian) {transform.GetComponent<Text>().text = "Hvilket år ble du født?";}    
    
    //Polish
    if (Application.systemLanguage == SystemLanguage.Polish) {
    transform.GetComponent<Text>().text = "W którym roku się urodziłeś?";}    
    
    //Portuguese
    if (Application.systemLanguage == SystemLanguage.Portuguese) {
    transform.GetComponent<Text>().text = "Em que ano você nasceu?";}    
    
    //Romanian
    if (Application.systemLanguage == SystemLanguage.Romanian) {transform.GetComponent<Text>().text = "În ce an te-ai născut?";}    
    
    //Russian
    if (Application.systemLanguage == SystemLanguage.Russian) {
    transform.GetComponent<Text>().text = "В каком году вы родились?";}    
    
    //SerboCroatian
    if (Application.systemLanguage == SystemLanguage.SerboCroatian) {
    transform.GetComponent<Text>().text = "Koje godine si rođen?";}    
    
    //Slovak
    if (Application.systemLanguage == SystemLanguage.Slovak) {
    transform.GetComponent<Text>().text = "V ktorom roku si sa narodil?";}    
    
    //Slovenian
    if (Application.systemLanguage == SystemLanguage.Slovenian) {
    transform.GetComponent<Text>().text = "Katerega leta si se rodil?";}   
    
    //Spanish
    if (Application.systemLanguage == SystemLanguage.Spanish) {
    transform.GetComponent<Text>().text = "¿En qué año naciste?";}    
    
    //Swedish
    if (Application.systemLanguage == SystemLanguage.Swedish) {
    transform.GetComponent<Text>().text = "Vilket år är du född?";}        
    
    //Thai
    if (Application.systemLanguage == SystemLanguage.Thai) {
    transform.GetComponent<Text>().text = "คุณเกิดปีอะไร";}   
    
    //Turkish
    if (Application.systemLanguage == SystemLanguage.Turkish) {
    transform.GetComponent<Text>().text = "Hangi yılda doğdun?";}       
    
    //Ukrainian
    if (Application.systemLanguage == SystemLanguage.Ukrainian) {transform.GetComponent<Text>().text = "В якому році ви народилися?";}    
    
    //Unknown
    if (Application.systemLanguage == SystemLanguage.Unknown) {transform.GetComponent<Text>().text = "What year were you born in?";} 
	
	//Vietnamese
    if (Application.systemLanguage == SystemLanguage.Vietnamese) {
    // Last check. A new language is added by appending another block of the same form, and its
    // position does not matter because at most one comparison can succeed.
    transform.GetComponent<Text>().text = "Anh sinh năm nào?";}
    
    }
}
