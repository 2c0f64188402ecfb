/*
 * Turns a card about the Y axis in 10-degree steps, one every 0.02 s, and hides its renderer once
 * it turns past edge-on. Flip picks the direction from isFlipped. isMidFlip is raised for the
 * whole turn, and finishFlipCallback, if set, fires when each turn ends.
 */
using UnityEngine;
using System.Collections;

public class FlipPostcardScript : MonoBehaviour {

	public delegate void MyCallback(); // a wonderful thing this is :)

	[HideInInspector]
	public MyCallback finishFlipCallback;

	public bool isFlipped = false;
	[HideInInspector]
	public bool isMidFlip = false;

	// Use this for initialization
	void Start () {
	
		// A card that starts flipped starts hidden, matching the state that flipping over leaves
		// behind.
		if (isFlipped)
			GetComponent<Renderer>().enabled = false;

	}
	
	public void Flip() {

		if (isFlipped)
			BeginFlipBack();
		else
			BeginFlipOver();
	
	}

	public void BeginFlipOver() {

		StartCoroutine("ProcessFlipOver");
	
	}

	public void BeginFlipBack() {
		
		StartCoroutine("ProcessFlipBack");
		
	}

	IEnumerator ProcessFlipOver() {

		isMidFlip = true;

		// That is 19 steps from 0 to 180, so at least about 0.38 s per turn.
		for (float f=0.0f; f<=180.0f; f+=10.0f) {	

			gameObject.transform.eulerAngles = new Vector3(0,f,0);
		
			if (f>=90)
				GetComponent<Renderer>().enabled = false;

			yield return new WaitForSeconds(0.02f);
		
		}

		// Snaps to the exact end angle in case the float steps fall short.
		gameObject.transform.eulerAngles = new Vector3(0,180.0f,0);
		isFlipped = true;
		isMidFlip = false;

		if (finishFlipCallback != null)
			finishFlipCallback();
			
	}

	IEnumerator ProcessFlipBack() {
		
		isMidFlip = true;
		
		for (float f=180.0f; f>=0.0f; f-=10.0f) {	
			
		
			gameObject.transform.eulerAngles = new Vector3(0,f,0);
			
			if (f<=90)
				GetComponent<Renderer>().enabled = true;
			
			yield return new WaitForSeconds(0.02f);
			
				
		}
		
		gameObject.transform.eulerAngles = new Vector3(0.0f,0.0f,0);
		isFlipped = false;
		isMidFlip = false;
		
		if (finishFlipCallback != null)
			finishFlipCallback();
		
	}


}
