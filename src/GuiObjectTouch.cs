using UnityEngine;

/// <summary>
/// Empty component; presence alone marks the object.
/// </summary>
public class GuiObjectTouch : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
