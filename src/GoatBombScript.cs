using UnityEngine;
using System.Collections;

/// <summary>
/// Countdown bomb: shows a 5 to 0 count on the shared label, then explodes and frees the slot for
/// the next bomb.
/// </summary>
public class GoatBombScript : MonoBehaviour {
	[HideInInspector] public UILabel counterLabel;
	public GameObject effect;

	private int counter;

	public void Set() {
		counter = 5;
		counterLabel = GameController.SharedController().countingLabel;
		counterLabel.text = "" + counter;
		effect.SetActive(false);
	}

	void StartCount() {
		counter -= 1;
		counterLabel.text = "" + counter;
		SoundManager.SharedController().PlayCountDownSound();
		if (counter == 0) {
			counterLabel.text = string.Empty;
			CancelInvoke("StartCount");

			// The effect is reparented off the bomb so destroying the bomb at 1.5 s does not take
			// the effect with it; the effect itself goes at 2.5 s, timed on the GameController since
			// a coroutine ends with the bomb.
			effect.transform.parent = transform.parent;
			effect.SetActive(true);
			StartCoroutine(RemoveObject(1.5f));
			GameController.SharedController().StartCoroutine(EndExplosion (2.5f));
			// Damage lands one second after the count hits zero, before the bomb object is removed
			// at 1.5 s.
			StartCoroutine(StartExplosion ());
		}
	}

	IEnumerator StartExplosion() {
		yield return new WaitForSeconds (1f);
		SoundManager.SharedController ().PlayExplosionSound ();
		ExplosionDamage (GetComponent<Collider> ().bounds.center, 20);
	}
	
	void ExplosionDamage(Vector3 center, float radius) {
		Collider[] hitColliders = Physics.OverlapSphere(center, radius);
		for (int i = 0; i < hitColliders.Length; i++) {
			// Only objects with ObjectScript or HumanScript are pushed, excluding the bomb itself
			// and terrain; a receiver without AddExplosionForce is ignored.
			if (hitColliders[i].gameObject != this.gameObject && hitColliders[i].tag != "TerrainTag") {
				if (hitColliders[i].gameObject.GetComponent<ObjectScript>() || 
				    hitColliders[i].gameObject.GetComponent<HumanScript>()) {
					hitColliders[i].SendMessage("AddExplosionForce", transform.position, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	IEnumerator RemoveObject(float delay) {
		yield return new WaitForSeconds (delay);
		// Re-enabling placement here means a new bomb cannot be dropped until 1.5 s after the
		// explosion starts.
		GameController.SharedController().TogglePlaceBomb();
		Destroy (gameObject);
	}

	IEnumerator EndExplosion(float delay) {
		yield return new WaitForSeconds (delay);
		Destroy(effect);
	}
}
