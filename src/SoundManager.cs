/*
 * Holds six AudioSources that are set from outside and plays each one through its own method. The
 * first instance to wake becomes the one that SharedController returns. Each field must be set
 * before its Play method runs.
 */
using UnityEngine;

/// <summary>
/// The game's sounds, one AudioSource each. Other scripts play them through SharedController().
/// </summary>
public class SoundManager : MonoBehaviour {
	public AudioSource explosionSound;
	public AudioSource waterClip;
	public AudioSource cheerSound;
	public AudioSource countDownSound;
	public AudioSource missionCompleteSound;
	public AudioSource timeIncrementSound;

	static private SoundManager sharedInstance;

	void Awake() {
		if (sharedInstance == null) {
			sharedInstance = this;
		}
	}

	static public SoundManager SharedController() {
		return sharedInstance;
	}

	public void PlayExplosionSound() {
		explosionSound.Play();
	}

	public void PlayWaterClip() {
		waterClip.Play();
	}

	public void PlayCheerSound() {
		cheerSound.Play();
	}

	public void PlayCountDownSound() {
		countDownSound.Play();
	}

	public void PlayMissionCompelteSound() {
		missionCompleteSound.Play();
	}

	public void PlayTimeIncrementSound() {
		timeIncrementSound.Play();
	}
}
