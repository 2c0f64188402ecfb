/*
 * Runs the main menu scene. Start shows the first four menu cards, sets the drag trail's sorting
 * layer and makes sure the menu music is heard. Each frame, a press not over UI drops the next
 * pooled ghost piece at the touch point and starts a particle trail that follows the held pointer
 * until release. Each time the cat animation raises its photo-complete flag, one more hidden card
 * is revealed. The button handlers play a click and then load their scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuLogicScript : MonoBehaviour {
	public ParticleSystem particlesDrag;
	public GameObject catObject;
	public GameObject shopButton;
	
	GameObject[] ghostPiecesArray;
	GameObject[] pcardsArray;
	int pcardsShownCount;
	int ghostIndex;
	
	// Use this for initialization
	void Start () {
		ghostPiecesArray = GameObject.FindGameObjectsWithTag("ghostpiece");
		
		pcardsArray = GameObject.FindGameObjectsWithTag("pcmenu");
		// At least four objects tagged "pcmenu" must exist. The count starts at 4, so the first
		// later reveal uses index 4.
		pcardsArray[0].GetComponent<SpriteRenderer>().enabled = true;
		pcardsArray[1].GetComponent<SpriteRenderer>().enabled = true;
		pcardsArray[2].GetComponent<SpriteRenderer>().enabled = true;
		pcardsArray[3].GetComponent<SpriteRenderer>().enabled = true;
		pcardsShownCount = 4;
		
		particlesDrag.GetComponent<Renderer>().sortingLayerName = "AboveSprites";
		
		// There are three cases. If nothing is playing, the menu track starts at once. If another
		// track is playing, the menu track is queued as pending and the current one is faded out.
		// If the menu track is already playing, it is left alone.
		if (!MusicMgr.musicMgr.m_audioTrackSrc.isPlaying) {
			MusicMgr.musicMgr.PlayTrack((int)MusicMgr.MusicTracks.MUSIC_MENU, true);
		}
		else {
			if (MusicMgr.musicMgr.currentTrack != MusicMgr.MusicTracks.MUSIC_MENU) {
				MusicMgr.musicMgr.PreparePendingTrack((int)MusicMgr.MusicTracks.MUSIC_MENU, true);
				MusicMgr.musicMgr.FadeOutTrack();
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKey(KeyCode.Escape)) {
				Application.Quit();
				return;
			}
		}
		
		if (Input.GetMouseButtonDown(0)) {
			if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) {
				Vector2 touchPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				particlesDrag.Play();
				// Ghost pieces are reused round-robin. With three pieces, ghostIndex runs 0, 1, 2,
				// 0, ...
				ghostPiecesArray[ghostIndex].GetComponent<GhostFadeScript>().BeginFadeIn(touchPoint.x, touchPoint.y);
				ghostIndex++;
				ghostIndex %= ghostPiecesArray.Length;
				
				AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_NULLPRESS);
			}
		}
		
		if (Input.GetMouseButton(0)) {
			Vector3 touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			
			if (particlesDrag.isPlaying) {
				// The trail keeps its own z, so it stays on its depth while following the pointer.
				particlesDrag.transform.position = new Vector3(touchPosition.x, touchPosition.y, particlesDrag.transform.position.z);
			}
		}

		if (Input.GetMouseButtonUp(0)) {
			particlesDrag.Stop();
		}

		//	Check for paw sequence
		if( catObject.GetComponent<KitzelAnimation>().animPhotoComplete ) {
			//	Flag no longer needs to be set
			catObject.GetComponent<KitzelAnimation>().animPhotoComplete = false;

			//	If all pcards already shown, skip adding next one
			if( pcardsShownCount < pcardsArray.Length ) {
				// The flag is cleared before this, so each completed photo reveals at most one
				// card. Once every card is shown, further completions do nothing.
				pcardsArray[pcardsShownCount].GetComponent<SpriteRenderer>().enabled = true;
				pcardsArray[pcardsShownCount].GetComponent<SlideToStop>().Play();
				pcardsShownCount++;
			}
		}

	}
	
	public void GotoOptions() {
		AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
		
		SceneManager.LoadScene("Options");
	}

	public void GotoShop() {
		AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
		SceneManager.LoadScene("Shoppe");
	}
	
	public void GotoNodemap() {
		AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
		//	Signal to new nodemap scene that we have not just visited a pcard to return here.
		//	This triggers the nodemap coming at the usual start position ...
		LevelProgressControl.control.postcardReturnId = -1;
		
		SceneManager.LoadScene("Story1");
	}
	
}
