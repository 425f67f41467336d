// Stand-ins for the game's services: the ad network, Game Center's leaderboards and the in-app
// store. Nothing is shown, sent or charged.
using System.Collections.Generic;

public static class AdManager {
	public static int interstitialRequests;

	public static void ShowInterstitial() {
		interstitialRequests++;
	}
}

public class KTGameCenter {
	static private KTGameCenter sharedCenter = new KTGameCenter();

	// The best score submitted to each leaderboard.
	public Dictionary<string, int> bestScores = new Dictionary<string, int>();

	static public KTGameCenter SharedCenter() {
		return sharedCenter;
	}

	public void SubmitScore(int score, string leaderboard) {
		int best;
		if (!bestScores.TryGetValue(leaderboard, out best) || score > best) {
			bestScores[leaderboard] = score;
		}
	}
}

// Answers unpaid: nothing in the game buys; only a test's own call sets a product bought.
public static class InAppStore {
	static private HashSet<string> bought = new HashSet<string>();

	public static bool IsPurchased(string productId) {
		return bought.Contains(productId);
	}

	public static void SetPurchased(string productId, bool purchased) {
		if (purchased) {
			bought.Add(productId);
		}
		else {
			bought.Remove(productId);
		}
	}
}
