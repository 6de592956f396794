/*
 * Runs a scripted hand animation that demonstrates a control on certain levels, chosen in
 * TutorialStart by group and level number, then hides the hand and destroys its own object. Each
 * lesson coroutine starts one helper, such as GoToPos, Click or SqwishIn, and polls the shared
 * isNextStep flag. The helper sets that flag when it finishes, and the lesson clears it before the
 * next step. Click and the press helpers cast a ray forward from the touch zone, send messages to
 * what it hits and store that hit in lastHit. Later steps such as DragToPos, MoveObject and the
 * restart calls rely on that stored hit.
 */
using UnityEngine;
using System.Collections;
using JalbeNor;

public class Tutorial : MonoBehaviour {

	GameObject touchZone;
	tk2dSprite hand;

	public float handVelocity = 0.5f;
	public float ballVelocity = 0.33f;
	/// <summary>
	/// These hold the velocity state for SmoothDamp: vel is shared by the hand movers and oVel is
	/// used by MoveObject.
	/// </summary>
	Vector3 vel = Vector3.zero;
	Vector3 oVel = Vector3.zero;
	
	bool isNextStep;
	
	bool isDone;
	
	RaycastHit lastHit;
	
	// Use this for initialization
	void Start () {
		// touchZone is the ray origin for every press and click.
		touchZone = GameObject.FindWithTag("touchZone");
		hand = GameObject.Find("HandSprite").GetComponent<tk2dSprite>();
		StartCoroutine(TutorialStart());
	}
	
	IEnumerator TutorialStart() {
		
		// On levels with no matching lesson, no lesson starts, isDone stays false and this
		// coroutine keeps waiting.
		if (LevelManager.GetCurrentGroup() == 1 && LevelManager.GetCurrentLevelInCurrentGroup() == 1) {
			StartCoroutine(LearnToUseBall());
		}
		if (LevelManager.GetCurrentGroup() == 1 && LevelManager.GetCurrentLevelInCurrentGroup() == 3) {
			StartCoroutine(LearnToUseSpring());
		}
		if (LevelManager.GetCurrentGroup() == 1 && LevelManager.GetCurrentLevelInCurrentGroup() == 8) {
			StartCoroutine(LearnToUseDragon());
		}
		if (LevelManager.GetCurrentGroup() == 2 && LevelManager.GetCurrentLevelInCurrentGroup() == 2) {
			StartCoroutine(LearnToUseGruggle());
		}
		if (LevelManager.GetCurrentGroup() == 2 && LevelManager.GetCurrentLevelInCurrentGroup() == 10) {
			StartCoroutine(LearnToUseFlipper());
		}
		if (LevelManager.GetCurrentGroup() == 3 && LevelManager.GetCurrentLevelInCurrentGroup() == 2) {
			StartCoroutine(LearnToUseCrates());
		}
		if (LevelManager.GetCurrentGroup() == 5 && LevelManager.GetCurrentLevelInCurrentGroup() == 3) {
			StartCoroutine(LearnToUseSquirrel());
		}
		
		while (!isDone) {
			yield return null;
		}
		hand.gameObject.SetActive(false);
		// Destroying this object also stops any helper coroutines still running on it.
		Destroy(this.gameObject); 
	}
	
	IEnumerator LearnToUseBall() {
		StartCoroutine(GoToPos(new Vector3(0, 5, 0)));
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(SqwishIn(0.5f));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(GoToPos(new Vector3(3.2f, 5, 0)));
		// Only GoToPos sets isNextStep, so the step advances when the hand arrives while the hit
		// object may still be moving.
		StartCoroutine(MoveObject(new Vector3(7, 10, 0)));
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(GoToPos(new Vector3(-3.2f, 5, 0)));
		StartCoroutine(MoveObject(new Vector3(-7, 10, 0)));
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(GoToPos(new Vector3(1, 5, 0)));
		StartCoroutine(MoveObject(new Vector3(2.6f, 10, 0)));
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(SqwishOut(0.5f));
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		yield return new WaitForSeconds(1);
		hand.gameObject.SetActive(false);
		yield return new WaitForSeconds(1.5f);
		
		// lastHit comes from the earlier SqwishIn, so that press must have hit a collider.
		lastHit.collider.SendMessage("Restart");
		
		isDone = true;
	}
	
	IEnumerator LearnToUseSpring() {
		StartCoroutine(GoToPos(new Vector3(-1.4f, -4.75f, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		// The spring, dragon and crate lessons all move to one spot and click three times.
		StartCoroutine(Click());
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(Click());
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(Click());
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		isDone = true;
	}
	
	IEnumerator LearnToUseDragon() {
		StartCoroutine(GoToPos(new Vector3(2.55f, -5, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(Click());
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(Click());
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(Click());
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		isDone = true;
	}
	
	IEnumerator LearnToUseGruggle() {
		StartCoroutine(GoToPos(new Vector3(1.5f, 0, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		// This holds for 2 seconds, and the loop below sends StillActive every frame to whatever
		// the touch zone ray hits.
		StartCoroutine(SqwishIn(2f));
		
		while (!isNextStep) {
			RaycastHit hit;
			if(Physics.Raycast(touchZone.transform.position, Vector3.forward, out hit, Mathf.Infinity)) {
				hit.collider.SendMessage("StillActive");
			}
			yield return null;
		}
		
		// isNextStep is still true from the hold, so the next wait passes at once and the 0.5
		// second pause below gives the release time to run.
		StartCoroutine(SqwishOut(0.5f));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		yield return new WaitForSeconds(0.5f);
		isDone = true;
	}
	
	IEnumerator LearnToUseFlipper() {
		StartCoroutine(GoToPos(new Vector3(3.5f, -4.30f, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(SqwishIn(0));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		// The hand drops one unit while pressed and then releases, and this press, move, release
		// cycle repeats three times.
		StartCoroutine(GoToPos(new Vector3(3.5f, -5.30f, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(SqwishOut(0.5f));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(GoToPos(new Vector3(3.5f, -4.30f, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(SqwishIn(0));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(GoToPos(new Vector3(3.5f, -5.30f, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(SqwishOut(0.5f));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(GoToPos(new Vector3(3.5f, -4.30f, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(SqwishIn(0));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(GoToPos(new Vector3(3.5f, -5.30f, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(SqwishOut(0.5f));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		yield return new WaitForSeconds(0.5f);
		isDone = true;
	}
	
	IEnumerator LearnToUseCrates() {
		StartCoroutine(GoToPos(new Vector3(0.05f, -1.45f, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(Click());
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(Click());
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(Click());
		
		while (!isNextStep) {
			yield return null;
		}
		// The last clicked collider gets EndActive, and the object tagged AffectedByWind is told
		// to Restart.
		lastHit.collider.SendMessage("EndActive");
		
		GameObject.FindWithTag("AffectedByWind").SendMessage("Restart");
		
		isNextStep = false;
		
		isDone = true;
	}
	
	IEnumerator LearnToUseSquirrel() {
		StartCoroutine(GoToPos(new Vector3(3, -5, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		yield return new WaitForSeconds(0.5f);
		
		StartCoroutine(SqwishIn(0.0f));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		// While the press is held, the hand drags between y -3 and y -5 three times.
		StartCoroutine(DragToPos(new Vector3(3, -3, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(DragToPos(new Vector3(3, -5, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(DragToPos(new Vector3(3, -3, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(DragToPos(new Vector3(3, -5, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(DragToPos(new Vector3(3, -3, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(DragToPos(new Vector3(3, -5, 0)));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		StartCoroutine(SqwishOut(0.5f));
		
		while (!isNextStep) {
			yield return null;
		}
		isNextStep = false;
		
		isDone = true;
	}
	
	IEnumerator GoToPos(Vector3 pos) {
		// Movement stops when the squared distance is 0.05 or less, about 0.22 units away.
		while (Vector3.SqrMagnitude(pos - hand.transform.localPosition) > 0.05f) {
			hand.transform.localPosition = Vector3.SmoothDamp(hand.transform.localPosition, pos, ref vel, handVelocity);
			yield return null;
		}
		isNextStep = true;
		
	}
	
	IEnumerator DragToPos(Vector3 pos) {
		while (Vector3.SqrMagnitude(pos - hand.transform.localPosition) > 0.05f) {
			hand.transform.localPosition = Vector3.SmoothDamp(hand.transform.localPosition, pos, ref vel, handVelocity);
			
			// The target sent with Move is the hand's world position doubled with z cleared: a
			// hand at (1.5, -2, 0.3) sends (3, -4, 0).
			Vector3 oPos = hand.transform.position*2;
			oPos.z = 0;
			
			lastHit.collider.SendMessage("Move", oPos, SendMessageOptions.DontRequireReceiver);
			yield return null;
		}
		isNextStep = true;
		
	}
	
	IEnumerator Click() {
		// The press shows as 80 percent scale for 0.2 seconds, followed by a 0.5 second pause
		// before the step is flagged done.
		hand.scale = Vector3.one*0.8f;
		RaycastHit hit;
		if(Physics.Raycast(touchZone.transform.position, Vector3.forward, out hit, Mathf.Infinity)) {
			hit.collider.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
			lastHit = hit;
		}
		yield return new WaitForSeconds(0.2f);
		hand.scale = Vector3.one;
		yield return new WaitForSeconds(0.5f);
		isNextStep = true;
	}
	
	/// <summary>
	/// This presses without releasing. time only delays the done flag, so SqwishIn(0) finishes
	/// after a single yield.
	/// </summary>
	IEnumerator SqwishIn(float time) {
		hand.scale = Vector3.one*0.8f;
		if (touchZone) {
			RaycastHit hit;
			// The ray runs along +z from the touch zone, and the first collider it hits receives
			// Activate and becomes lastHit.
			if(Physics.Raycast(touchZone.transform.position, Vector3.forward, out hit, Mathf.Infinity)) {
				hit.collider.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
				lastHit = hit;
			}
		}
		yield return new WaitForSeconds(time);
		isNextStep = true;
	}
	
	IEnumerator SqwishOut(float time) {
		hand.scale = Vector3.one;
		if (touchZone) {
			RaycastHit hit;
			if(Physics.Raycast(touchZone.transform.position, Vector3.forward, out hit, Mathf.Infinity)) {
				hit.collider.SendMessage("EndActive", SendMessageOptions.DontRequireReceiver);
				lastHit = hit;
			} else {
				// When the ray misses, the release goes to the collider from the previous press or
				// click.
				lastHit.collider.SendMessage("EndActive");
			}
		}
		yield return new WaitForSeconds(time);
		isNextStep = true;
	}
	
	IEnumerator MoveObject(Vector3 pos) {
		// This moves the last hit object toward pos until it is within 1 unit, since the
		// squared-distance test uses 1. It never sets isNextStep.
		while (Vector3.SqrMagnitude(pos - lastHit.transform.position) > 1) {
			lastHit.transform.position = Vector3.SmoothDamp(lastHit.transform.position, pos, ref oVel, ballVelocity);
			yield return null;
		}
	}
	
}
