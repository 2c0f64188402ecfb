using UnityEngine;

/// <summary>
/// Attached only as a component; it has no behaviour of its own.
/// </summary>
public class ButtonToggleImgScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
