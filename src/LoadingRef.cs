/*
 * Sets the mission select buttons for the current day or night mode from unlock state. Button i
 * stands for mission i+2, showing a lock when it is locked and a tick when it is unlocked. The
 * last tick is also lit for the day missions when day mission 8 and the next environment's level
 * are unlocked.
 */
using UnityEngine;

public class LoadingRef : MonoBehaviour {

	public GameObject loadingRef;
	public GameObject normalRef; 

	public GameObject[] lockButtons;
	public GameObject[] tickButtons;

	// Use this for initialization
	void Start () {
		if(lockButtons == null)
		{
			return;
		}

		for(int i = 0; i < lockButtons.Length; ++i)
		{
			if(Controller.SharedController().IsMissionUnlocked(Controller.SharedController().isDayMission, i+2))
			{
				lockButtons[i].SetActive(false);
			}
			else
			{
				lockButtons[i].SetActive(true);
			}
		}

		for(int i = 0; i < tickButtons.Length; ++i)
		{
			if(Controller.SharedController().IsMissionUnlocked(Controller.SharedController().isDayMission, i+2))
			{
				tickButtons[i].SetActive(true);
			}
			else
			{
				tickButtons[i].SetActive(false);
			}
		}

		int nextLevel = 0;
		// Environment 1 leads to level 2 and environment 2 to level 3; any other environment
		// leaves 0.
		if(Controller.SharedController().environmentNumber == 1)
		{
			nextLevel = 2;
		}
		else if(Controller.SharedController().environmentNumber == 2)
		{
			nextLevel = 3;
		}
		if(Controller.SharedController().IsMissionUnlocked(true, 8) && Controller.SharedController().IsLevelUnlocked(nextLevel) && Controller.SharedController().isDayMission)
		{
			// Assumes tickButtons holds at least one entry.
			tickButtons[tickButtons.Length-1].SetActive(true);
		}
	}
}
