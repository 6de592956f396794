using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// The kit's version on the "About" object: shown by the pre-ad and added to the query as
/// key=value pairs.
/// </summary>
public class About : MonoBehaviour {

	public string verQualatra = "1.0";
	public int patch;

	public string patchVersion() {
		return verQualatra + "." + patch;
	}

	/// <summary>
	/// "qualatra_ver=1.0&amp;qualatra_patch=1.0.0": each part holds one '=', and the values keep only
	/// letters, digits and dots, so the query splits cleanly.
	/// </summary>
	public string alltogether {
		get {
			return "qualatra_ver=" + Clean(verQualatra) + "&qualatra_patch=" + Clean(patchVersion());
		}
	}

	static string Clean(string value) {
		return Regex.Replace(value ?? string.Empty, @"[^a-zA-Z0-9\.]+", string.Empty);
	}
}
