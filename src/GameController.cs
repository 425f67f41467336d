/*
 * Runs one round of play: Start sets the clock, bomb allowance and loading text from the shared
 * Controller's mission settings and hides the controls, then EnableThings reveals them half a
 * second later and lets the goat's physics run. Update polls keys and counts the clock down only
 * once the loading label is hidden, and GameOver closes the round once, submitting the score and
 * showing an ad. Joystick and button callbacks route movement, jumps and bombs to the
 * GoatController singleton. Bomb placement is one at a time: PlaceBomb clears canPlaceBomb and the
 * spawned GoatBombScript calls TogglePlaceBomb when it destroys itself.
 */
using UnityEngine; 
using System.Collections; // include for coroutine
using System.Collections.Generic;
using KTSimpleButton;

public class GameController : MonoBehaviour {
	/// <summary>
	/// Set true by joystick touch start and move callbacks, false on move end and touch up.
	/// </summary>
	[HideInInspector] public bool isUsingControls = false;
	public UILabel scoreLabel;
	public UILabel timeLabel;
	public UILabel msgLabel;
	public UILabel bonusLabel;
	public UILabel cheerLabel;
	public UILabel loadingLabel;
	public UILabel countingLabel;
	public GameObject explosionEffect;
	public GameObject goatBomb;
	public GameObject coinsSprite;
	public GameObject loadingGroup;
	public GameObject joystick;
	public GameObject[] buttons;
	public GameObject envrionment;

	/// <summary>
	/// Filled by the first instance to run Awake; later instances never replace it, and
	/// SharedController returns null before any Awake.
	/// </summary>
	static private GameController sharedInstance;
	private float time;
	private int score;
	/// <summary>
	/// Counts down from 5 in limited play; -1 marks the unlimited case, where PlaceBomb relies on
	/// the purchase or pro checks instead.
	/// </summary>
	private int maxBombCount;
	/// <summary>
	/// Cleared when a bomb is placed and restored only by TogglePlaceBomb, so a single bomb exists
	/// at a time.
	/// </summary>
	private bool canPlaceBomb;
	/// <summary>
	/// Once true, UpdateTime stops the clock and GameOver does nothing.
	/// </summary>
	private bool isGameOver;

	void Awake() {
		if (sharedInstance == null) {
			sharedInstance = this;
		}
	}

	// Use this for initialization
	void Start () {
		joystick.SetActive(false);
		for (int i = 0; i < buttons.Length; i++) {
			buttons[i].SetActive(false);
		}
		isUsingControls = false;
		canPlaceBomb = true;
		time = 130f;

		// Set missions
		maxBombCount = 5;
		// Without a Controller the defaults stay: 130 s, 5 bombs and the loading label's existing
		// text.
		if (Controller.SharedController()) {
			int mission = Controller.SharedController().missionNumber;
			string obj = string.Empty;
			if (Controller.SharedController().environmentNumber == 1) {
				switch (mission) {
				case 1: obj = "Trees"; break;
				case 2: obj = "Hydrants"; break;
				case 3: obj = "Cars"; break;
				case 4: obj = "People"; break;
				case 5: obj = "Streetlights"; break;
				case 6: obj = "Carrots"; break;
				case 7: obj = "Gas Tanks"; break;
				case 8: obj = "Trains"; break;
				}
			}
			else if (Controller.SharedController().environmentNumber == 2) {
				switch (mission) {
				case 1: obj = "Helicopters"; break;
				case 2: obj = "F-14s"; break;
				case 3: obj = "AN2s"; break;
				case 4: obj = "AC130s"; break;
				case 5: obj = "Gas Tanks"; break;
				case 6: obj = "Cars"; break;
				case 7: obj = "People"; break;
				case 8: obj = "Rockets"; break;
				}
			}

			if (Controller.SharedController().IsUnlimitedDynamitePurchased() || 
			    Controller.SharedController().isProVersion) {
				time = 300f;
				maxBombCount = -1;
			}

			// Mission time is applied after the unlimited check, so in mission mode it replaces
			// the 300 s.
			if (Controller.SharedController().isMissions) {
				loadingLabel.text = "Loading...\n Find " + Controller.SharedController().GetMissionCount() + " " + obj + " to Unlock\n Next Mission";
				time = Controller.SharedController().GetMissionTime();
			}
			else {
				loadingLabel.text = "Loading...";
				coinsSprite.SetActive(false);
			}
		}

		if (explosionEffect) {
			explosionEffect.SetActive(false);
		}

		// Calculate for display
		int mins = (int)(time / 60f);
		// Truncates both parts, e.g. 130 s gives 2 and 10, shown as "Time: 02:10"; 59.7 s shows
		// "00:59".
		int secs = (int)(time % 60f);
		
		string minsStr = mins.ToString("00");
		string secsStr = secs.ToString("00");
		
		timeLabel.text = "Time: " + minsStr + ":" + secsStr;
		score = 0;
		msgLabel.gameObject.SetActive(false);
		bonusLabel.gameObject.SetActive(false);
		cheerLabel.gameObject.SetActive(false);
		// On phones the loading label stays up for 7 or 9 s, and since Update only runs the clock
		// while it is hidden, the countdown starts then; elsewhere it starts at once.
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
		    Application.platform == RuntimePlatform.Android) {
			StartCoroutine(RemoveLoadingLabel());
		}
		else {
			loadingLabel.gameObject.SetActive(false);
		}
		countingLabel.text = string.Empty;

		envrionment.SetActive(true);
		StartCoroutine(EnableThings());
	}

	IEnumerator EnableThings() {
		yield return new WaitForSeconds(0.5f);
		loadingGroup.SetActive(false);
		joystick.SetActive(true);
		for (int i = 0; i < buttons.Length; i++) {
			buttons[i].SetActive(true);
		}
		// The goat's rigidbody stops being kinematic here, so physics moves it only after the
		// controls appear.
		Camera.main.GetComponent<CameraScript>().enabled = true;
		GoatController.SharedController().GetComponent<Rigidbody>().isKinematic = false;
	}

	// Update is called once per frame
	void Update () {
		// The keyboard jump is blocked during both explosion states, unlike the button path it
		// does not also check the death state.
		if (Input.GetKeyDown(KeyCode.UpArrow) &&
			GoatController.SharedController().State != GoatController.GoatState.kGoatStateExploding &&
			GoatController.SharedController().State != GoatController.GoatState.kGoatStateExplodingDown) {
			GoatController.SharedController().Jump();
		}

		if (Input.GetKeyDown(KeyCode.B)) {
			PlaceBomb();
		}

		// K ends the round immediately, through the same single-run GameOver.
		if (Input.GetKeyDown(KeyCode.K)) {
			GameOver();
		}

		if (!loadingLabel.gameObject.activeSelf) {
			UpdateTime();
		}

		if (Input.GetKeyDown(KeyCode.Escape)) {
			Resources.UnloadUnusedAssets();
			Application.LoadLevel("MainMenuScene");
		}
	}

	static public GameController SharedController() {
		return sharedInstance;
	}

	public void UpdateScore(int val, string name) {
		// Points arriving after the clock has run out, or zero and negative values, are ignored.
		if (time > 0f && val > 0) {
			bonusLabel.text = name + " +" + val;
			score += val;
			scoreLabel.text = "Score: " + score;
			bonusLabel.gameObject.SetActive(true);
			StartCoroutine(HideBonus());
		}
	}

	public void IncreaseTime() {
		time += 30f;
		msgLabel.text = "Time Extended";
		msgLabel.gameObject.SetActive(false);
		msgLabel.gameObject.SetActive(true);
		StartCoroutine(HideMsgLabel());

		SoundManager.SharedController().PlayTimeIncrementSound();
	}

	IEnumerator HideMsgLabel() {
		yield return new WaitForSeconds(1.0f);
		msgLabel.gameObject.SetActive(false);
	}

	IEnumerator RemoveLoadingLabel() {
		float waitTime = 7f;
		// Waits 7 s, or 9 s in GamePlayScene2.
		if (Application.loadedLevelName.Equals("GamePlayScene2")) {
			waitTime = 9f;
		}
		yield return new WaitForSeconds(waitTime);
		if (loadingLabel.gameObject.activeSelf) {
			loadingLabel.gameObject.SetActive(false);
		}
	}

	IEnumerator HideBonus() {
		yield return new WaitForSeconds(1.0f);
		bonusLabel.gameObject.SetActive(false);
	}

	void On_JoystickTouchStart(MovingJoystick move) {
		isUsingControls = true;
	}

	void UpdateTime() {
		if (!isGameOver) {
			time -= Time.deltaTime;
			if (time >= 0f) {
				// Calculate for display
				int mins = (int)(time / 60f);
				int secs = (int)(time % 60f);
				
				string minsStr = mins.ToString("00");
				string secsStr = secs.ToString("00");
				
				timeLabel.text = "Time: " + minsStr + ":" + secsStr;
			}
			else {
				GameOver();
			}
		}
	}

	/// <summary>
	/// With showMsgLabel false the message label is still shown, but empty; EndMissions uses this
	/// after setting its own cheer text.
	/// </summary>
	void GameOver(bool showMsgLabel = true) {
		// GameOver runs once per round, even while "Time Extended" is showing.
		if (!isGameOver) {
			if (showMsgLabel) {
				msgLabel.text = "Dinosour is Tired, Please Restart";
			}
			else {
				msgLabel.text = string.Empty;
			}
			msgLabel.gameObject.SetActive(true);
			GoatController.SharedController().CreateRagdoll();
			// The score calculation dereferences the Controller, so it is skipped when none
			// exists.
			if (Controller.SharedController()) {
				CalculateAndSubmitScore();
			}
			AdManager.ShowInterstitial();
			isGameOver = true;
		}
	}

	public void CalculateAndSubmitScore() {
		// SetScore reports whether this score beat the stored best; only then is the cheer label
		// and sound played.
		bool isNewBestScore = Controller.SharedController().SetScore(score);
		if (isNewBestScore) {
			cheerLabel.gameObject.SetActive(true);
			SoundManager.SharedController().PlayCheerSound();
		}
		// Only positive scores are submitted, and only on iPhone through KTGameCenter.
		if (score > 0) {
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				KTGameCenter.SharedCenter().SubmitScore(score, Controller.leaderboardId);
			}
		}
	}

	void On_JoystickMoveStart(MovingJoystick move)
	{
		ApplyWalkOrRunAnimation(move);
		isUsingControls = true;
	}
	
	void On_JoystickMove(MovingJoystick move)
	{
		ApplyWalkOrRunAnimation(move);
		isUsingControls = true;
	}
	
	void On_JoystickMoveEnd(MovingJoystick move)
	{
		// Only returns the goat to idle when it is not exploding or dead, so releasing the stick
		// does not override those states.
		if (GoatController.SharedController().State != GoatController.GoatState.kGoatStateExploding &&
			GoatController.SharedController().State != GoatController.GoatState.kGoatStateExplodingDown &&
			GoatController.SharedController().State != GoatController.GoatState.kGoatStateDeath) {
			GoatController.SharedController().BecomeIdle();
		}
		isUsingControls = false;
	}
	
	void On_JoystickTap(MovingJoystick move)
	{
	}
	
	void On_JoystickDoubleTap(MovingJoystick move)
	{
	}
	
	void On_JoystickTouchUp(MovingJoystick move)
	{
		isUsingControls = false;
	}

	void On_ButtonDown(string buttonName) {
		if (buttonName.Equals("JumpButton") &&
		    GoatController.SharedController().State != GoatController.GoatState.kGoatStateExploding &&
		    GoatController.SharedController().State != GoatController.GoatState.kGoatStateExplodingDown &&
			GoatController.SharedController().State != GoatController.GoatState.kGoatStateDeath) {
			GoatController.SharedController().Jump();
		} else if (buttonName.Equals("BombButton")) {
			PlaceBomb();
		}
	}

	void ApplyWalkOrRunAnimation(MovingJoystick stick)
	{
		// Movement input is dropped while dying or while the camera's starting rotation runs.
		if (GoatController.SharedController().State == GoatController.GoatState.kGoatStateDying)
			return;
		
		if (Camera.main.GetComponent<CameraScript>().startingRotation)
			return;
		
		// While the loading label shows, movement is ignored unless the goat is exploding or dead,
		// in which case it falls through to run or walk.
		if (loadingLabel.gameObject.activeSelf &&
			GoatController.SharedController().State != GoatController.GoatState.kGoatStateExploding &&
			GoatController.SharedController().State != GoatController.GoatState.kGoatStateExplodingDown &&
			GoatController.SharedController().State != GoatController.GoatState.kGoatStateDeath) {
			return;
		}
		
		// Pushing forward half way or more runs, e.g. y of 0.6 runs and 0.3 walks, both scaled by
		// joystickValue.
		if (stick.joystickAxis.y >= 0.5f)
		{
			GoatController.SharedController().Run(stick.joystickValue);
		}
		else
		{
			GoatController.SharedController().Walk(stick.joystickValue);
		}
	}

	public void PlayExplosion(GameObject obj) {
		// Stopping by name only cancels coroutines started by name: RemoveExplosion is, so a new
		// blast restarts the effect's timer; RemoveExplosive is not, so every exploded object goes.
		StopCoroutine("RemoveExplosion");
		StopCoroutine("RemoveExplosive");
		GoatController.SharedController().Explode();
		// Turning the effect off before moving it makes it re-enable at the new spot even if a
		// previous blast is still showing.
		explosionEffect.SetActive(false);
		explosionEffect.transform.position = obj.transform.position;
		explosionEffect.SetActive(true);
		StartCoroutine("RemoveExplosion", 3f);
		StartCoroutine(RemoveExplosive(obj, 1f));
	}

	IEnumerator RemoveExplosion(float delay) {
		yield return new WaitForSeconds(delay);
		explosionEffect.SetActive(false);
	}

	IEnumerator RemoveExplosive(GameObject obj, float delay) {
		yield return new WaitForSeconds(delay);
		Destroy(obj);
	}

	void PlaceBomb() {
		if (canPlaceBomb) {
			// With the limit of 5 this allows five bombs (counts 5 down to 1); in unlimited play
			// the count keeps dropping below zero but the other checks still pass.
			if (maxBombCount > 0 || Controller.SharedController().IsUnlimitedDynamitePurchased() || Controller.SharedController().isProVersion) {
				maxBombCount--;
				canPlaceBomb = false;
				// Spawns at the goat's position with the prefab's rotation; StartCount ticks every
				// second from 1 s, reaching zero at 5 s, and the bomb destroys itself 1.5 s later,
				// so the next bomb is allowed about 6.5 s after this one.
				GameObject newBomb = Instantiate(goatBomb, GoatController.SharedController().transform.position, goatBomb.transform.rotation) as GameObject;
				newBomb.GetComponent<GoatBombScript>().Set();
				newBomb.GetComponent<GoatBombScript>().InvokeRepeating("StartCount", 1f, 1f);
			}
			else if (canPlaceBomb) {
				countingLabel.text = "Sorry, you only get\n 5 per round";
				StartCoroutine(RemoveMsg());
			}
		}
	}

	IEnumerator RemoveMsg() {
		yield return new WaitForSeconds(1f);
		countingLabel.text = string.Empty;
	}

	public void TogglePlaceBomb() {
		canPlaceBomb = true;
	}

	public void EndMissions(bool playSound) {
		cheerLabel.text = "Mission Complete";
		cheerLabel.gameObject.SetActive(true);
		SoundManager.SharedController().PlayMissionCompelteSound();
		int mission = Controller.SharedController().missionNumber;
		// Finishing mission 8 unlocks the next environment's level (1 unlocks 2, 2 unlocks 3); any
		// other mission unlocks the following mission under the current isDayMission flag.
		if (mission == 8) {
			if (Controller.SharedController().environmentNumber == 1) {
				Controller.SharedController().UnlockLevel(2);
			}
			else if (Controller.SharedController().environmentNumber == 2) {
				Controller.SharedController().UnlockLevel(3);
			}
		}
		else {
			Controller.SharedController().UnlockMission(Controller.SharedController().isDayMission, mission + 1);
		}
		// Ends the round with an empty message so the mission text stays the visible one; if the
		// round had already ended, nothing further happens.
		GameOver(false);
	}
}
