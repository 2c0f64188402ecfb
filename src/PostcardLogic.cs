/*
 * Runs the postcard screen. It flips four linked postcard layers between the story side and the
 * puzzle-select side. It turns taps on tagged puzzle pieces into a level id and loads the shared
 * puzzle scene. When the main layer finishes flipping, it shows each piece's completion and stars
 * from LevelProgressControl. Completion milestones open a dialog that blocks taps and buttons
 * until ClearDialog runs; otherwise the screen may show an ad, based on a counter kept in
 * PlayerPrefs. Start must run first: it caches the flip scripts, registers FlipOverComplete on the
 * main one and gathers the pieces that later methods loop over.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;

public class PostcardLogic : MonoBehaviour {

	public GameObject postcardMainGO;
	public GameObject postcardFlipGO;
	public GameObject postcardDropGO;
	public GameObject postcardDropFlipGO;
	public GameObject completeStamp;
	public GameObject dialogBox;
	public Text dialogText;
	public GameObject dialogGel;
	/// <summary>
	/// Message shown when the pack score first reaches LevelProgressControl.LevelsToUnlock.
	/// dialogTextComplete is shown when all LevelsPerPack pieces are done, and dialogTextFreeHint
	/// after CollectHint.
	/// </summary>
	public string dialogTextPartial;
	public string dialogTextComplete;
	public string dialogTextFreeHint;
	public Image dialogImageBonusHints;
	private FlipPostcardScript pcMainScript;
	private FlipPostcardScript pcFlipScript;
	private FlipPostcardScript pcShadowScript;
	private FlipPostcardScript pcFlipShadowScript;
	public string postcardName;
	/// <summary>
	/// Zero-based pack number. A piece's global save slot is postcardIndex *
	/// LevelProgressControl.LevelsPerPack plus its position in puzzleNames.
	/// </summary>
	public int postcardIndex;
	public GameObject awardParticles;
	/// <summary>
	/// Order matters: a name's position here is the piece's index within the pack, matched against
	/// the text after '-' in each piece's object name.
	/// </summary>
	public string[]	puzzleNames;
	private GameObject[] puzzlesArray;
	/// <summary>
	/// The piece pressed on mouse down; the level loads only if the mouse is released over this
	/// same object.
	/// </summary>
	private GameObject selectedPuzzle;
	public Text puzzlesClearedText;
	public Image storytextImage;
	public Button flipButton;
	public Button backButton;
	public Button collectButton;
	/// <summary>
	/// While true, Update ignores clicks, so taps cannot reach pieces behind an open dialog.
	/// </summary>
	private bool dialogActive;

	public int musicTrack = 1;

	void Start () {
		pcMainScript = postcardMainGO.GetComponent<FlipPostcardScript>();
		pcFlipScript = postcardFlipGO.GetComponent<FlipPostcardScript>();
		pcShadowScript = postcardDropGO.GetComponent<FlipPostcardScript>();
		pcFlipShadowScript = postcardDropFlipGO.GetComponent<FlipPostcardScript>();
		// Only the main layer reports finishing; the other three layers flip in step, but
		// FlipOverComplete is driven by this one.
		pcMainScript.finishFlipCallback = new FlipPostcardScript.MyCallback(FlipOverComplete);

		// Collected once here and reused by FlipOverComplete, so pieces must be active and tagged
		// when the scene starts.
		puzzlesArray = GameObject.FindGameObjectsWithTag( "puzzles" );
		
		if (Debug.isDebugBuild) Debug.Log( "Postcard score = " + GetPostcardCurrentScore() );
		// The stamp shows only when the sum of this pack's completeArray slots equals
		// LevelsPerPack.
		if ( GetPostcardCurrentScore() == LevelProgressControl.LevelsPerPack ) {
			if (Debug.isDebugBuild) Debug.Log("POSTCARD IS COMPLETE");
			completeStamp.GetComponent<Renderer>().enabled = true;
		} else {
			completeStamp.GetComponent<Renderer>().enabled = false;
		}

		// Coming back from a puzzle skips the story side. The flag is cleared so a later visit
		// starts normally, and the flip lands on the pieces, where FlipOverComplete marks
		// puzzleReturnId.
		if (LevelProgressControl.control.isReturningFromLevel) {
			LevelProgressControl.control.isReturningFromLevel = false;
			// Disable card flip button/image before we set PC to flipped
			flipButton.enabled = false;
			flipButton.image.enabled = false;
			// Flip display to puzzle select side
			pcMainScript.Flip();
			pcFlipScript.Flip();
			pcShadowScript.Flip();
			pcFlipShadowScript.Flip();
			// Play puzzle deposit sound
			AudioMgr.audioMgr.PlayClipOneShot( (int)AudioMgr.AudioClipId.CLIP_FLIP_POSTCARD );
		}
		
		// If a different track is already playing, it is faded out with this scene's track queued.
		// If the same track is playing, it keeps playing untouched. If nothing is playing, this
		// scene's track starts directly.
		if ( MusicMgr.musicMgr.m_audioTrackSrc.isPlaying ) {
			if ( (int)MusicMgr.musicMgr.currentTrack != musicTrack ) {
				MusicMgr.musicMgr.PreparePendingTrack( musicTrack, true );
				MusicMgr.musicMgr.FadeOutTrack();
			}
		} else {
			MusicMgr.musicMgr.PlayTrack( musicTrack, true );
		}
	}
	
	void Update() {
		// The Android back key leaves for the Hub before any click handling this frame.
		if( Application.platform == RuntimePlatform.Android ) {
			if( Input.GetKey( KeyCode.Escape ) ){
				SceneManager.LoadScene( "Hub" );
				return; 
			}
		}
		
		if (Input.GetMouseButtonDown(0)) {
			if (dialogActive) return;
			Vector2 mousePosWorld = Camera.main.ScreenToWorldPoint( Input.mousePosition );
			if (Debug.isDebugBuild) Debug.Log( "MouseButtonDown 0" );

			// A zero direction makes this a point test that returns the 2D collider under the
			// cursor, if any.
			RaycastHit2D hit = Physics2D.Raycast( mousePosWorld, Vector2.zero, 20f );

			if (hit) {
				if (Debug.isDebugBuild) Debug.Log( "Hit something! " + hit.transform.name );
				if ( (hit.transform.name == "Observatory_Postcard") && ( !pcMainScript.isFlipped ) ) {
					pcMainScript.Flip();
					pcFlipScript.Flip();
					pcShadowScript.Flip();
					pcFlipShadowScript.Flip();
				} else if ( hit.transform.gameObject.tag == "puzzles" ) {
					// Pieces grow to scale 3 while held and go back to 2 on release.
					hit.transform.gameObject.transform.localScale = new Vector3( 3f, 3f, 1f );
					selectedPuzzle = hit.transform.gameObject;
					
					// Play selector sound
					AudioMgr.audioMgr.PlayClipOneShot( (int)AudioMgr.AudioClipId.CLIP_SELECT_LEVEL );
				}
			}
		}

		if (Input.GetMouseButtonUp(0)) {
			if (dialogActive) return;
			if ( selectedPuzzle != null ) selectedPuzzle.transform.localScale = new Vector3( 2f, 2f, 1f );
			
			Vector2 mousePosWorld = Camera.main.ScreenToWorldPoint( Input.mousePosition );
			if (Debug.isDebugBuild) Debug.Log( "MouseButtonUp 0" );

			RaycastHit2D hit = Physics2D.Raycast( mousePosWorld, Vector2.zero, 20f );

			if (hit) {
				if (Debug.isDebugBuild) Debug.Log( "Hit something! " + hit.transform.name );
				if ( (hit.transform.gameObject.tag == "puzzles") && (selectedPuzzle == hit.transform.gameObject) ) {
					if (Debug.isDebugBuild) Debug.Log( "Hit puzzle piece!" );

					// The object name must contain '-'. For a name such as "Piece-Bridge",
					// split[1] is "Bridge", which is then looked up in puzzleNames.
					string[] split = hit.transform.name.Split(new char[]{'-'});
					string puzzleName = "p_" + postcardName + "_" + split[1];
					if (Debug.isDebugBuild) Debug.Log( "Load puzzle: " + puzzleName );
					// With postcardIndex 2 and "Bridge" at position 3 of puzzleNames,
					// currentLevelId becomes 2 * LevelsPerPack + 3. A name missing from
					// puzzleNames adds -1 instead.
					if (Debug.isDebugBuild) Debug.Log( "Save Level Data Index: " + GetSaveLevelIndexFromName(split[1]) + " Pack Index : " + postcardIndex );

					// The control has a single game level index value which defines the puzzle to show.
					LevelProgressControl.control.currentLevelId = (postcardIndex * LevelProgressControl.LevelsPerPack) + GetSaveLevelIndexFromName(split[1]);

					// Origin scene name and puzzle basename.
					LevelProgressControl.control.postcardOrigin = SceneManager.GetActiveScene().name;
					LevelProgressControl.control.puzzleBasename = hit.transform.name;
					if (Debug.isDebugBuild) Debug.Log( "PC origin " + LevelProgressControl.control.postcardOrigin + " Basename " + LevelProgressControl.control.puzzleBasename);
					// P-Generic is one shared puzzle scene; which puzzle it shows comes from the
					// values just stored on LevelProgressControl.
					SceneManager.LoadScene( "P-Generic" );
				}
			}
			
			if ( selectedPuzzle != null ) selectedPuzzle = null;
		}
	}

	/// <summary>
	/// Callback from the main flip script. It does nothing when the card has turned back to the
	/// story side. Otherwise it lays out the pieces, counts the completed ones and then picks
	/// between a milestone dialog and a possible ad.
	/// </summary>
	void FlipOverComplete() {
		int postcardScore = 0;
		bool isDialogOpen = false;
		if (Debug.isDebugBuild) Debug.Log( "FlipOverComplete callback" );

		if ( pcMainScript.isFlipped ) {
			storytextImage.enabled = false;
			flipButton.enabled = false;
			flipButton.image.enabled = false;
			// The free-hint button appears only when CheckHintPot allows it and the pot is below
			// HintPotMax.
			if ( LevelProgressControl.control.CheckHintPot() && ( LevelProgressControl.control.hintPotCount < LevelProgressControl.HintPotMax ) ) {
				collectButton.gameObject.SetActive(true);
				collectButton.image.enabled = true;
				Debug.Log("Show Free Hint button");
			}
			
			for (int i = 0; i < puzzlesArray.Length; i++) {
				puzzlesArray[i].GetComponent<PuzzleSelectScript>().BeginFadeIn();
				// Enabling the collider makes the piece reachable by the raycasts in Update.
				puzzlesArray[i].GetComponent<BoxCollider2D>().enabled = true;

				string[] split = puzzlesArray[i].transform.name.Split(new char[]{'-'});
				// Same global slot as used when loading the level; for example, postcardIndex 1
				// and name position 4 give LevelsPerPack + 4.
				int index = GetSaveLevelIndexFromName(split[1]) + (postcardIndex * LevelProgressControl.LevelsPerPack);
				// _EffectBlend is set to 0 for completed pieces and 1 for the rest.
				if ( LevelProgressControl.control.completeArray[ index ] == 1 ) {
					puzzlesArray[i].GetComponent<Renderer>().material.SetFloat("_EffectBlend", 0f);
				} else {
					puzzlesArray[i].GetComponent<Renderer>().material.SetFloat("_EffectBlend", 1f);
				}
				
				if ( LevelProgressControl.control.completeArray[ index ] == 1) {
					int stars = LevelProgressControl.control.starsArray[ index ];
					
					// Filled stars are cumulative: 2 stars enables starL and starM. The three
					// empty outlines below are shown for every piece.
					if ( stars >= 1 ) {
						puzzlesArray[i].transform.Find( "starL" ).GetComponent<SpriteRenderer>().enabled = true;
					}
					if ( stars >= 2 ) {
						puzzlesArray[i].transform.Find( "starM" ).GetComponent<SpriteRenderer>().enabled = true;
					}
					if ( stars >= 3 ) {
						puzzlesArray[i].transform.Find( "starR" ).GetComponent<SpriteRenderer>().enabled = true;
					}
					postcardScore++;
				}
				puzzlesArray[i].transform.Find( "starLempty" ).GetComponent<SpriteRenderer>().enabled = true;
				puzzlesArray[i].transform.Find( "starMempty" ).GetComponent<SpriteRenderer>().enabled = true;
				puzzlesArray[i].transform.Find( "starRempty" ).GetComponent<SpriteRenderer>().enabled = true;

				// Marks the piece just returned from with a sound and particles at its position.
				if ( index == LevelProgressControl.control.puzzleReturnId ) {
					AudioMgr.audioMgr.PlayClipOneShot( (int)AudioMgr.AudioClipId.CLIP_RX_STAR_3 );
					awardParticles.transform.position = puzzlesArray[i].transform.position;
					awardParticles.GetComponent<RadialParticlesScript>().Reset( true );
				}
			}
			
			// postcardScore counts completed pieces among those found in the scene, not the saved
			// pack total used below.
			puzzlesClearedText.text = "Pick a piece to repair" + System.Environment.NewLine + "Pieces Repaired " + postcardScore + "/" + LevelProgressControl.LevelsPerPack;
			puzzlesClearedText.enabled = true;

			// Milestones are checked only after returning from a puzzle.
			// postcardCompleteStateArray steps from 0 to 1 at LevelsToUnlock and from 1 to 2 at
			// LevelsPerPack, and each step is saved.
			if ( LevelProgressControl.control.puzzleReturnId != -1 ) {
				int currentScore = GetPostcardCurrentScore();
				if ((currentScore == LevelProgressControl.LevelsToUnlock) && (LevelProgressControl.control.postcardCompleteStateArray[postcardIndex] == 0)) {
					LevelProgressControl.control.postcardCompleteStateArray[postcardIndex] = 1;
					dialogImageBonusHints.GetComponent<Image>().enabled = false;
					dialogText.text = dialogTextPartial;
					dialogBox.GetComponent<Animation>().Play( "Slide-PC-Dialog-In" );
					dialogGel.GetComponent<Animation>().Play( "Fade-In-Gel" );
					isDialogOpen = true;
					AudioMgr.audioMgr.PlayClipOneShot( (int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE );
					dialogActive = true;
					flipButton.interactable = false;
					backButton.interactable = false;
					collectButton.interactable = false;
					LevelProgressControl.control.SaveProgressData();
				}
				// This reads the state that may have just been set to 1 above. So if
				// LevelsToUnlock equals LevelsPerPack, both dialogs run in the same call and the
				// second replaces the first one's text.
				if ( ( currentScore == LevelProgressControl.LevelsPerPack )  && (LevelProgressControl.control.postcardCompleteStateArray[postcardIndex] == 1) ) {
					LevelProgressControl.control.postcardCompleteStateArray[postcardIndex] = 2;
					dialogImageBonusHints.GetComponent<Image>().enabled = true;
					// Adds 3 hints, capped at HintPotMax; with one hint below the cap, the pot
					// ends at the cap. The clamped count is then written to PlayerPrefs after an
					// XOR with CipherKey.
					LevelProgressControl.control.hintPotCount = LevelProgressControl.control.hintPotCount + 3;
					LevelProgressControl.control.hintPotCount = Mathf.Clamp( LevelProgressControl.control.hintPotCount, 0, LevelProgressControl.HintPotMax);
					long tempValueL = LevelProgressControl.control.hintPotCount ^ LevelProgressControl.CipherKey;
					PlayerPrefs.SetString( "PuzzleColorKey", tempValueL.ToString() );
					AudioMgr.audioMgr.PlayClipOneShot( (int)AudioMgr.AudioClipId.CLIP_POSTCARD_COMPLETE );
					dialogText.text = dialogTextComplete;
					dialogBox.GetComponent<Animation>().Play( "Slide-PC-Dialog-In" );
					dialogGel.GetComponent<Animation>().Play( "Fade-In-Gel" );
					isDialogOpen = true;
					AudioMgr.audioMgr.PlayClipOneShot( (int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE );
					dialogActive = true;
					flipButton.interactable = false;
					backButton.interactable = false;
					collectButton.interactable = false;
					LevelProgressControl.control.SaveProgressData();
				}
			}
			
			// The ad check runs only when no milestone dialog opened in this call.
			if ( isDialogOpen == false ) {
				// A missing key is set to the seed, which converts to 0 below.
				int adCounter = PlayerPrefs.GetInt( "PuzzleStateId", -1 );
				if ( adCounter == -1 ) {
					adCounter = 287462819;	// arbitrary seed value associated with this particular algorithm
					PlayerPrefs.SetInt( "PuzzleStateId", adCounter );
				}
				// The stored value minus the seed, divided by 3; a stored seed + 30 gives 10. Only
				// when this exceeds adPeriodInSeconds is the key reset and an ad shown, unless
				// iapDisableAds is set.
				adCounter = ( adCounter - 287462819 ) / 3;
				if ( adCounter > LevelProgressControl.adPeriodInSeconds ) {
					adCounter = 287462819;	// Reset to seed
					PlayerPrefs.SetInt( "PuzzleStateId", adCounter );
					if ( LevelProgressControl.control.iapDisableAds == false ) {
						ShowAd();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Linear search that returns the first matching position, or -1 when the name is absent.
	/// </summary>
	int GetSaveLevelIndexFromName( string name ) {
		for ( int i = 0; i < puzzleNames.Length; i++) {
			if ( puzzleNames[i] == name ) return i;
		}
		return -1;
	}
	
	/// <summary>
	/// Sums this pack's slice of completeArray, which equals the completed count as long as each
	/// entry is 0 or 1.
	/// </summary>
	int GetPostcardCurrentScore() {
		int retVal = 0;
		for (int i = 0; i < LevelProgressControl.LevelsPerPack; i++ ) {
			int index = (postcardIndex * LevelProgressControl.LevelsPerPack) + i;
			retVal = retVal + LevelProgressControl.control.completeArray[index];
		}
		return retVal;
	}
	
	/// <summary>
	/// Flip button handler; it is ignored once the card is on the puzzle side.
	/// </summary>
	public void FlipToBackSide() {
		if ( pcMainScript.isFlipped == false ) {
			AudioMgr.audioMgr.PlayClipOneShot( (int)AudioMgr.AudioClipId.CLIP_FLIP_POSTCARD );
			pcMainScript.Flip();
			pcFlipScript.Flip();
			pcShadowScript.Flip();
			pcFlipShadowScript.Flip();
		}
	}

	/// <summary>
	/// Adds one hint through IncrementHintPot, hides the collect button and opens the free-hint
	/// dialog, locking clicks and the flip and back buttons until ClearDialog.
	/// </summary>
	public void CollectHint() {
		if (Debug.isDebugBuild) Debug.Log( "Collect Hint!" );
		LevelProgressControl.control.IncrementHintPot();
		AudioMgr.audioMgr.PlayClipOneShot( (int)AudioMgr.AudioClipId.CLIP_COLLECT_HINT );
		collectButton.gameObject.SetActive(false);
		collectButton.image.enabled = false;
		dialogImageBonusHints.GetComponent<Image>().enabled = false;
		dialogText.text = dialogTextFreeHint;
		dialogBox.GetComponent<Animation>().Play( "Slide-PC-Dialog-In" );
		dialogGel.GetComponent<Animation>().Play( "Fade-In-Gel" );
		AudioMgr.audioMgr.PlayClipOneShot( (int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE );
		dialogActive = true;
		flipButton.interactable = false;
		backButton.interactable = false;
	}

	/// <summary>
	/// Does nothing unless a dialog is open. Otherwise it re-enables the three buttons and click
	/// handling.
	/// </summary>
	public void ClearDialog() {
		if (dialogActive) {
			dialogBox.GetComponent<Animation>().Play( "Slide-PC-Dialog-Out" );
			dialogGel.GetComponent<Animation>().Play( "Fade-Out-Gel" );
			dialogActive = false;
			flipButton.interactable = true;
			backButton.interactable = true;
			collectButton.interactable = true;
			AudioMgr.audioMgr.PlayClipOneShot( (int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE );
		}
	}
	
	public void ShowAd() {
		// Skips silently when no ad is ready.
		if (Advertisement.IsReady ()) {
			Advertisement.Show ();
		}
	}
	
	public void GotoNodemap() {
		AudioMgr.audioMgr.PlayClipOneShot( (int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON );
		// Records this postcard's index on LevelProgressControl before loading the Hub.
		LevelProgressControl.control.postcardReturnId = postcardIndex;
		SceneManager.LoadScene( "Hub" );
	}
}
