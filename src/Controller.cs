using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Made once in MainMenuScene and kept across levels: the round the player chose, the best score and
/// the unlocked levels and missions. Other scripts reach it through SharedController().
/// </summary>
public class Controller : MonoBehaviour {
	public int missionNumber;
	public int environmentNumber = 1;
	public bool isMissions;
	public bool isDayMission = true;
	// A build setting: false in this build.
	public bool isProVersion = false;
	static public string leaderboardId = "DinosaurBestScore";
	static private string unlimitedDynamiteId = "UnlimitedDynamite";

	static private Controller sharedInstance;
	// Target count and seconds of missions 1 to 8.
	static private int[] missionCounts = { 5, 3, 2, 3, 2, 2, 1, 1 };
	static private float[] missionTimes = { 90f, 90f, 60f, 90f, 60f, 60f, 60f, 90f };
	private int bestScore;
	private List<int> unlockedLevels = new List<int>();
	private List<int> unlockedDayMissions = new List<int>();
	private List<int> unlockedNightMissions = new List<int>();

	void Awake() {
		// The menu makes one each time it opens; only the first is kept.
		if (sharedInstance == null) {
			sharedInstance = this;
			DontDestroyOnLoad(gameObject);
		}
		else {
			Destroy(gameObject);
		}
	}

	static public Controller SharedController() {
		return sharedInstance;
	}

	public int GetMissionCount() {
		return missionCounts[missionNumber - 1];
	}

	public float GetMissionTime() {
		return missionTimes[missionNumber - 1];
	}

	// True when the score beats the best so far.
	public bool SetScore(int score) {
		if (score > bestScore) {
			bestScore = score;
			return true;
		}
		return false;
	}

	public void UnlockLevel(int level) {
		unlockedLevels.Add(level);
	}

	public bool IsLevelUnlocked(int level) {
		return level == 1 || unlockedLevels.Contains(level);
	}

	public void UnlockMission(bool isDay, int mission) {
		(isDay ? unlockedDayMissions : unlockedNightMissions).Add(mission);
	}

	public bool IsMissionUnlocked(bool isDay, int mission) {
		return mission == 1 || (isDay ? unlockedDayMissions : unlockedNightMissions).Contains(mission);
	}

	// Clears the last round's choice.
	public void Reset() {
		isMissions = false;
		missionNumber = 0;
	}

	public bool IsUnlimitedDynamitePurchased() {
		return InAppStore.IsPurchased(unlimitedDynamiteId);
	}
}
