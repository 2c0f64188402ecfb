/*
 * Makes a renderer visible and raises its material alpha from 0 to 1 over fadeTime, in numSteps
 * timed steps.
 */
using UnityEngine;
using System.Collections;

public class FadeInScript : MonoBehaviour {

	public float fadeTime = 2.0f;
	public int numSteps = 20;

	public void BeginFadeIn () {

		GetComponent<Renderer> ().enabled = true;
		StartCoroutine ("ProcessFadeIn");	

	}

	IEnumerator ProcessFadeIn (  ) {
		
		// For example, 2 s in 20 steps gives 0.1 s per step. Alpha is set to 1 after the loop
		// because the float steps can stop short of fadeTime.
		float stepLen =  fadeTime/numSteps;
		
		for (float f = 0.0f; f <= fadeTime; f += stepLen) {

			Color c = GetComponent<Renderer>().material.color;		
			c.a =  (f/fadeTime);
			GetComponent<Renderer>().material.color = c;
			yield return new WaitForSeconds(stepLen);
		
		}

		Color c_final = GetComponent<Renderer>().material.color;		
		c_final.a =  1.0f;
		GetComponent<Renderer>().material.color = c_final;
		
	}
}
