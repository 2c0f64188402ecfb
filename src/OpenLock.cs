using UnityEngine;
using System.Collections;


/// <summary>
/// One half of a lock that fades and slides sideways. isLocked clears only after the fade
/// completes.
/// </summary>
public class OpenLock : MonoBehaviour {
	/* ----------------------------------
	 * Lock states
	 */
	public enum LockSide {
		LOCK_LEFT, LOCK_RIGHT
	}
	
	public int lockId;
	public LockSide lockSide;
	public bool isLocked = true;
	public float timeStep = 0.05f;
	public float initSpeed = 2.0f;

	// Use this for initialization
	void Start () {
	}
	
	
	/* ----------------------------------
	 * Called from public function to activate "opening" of lock
	 */
	public void BeginOpenLock() {
		// Started by name, so StopCoroutine("ProcessOpenLock") can stop it. Calling this twice
		// runs two copies.
		StartCoroutine("ProcessOpenLock");
	} //	BeginOpenLock()
	
	
	/* ----------------------------------
	 * Animate open the lock until complete.
	 * Fade out and slide off sprite
	 */
	IEnumerator ProcessOpenLock() {
		// With timeStep 0.05, alpha drops 0.05 per step: 20 steps, about one second. Each step
		// moves 0.8 times the last: 0.1, 0.08, 0.064..., about 0.5 units in all.
		float velocity = initSpeed;
		float alphaValue = 1.0f;
		
		while (alphaValue > 0.0f) {
			//	Fade the lock as it opens.
			Color lockAlpha = gameObject.GetComponent<Renderer>().material.color;
			lockAlpha.a = alphaValue;
			// Renderer.material gives this object its own material copy, so other locks do not
			// fade.
			gameObject.GetComponent<Renderer>().material.color = lockAlpha;
			
			//	Translate left or right (depending on which door piece)
			if (lockSide == LockSide.LOCK_LEFT) {
				gameObject.transform.Translate(new Vector3(-(velocity * timeStep), 0.0f, 0.0f));
			}
			else {
				gameObject.transform.Translate(new Vector3((velocity * timeStep), 0.0f, 0.0f));
			}
			
			//	Degrade the translation velocity so we don't move like crazy ...
			velocity *= 0.8f;
			
			//	Wait for changes to take effect
			yield return new WaitForSeconds(timeStep);

			//	Tick around to next state
			alphaValue -= timeStep;
		} //	Wait until gone!

		// The last alpha drawn is about timeStep, not zero, so hiding the renderer removes the
		// faint remainder.
		gameObject.GetComponent<Renderer>().enabled = false;
		
		isLocked = false;
	} //	ProcessOpenLock()
	
} // OpenLock
