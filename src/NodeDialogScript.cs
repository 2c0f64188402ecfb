using UnityEngine;


/// <summary>
/// The map's entry dialog. Animation clips slide it in and out, and their events call
/// NodeDialogEndSlide to set the state.
/// </summary>
public class NodeDialogScript : MonoBehaviour {
	/* ----------------------------------
	 * Animation states
	 */
	public enum DialogSlideState {
		SLIDE_PREOFFSCREEN, SLIDE_ONSCREEN, SLIDE_POSTOFFSCREEN
	}

	//	Callback used to implement function events
	[HideInInspector]
	public delegate void MyCallback();
	[HideInInspector]
	public MyCallback finishSlideCallback;

	[HideInInspector]
	public DialogSlideState dialogSlideState;
	[HideInInspector]
	public float offsetY;
	
	// Use this for initialization
	void Start () {
		// Starting off screen means map taps are not taken as a dismissal.
		dialogSlideState = DialogSlideState.SLIDE_PREOFFSCREEN;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void LateUpdate() {
		// Y is overwritten after animation each frame, so the clips move only X and Z, and the
		// dialog sits at offsetY.
		transform.position = new Vector3(transform.position.x, offsetY, transform.position.z);
	} //	LateUpdate()


	/* ----------------------------------
	 * Public function to trigger a slide on action causing the dialog to appear on screen.
	 */
	public void SlideIn() {
		// The state stays off screen until the in-clip's event fires, so taps during the slide do
		// not dismiss it.
		dialogSlideState = DialogSlideState.SLIDE_PREOFFSCREEN;
		gameObject.GetComponent<Animation>().Play("Slide-Dialog-In");
	} //	SlideIn()

	
	/* ----------------------------------
	 * Public function to trigger a slide off action taking the dialog off the right hand side of the screen.
	 */
	public void SlideOut() {
		gameObject.GetComponent<Animation>().Play("Slide-Dialog-Out");
	} //	SlideOut()


	/* ----------------------------------
	 * Private function used to set the state when an animation finishes.
	 * Triggered by event with animation.
	 */
	void NodeDialogEndSlide(int slideDir) {
		Debug.Log("End Slide");
		// 0 means the slide in finished; any other value means the slide out finished. The
		// callback stays assigned after it fires.
		if( slideDir == 0 ) {
			//	Finished sliding on to the screen
			dialogSlideState = DialogSlideState.SLIDE_ONSCREEN;
		}
		else {
			//	Finished sliding off the screen so can take action outside here ...
			dialogSlideState = DialogSlideState.SLIDE_POSTOFFSCREEN;
			
			//	Call back place, if anyone wants to know we've finished sliding off
			if( finishSlideCallback != null ) {
				finishSlideCallback();
			}
		}
	} //	NodeDialogEndSlide()
	
} // NodeDialogScript
