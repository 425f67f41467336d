// The host's scenes: each builds the objects that its scripts need, with blank art (renderers with
// nothing to draw, audio sources with no clip). Registered for Application.LoadLevel.
using UnityEngine;

public static class Scenes {
	/// <summary>
	/// Keys must match the names Program passes to Application.LoadLevel; both gameplay scenes
	/// share GamePlay and differ only by the environment number.
	/// </summary>
	public static void Register() {
		Engine.scenes["MainMenuScene"] = MainMenu;
		Engine.scenes["MissionSelectScene"] = MissionSelect;
		Engine.scenes["GamePlayScene"] = () => GamePlay(1);
		Engine.scenes["GamePlayScene2"] = () => GamePlay(2);
	}

	static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f) {
		GameObject obj = new GameObject(name);
		// The parent is set before the position, and the parent setter keeps the world position,
		// so x, y and z are world coordinates: Make(name, parent) with no coordinates sits at the
		// origin, not at its parent.
		obj.transform.parent = parent;
		obj.transform.position = new Vector3(x, y, z);
		return obj;
	}

	static GameObject Hidden(string name, Transform parent) {
		// Passes the parent's position because Make takes world coordinates; it starts inactive,
		// so GetComponentsInChildren skips it.
		GameObject obj = Make(name, parent, parent.position.x, parent.position.y, parent.position.z);
		obj.SetActive(false);
		return obj;
	}

	static void Box(GameObject obj, float width, float height, float depth, bool isTrigger = false) {
		BoxCollider box = obj.AddComponent<BoxCollider>();
		box.size = new Vector3(width, height, depth);
		box.isTrigger = isTrigger;
	}

	// A Rigidbody, and a renderer with nothing to draw.
	static void Body(GameObject obj, bool isKinematic, bool useGravity = true, float mass = 1f) {
		Rigidbody body = obj.AddComponent<Rigidbody>();
		body.isKinematic = isKinematic;
		body.useGravity = useGravity;
		body.mass = mass;
		// Every body also gets a renderer, so isVisible has an answer: true while the object is
		// active and within the main camera's far clip plane.
		obj.AddComponent<Renderer>();
	}

	static UILabel Label(string name, string text, Transform parent) {
		UILabel label = Make(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	static void MainMenu() {
		// The menu is rebuilt on every load, so a Controller is made each time; Controller.Awake
		// keeps the first and destroys the rest.
		Make("Controller").AddComponent<Controller>();
		MainMenuScript menu = Make("MainMenu").AddComponent<MainMenuScript>();
		menu.lockButton = Make("LockButton", menu.transform);
		menu.gameCenterButton = Make("GameCenterButton", menu.transform);
		menu.achivementsButton = Make("AchievementsButton", menu.transform);
		menu.restoreButton = Make("RestoreButton", menu.transform);
		menu.moreFunButton = Make("MoreFunButton", menu.transform);
		menu.dynamiteButton = Make("DynamiteButton", menu.transform).AddComponent<UIImageButton>();
		menu.timeButton = Make("TimeButton", menu.transform).AddComponent<UIImageButton>();
	}

	// Lock buttons of missions 2 to 8, and their ticks with a last one for the whole set.
	static void MissionSelect() {
		LoadingRef select = Make("LoadingRef").AddComponent<LoadingRef>();
		select.loadingRef = Make("Loading", select.transform);
		select.normalRef = Make("Normal", select.transform);
		// Program.Describe tells the eighth tick apart only by its index running past the seven
		// locks.
		select.lockButtons = new GameObject[7];
		select.tickButtons = new GameObject[8];
		for (int i = 0; i < 8; i++) {
			if (i < 7) {
				select.lockButtons[i] = Make("Lock" + (i + 2), select.transform);
			}
			select.tickButtons[i] = Make(i < 7 ? "Tick" + (i + 2) : "TickAll", select.transform);
		}
	}

	// A prop at rest on the ground.
	static GameObject Prop(string name, float x, float z, bool isTrigger = false, float y = 1f) {
		// A 2-high box centred at y 1 puts its base at 0, the top of GamePlay's ground; the mass
		// is 100 under gravity.
		GameObject prop = Make(name, null, x, y, z);
		Box(prop, 1f, 2f, 1f, isTrigger);
		Body(prop, false, true, 100f);
		return prop;
	}

	// A plane on a path there and back.
	static PlaneScript Plane(string name, float x, float y, float z) {
		GameObject plane = Make(name, null, x, y, z);
		Box(plane, 2f, 1f, 3f, true);
		Body(plane, false, false, 10f);
		plane.AddComponent<AudioSource>();
		hoMove mover = plane.AddComponent<hoMove>();
		// Out 30 units along z and back; at hoMove's default speed of 5, each leg takes 6 seconds,
		// and nothing moves before StartMove.
		mover.waypoints = new[] { new Vector3(x, y, z + 30f), new Vector3(x, y, z) };
		return plane.AddComponent<PlaneScript>();
	}

	static HelicopterScript Copter(string name, float x, float y, float z) {
		GameObject copter = Make(name, null, x, y, z);
		Box(copter, 2f, 2f, 2f);
		Body(copter, true);
		copter.AddComponent<AudioSource>();
		// One waypoint, 30 ahead and up at height 15; the body is kinematic, so gravity does not
		// pull the copter down.
		copter.AddComponent<hoMove>().waypoints = new[] { new Vector3(x, 15f, z + 30f) };
		HelicopterScript script = copter.AddComponent<HelicopterScript>();
		script.particles = new[] { Hidden("Smoke", copter.transform) };
		script.propellers = new[] { Make("Propeller", copter.transform).AddComponent<Animator>() };
		return script;
	}

	static RocketScript Rocket(string name, float x, float z) {
		// Centred at 1.5 so that its 3-high box stands on the ground; the flame starts hidden.
		GameObject rocket = Make(name, null, x, 1.5f, z);
		Box(rocket, 1f, 3f, 1f);
		Body(rocket, true);
		rocket.AddComponent<AudioSource>();
		RocketScript script = rocket.AddComponent<RocketScript>();
		script.particle = Hidden("Flame", rocket.transform);
		return script;
	}

	static HydrantScript Hydrant(string name, float x, float z) {
		GameObject hydrant = Prop(name, x, z);
		Hidden("Water", hydrant.transform);
		hydrant.AddComponent<ObjectScript>();
		// Returned so that GamePlay can link each hydrant to a plane, a copter or a rocket; the
		// hidden Water child sits at the hydrant.
		return hydrant.AddComponent<HydrantScript>();
	}

	static void GamePlay(int environment) {
		// Centred at -0.5 with height 1, so the ground's top is at y 0.
		GameObject ground = Make("Ground", null, 0f, -0.5f, 0f);
		ground.tag = "TerrainTag";
		Box(ground, 1000f, 1f, 1000f);
		GameObject dinosaur = Make("Dinosaur", null, 0f, 1f, 0f);
		dinosaur.tag = "Player";
		// Yaw 45 against the camera's 0, so CameraScript's starting turn at 90 degrees a second
		// takes 0.5 s, which is 25 frames of 0.02 s.
		dinosaur.transform.eulerAngles = new Vector3(0f, 45f, 0f);
		Box(dinosaur, 1f, 2f, 2f);
		Body(dinosaur, true);
		dinosaur.AddComponent<GoatController>();
		GameObject camera = Make("Main Camera", null, 0f, 5f, -10f);
		camera.tag = "MainCamera";
		// Far clip 60 from (0, 5, -10): the Train at (0, 1, 150) is about 160 away, so it is not
		// visible at the start.
		camera.AddComponent<Camera>().farClipPlane = 60f;
		camera.AddComponent<CameraScript>().enabled = false;

		// Six AudioSources on one object, one for each SoundManager field; each field needs its
		// source before its sound is played.
		SoundManager sounds = Make("SoundManager").AddComponent<SoundManager>();
		sounds.explosionSound = sounds.gameObject.AddComponent<AudioSource>();
		sounds.waterClip = sounds.gameObject.AddComponent<AudioSource>();
		sounds.cheerSound = sounds.gameObject.AddComponent<AudioSource>();
		sounds.countDownSound = sounds.gameObject.AddComponent<AudioSource>();
		sounds.missionCompleteSound = sounds.gameObject.AddComponent<AudioSource>();
		sounds.timeIncrementSound = sounds.gameObject.AddComponent<AudioSource>();

		GameController game = Make("GameController").AddComponent<GameController>();
		Transform ui = game.transform;
		game.scoreLabel = Label("ScoreLabel", "Score: 0", ui);
		game.timeLabel = Label("TimeLabel", string.Empty, ui);
		game.msgLabel = Label("MsgLabel", string.Empty, ui);
		game.bonusLabel = Label("BonusLabel", string.Empty, ui);
		game.cheerLabel = Label("CheerLabel", "New Best Score!", ui);
		game.loadingLabel = Label("LoadingLabel", "Loading...", ui);
		game.countingLabel = Label("CountingLabel", string.Empty, ui);
		game.explosionEffect = Make("ExplosionEffect");
		game.goatBomb = Make("GoatBomb");
		Box(game.goatBomb, 0.5f, 0.5f, 0.5f, true);
		// The effect is a child of the bomb, so a clone made by Instantiate gets its own copy with
		// it.
		game.goatBomb.AddComponent<GoatBombScript>().effect = Make("BombEffect", game.goatBomb.transform);
		Engine.Prefab(game.goatBomb);
		game.coinsSprite = Make("Coins", ui);
		game.loadingGroup = Make("LoadingGroup", ui);
		game.joystick = Make("Joystick", ui);
		game.buttons = new[] { Make("JumpButton", ui), Make("BombButton", ui) };
		game.envrionment = Make("Environment");
		game.envrionment.SetActive(false);

		string[] props = { "Tree", "Tree2", "Tree3", "Tree4", "Tree5", "Car", "GasTank", "Carrot", "Streetlight", "GasTank2" };
		for (int i = 0; i < props.Length; i++) {
			// i % 5 spreads x over -12, -6, 0, 6 and 12, and i / 5 picks row z 6 or 12: Tree5
			// lands at (12, 6) and GasTank2 at (12, 12). The five names holding Tree are mission
			// 1's five targets.
			Prop(props[i], 6f * (i % 5) - 12f, 6f + 6f * (i / 5)).AddComponent<ObjectScript>();
		}
		Prop("Train", 0f, 150f).AddComponent<ObjectScript>();
		GameObject glider = Prop("Glider", 12f, -6f, true, 5f);
		// The glider's hoMove has no waypoints, so StartMove would leave it in place; its box is a
		// trigger, centred 5 up.
		glider.AddComponent<hoMove>();
		glider.AddComponent<ObjectScript>();

		GameObject human = Make("Human", null, 6f, 0.9f, -6f);
		// A solid 0.6 box and a wider trigger box of 1, both 1.8 high and centred at 0.9 so that
		// they stand on the ground.
		Box(human, 0.6f, 1.8f, 0.6f);
		Box(human, 1f, 1.8f, 1f, true);
		Body(human, false);
		Animation walk = human.AddComponent<Animation>();
		walk.clip = new AnimationClip { name = "Walk" };
		walk.isPlaying = true;
		human.AddComponent<HumanScript>().canMove = true;

		GameObject ragdoll = Make("Ragdoll", null, -8f, 1f, -6f);
		// The ragdoll's own box is a trigger with no Rigidbody; its child Bone, at the same
		// position, holds the solid box and the kinematic body.
		Box(ragdoll, 2f, 2f, 2f, true);
		ragdoll.AddComponent<Renderer>();
		GameObject bone = Make("Bone", ragdoll.transform, -8f, 1f, -6f);
		Box(bone, 0.5f, 0.5f, 0.5f);
		Body(bone, true);
		ragdoll.AddComponent<ObjectScript>();

		PlaneScript plane = Plane("Plane", 20f, 40f, 0f);
		plane.explosion = Hidden("PlaneExplosion", plane.transform);
		HelicopterScript copter = Copter("Copter", -14f, 1f, -14f);
		copter.explosion = Hidden("CopterExplosion", copter.transform);
		// Each hydrant gets one link; the three names holding Hydrant are mission 2's count of 3.
		Hydrant("Hydrant", 0f, -12f).plane = plane;
		Hydrant("Hydrant2", -6f, -12f).copter = copter;
		Hydrant("Hydrant3", 6f, -12f).rocket = Rocket("Rocket", 14f, -14f);
		// Environment 2 adds the vehicles named in its row of mission targets, which
		// GoatController.Hit matches by name.
		if (environment == 2) {
			Copter("Helicopter", -20f, 10f, 20f);
			Plane("F14", 30f, 10f, 0f);
			Plane("AN2", 30f, 12f, 10f);
			Plane("AC130", 30f, 14f, 20f);
			Rocket("Rocket2", -14f, 14f);
		}
	}
}
