/*
 * Flies a sprite from its start position toward the camera's top right edge with a sideways sine
 * wobble, fading it near the top. Start measures the trip and derives a horizontal speed, and
 * leaves the sprite idle. Play resets position, opacity and wave phase and starts the flap
 * animation. Update moves the sprite each frame until it arrives, then hides it. Play is ignored
 * while a flight is still running.
 */
using UnityEngine;

public class ButterflyScript : MonoBehaviour {
	
	public float startWave, startTime;
	public float speedY = 10.0f;
	public float waveRate = 360.0f;
	public float waveAmplitudeScale = 1.0f;
	
	private bool isRunning = true;
	private Vector3 startPos, worldTopRight;
	private float xOffset, xWave, speedX, xPos;
	private Renderer goRenderer;
	private float targetThresholdDist = 1.5f;
	private float targetArriveDist = 0.25f;
	
	// Use this for initialization
	void Start () {
		
		isRunning = false;
		
		startPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
		xPos = startPos.x;
		worldTopRight = Camera.main.ViewportToWorldPoint(new Vector3(0.95f, 1.0f, Camera.main.nearClipPlane));
		
		if (Debug.isDebugBuild) Debug.Log ("Top Right 1,1 = " + worldTopRight.x + " " + worldTopRight.y);
		
		// The horizontal speed makes the drift reach the target edge just as the climb does. For
		// example, climbing 10 units at speedY 10 takes 1 s, so crossing 3 units gives a speedX of
		// 3.
		float timeVertical = (worldTopRight.y-startPos.y)/speedY;
		speedX = (worldTopRight.x-startPos.x)/timeVertical;
		
		xWave =  startWave;
		
		goRenderer = GetComponent<Renderer> ();
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if (!isRunning)
			return;
		
		// Within 1.5 units of the top, alpha drops by 4 per second, so a fully opaque sprite fades
		// out in about a quarter second.
		if (worldTopRight.y - transform.position.y < targetThresholdDist) {
			
			Color backColor = goRenderer.material.GetColor("_Color");
			backColor.a -= 4.0f*Time.smoothDeltaTime;
			goRenderer.material.SetColor("_Color",backColor);
			
		}
		
		xWave += waveRate * Time.smoothDeltaTime;
		
		// The phase is in degrees and wraps back to 0 once it passes 355.
		if (xWave > 355)
			xWave = 0.0f;
		
		xOffset = Mathf.Sin (xWave*Mathf.Deg2Rad);
		
		xPos += speedX * Time.smoothDeltaTime;
		
		// xPos holds only the straight drift, and the sine offset is added just to the drawn
		// position, so the wobble never accumulates into the path.
		transform.position = new Vector3 (xPos + xOffset*waveAmplitudeScale,
		                                  transform.position.y + speedY * Time.smoothDeltaTime, startPos.z);
		
		// Arrival within 0.25 units of the top stops the flight and hides the sprite, which lets
		// Play start a new run.
		if (worldTopRight.y - transform.position.y < targetArriveDist)
		{
			GetComponent<Animator>().StopPlayback();
			isRunning = false;
			goRenderer.enabled =false;
		}
		
	}
	
	public void Play () {
		
		if (isRunning)
			return;
		
		goRenderer.enabled = true;
		

		Color backColor = goRenderer.material.GetColor("_Color");
		backColor.a = 1.0f;
		goRenderer.material.SetColor("_Color",backColor);
		
		// reset position etc
		transform.position = startPos;
		xOffset = 0.0f;
		xWave = startWave;
		xPos = startPos.x;
		
		GetComponent<Animator>().Play("Flap-Wings",-1,startTime);
		
		isRunning = true;
		
	}
}
