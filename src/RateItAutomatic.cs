/*
 * Shows a localized "do you like this app" prompt once a stored delay and a minimum session time
 * have passed, then routes the answer to the store page, a feedback upload or a quit menu. Awake
 * reads the device language, Start fills every label for it and decides whether the panel stays
 * hidden, and activateRating or quitRating later opens it; activateRating is reached from an
 * idle-animation poll, a delayed instant start or its public callers. PlayerPrefs carries state
 * across runs: "kcStartTime" holds the earliest show time in ticks, and a positive "kcstars" or
 * "nma" suppresses the prompt. deactivateRating ends the flow and stores "kcstars" so the prompt
 * does not return.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using QualatraWeb;

public class RateItAutomatic : MonoBehaviour {
	/// <summary>
	/// When true, Start schedules instantStart if the stored show time has already passed, so the
	/// prompt opens after instantStartSeconds instead of waiting for the idle poll.
	/// </summary>
	public bool	instantStartActive; 
	/// <summary>
	/// Added to the current time on the first run to form "kcStartTime"; 10 minutes adds 10 × 60 ×
	/// 10,000,000 = 6,000,000,000 DateTime ticks.
	/// </summary>
	public double	waitMinutes = 10;
	/// <summary>
	/// Compared with Time.time, the seconds since the app started, so even after the stored time
	/// has passed the prompt waits this long in every session.
	/// </summary>
	public double	waitAfterStartSeconds = 120;
	/// <summary>
	/// Set by instantStart before its wait; once true, activateRating skips both time checks.
	/// </summary>
	bool	instantStartStarted;
	public float		instantStartSeconds = 3;

	/// <summary>
	/// Optional; when assigned, Start launches checkAnimationIdle, which tries to open the prompt
	/// only while layer 0 of this animator is in the state named idleName.
	/// </summary>
	public Animator talkingAnimatorIdleCheck;
	public string idleName = "Idle";
	
	/// <summary>
	/// Root of the prompt; every early exit in Start and every closing answer in deactivateRating
	/// hides it.
	/// </summary>
	public GameObject myPanel; // the panel we want to activate
	public GameObject myEventSystem;
	/// <summary>
	/// Panels swapped in sequence: startPicturePanel asks the first question, realRating replaces
	/// it with endPicturePanel, and a "no" answer replaces it with endTextPanelQuit.
	/// </summary>
	public GameObject startPicturePanel;
	public GameObject endPicturePanel;
	public GameObject endTextPanelQuit;
	
	/// <summary>
	/// Its content is uploaded by rateLog as the "feedback" field.
	/// </summary>
	public Text feedbackText;
	/// <summary>
	/// Each label has a Text set per language plus two alternative objects, one enabled for Persian
	/// and one for Arabic while the Text is emptied; setLanguage disables all alternatives again.
	/// </summary>
	public GameObject textNoFeedbackRTL;
	public GameObject textNoFeedbackRTLArab;
	public InputField feedbackInput;
	public Text yesButton;
	public GameObject yesButtonRTL;
	public GameObject yesButtonRTLArab;
	public Text noButton;
	public GameObject noButtonRTL;
	public GameObject noButtonRTLArab;
	public Text textPictureTop;
	public GameObject textPictureTopRTL;
	public GameObject textPictureTopRTLArab;
	public Text textFinalPictureTitle;
	public GameObject testFinalPictureTitleRTL;
	public GameObject testFinalPictureTitleRTLArab;
	public Text textNoTitle;
	public Text textNoFeedback;
	public Text cancelButton;
	public GameObject cancelButtonRTL;
	public GameObject cancelButtonRTLArab;
	public Text rateIt;
	public GameObject rateItRTL;
	public GameObject rateItRTLArab;
	public Text	textNoRateIt;
	public GameObject textNoRateItRTL;
	public GameObject textNoRateItRTLArab;
	public GameObject textNoRateItButtonRTL;
	public GameObject textNoRateItButtonRTLArab;
	
	/// <summary>
	/// Filled in Awake from Application.systemLanguage and selects the label set in Start;
	/// setLanguage steps it through a fixed chain.
	/// </summary>
	SystemLanguage	mylanguage = SystemLanguage.Unknown; //alternative to getting only an iso
	/// <summary>
	/// Three-letter code from the Android default locale; it keeps this initial value when that
	/// lookup throws, and only the Hindi and Persian branches read it.
	/// </summary>
	string languageISO="ita";
	/// <summary>
	/// Scene objects hidden while the prompt is open, kept here so deactivateRating can show them
	/// again.
	/// </summary>
	GameObject appspot;
	GameObject shopspot;
	GameObject socialNetwork;
	/// <summary>
	/// Set whenever activateRating or quitRating opens the prompt or finds it suppressed;
	/// checkAnimationIdle stops polling once it is true.
	/// </summary>
	bool	showedRateFrames;
	/// <summary>
	/// Set only by quitRating; makes the "ratequit", "ratecancel" and "exit" answers hand over to
	/// the quit menu.
	/// </summary>
	bool	quitModus = false;
	/// <summary>
	/// When true, Start skips all show-time checks, and activateRating and quitRating store a start
	/// time of "0" with no after-start wait.
	/// </summary>
	public	bool	test=false;
	public	bool	debugOn;
	/// <summary>
	/// When true, Start deletes the three stored rating keys before anything else, as
	/// resetPlayerprefs does.
	/// </summary>
	public	bool	testResetPlayerprefs = false;

	void Awake(){
		mylanguage=Application.systemLanguage;
		// Multi-line newline mode lets Enter add a line break in the feedback instead of
		// submitting it.
		feedbackInput.lineType = InputField.LineType.MultiLineNewline;
		// The Java locale call needs the Android Java bridge; where it throws, the catch leaves
		// languageISO at its initial value.
		try{
			AndroidJavaClass loc = new AndroidJavaClass("java.util.Locale");
			AndroidJavaObject defLocale = loc.CallStatic<AndroidJavaObject>("getDefault");
			languageISO = defLocale.Call<string>("getISO3Language");
		}catch(System.Exception ){
			if (debugOn){
				Debug.Log("Rating: No Language");
			}
		}
		if (debugOn){
			Debug.Log("Rating: My Language "+languageISO);
		}
	}

/// <summary>
/// Assigns every label for the current language and, unless test is set, decides whether the prompt
/// panel stays visible this session; setLanguage also calls it after changing the language.
/// </summary>
void Start(){
	if (testResetPlayerprefs){
		PlayerPrefs.DeleteKey ("kcRatingPostad");
		PlayerPrefs.DeleteKey ("kcStartTime");	
		PlayerPrefs.DeleteKey ("kcstars");
	}
	// The language branches are independent ifs; at most one SystemLanguage matches, and a
	// language without a branch leaves the labels as they are.
	if (mylanguage==SystemLanguage.English){
		textPictureTop.text="DO YOU LIKE THIS APP?";
		rateIt.text="RATE APP";
		textFinalPictureTitle.text="RATE IT NOW!";
		yesButton.text="YES";
		noButton.text="NO";
		textNoFeedback.text="Your feedback (optional):";
		cancelButton.text="Cancel";
	}
	if (mylanguage==SystemLanguage.German){
		textPictureTop.text="GEFÄLLT DIR DIESE APP?";
		rateIt.text="BEWERTEN";
		textFinalPictureTitle.text="BEWERTE SIE JETZT!";
		yesButton.text="JA";
		noButton.text="NEIN";
		textNoFeedback.text="Dein Feedback (optional):";
		cancelButton.text="Abbrechen";
	}
	if (mylanguage==SystemLanguage.Italian){
		textPictureTop.text="TI PIACE QUESTA APP?";
		rateIt.text="VOTA APP";
		textFinalPictureTitle.text="VOTA ORA!";
		yesButton.text="SÌ";
		noButton.text="NO";
		textNoFeedback.text="Il tuo feedback (opzionale):";
		cancelButton.text="Annulla";
	}
	if (mylanguage==SystemLanguage.Spanish){
		textPictureTop.text="¿TE GUSTA ESTA APLICACIÓN?";
		rateIt.text="VOTA APP";
		textFinalPictureTitle.text="¡VOTA AHORA!";
		yesButton.text="SÍ";
		noButton.text="NO";
		textNoFeedback.text="Feedback (opcional):";
		cancelButton.text="Cancelar";
	}
	if (mylanguage==SystemLanguage.French){
		textPictureTop.text="EST QUE L'APPLICATION TE PLAIT?";
		rateIt.text="VOTE APP";
		textFinalPictureTitle.text="VOTE MAINTENANT!";
		yesButton.text="OUI";
		noButton.text="NO";
		textNoFeedback.text="Commentaires (facultatif):";
		cancelButton.text="Annuler";
	}
	if (mylanguage==SystemLanguage.Russian){
		textPictureTop.text="ТЕБЕ ПОНРАВИЛОСЬ ЭТО ПРИЛОЖЕНИЕ?";
		rateIt.text="ОЦЕНИТЬ";
		textFinalPictureTitle.text="ОЦЕНИ ЕГО СЕЙЧАС!";
		yesButton.text="ДА";
		noButton.text="НЕТ";
		textNoFeedback.text="Ваш отзыв (необязательно):";
		cancelButton.text="отменить";
	}
	if (mylanguage==SystemLanguage.Vietnamese){
		textPictureTop.text="BẠN THÍCH ỨNG DỤNG NÀY CHỨ?";
		rateIt.text="ĐÁNH GIÁ";
		textFinalPictureTitle.text="HÃY ĐÁNH GIÁ NGAY!";
		yesButton.text="VÂNG";
		noButton.text="KHÔNG";
		textNoFeedback.text="Phản hồi (tùy chọn):";
		cancelButton.text="hủy bỏ";
	}
	if (mylanguage==SystemLanguage.Turkish){
		textPictureTop.text="UYGULAMAYI BEĞENDİN Mİ?";
		rateIt.text="DEĞERLENDİR";
		textFinalPictureTitle.text="ŞİMDİ DEĞERLENDİR!";
		yesButton.text="EVET";
		noButton.text="HAYIR";
		textNoFeedback.text="Geri bildirim (isteğe bağlı):";
		cancelButton.text="iptal etmek";
	}
	if (mylanguage==SystemLanguage.Thai){
		textPictureTop.text="คุณชอบ\nแอพนี้หรือไม่?";
		rateIt.text="ให้คะแนนแอป";
		textFinalPictureTitle.text="ให้คะแนนตอนนี้เลย!";
		yesButton.text="ใช่";
		noButton.text="ไม่";
		textNoFeedback.text="ข้อเสนอแนะ (ไม่จำเป็น):";
		cancelButton.text="ยกเลิก";
	}
	if (mylanguage==SystemLanguage.Swedish){
		textPictureTop.text="GILLAR DU DEN HÄR APPEN?";
		rateIt.text="BETYGSÄTT";
		textFinalPictureTitle.text="BETYGSÄTT DEN NU!";
		yesButton.text="JA";
		noButton.text="NEJ";
		textNoFeedback.text="Feedback (valfritt):";
		cancelButton.text="Annullera";
	}
	if (mylanguage==SystemLanguage.Romanian){
		textPictureTop.text="CUM VĂ PARE ACEASTĂ APLICAȚIE?";
		rateIt.text="EVALUAȚI";
		textFinalPictureTitle.text="EVALUAȚI-O ACUM!";
		yesButton.text="DA";
		noButton.text="NU";
		textNoFeedback.text="Feedback (opțional):";
		cancelButton.text="Anulare";
	}
	if (mylanguage==SystemLanguage.Portuguese){
		textPictureTop.text="GOSTOU DESTE APP?";
		rateIt.text="AVALIAR";
		textFinalPictureTitle.text="AVALIE AGORA!";
		yesButton.text="SIM";
		noButton.text="NÃO";
		textNoFeedback.text="Feedback (opcional):";
		cancelButton.text="Cancelar";
	}
	if (mylanguage==SystemLanguage.Polish){
		textPictureTop.text="JAK CI SIĘ PODOBA NASZA APLIKACJA?";
		rateIt.text="OCEŃ";
		textFinalPictureTitle.text="OCEŃ JĄ JUŻ TERAZ!";
		yesButton.text="TAK";
		noButton.text="NIE";
		textNoFeedback.text="Opinia (opcjonalnie):";
		cancelButton.text="Anuluj";
	}
	if (mylanguage==SystemLanguage.Japanese){
		textPictureTop.text="このアプリについて\nどう思いますか？";
		rateIt.text="アプリを評価";
		textFinalPictureTitle.text="今すぐ評価をお願いします！";
		yesButton.text="はい";
		noButton.text="いいえ";
		textNoFeedback.text="フィードバック（オプション）：";
		cancelButton.text="キャンセル";
	}
	if (mylanguage==SystemLanguage.Indonesian){
		textPictureTop.text="SEBERAPA SUKA KAMU DENGAN APLIKASI INI?";
		rateIt.text="NILAI APP";
		textFinalPictureTitle.text="NILAI SEKARANG!";
		yesButton.text="YA";
		noButton.text="TIDAK";
		textNoFeedback.text="Umpan balik (opsional):";
		cancelButton.text="Membatalkan";
	}
	if (mylanguage==SystemLanguage.Hungarian){
		textPictureTop.text="HOGY TETSZIK AZ ALKALMAZÁSUNK?";
		rateIt.text="ÉRTÉKELÉSE";
		textFinalPictureTitle.text="ÉRTÉKELD MOST!";
		yesButton.text="IGEN";
		noButton.text="NEM";
		textNoFeedback.text="Visszajelzés (opcionális):";
		cancelButton.text="Megszünteti";
	}
	if (mylanguage==SystemLanguage.Finnish){
		textPictureTop.text="TYKKÄÄTKÖ TÄSTÄ SOVELLUKSESTA?";
		rateIt.text="ARVIOI";
		textFinalPictureTitle.text="ARVOSTELE SE NYT!";
		yesButton.text="JOO";
		noButton.text="EI";
		textNoFeedback.text="Palaute (valinnainen):";
		cancelButton.text="Peruuttaa";
	}
	if (mylanguage==SystemLanguage.ChineseTraditional){
		textPictureTop.text="您喜歡這\n款應用嗎？";
		rateIt.text="評價應用";
		textFinalPictureTitle.text="請立即給它打分吧！";
		yesButton.text="是";
		noButton.text="無";
		textNoFeedback.text="反饋（可選）：";
		cancelButton.text="取消";
	}
	// Arabic empties each Text and enables its Arabic counterpart object instead.
	if (mylanguage==SystemLanguage.Arabic){
		textPictureTop.text=string.Empty;
		textPictureTopRTLArab.SetActive(true);
		rateIt.text=string.Empty;
		rateItRTLArab.SetActive(true);
		textNoRateIt.text=string.Empty;
		textNoRateItButtonRTLArab.SetActive(true);
		textNoTitle.text=string.Empty;
		textNoRateItRTLArab.SetActive(true);
		textFinalPictureTitle.text=string.Empty;
		testFinalPictureTitleRTLArab.SetActive(true);
		yesButton.text=string.Empty;
		yesButtonRTLArab.SetActive(true);
		noButton.text=string.Empty;
		noButtonRTLArab.SetActive(true);
		textNoFeedback.text=string.Empty;
		textNoFeedbackRTLArab.SetActive(true);
		cancelButton.text=string.Empty;
		cancelButtonRTLArab.SetActive(true);
		cancelButton.text=string.Empty;
		cancelButtonRTLArab.SetActive(true);
	}
	// hindi
	if (languageISO=="hin"){
		textPictureTop.text="आप इस ऐप को कितना पसंद करते हैं?";
		rateIt.text="रेटिंग प्रदान करें";
		textFinalPictureTitle.text="इसे अभी रेटिंग प्रदान करें!";
		yesButton.text="हाँ";
		noButton.text="नहीं";
		textNoFeedback.text="प्रतिक्रिया (वैकल्पिक):";
		cancelButton.text="रद्द करना";
	}
	// solve RTL
	textNoTitle.text=rateIt.text;
	// Both secondary titles reuse the rate label chosen above; after the Arabic branch that label
	// is empty, so they stay empty too.
	textNoRateIt.text=rateIt.text;
	//RTL
	if (languageISO=="per" || languageISO=="fas"){
		textPictureTop.text=string.Empty;
		textPictureTopRTL.SetActive(true);
		rateIt.text=string.Empty;
		rateItRTL.SetActive(true);
		textNoRateIt.text=string.Empty;
		textNoRateItButtonRTL.SetActive(true);
		textNoTitle.text=string.Empty;
		textNoRateItRTL.SetActive(true);
		textFinalPictureTitle.text=string.Empty;
		testFinalPictureTitleRTL.SetActive(true);
		yesButton.text=string.Empty;
		yesButtonRTL.SetActive(true);
		noButton.text=string.Empty;
		noButtonRTL.SetActive(true);
		textNoFeedback.text=string.Empty;
		textNoFeedbackRTL.SetActive(true);
		cancelButton.text=string.Empty;
		cancelButtonRTL.SetActive(true);
		cancelButton.text=string.Empty;
		cancelButtonRTL.SetActive(true);
	}
	// Rating automatic code follows
	if (!test){
		// A positive "nma" value suppresses the prompt completely.
		if (PlayerPrefs.GetInt("nma",0)>0){
			if (debugOn){
				Debug.Log("Rating: No more ads.... also no more ratings.");
			}
			myPanel.SetActive(false);
			return;
		}
		
		//set the time on first load
		if (PlayerPrefs.GetString("kcStartTime")==string.Empty){
			if (debugOn){
				Debug.Log("Rating: No time set, setting it.");
			}
			PlayerPrefs.SetString("kcStartTime",DateTime.Now.AddMinutes(waitMinutes).Ticks.ToString());
		}
		if (debugOn){
			Debug.Log(DateTime.Now.AddMinutes(waitMinutes).Ticks.ToString()+"   "+Int64.Parse(PlayerPrefs.GetString("kcStartTime")));
		}
		// Any stored star value, including the marker 10 written by deactivateRating, means the
		// question was already answered.
		if (PlayerPrefs.GetInt("kcstars",0)>0){
			if (debugOn){
				Debug.Log("Rating: Stars already set");
			}
			myPanel.SetActive(false);
			return;
		}
		// The idle poll and the instant start are launched before the time check below, and the
		// activateRating call they make repeats the time check itself.
		if (talkingAnimatorIdleCheck!=null){
			StartCoroutine(checkAnimationIdle());
		}
		if (instantStartActive){
			// Ticks are 100-nanosecond DateTime units, compared with the stored string parsed back
			// to a long.
			if (DateTime.Now.Ticks > Int64.Parse(PlayerPrefs.GetString("kcStartTime"))	) {
				StartCoroutine(instantStart());
			}
		}
		// if time is higher than not in the future we show
		if (DateTime.Now.Ticks < Int64.Parse(PlayerPrefs.GetString("kcStartTime")) || Time.time<waitAfterStartSeconds){
			if (debugOn){
				Debug.Log("Rating: Time now still deeper than the saved value");
			}
			myPanel.SetActive(false);
			return;
		}
	}
}

/// <summary>
/// Sets the flag first so the later activateRating call bypasses both time checks; the wait uses
/// real time, so Time.timeScale does not stretch it.
/// </summary>
IEnumerator instantStart(){
	instantStartStarted=true;
	yield return new WaitForSecondsRealtime(instantStartSeconds);
	activateRating();
}

/// <summary>
/// Clears the same three keys as testResetPlayerprefs; "nma" is left untouched and still suppresses
/// the prompt.
/// </summary>
public void resetPlayerprefs(){
		PlayerPrefs.DeleteKey ("kcRatingPostad");
		PlayerPrefs.DeleteKey ("kcStartTime");	
		PlayerPrefs.DeleteKey ("kcstars");
	
}
/// <summary>
/// Opens the Android market page for this app's bundle identifier; deactivateRating calls it for
/// the "rate" answer.
/// </summary>
public void Clicked(){
	if (debugOn){
		Debug.Log("Rating: Clicked:market://details?id="+Application.bundleIdentifier);
	}
    Application.OpenURL("market://details?id="+Application.bundleIdentifier);

}
/// <summary>
/// Opens the prompt right away, skipping the time checks activateRating applies, and sets quit mode
/// for deactivateRating; returns false when stored stars or "nma" suppress the prompt, true when it
/// is shown.
/// </summary>
public bool quitRating(){
	// Test mode stores a start time of "0", which any current tick count exceeds, and removes the
	// after-start wait.
	if (test){
		waitAfterStartSeconds=0;
		PlayerPrefs.SetString("kcStartTime","0");
	}
	if (PlayerPrefs.GetInt("kcstars",0)>0){
		if (debugOn){
			Debug.Log("Rating: Stars already set");
		}
		myPanel.SetActive(false);
		showedRateFrames=true;;
		return false;
	}
	if (PlayerPrefs.GetInt("nma",0)>0){
		if (debugOn){
			Debug.Log("Rating: No more ads.... also no more ratings.");
		}
		myPanel.SetActive(false);
		showedRateFrames=true;;
		return false;
	}
	if (debugOn){
		Debug.Log("Rating: I show now the rating");
	}
			
	showedRateFrames=true;
	myPanel.SetActive(true);
	startPicturePanel.SetActive(true);
			
	// GameObject.Find returns null when no active object has the name, hence each null check.
	shopspot = GameObject.Find ("Shop Spot Android");
	if (shopspot!=null){
		shopspot.SetActive(false);
	}
	appspot = GameObject.Find ("App Spot Android");
	if (appspot!=null){
		appspot.SetActive(false);
	}
	socialNetwork = GameObject.Find("Social Networks");
	if (socialNetwork!=null){
		socialNetwork.SetActive(false);
	}
	// From here on, the closing answers go through the quit menu.
	quitModus=true;
	return true;

}
	
/// <summary>
/// Shows the prompt only if no stars or "nma" are stored and either both time conditions hold or
/// instantStart has run; checkAnimationIdle and instantStart call it, and it is public for other
/// callers.
/// </summary>
public void activateRating(){
	if (test){
		waitAfterStartSeconds=0;
		PlayerPrefs.SetString("kcStartTime","0");
	}
	
	if (PlayerPrefs.GetInt("kcstars",0)>0){
		if (debugOn){
			Debug.Log("Rating: Stars already set");
		}
		myPanel.SetActive(false);
		showedRateFrames=true;;
		return;
	}
	if (PlayerPrefs.GetInt("nma",0)>0){
		if (debugOn){
			Debug.Log("Rating: No more ads.... also no more ratings.");
		}
		myPanel.SetActive(false);
		showedRateFrames=true;;
		return;
	}
	
	//set the time on first load
	if (PlayerPrefs.GetString("kcStartTime")==string.Empty){
		if (debugOn){
			Debug.Log("Rating: No time set, setting it.");
		}
		PlayerPrefs.SetString("kcStartTime",DateTime.Now.AddMinutes(waitMinutes).Ticks.ToString());
	}
	// if time is higher than not in the future we show
	if ((DateTime.Now.Ticks > Int64.Parse(PlayerPrefs.GetString("kcStartTime")) && Time.time>waitAfterStartSeconds) || instantStartStarted){
		if (debugOn){
			Debug.Log("Rating: I show now the rating");
		}
		
		showedRateFrames=true;
		myPanel.SetActive(true);
		startPicturePanel.SetActive(true);
		
		shopspot = GameObject.Find ("Shop Spot Android");
		if (shopspot!=null){
			shopspot.SetActive(false);
		}
		appspot = GameObject.Find ("App Spot Android");
		if (appspot!=null){
			appspot.SetActive(false);
		}
		socialNetwork = GameObject.Find("Social Networks");
		if (socialNetwork!=null){
			socialNetwork.SetActive(false);
		}
	}
}


/// <summary>
/// Every 10 real seconds checks layer 0 of the animator for the idle state and tries to open the
/// prompt; it stops only after showedRateFrames is set, so it keeps polling while the show time has
/// not passed.
/// </summary>
IEnumerator checkAnimationIdle(){
while (true){
	if (debugOn){
			Debug.Log("Rating: Checking for idle animation");
		}
	yield return new WaitForSecondsRealtime(10);
		
	// idleName has to match the animator state's name for the prompt to be tried.
	if (talkingAnimatorIdleCheck.GetCurrentAnimatorStateInfo(0).IsName(idleName)){
		if (debugOn){
			Debug.Log("Rating: IDLE Animation found!");
		}
		activateRating();
		if (showedRateFrames){
			yield break;
		}
	}
}
}
/// <summary>
/// Handles the positive answer: swaps the question panel for the final rating panel and records a
/// "yes" analytics event.
/// </summary>
public void realRating(){
	if (debugOn){
		Debug.Log("Rating: Final Rating now");
	}
	startPicturePanel.SetActive(false);
	endPicturePanel.SetActive(true);
	Analytics.CustomEvent("ratingAutomatic", new Dictionary<string, object> {{"button","yes"}});
}
/// <summary>
/// Ends the prompt for the answer named by logType; "no" only swaps to the quit text panel and
/// keeps the prompt open, while every other value hides it, marks it answered, logs logType and
/// restores the objects hidden on opening.
/// </summary>
public	void deactivateRating(string logType){
	if (logType=="no"){
		startPicturePanel.SetActive(false);
		endTextPanelQuit.SetActive(true);
			return;
	}
	myPanel.SetActive(false);
	// Writes 10 only when no stars exist yet; any stored value stops later prompts, and rateLog
	// sends values above 9 as 0 stars.
	if (PlayerPrefs.GetInt("kcstars",0)==0){
		PlayerPrefs.SetInt("kcstars",10); // this is just to stop it from popping up again
	}
	// write this in the analytics
	Analytics.CustomEvent("ratingAutomatic", new Dictionary<string, object> {{"button",logType}});
				
	if (shopspot!=null){
		shopspot.SetActive(true);
	}
	if (appspot!=null){
		appspot.SetActive(true);
	}
	if (socialNetwork!=null){
		socialNetwork.SetActive(true);
	}

	// "rate" opens the store; "ratequit" also uploads the feedback; both "ratequit" and
	// "ratecancel" hand over to the quit menu only in quit mode, as does "exit" with a different
	// argument.
	if (logType=="rate"){
		Clicked();
	}else if (logType=="ratequit" || logType=="ratecancel"){
		if (logType=="ratequit"){
			StartCoroutine(rateLog());
		}
		if (debugOn){
			Debug.Log("Rating: start quit");
		}
		if (quitModus){
			GameObject quitMenuRemote = GameObject.Find("Quit Menu");
			if (quitMenuRemote!=null){
				// The quit menu's coroutine is started on this component, so it runs under this
				// object's lifetime rather than the quit menu's.
				StartCoroutine(quitMenuRemote.GetComponent<quitMenu>().rateWaitLoadScene(2));
			}
		}
	}else if (quitModus && logType=="exit"){
		if (debugOn){
			Debug.Log("Rating: exit and quit");
		}
		GameObject quitMenuRemote = GameObject.Find("Quit Menu");
		if (quitMenuRemote!=null){
			StartCoroutine(quitMenuRemote.GetComponent<quitMenu>().rateWaitLoadScene(0));
		}
	}

}
	

/// <summary>
/// Uploads the feedback form: app query fields from a global object when it exists, the feedback
/// text, a star count and fixed fields, then polls the web helper each frame until it reports done
/// and destroys it.
/// </summary>
IEnumerator rateLog(){
	if (debugOn){
		Debug.Log("Rating: making log");
	}
    WWWForm myForm = new WWWForm();
	string myWebpage="https://feedback.example/android/ad/feedback/rating.pl?";
	
// Query from KC Guiding Engine
        if (GameObject.Find("_KC Global Variable - do not destroy")){
            string	myquery = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query;  
	        string[] appqueryAll= myquery.Split("&"[0]);
	        foreach (string solo in appqueryAll){
	            string[] appquerySplitted= solo.Split("="[0]);
                if (appquerySplitted[0]!=string.Empty){
                    myForm.AddField(appquerySplitted[0],appquerySplitted[1]);
                }
            }
		}
        myForm.AddField("feedback",feedbackText.text);
		// Values above 9 are sent as 0, so the marker 10 from deactivateRating reports 0 stars and
		// a missing key, read with default 99, does too; a stored 4 is sent as 4.
		int starnumber=PlayerPrefs.GetInt("kcstars",0);
		if (PlayerPrefs.GetInt("kcstars",99)>9){
			starnumber=0;
		}
        myForm.AddField("stars",starnumber);
        myForm.AddField("pl","y");
        myForm.AddField("os","android");
        myForm.AddField("appquitmenu","appquitmenu");

		if (debugOn){
			Debug.Log("Rating: making log - send");
		}
		KCWeb myWeb = KCWeb.Instance;
		// This short wait is in scaled time, unlike the real-time waits above.
		yield return new WaitForSeconds(0.1f);
		myWeb.retrieveText(myWebpage,myForm,4,10);
		// The loop yields one frame at a time until status turns true; a null error afterwards is
		// treated as success and textResult is logged.
		while (!myWeb.status){
			yield return null;
		}
		if (myWeb.error==null){
			if (debugOn){
				Debug.Log("Rating: "+"url: "+myWebpage+" myWeb.status: "+myWeb.status.ToString()+" myWeb.text: "+myWeb.textResult);
			}
		}else{
			if (debugOn){
				Debug.Log("Rating: making log error: "+myWeb.error);
			}
		}
		// The helper instance is destroyed after each upload, whether it succeeded or failed.
		if (myWeb){
			myWeb.destroyInstance();
		}
}

/// <summary>
/// Advances the prompt to the next language: it disables every RTL alternative, steps mylanguage,
/// and in the last steps languageISO, along a fixed chain, then reruns Start to apply the labels.
/// </summary>
public void setLanguage(){
	//Standard languages
	textPictureTopRTL.SetActive(false);
	testFinalPictureTitleRTL.SetActive(false);
	rateItRTL.SetActive(false);
	yesButtonRTL.SetActive(false);
	noButtonRTL.SetActive(false);
	textNoFeedbackRTL.SetActive(false);
	textNoRateItRTL.SetActive(false);
	cancelButtonRTL.SetActive(false);
	textNoRateItButtonRTL.SetActive(false);
	//RTL Arab
	textPictureTopRTLArab.SetActive(false);
	testFinalPictureTitleRTLArab.SetActive(false);
	rateItRTLArab.SetActive(false);
	yesButtonRTLArab.SetActive(false);
	noButtonRTLArab.SetActive(false);
	textNoFeedbackRTLArab.SetActive(false);
	textNoRateItRTLArab.SetActive(false);
	cancelButtonRTLArab.SetActive(false);
	textNoRateItButtonRTLArab.SetActive(false);
	
	// Only languages in this chain advance; any other value leaves mylanguage as it is and Start
	// shows the same labels again.
	if (mylanguage==SystemLanguage.Unknown){
		mylanguage=SystemLanguage.English;
	}else if (mylanguage==SystemLanguage.English){
		mylanguage=SystemLanguage.German;
	}else if (mylanguage==SystemLanguage.German){
		mylanguage=SystemLanguage.Italian;
	}else if (mylanguage==SystemLanguage.Italian){
		mylanguage=SystemLanguage.Spanish;
	}else if (mylanguage==SystemLanguage.Spanish){
		mylanguage=SystemLanguage.French;
	}else if (mylanguage==SystemLanguage.French){
		mylanguage=SystemLanguage.Russian;
	}else if (mylanguage==SystemLanguage.Russian){
		mylanguage=SystemLanguage.Vietnamese;
	}else if (mylanguage==SystemLanguage.Vietnamese){
		mylanguage=SystemLanguage.Turkish;
	}else if (mylanguage==SystemLanguage.Turkish){
		mylanguage=SystemLanguage.Thai;
	}else if (mylanguage==SystemLanguage.Thai){
		mylanguage=SystemLanguage.Swedish;
	}else if (mylanguage==SystemLanguage.Swedish){
		mylanguage=SystemLanguage.Romanian;
	}else if (mylanguage==SystemLanguage.Romanian){
		mylanguage=SystemLanguage.Portuguese;
	}else if (mylanguage==SystemLanguage.Portuguese){
		mylanguage=SystemLanguage.Polish;
	}else if (mylanguage==SystemLanguage.Polish){
		mylanguage=SystemLanguage.Japanese;
	}else if (mylanguage==SystemLanguage.Japanese){
		mylanguage=SystemLanguage.Indonesian;
	}else if (mylanguage==SystemLanguage.Indonesian){
		mylanguage=SystemLanguage.Hungarian;
	}else if (mylanguage==SystemLanguage.Hungarian){
		mylanguage=SystemLanguage.Finnish;
	}else if (mylanguage==SystemLanguage.Finnish){
		mylanguage=SystemLanguage.Arabic;
	}else if (mylanguage==SystemLanguage.Arabic){
		languageISO="hin";
		mylanguage=SystemLanguage.ChineseTraditional;
	}else if (languageISO=="hin"){
		languageISO="per";
		mylanguage=SystemLanguage.ChineseTraditional;
	}else if (languageISO=="per"){
		languageISO="eng";
		mylanguage=SystemLanguage.ChineseTraditional;
	}else if (mylanguage==SystemLanguage.ChineseTraditional){
		mylanguage=SystemLanguage.Unknown;
	}
	// Start also reruns the rating checks when test is false, so the panel may be hidden again
	// there.
	Start();
}

}
