using UnityEngine;

/// <summary>
/// Per-node data read by MapLogic. refSplineRatio must equal the node's spline position exactly, as
/// MapLogic compares it with ==.
/// </summary>
public class NodeSelectScript : MonoBehaviour {
	public enum PostcardNodeState {
		PCARD_LOCKED, PCARD_AVAILABLE, PCARD_REVEALED
	}

	public enum PostcardNodeScoreState {
		SCORE_1, SCORE_2, SCORE_3, SCORE_4, SCORE_5, SCORE_6, SCORE_7, SCORE_8, 
		SCORE_9, SCORE_10, SCORE_11, SCORE_12, SCORE_LOCK, SCORE_TICK
	}


	/* ----------------------------------
	 * Public member vars
	 */
	/*	name of postcard scene to load	*/
	public string targetPostcardSceneName;
	/// <summary>
	/// Only PCARD_AVAILABLE shows the arrival dialog.
	/// </summary>
	public PostcardNodeState postcardNodeState;

	/*	waypoint array index for this pcard	*/
	public int refWaypointIndex;

	/*	ratio along spline of this node waypoint position ... used to ensure we're on the
	 *	spline or for future user jumps back and forth spline along.	.
	 */
	public float refSplineRatio;

	public int piecesBaseIndex;

	public string dialogRevealText;

	/*	spots to place an activation good wish	*/
	public Sprite pcAvailableSprite;
	public Sprite[] scoreSprites;


	/*	best offset for node dialog based on location type, e.g. number lower or above	*/
	public float dialogVerticalOffset = -2.0f;


	public void HideLock() {
	} //	HideLock()


	public void ShowLock() {
	} //	ShowLock()
	
	
	/* ----------------------------------
	 * Plays the scale animation for this pcard node.
	 */
	public void PlayScale() {
		// Needs a "Scale-Node" clip on this object's Animation component.
		GetComponent<Animation>().Play("Scale-Node");
	} //	PlayScale()
	
} // NodeSelectScript
