using UnityEngine;

public class RaiseAboveSprites : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
		// Raise above sprites layer to provide graphic effect of being on top of all
		// puzzle graphic elements, but not ads or menu buttons
		
		GetComponent<Renderer>().sortingLayerName = "AboveSprites";	
	
	}
}
