/*
 * Pulses the renderer's "_Blend" float along a sine wave while running, at 0.7 strength for the
 * first three waves and full strength after that.
 */
using UnityEngine;

public class PulseMaterial : MonoBehaviour {

	private bool isBlendingRunning;
	private float pulseCounter = -90f;
	private float timeCount;
	private int waveCount;
	private float blendScale = 0.7f;

	void Start () {

	}
	
	void Update () {
		if (isBlendingRunning == false) return;
		
		// Advances 360 degrees per second, one wave a second. It starts at -90 (value 0) but wraps
		// to 0, so later waves begin at half strength.
		pulseCounter = pulseCounter + (360f * Time.smoothDeltaTime);
		if ( pulseCounter > 355f ) {
			pulseCounter = 0;
			waveCount++;
			if (waveCount >= 3) blendScale = 1f;
		}
		
		float val = ( ( Mathf.Sin( Mathf.Deg2Rad * pulseCounter ) + 1f ) * 0.5f ) * blendScale;
		GetComponent<Renderer>().material.SetFloat("_Blend", val );
	}
	
	public void StartBlending() {
		isBlendingRunning = true;
		pulseCounter = -90f;
		waveCount = 0;
		blendScale = 0.7f;
		// At -90 degrees the sine is -1, so both StartBlending and StopBlending write 0.
		float val = ( ( Mathf.Sin( Mathf.Deg2Rad * pulseCounter ) + 1f ) * 0.5f ) * blendScale;
		GetComponent<Renderer>().material.SetFloat("_Blend", val );
	}
	
	public void StopBlending() {
		isBlendingRunning = false;
		pulseCounter = -90f;
		waveCount = 0;
		blendScale = 0.7f;
		float val = ( ( Mathf.Sin( Mathf.Deg2Rad * pulseCounter ) + 1f ) * 0.5f ) * blendScale;
		GetComponent<Renderer>().material.SetFloat("_Blend", val );
	}
}
