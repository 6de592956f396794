using UnityEngine;

/// <summary>
/// The "QualatraVideoAds" object, parent of the kit's interstitial and no-connection ads, which
/// report here when they close.
/// </summary>
public class AdPlayer : MonoBehaviour {

	// This build has no other ad network, so quitMenu never sends KillAllAds.
	public bool AdColonyActive = false;

	public int interstitialsEnded;
	public int noConnectionsEnded;

	public void QualatraInterstitial() {
		interstitialsEnded++;
	}

	public void QualatraNoConnection() {
		noConnectionsEnded++;
	}
}
