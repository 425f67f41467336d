/*
 * Forwards this renderer's visibility changes to the ObjectScript that added it, which turns
 * physics off once the object goes off-screen and settles.
 */
using UnityEngine;

public class ObjectRenderer : MonoBehaviour {

	private ObjectScript parentScript;

	// Use this for initialization
	void Start () {
	
	}
	
	void OnBecameInvisible()
	{
		if(parentScript)
		{
			parentScript.ToggleKinematic(false);
		}
	}

	void OnBecameVisible()
	{
		if(parentScript)
		{
			parentScript.ToggleKinematic(true);
		}
	}

	public void Init(ObjectScript parentS)
	{
		parentScript = parentS;
	}

}
