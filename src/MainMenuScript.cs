/*
 * Sets up the main menu: resets the shared Controller when it exists, hides the leaderboard,
 * achievements and restore buttons on Android, and also the more-fun button there in the pro
 * version. The Escape key, also the Android back button, quits the app.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuScript : MonoBehaviour {

	public GameObject lockButton;
	public GameObject gameCenterButton;
	public GameObject achivementsButton;
	public GameObject restoreButton;
	public UIImageButton dynamiteButton;
	public UIImageButton timeButton;
	public GameObject moreFunButton;

	// Use this for initialization
	void Start () {
		if(Controller.SharedController())
		{
			Controller.SharedController().Reset();
		}
	
		if(Application.platform == RuntimePlatform.Android)
		{
			gameCenterButton.SetActive(false);
			achivementsButton.SetActive(false);
			restoreButton.SetActive(false);
			
			if(Controller.SharedController ().isProVersion)
			{
				moreFunButton.gameObject.SetActive(false);
			}
		}

	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
}
