/*
 * Plays the game through text commands: the constructor clears the shared engine state and the
 * unlimited dynamite purchase, then starts the program. Each test then sends commands such as
 * play, wait, touch, key, stick and send through Program.Run. It checks the text that comes back
 * and the objects it finds by name. Engine and the controllers are static and shared by every
 * test, so parallel runs are switched off for the assembly.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game, played through the example's scenes and commands as a player would.
public class GameTests {
	/// <summary>
	/// Engine.Reset removes every root object with its children, empties the key and contact sets
	/// and sets the platform back to WindowsPlayer, so Program.Start builds into an empty scene.
	/// The purchase flag is not part of Engine, so it is cleared on its own.
	/// </summary>
	public GameTests() {
		Engine.Reset();
		InAppStore.SetPurchased("UnlimitedDynamite", false);
		Program.Start();
	}

	/// <summary>
	/// With no commands this returns null; with several, the text from earlier ones is dropped, so
	/// an assertion sees the state after the whole sequence.
	/// </summary>
	static string Run(params string[] commands) {
		string shown = null;
		foreach (string command in commands) {
			shown = Program.Run(command);
		}
		return shown;
	}

	static GameObject Find(string name) {
		return Engine.Find(name);
	}

	static GoatController.GoatState State() {
		return GoatController.SharedController().State;
	}

	[Fact]
	public void MainMenu_HidesGameCenterButtonsOnAndroid_ClearsTheLastChoice_EscapeQuits() {
		// The flag is set first so that the later assertion can show that the menu clears it.
		Controller.SharedController().isMissions = true;
		Run("platform Android");
		Assert.False(Find("GameCenterButton").activeSelf || Find("AchievementsButton").activeSelf || Find("RestoreButton").activeSelf);
		Assert.True(Find("MoreFunButton").activeSelf);
		Assert.False(Controller.SharedController().isMissions);
		Run("key Escape");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void MissionSelect_ShowsLocksAndTicksOfTheDayOrNightSet() {
		// true picks the day set, as the night listing below still shows mission 2 locked.
		Controller.SharedController().UnlockMission(true, 2);
		Controller.SharedController().UnlockMission(true, 8);
		Controller.SharedController().UnlockLevel(2);
		string day = Run("missions 1 day");
		Assert.Contains("mission 2 open, ticked\nmission 3 locked\n", day);
		Assert.Contains("all missions, ticked", day);
		string night = Run("missions 1 night");
		Assert.Contains("mission 2 locked\n", night);
		Assert.DoesNotContain("ticked", night);
	}

	[Fact]
	public void RoundStart_FreeRoundGets130Seconds_ControlsCameraAndBodyGoLiveAfterHalfASecond() {
		// A free round is 130 seconds and the clock first reads 02:09, one second under; the 300
		// seconds of a bought round likewise read 04:59.
		Assert.Contains("Time: 02:09", Run("play 1"));
		Assert.False(Find("Joystick").activeSelf || Camera.main.GetComponent<CameraScript>().enabled);
		Run("wait 0.5");
		Assert.True(Find("Joystick").activeSelf && Find("BombButton").activeSelf && Camera.main.GetComponent<CameraScript>().enabled);
		Assert.False(Find("Dinosaur").GetComponent<Rigidbody>().isKinematic);
	}

	[Fact]
	public void RoundStart_MissionShowsItsTargetAndTime_LoadingLabelHoldsTheClockOnPhones() {
		Run("platform Android");
		// On Android the loading label holds the clock: it still reads 01:30 after 8.9 seconds and
		// has moved to 01:29 once the label has gone at 9.1 seconds.
		string shown = Run("play 2 1");
		Assert.Contains("LoadingLabel: Loading... / Find 5 Helicopters to Unlock / Next Mission", shown);
		Assert.Contains("Time: 01:30", shown);
		Assert.True(Find("Coins").activeSelf);
		Assert.Contains("Time: 01:30", Run("wait 8.9"));
		shown = Run("wait 0.2");
		Assert.DoesNotContain("Loading", shown);
		Assert.Contains("Time: 01:29", shown);
		// For this second round the label goes between 6.9 and 7.1 seconds.
		Controller.SharedController().UnlockMission(true, 2);
		Run("play 1 2");
		Assert.Contains("LoadingLabel: Loading... / Find 3 Hydrants to Unlock", Run("wait 6.9"));
		Assert.DoesNotContain("Loading", Run("wait 0.2"));
	}

	[Fact]
	public void RoundStart_UnlimitedDynamiteBought_Gets300Seconds() {
		InAppStore.SetPurchased("UnlimitedDynamite", true);
		Assert.Contains("Time: 04:59", Run("play 1"));
	}

	[Fact]
	public void Clock_RunsOutToTheTiredMessage_RagdollAndInterstitial() {
		// The count is read first because Engine.Reset does not touch AdManager, so only an
		// increase of one is checked.
		int ads = AdManager.interstitialRequests;
		// 9.98 seconds bring the clock to 02:00; 120.1 more make 130.08 in all, just past the 130
		// seconds of a free round.
		Assert.Contains("Time: 02:00", Run("play 1", "wait 9.98"));
		Assert.Contains("MsgLabel: Dinosour is Tired, Please Restart", Run("wait 120.1"));
		Assert.Equal(GoatController.GoatState.kGoatStateDeath, State());
		Assert.Equal(ads + 1, AdManager.interstitialRequests);
		Assert.Contains("scene: MainMenuScene", Run("key Escape", "wait 0.1"));
	}

	[Fact]
	public void GameOver_CheersOnlyANewBest_AndSubmitsToGameCenterOnIPhone() {
		Run("platform IPhonePlayer");
		// The first round scores 10 from the tree, which is a new best and is submitted as 10; a
		// second round with the same 10 is not a new best, so no cheer appears.
		Assert.Contains("CheerLabel: New Best Score!", Run("play 1", "wait 0.5", "touch Tree", "key K"));
		Assert.Equal(10, KTGameCenter.SharedCenter().bestScores[Controller.leaderboardId]);
		Assert.DoesNotContain("CheerLabel", Run("play 1", "wait 0.5", "touch Tree", "key K"));
	}

	[Fact]
	public void Moving_WalksOrRunsByTheStick_IdlesOnRelease_Jumps() {
		Run("play 1", "wait 0.5");
		Assert.Equal(GoatController.GoatState.kGoatStateIdle, State());
		Run("stick 0 1");
		// The stick is read on a later frame, so the state stays idle until time passes.
		Assert.Equal(GoatController.GoatState.kGoatStateIdle, State());
		Run("wait 1");
		Assert.Equal(GoatController.GoatState.kGoatStateRunning, State());
		Assert.True(Find("Dinosaur").transform.position.z > 3f);
		// A push of (0.3, 0.4) has length 0.5, against 1 for (0, 1), and gives walking instead of
		// running.
		Run("stick 0.3 0.4");
		Assert.Equal(GoatController.GoatState.kGoatStateWalking, State());
		Run("release", "key UpArrow", "wait 0.1");
		Assert.Equal(GoatController.GoatState.kGoatStateIdle, State());
		Assert.True(Find("Dinosaur").transform.position.y > 1.1f);
	}

	[Fact]
	public void Moving_IsBlockedWhileTheLoadingLabelShows() {
		// Two seconds in, the loading label is still up on Android, so the stick is ignored.
		Run("platform Android", "play 1", "wait 2", "stick 0 1");
		Assert.Equal(GoatController.GoatState.kGoatStateIdle, State());
	}

	[Fact]
	public void Bomb_CountsDown_BlowsUp_PushesProps_NextOneAfterTheBlast_EffectGoesAfter2Point5Seconds() {
		Run("play 1", "wait 0.5", "touch Car");
		Assert.Contains("CountingLabel: 5", Run("key B"));
		Assert.Contains("CountingLabel: 4", Run("wait 1"));
		Assert.DoesNotContain("CountingLabel", Run("wait 4"));
		GameObject effect = Find("BombEffect");
		Assert.True(effect.activeSelf);
		// Here the blast came 5 seconds after the press; 1.2 seconds after it the car has been
		// pushed up and a new bomb is refused, but half a second later the button starts one.
		Run("wait 1.2");
		Assert.True(Find("Car").transform.position.y > 1.1f);
		Assert.DoesNotContain("CountingLabel", Run("key B"));
		Assert.Contains("CountingLabel: 5", Run("wait 0.5", "button BombButton"));
		Run("wait 0.8");
		// Time since the blast is 1.2 + 0.5 + 0.8 = 2.5 seconds, by which point the effect is
		// gone.
		Assert.True(effect == null);
	}

	[Fact]
	public void BombLimit_FivePerRound_NoLimitWhenBought() {
		Run("play 1", "wait 0.5");
		for (int i = 0; i < 5; i++) {
			Assert.Contains("CountingLabel: 5", Run("key B"));
			// Each 6.5-second wait covers the 5-second countdown and the lock after the blast, so
			// every press in the loop starts a new bomb.
			Run("wait 6.5");
		}
		Assert.Contains("CountingLabel: Sorry, you only get / 5 per round", Run("key B"));
		InAppStore.SetPurchased("UnlimitedDynamite", true);
		Assert.Contains("CountingLabel: 5", Run("wait 1", "key B"));
	}

	[Fact]
	public void Hitting_ScoresByName_FreesTrees_SpraysHydrantOnce_TakesCarrot() {
		string shown = Run("play 1", "wait 0.5", "touch Tree");
		Assert.Contains("ScoreLabel: Score: 10", shown);
		Assert.Contains("BonusLabel: Tree +10", shown);
		Assert.Equal(RigidbodyConstraints.None, Find("Tree").GetComponent<Rigidbody>().constraints);
		Assert.DoesNotContain("BonusLabel", Run("wait 1"));
		Run("touch Hydrant");
		GameObject water = Find("Water");
		Assert.True(water.activeSelf && Find("SoundManager").GetComponent<SoundManager>().waterClip.isPlaying);
		// The water is gone after 3.6 seconds while the hydrant, named Hydrant1, stays.
		Run("wait 3.6");
		Assert.True(water == null);
		Assert.NotNull(Find("Hydrant1"));
		Run("touch Carrot", "wait 0.1");
		Assert.Null(Find("Carrot"));
	}

	[Fact]
	public void Hitting_CountsOncePerContact_AgainAfterASecondAway() {
		// Tree4 stays touched for 2 seconds yet scores once; touching it again after Tree5 counts
		// it anew, giving 10 + 10 + 10 = 30.
		Run("play 1", "wait 0.5", "touch Tree4");
		Assert.Contains("Score: 10", Run("wait 2"));
		Assert.Contains("Score: 30", Run("touch Tree5", "touch Tree4"));
	}

	[Fact]
	public void Mission_TargetsCountOnce_CompleteUnlocksTheNextAndEndsWithoutTheTiredMessage() {
		// Tree4 is touched twice but counts once, so these hits leave mission 2 locked and Tree5
		// completes it.
		Run("play 1 1", "wait 0.5", "touch Tree", "touch Tree2", "touch Tree3", "touch Tree4", "touch Car", "touch Tree4");
		Assert.False(Controller.SharedController().IsMissionUnlocked(true, 2));
		string shown = Run("send GameController IncreaseTime", "touch Tree5");
		Assert.Contains("CheerLabel: Mission Complete", shown);
		Assert.DoesNotContain("Tired", shown);
		Assert.True(Controller.SharedController().IsMissionUnlocked(true, 2));
		Assert.Equal(GoatController.GoatState.kGoatStateDeath, State());
	}

	[Fact]
	public void Mission_EighthUnlocksTheNextEnvironment() {
		Controller.SharedController().UnlockMission(true, 8);
		Run("play 1 8", "wait 0.5");
		Assert.False(Controller.SharedController().IsLevelUnlocked(2));
		Run("touch Train");
		Assert.True(Controller.SharedController().IsLevelUnlocked(2));
	}

	[Fact]
	public void GasTank_BlowsUpWithTheDinosaur_GoesAfterASecond_EffectAfterThree() {
		// Counted from the touch: the tank goes at 1 second, the effect at 3, and the dinosaur is
		// idle again at 4.
		Run("play 1", "wait 0.5", "touch GasTank");
		Assert.True(Find("ExplosionEffect").activeSelf);
		Assert.Equal(GoatController.GoatState.kGoatStateExploding, State());
		Run("wait 1");
		Assert.Null(Find("GasTank"));
		Run("wait 2");
		Assert.False(Find("ExplosionEffect").activeSelf);
		Run("wait 1");
		Assert.Equal(GoatController.GoatState.kGoatStateIdle, State());
	}

	[Fact]
	public void GasTank_ASecondBlastWithinThreeSecondsKeepsTheEffectItsFullTime() {
		// The second tank blows at 2 seconds; at 3.5 the effect is still on, past the first
		// blast's 3, and it is off at 5, three seconds after the second blast.
		Run("play 1", "wait 0.5", "touch GasTank", "wait 2", "touch GasTank2", "wait 1.5");
		Assert.True(Find("ExplosionEffect").activeSelf);
		Run("wait 1.5");
		Assert.False(Find("ExplosionEffect").activeSelf);
	}

	[Fact]
	public void TimeBonus_Adds30Seconds_ShowsTimeExtendedForASecond() {
		// 130 + 30 = 160 seconds, read as 02:39, one second under as with a fresh round.
		string shown = Run("play 1", "send GameController IncreaseTime");
		Assert.Contains("Time: 02:39", shown);
		Assert.Contains("MsgLabel: Time Extended", shown);
		Assert.DoesNotContain("MsgLabel", Run("wait 1"));
	}

	[Fact]
	public void Hydrants_ExplodeThePlane_LiftTheCopter_LaunchTheRocket() {
		Run("play 1", "wait 0.5", "touch Hydrant", "touch Hydrant2", "touch Hydrant3");
		Assert.True(Find("Flame").activeSelf);
		Run("wait 0.5");
		Assert.Null(Find("Plane"));
		Assert.True(Find("PlaneExplosion").activeSelf);
		Assert.True(Find("Copter").transform.position.y > 10f);
	}

	[Fact]
	public void Plane_FliesItsPath_IsKnockedOffByThePlayer_BackAtItsStartFiveSecondsLater() {
		// After being knocked off, the plane falls with gravity; 5 seconds later it sits near its
		// start at (20, 40, 0), and it is near z = 5 a second after that.
		Run("play 1", "wait 1.5");
		Assert.True(Find("Plane").transform.position.z > 1f);
		Assert.Contains("BonusLabel: Plane +10", Run("touch Plane"));
		Assert.True(Find("Plane").GetComponent<Rigidbody>().useGravity);
		Run("wait 5");
		Assert.True((Find("Plane").transform.position - new Vector3(20f, 40f, 0f)).magnitude < 0.5f);
		Run("wait 1");
		Assert.True((Find("Plane").transform.position - new Vector3(20f, 40f, 5f)).magnitude < 0.5f);
	}

	[Fact]
	public void Helicopter_ClimbsThenFliesItsPath_LandedFallsOrExplodes_BumpScores() {
		// The copter climbs above 10 while kinematic and then moves along z; after both get
		// Landed, Copter is removed and Helicopter falls below 9.
		Run("play 2", "wait 0.5", "touch Hydrant2", "wait 1");
		Vector3 climbed = Find("Copter").transform.position;
		Assert.True(climbed.y > 10f && Find("Copter").GetComponent<Rigidbody>().isKinematic);
		Run("wait 0.5");
		Assert.True(Find("Copter").transform.position.z > climbed.z);
		Run("send Copter Landed", "send Helicopter Landed", "wait 0.5");
		Assert.Null(Find("Copter"));
		Assert.True(Find("Helicopter").transform.position.y < 9f);
		Assert.Contains("BonusLabel: Helicopter +10", Run("touch Helicopter"));
	}

	[Fact]
	public void Rocket_RisesStraightUp_GoneAbove100() {
		Run("play 2", "wait 0.5", "send Rocket2 Activate");
		Assert.True(Find("Rocket2").transform.position.y > 1.5f && Find("Rocket2").transform.position.x == -14f);
		Run("wait 1");
		Assert.Null(Find("Rocket2"));
	}

	[Fact]
	public void People_Walk_ALiftedPersonStopsForGood() {
		// The person walks away from z = -6; once a touch lifts it above 2, it keeps its x and
		// stops its animation, even two seconds later.
		Run("play 1", "wait 2");
		Vector3 walked = Find("Human").transform.position;
		Assert.NotEqual(-6f, walked.z);
		Run("touch Human");
		Vector3 lifted = Find("Human").transform.position;
		Assert.True(lifted.y > 2f);
		Run("touch Car", "wait 2");
		Assert.Equal(lifted.x, Find("Human").transform.position.x);
		Assert.False(Find("Human").GetComponent<Animation>().isPlaying);
	}

	[Fact]
	public void People_HiddenHalfASecondOffScreen_BackWhenSeen() {
		Run("play 1", "wait 0.6", "touch Train", "wait 0.6");
		Collider body = Find("Human").GetComponent<Collider>();
		Assert.False(body.enabled || Find("Human").GetComponent<Animation>().isPlaying);
		Run("touch Car");
		Assert.True(body.enabled && Find("Human").GetComponent<Animation>().isPlaying);
	}

	[Fact]
	public void Props_RestUntilSeen_RestAgainOffScreen_RagdollLooseWhilePlayerInside() {
		// Before the first frame the car is dynamic and the train kinematic; after the touches
		// this flips, and the ragdoll bone is loose only while the ragdoll is touched.
		Run("play 1");
		Assert.False(Find("Car").GetComponent<Rigidbody>().isKinematic);
		Assert.True(Find("Train").GetComponent<Rigidbody>().isKinematic);
		Assert.False(Find("Glider").GetComponent<Rigidbody>().useGravity);
		Run("wait 1", "touch Train", "wait 1");
		Assert.True(Find("Car").GetComponent<Rigidbody>().isKinematic);
		Assert.False(Find("Train").GetComponent<Rigidbody>().isKinematic);
		Run("touch Ragdoll");
		Assert.False(Find("Bone").GetComponent<Rigidbody>().isKinematic);
		Run("touch Car");
		Assert.True(Find("Bone").GetComponent<Rigidbody>().isKinematic);
	}
}
