using UnityEngine;
using System.Collections;

public class PuzzleSelectScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	

	
	public void BeginFadeIn()
	{
	
		// The renderer is enabled before fading starts so the fade is visible.
		gameObject.GetComponent<Renderer>().enabled = true;
		// Kick off coroutine to handle fading in
		StartCoroutine("ProcessFadeIn") ;
	
	}

	/// <summary>
	/// Alpha steps by 0.1 every 0.02 s, about 11 steps. Float sums never land exactly on 1, so
	/// alpha is forced to 1 afterwards.
	/// </summary>
	IEnumerator ProcessFadeIn()
	{
	
		float alphaValue = 0.0f;
		while (alphaValue <= 1.0f)
		{
			Color newColor = GetComponent<Renderer>().material.color;
			newColor.a = alphaValue;
			GetComponent<Renderer>().material.color = newColor;
		
			yield return new WaitForSeconds(0.02f);
			alphaValue += 0.1f;
		} 
		
		// Now set to end conditions
		Color finalColor = GetComponent<Renderer>().material.color;
		finalColor.a = 1.0f;
		GetComponent<Renderer>().material.color = finalColor;
	}
}
