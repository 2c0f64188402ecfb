using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;


/// <summary>
/// Drives the map scene. The marker walks along an LTSpline built from transformArray. Tapping a
/// postcard node walks to it, or loads its puzzle scene if the marker is already there.
/// </summary>
public class MapLogic : MonoBehaviour {

	/* ----------------------------------
	 * Puzzle states
	 */
	public enum PlayerState {
		PLAYER_STILL, PLAYER_MOVING
	}
	public enum WalkDirection {
		WALK_FORWARD, WALK_BACKWARD
	}
	
	
	/// <summary>
	/// Reference to Prefab game object - used for instantiation.
	/// </summary>
	public GameObject playerMarker;

	public float playerSpeed = 2.0f;
	
	public ParticleSystem dustTrailParticles;

	public GameObject nodeDialog;
	public GameObject nodeDialogText;
	
	public Transform[] transformArray;

	PlayerState playerState;
	WalkDirection walkDirection;
	
	GameObject selectedPostcard;
	bool visitPostcard;

	LTSpline splinePathRef;
	Vector3[] splinePoints;
	float splineRatioCurrent;
	float splineRatioTarget;
	float splineNodeHitTol = 0.01f;
	
	GameObject[] nodesArray;
	GameObject[] locksArray;
	GameObject[] scoresArray;
	
	void Awake() {
		//	Get list of pcard objects and order them by name
		nodesArray = GameObject.FindGameObjectsWithTag("nodepostcard").OrderBy(go=>go.name).ToArray();
		// All three arrays are sorted by name so that index ii means the same node or pack in
		// each. Plain string order puts "10" before "2", so names need equal-width numbering.
		// scoresArray needs at least NumberOfPacks entries.
		locksArray = GameObject.FindGameObjectsWithTag("nodelock").OrderBy(go=>go.name).ToArray();
		scoresArray = GameObject.FindGameObjectsWithTag("nodescore").OrderBy(go=>go.name).ToArray();
	}
	
	// Use this for initialization
	void Start () {
		//	Lets get the spline points from the local spline script instead of Unity's path points
		splinePoints = new Vector3[transformArray.Length];
		
		// Positions are copied once here, so moving the waypoint transforms later does not change
		// the path.
		for( int i = 0; i < transformArray.Length; i++ ) {
			splinePoints[i] = transformArray[i].position;
		}
		
		//	Create the spline path to traverse
		splinePathRef = new LTSpline(splinePoints);
		
		//	Force camera to focus on the player icon
		float cameraTargetY = Mathf.Clamp(playerMarker.transform.position.y, -20.0f, 100.0f);
		// The camera follows only Y, clamped to -20..100; a marker at y = 130 leaves the camera at
		// 100. It stays at x = 0 and z = -10, in front of the sprites.
		Camera.main.transform.position = new Vector3(0, cameraTargetY, -10);
		
		//	Works out how many pcards are uniquely solved & updates the nodes with this info
		for (int ii = 0; ii < LevelProgressControl.NumberOfPacks; ii++) {
			// completeArray is pack-major: pack ii, level jj sits at ii * LevelsPerPack + jj. With
			// 12 levels per pack, pack 2 starts at index 24. Entries are summed, so each must be 0
			// or 1 for the count to mean solved levels.
			int nodeBaseIndex = ii * LevelProgressControl.LevelsPerPack;
			int cnt = 0;
			for( int jj = 0; jj < LevelProgressControl.LevelsPerPack; jj++ ) {
				int thisNode = nodeBaseIndex + jj;
				cnt += LevelProgressControl.control.completeArray[thisNode];
			}
			scoresArray[ii].GetComponent<UnityEngine.UI.Text>().text = cnt.ToString() + " / " + LevelProgressControl.LevelsPerPack.ToString();
		}
		
		//	If we've just returned from a pcard puzzle, move player back to it
		if( LevelProgressControl.control.postcardReturnId != -1 ) {
			// postcardReturnId indexes the name-sorted nodesArray. With -1 this block is skipped,
			// splineRatioCurrent stays 0 and the marker keeps its scene position.
			splineRatioCurrent = nodesArray[LevelProgressControl.control.postcardReturnId].GetComponent<NodeSelectScript>().refSplineRatio;
			
			splinePathRef.place2d(playerMarker.transform, splineRatioCurrent);
			
			// Undo any rotation from place2d so the marker stays upright.
			playerMarker.transform.rotation = Quaternion.identity;
			
			//	Force camera to focus on the player icon
			cameraTargetY = Mathf.Clamp(playerMarker.transform.position.y, -20.0f, 100.0f);
			Camera.main.transform.position = new Vector3(0, cameraTargetY, -10);
		
			//	No walking mate
			playerState = PlayerState.PLAYER_STILL;
		}
	}
	
	// Update is called once per frame
	void Update () {

		/* --------------------------
		 * Left Mouse Click 
		 */
		if (Input.GetMouseButtonDown (0)) {
			//	Check to see if we have clicked on any nodes inside a "nodedialog" object
			Vector2 touchPoint = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			// A zero direction makes this a point test: it hits only a collider under the tap.
			RaycastHit2D ray = Physics2D.Raycast (touchPoint, Vector2.zero, 20.0f);
			
			//	If node dialog is visible then a click on the objects slides it off screen
			//	and a click on the postcard will enter puzzle mode
			if( nodeDialog.GetComponent<NodeDialogScript>().dialogSlideState == NodeDialogScript.DialogSlideState.SLIDE_ONSCREEN ) {
				// While the dialog is on screen, any tap dismisses it. visitPostcard decides
				// whether the slide-out callback loads the puzzle. The return skips node handling
				// for this tap.
				nodeDialog.GetComponent<NodeDialogScript>().SlideOut();
				if( ray && ray.transform.gameObject.tag == "nodedialog" ) {
					Debug.Log("Node Dialog touch, so flag to go to level");
					visitPostcard = true;
				}
				else {
					visitPostcard = false;
				}
				return;
			}
			else {
				//	We're only interested in a pcard node object for now!
				if( ray ) {
					// The exact float match works because arrival snaps splineRatioCurrent to the
					// node's refSplineRatio, and the return path in Start copies it directly.
					if( ray.transform.gameObject.tag == "nodepostcard" ) {
						//	See if we're already there ... then go for a jig!
						if( splineRatioCurrent == ray.transform.gameObject.GetComponent<NodeSelectScript>().refSplineRatio ) {
							//Wasn't coming from a puzzle
							Debug.Log("Already there!");
							LevelProgressControl.control.puzzleReturnId = -1;
							SceneManager.LoadScene( ray.transform.gameObject.GetComponent<NodeSelectScript>().targetPostcardSceneName );
							return;
						}
						else {
							//	Set up to go on our little journey
							PrepareSplineWalk( ray.transform.gameObject.GetComponent<NodeSelectScript>().refSplineRatio );
							
							selectedPostcard = ray.transform.gameObject;
							
							// Set on every walk. It fires when the dialog finishes sliding out,
							// not on arrival.
							nodeDialog.GetComponent<NodeDialogScript>().finishSlideCallback = new NodeDialogScript.MyCallback(this.NodeArrivalDialogClearedCallback);
						}
					}
				}
			}
		}
		
		if( playerState == PlayerState.PLAYER_MOVING ) {
			//	Update spline ratio to advance or reverse our path
			if( splineRatioCurrent >= 0.0f && splineRatioCurrent <= 1.0f ) {
				if( walkDirection == WalkDirection.WALK_FORWARD ) {
					// Speed is in spline ratio per second, so 2.0 crosses the whole path in about
					// half a second.
					splineRatioCurrent += (playerSpeed * Time.smoothDeltaTime);
				}
				else {
					splineRatioCurrent -= (playerSpeed * Time.smoothDeltaTime);
				}
				
				splinePathRef.place2d(playerMarker.transform, splineRatioCurrent);
				
				playerMarker.transform.rotation = Quaternion.identity;
			
				//	If within one frame's step of the target then finish in current state
				if( Mathf.Abs(splineRatioCurrent - splineRatioTarget) < Mathf.Max(splineNodeHitTol, playerSpeed * Time.smoothDeltaTime) ) {
					//	Stop splining ourselves around
					SplineArrivedAtTarget();
				}
			}

			//	Force camera to focus on the player icon
			float cameraTargetY = Mathf.Clamp(playerMarker.transform.position.y, -20.0f, 100.0f);
			// The camera tracks the marker only while it walks.
			Camera.main.transform.position = new Vector3(0, cameraTargetY, -10);
		
		} //	Player is moving
	} //	Update()
	
	/* ----------------------------------
	 * Go to menu systems
	 */
	public void GotoMenu() {
		SceneManager.LoadScene("Main-Menu");
	} //	GotoMenu()


	/* ----------------------------------
	 * This function works out the travel direction and target points for walk using 
	 * the LTSpline code
	 * @p1 targetRatio = spline ratio at target index point
	 */
	void PrepareSplineWalk(float targetRatio) {
		// Direction comes from comparing ratios. An equal ratio would pick backward, but a tap on
		// the current node is handled before this is called.
		splineRatioTarget = targetRatio;
		
		//	Work out walk direction
		if( splineRatioTarget > splineRatioCurrent ) {
			walkDirection = WalkDirection.WALK_FORWARD;
		}
		else {
			walkDirection = WalkDirection.WALK_BACKWARD;
		}

		//	Start player movement animation FX		
		dustTrailParticles.Play();

		//	Set state so we start walking to destination
		playerState = PlayerState.PLAYER_MOVING;
	} //	PrepareSplineWalk()


	/* ----------------------------------
	 * Function to finish off arrival at destination route node.
	 * Shows dialog if pcard node is available.
	 */
	void SplineArrivedAtTarget() {
		// Snap exactly onto the target so a later tap on this node matches with ==.
		splineRatioCurrent = splineRatioTarget;
		splinePathRef.place2d(playerMarker.transform, splineRatioCurrent);
		playerMarker.transform.rotation = Quaternion.identity;
		
		dustTrailParticles.Stop();
		playerState = PlayerState.PLAYER_STILL;
		
		// Only available nodes show the dialog; locked or revealed nodes just stop the marker.
		if( selectedPostcard.GetComponent<NodeSelectScript>().postcardNodeState == NodeSelectScript.PostcardNodeState.PCARD_AVAILABLE ) {
			//	Show dialog with puzzle reveal blurb
			nodeDialogText.GetComponent<TextMesh>().text = selectedPostcard.GetComponent<NodeSelectScript>().dialogRevealText;
			// Two units below the marker. NodeDialogScript applies offsetY every LateUpdate.
			nodeDialog.GetComponent<NodeDialogScript>().offsetY = playerMarker.transform.position.y - 2.0f;
			nodeDialog.GetComponent<NodeDialogScript>().SlideIn();
		}
	} //	SplineArrivedAtTarget()
	
	
	/* ----------------------------------
	 * Called when node dialog is closed and player is waiting in that state
	 */
	void NodeArrivalDialogClearedCallback() {
		Debug.Log("Dialog cleared callback");

		//	If user has clicked on node dialog then load new scene		
		if( visitPostcard ) {
			// selectedPostcard was set when the walk began and is cleared after this check.
			LevelProgressControl.control.puzzleReturnId = -1;
			SceneManager.LoadScene( selectedPostcard.GetComponent<NodeSelectScript>().targetPostcardSceneName );
		}
		
		//	Cleanup
		selectedPostcard = null;
	} //	NodeArrivalDialogClearedCallback()
	
} // MapLogic
