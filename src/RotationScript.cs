using UnityEngine;

public class RotationScript : MonoBehaviour {

	public float rotRateDegSec = 20.0f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		{
			// Rate is in degrees per second, e.g. 20 gives one full turn in 18 s.
			gameObject.transform.Rotate(0, 0, rotRateDegSec * Time.smoothDeltaTime);
		}
	}
}
