using UnityEngine;

public class ChangeRenderQueue : MonoBehaviour {

	/// <summary>
	/// 3000 is Unity's transparent render queue.
	/// </summary>
	public int renderQueueValue = 3000;

	// Use this for initialization
	void Awake () {
		// this is to force an overlap with grid background
		GetComponent<Renderer>().material.renderQueue = renderQueueValue;
	}
	
}
