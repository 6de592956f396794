/*
 * Shows the first two child objects only while the active scene's build index is listed in
 * ActivatesOnLevel and the screen is wider than it is tall. One instance persists across scene
 * loads and re-checks the list on each active-scene change.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class SidePlanesUI : MonoBehaviour
{
	[SerializeField]
	public int[] ActivatesOnLevel;

	private bool ActivatePlanes = false;
	public bool OnDebug = false;
	public bool DoNotDestroy = true;


	void Awake()
	{
		// FindObjectsOfType counts this instance too, so two or more means another copy already
		// exists.
		Object[] instances = FindObjectsOfType(GetType());
		if (instances.Length >= 2)
		{
			Object.Destroy(gameObject);
		}

		SceneManager.activeSceneChanged += OnSceneWasSwitched;
	}

	void Start()
	{

		Object.DontDestroyOnLoad(gameObject);

		OnMyLevelWasLoaded(SceneManager.GetActiveScene().buildIndex);
	}

	void Update()
	{
		if (ActivatePlanes == true)
		{
			if (Screen.height > Screen.width)
			{
				transform.GetChild(0).gameObject.SetActive(false);
				transform.GetChild(1).gameObject.SetActive(false);
			}
			else
			{
				transform.GetChild(0).gameObject.SetActive(true);
				transform.GetChild(1).gameObject.SetActive(true);
			}
		}
		else
		{
			transform.GetChild(0).gameObject.SetActive(false);
			transform.GetChild(1).gameObject.SetActive(false);
		}
	}


	void OnSceneWasSwitched(Scene previousScene , Scene newScene )
	{
		OnMyLevelWasLoaded(newScene.buildIndex);
	}

	void OnDestroy()
	{
		// remove delegate listener 
		SceneManager.activeSceneChanged -= OnSceneWasSwitched;
	}

	/// <summary>
	/// Resetting the flag first hides the planes on any level not in the list; duplicate entries
	/// are harmless.
	/// </summary>
	private void OnMyLevelWasLoaded(int level)
	{
		ActivatePlanes = false;

		if (OnDebug == true)
		{
			Debug.Log("Actual Level: " + level);
		}

		foreach (int element in ActivatesOnLevel)
		{
			if (level == element)
			{
				ActivatePlanes = true;
			}
		}
	}
}
