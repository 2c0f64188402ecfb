/*
 * Oscillates the alpha of the material's "_Color" around alphaTintDatum by plus or minus
 * alphaTintRange, from 0.3 to 0.7 with the defaults. Pause freezes it at its current value.
 */
using UnityEngine;

public class PulseScript : MonoBehaviour {
	public float alphaTintDatum = 0.5f;
	public float alphaTintRange = 0.2f;
	public float pulseRate = 360f;

    private float pulseCounter;
    private bool isPaused;
	private Renderer goRenderer;

    private void Awake()
    {

    }

    private void Start()
    {
        goRenderer = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isPaused == false)
        {
            // At the default pulseRate of 360 degrees per second, one cycle takes a second.
            pulseCounter += pulseRate * Time.smoothDeltaTime;
            if (pulseCounter > 355f) pulseCounter = 0f;

            Color fadeColor = goRenderer.material.GetColor("_Color");
            fadeColor.a = alphaTintDatum + (Mathf.Sin(Mathf.Deg2Rad * pulseCounter) * alphaTintRange);
            goRenderer.material.SetColor("_Color", fadeColor);
        }
    }
    
    public void Pause( bool p ) {
        isPaused = p;
    }
}
