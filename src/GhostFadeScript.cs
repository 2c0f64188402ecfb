/*
 * Places a ghost sprite at a given world point with one of four random right-angle rotations and
 * shows it. It then fades the alpha down from 0.7 and hides the sprite at the end. Z is kept from
 * the current transform.
 */
using UnityEngine;
using System.Collections;

public class GhostFadeScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

	public void BeginFadeIn(float x, float y) {

		gameObject.transform.position = new Vector3(x,y,gameObject.transform.position.z);
		int rndrot = Random.Range(0,4);
		switch (rndrot) {
		
			case 0:gameObject.transform.eulerAngles = new Vector3(0,0,0);break;
			case 1:gameObject.transform.eulerAngles = new Vector3(0,0,90);break;
			case 2:gameObject.transform.eulerAngles = new Vector3(0,0,180);break;
			case 3:gameObject.transform.eulerAngles = new Vector3(0,0,270);break;

		}
		gameObject.GetComponent<Renderer>().enabled = true;
		StartCoroutine ("ProcessFadeOut");	
	}
	
	IEnumerator ProcessFadeOut () {
		
		
		// Alpha drops by 0.05 every 0.1 s, which takes about 14 steps or roughly 1.4 s before the
		// renderer is switched off.
		for (float f = 0.7f; f > 0; f -= 0.05f) {
			
			Color c = GetComponent<Renderer>().material.color;		
			c.a = f;
			GetComponent<Renderer>().material.color = c;
			yield return new WaitForSeconds(0.1f);
			
		}
			gameObject.GetComponent<Renderer>().enabled = false;

	}

}
