/*
 * Cycles random idle animations on the attached Animator. Start fetches the Animator and runs an
 * endless coroutine that picks blink, turn or photo with equal odds. The coroutine plays the
 * chosen state from its beginning, then waits that clip's inspector-set time plus one second
 * before picking again.
 */
using UnityEngine;
using System.Collections;

public class KitzelAnimation : MonoBehaviour
{
	public float timeBlink;
	public float timeTurn;
	public float timePhoto;
	[HideInInspector]
	public bool animPhotoComplete;

	Animator animator;

	// Use this for initialization
	void Start ()
	{
		animator = gameObject.GetComponent<Animator> ();
		StartCoroutine (KitzelSchedule ());
	}

	IEnumerator KitzelSchedule ()
	{
		int anim = 0;

		while (true)
		{
			// The integer range excludes 6, so each animation is covered by two of the six values.
			anim = Random.Range (0, 6);
			switch (anim)
			{
				case 0:
				case 1:
					animator.Play ("Kitzel-Blink", -1, 0);
					yield return new WaitForSeconds (timeBlink + 1.0f);
					break;
				case 2:
				case 3:
					animator.Play ("Kitzel-Turn", -1, 0);
					yield return new WaitForSeconds (timeTurn + 1.0f);
					break;
				case 4:
				case 5:
					animator.Play ("Kitzel-Photo", -1, 0);
					yield return new WaitForSeconds (timePhoto + 1.0f);
					// Set after each photo wait and never cleared in this class.
					animPhotoComplete = true;
					break;
				default:
					yield return new WaitForSeconds (1.0f);
					break;
			}

		}
	}

	public void KitzelAudioCallback ()
	{
		AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_INTRO_KITZEL);
	}

}
