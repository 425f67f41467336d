// Does the host's part, Unity's and the scenes'. Opens MainMenuScene, then reads one
// command a line, running the game between them, and prints what shows after each.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program {
	public const float frameTime = 0.02f;

	// EasyTouch reports a held stick every frame.
	static MovingJoystick stick;

	public static void Main() {
		Start();
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			try {
				Console.WriteLine(Run(line) + "\n");
			}
			catch (Exception e) {
				Console.WriteLine("cannot do that: " + e.Message);
			}
		}
	}

	public static void Start() {
		stick = null;
		Scenes.Register();
		Application.LoadLevel("MainMenuScene");
	}

	// Carries out one command, runs the game (a frame, or the seconds of wait), tells what shows.
	public static string Run(string line) {
		string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		Controller controller = Controller.SharedController();
		GameController game = GameController.SharedController();
		float seconds = frameTime;
		switch (word[0]) {
		case "platform":
			Engine.platform = Enum.Parse<RuntimePlatform>(word[1]);
			break;
		case "missions":
			controller.environmentNumber = int.Parse(word[1]);
			controller.isDayMission = word[2] == "day";
			Application.LoadLevel("MissionSelectScene");
			break;
		case "play":
			// As the menu's buttons: a locked mission's button is covered by its lock.
			controller.environmentNumber = int.Parse(word[1]);
			controller.isMissions = word.Length > 2;
			controller.missionNumber = controller.isMissions ? int.Parse(word[2]) : 0;
			controller.isDayMission = word.Length < 4;
			if (controller.isMissions && !controller.IsMissionUnlocked(controller.isDayMission, controller.missionNumber)) {
				return "mission " + word[2] + " is locked";
			}
			stick = null;
			Application.LoadLevel(controller.environmentNumber == 1 ? "GamePlayScene" : "GamePlayScene2");
			break;
		case "key":
			Engine.Press(Enum.Parse<KeyCode>(word[1]));
			break;
		case "stick":
			Vector2 axis = new Vector2(float.Parse(word[1], CultureInfo.InvariantCulture), float.Parse(word[2], CultureInfo.InvariantCulture));
			stick = new MovingJoystick { joystickAxis = axis, joystickValue = axis };
			break;
		case "release":
			stick = null;
			game.gameObject.SendMessage("On_JoystickMoveEnd", new MovingJoystick());
			break;
		case "button":
			game.gameObject.SendMessage("On_ButtonDown", word[1]);
			break;
		case "touch":
			GoatController.SharedController().transform.position = Engine.Find(word[1]).transform.position;
			break;
		case "send":
			Engine.Find(word[1]).SendMessage(word[2]);
			break;
		case "wait":
			seconds = float.Parse(word[1], CultureInfo.InvariantCulture);
			break;
		default:
			return "commands: platform, missions, play, key, stick, release, button, touch, send, wait";
		}
		for (int frame = (int)Math.Round(seconds / frameTime); frame > 0 && !Engine.quit; frame--) {
			if (stick != null) {
				GameController.SharedController().gameObject.SendMessage("On_JoystickMove", stick);
			}
			Engine.Step(frameTime);
		}
		return Describe();
	}

	// The labels that show, each mission's lock and tick, and the dinosaur's state.
	public static string Describe() {
		string text = "scene: " + Application.loadedLevelName + string.Join(string.Empty, Engine.Live<UILabel>().Where(l => l.text != string.Empty).Select(l => "\n" + l.name + ": " + l.text.Replace("\n", " /")));
		foreach (LoadingRef select in Engine.Live<LoadingRef>()) {
			for (int i = 0; i < select.tickButtons.Length; i++) {
				text += "\n" + (i < select.lockButtons.Length ? "mission " + (i + 2) + (select.lockButtons[i].activeSelf ? " locked" : " open") : "all missions") + (select.tickButtons[i].activeSelf ? ", ticked" : string.Empty);
			}
		}
		return text + (GoatController.SharedController() ? "\ndinosaur: " + GoatController.SharedController().State : string.Empty);
	}
}
