using UnityEngine;

/// <summary>
/// Starts moveDist away in one of four random directions and, once Play is called, eases back to
/// where it was placed.
/// </summary>
public class SlideToStop : MonoBehaviour {

	public float moveDist = 1.0f;
	float currentLerpTime;
	float lerpTime = 1.0f;
	Vector3 startPos;
	Vector3 endPos;
	bool isPlaying = false;
	
	
	// Use this for initialization
	void Start () {
	
		// Capture end pos
		endPos = transform.position;
		// Randomise start pos
		
		int b = Random.Range(0,4);
		
		switch (b) // Ensure traveling into empty space
		{
			case 0:	startPos = transform.position + (transform.up * moveDist); break;
			case 1:	startPos = transform.position + (transform.right * moveDist); break;
			case 2:	startPos = transform.position - (transform.up * moveDist); break;
			case 3:	startPos = transform.position - (transform.right * moveDist); break;
		}
	
		// The object waits at the offset start position until Play is called.
		transform.position = startPos;
		
	}
	
	// Update is called once per frame
	void Update () {
	
		if (!isPlaying)
			return;
			
		// increment timer once per frame
		currentLerpTime += Time.deltaTime;
		// Clamping makes the last frame land exactly on endPos before stopping.
		if (currentLerpTime > lerpTime) // never over-burn
		{
			currentLerpTime = lerpTime;
			isPlaying = false;
		}
		
		float perc = currentLerpTime / lerpTime;
		// Sine ease-out: at half time perc is sin(π/4) ≈ 0.707 of the distance.
		perc = Mathf.Sin(perc * Mathf.PI * 0.5f); // ease out into place
		transform.position = Vector3.Lerp(startPos, endPos, perc);
	
	}
	
	public void Play()
	{
		currentLerpTime = 0.0f;
		isPlaying = true;
		Debug.Log("Play");
	}
	
	
}
