/*
 * Runs the options scene. Start converts the sound and music buttons to world points and places a
 * particle effect 1.5 units to the right of each. It then sets each button's sprite from the mute
 * state of the matching manager's audio source. The toggle handlers flip that mute flag and swap
 * the sprite to match. The reset button slides in a confirmation dialog and disables all five
 * buttons. Either answer slides the dialog out and re-enables them, and only "yes" clears progress
 * and two PlayerPrefs keys. Update repeats the menu's touch ghost pieces and drag trail, and on
 * Android Escape returns to the main menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OptionsLogic : MonoBehaviour {

	public Button soundButton;
	public Button musicButton;
	public Button creditsButton;
	public Button backButton;
	public Button resetButton;
	
	public GameObject dialogAreYouSure;
	public GameObject dialogGel;
	
	public ParticleSystem particlesDrag;
	public ParticleSystem particlesSounds;
	public ParticleSystem particlesMusic;

	public Sprite[] audioStateSprites;
	
	GameObject[] ghostPiecesArray;
	int ghostIndex;

	// Use this for initialization
	void Start () {
		ghostPiecesArray = GameObject.FindGameObjectsWithTag("ghostpiece");
		
		particlesDrag.GetComponent<Renderer>().sortingLayerName = "AboveSprites";
		
		Vector3 touchPosition = new Vector3(0.0f, 0.0f, 0.0f);
		RectTransform buttonRect;
		
		//	Get the world x/y of the middle of the sndBtn and line up larpady
		buttonRect = soundButton.GetComponent<RectTransform>();
		// The button's transform position is mapped onto the rect's plane through the main camera,
		// and the result is written into touchPosition. The same variable is reused for the music
		// button below.
		RectTransformUtility.ScreenPointToWorldPointInRectangle(buttonRect, buttonRect.transform.position, Camera.main, out touchPosition);
		particlesSounds.transform.position = new Vector3(touchPosition.x + 1.5f, touchPosition.y, touchPosition.z);

		//	Get the world x/y of the middle of the mscBtn and line up larpady
		buttonRect = musicButton.GetComponent<RectTransform>();
		RectTransformUtility.ScreenPointToWorldPointInRectangle(buttonRect, buttonRect.transform.position, Camera.main, out touchPosition);
		particlesMusic.transform.position = new Vector3(touchPosition.x + 1.5f, touchPosition.y, touchPosition.z);
	
		if (AudioMgr.audioMgr.m_audioClipSrc.mute) {
			// The sprite is chosen by casting an AUDIOSTATE value to an index, so
			// audioStateSprites needs an entry at each of the four indices used in this class.
			soundButton.image.sprite = audioStateSprites[(int)AUDIOSTATE.AUDIO_SOFF];
			particlesSounds.Stop();
		}
		else {
			soundButton.image.sprite = audioStateSprites[(int)AUDIOSTATE.AUDIO_SON];
			particlesSounds.Play();
		}
		
		if (MusicMgr.musicMgr.m_audioTrackSrc.mute) {
			musicButton.image.sprite = audioStateSprites[(int)AUDIOSTATE.MUSIC_SOFF];
			particlesMusic.Stop();
		}
		else {
			musicButton.image.sprite = audioStateSprites[(int)AUDIOSTATE.MUSIC_SON];
			particlesMusic.Play();
		}
		
		//	Cancel the particle effects on state change
		particlesSounds.Stop();
		particlesMusic.Stop();
	} //	Start()
	
	// Update is called once per frame
	void Update () {
		/* --------------------------
		 * Android Escape Key
		 */
		if (Application.platform ==RuntimePlatform.Android) {
			//	Do nothing if dialog visible, else deal ...
			if (!dialogAreYouSure.GetComponent<Renderer>().isVisible) {
				// Escape is ignored while the confirmation dialog's renderer is visible to any
				// camera. This keeps the scene from being left in the middle of a reset prompt.
				if (Input.GetKey(KeyCode.Escape)) {
					SceneManager.LoadScene("Main-Menu");
					return;
				}
			}
			else {
				Debug.Log("Dialog visible. Ignoring ESCAPE");
			}
		}
		/*	Android Escape Key	*/

		/* -----------------------
		 * Mouse button techno
		 */
		if (Input.GetMouseButtonDown(0)) {
			if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) {
				Vector2 touchPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				particlesDrag.Play();
				ghostPiecesArray[ghostIndex].GetComponent<GhostFadeScript>().BeginFadeIn(touchPoint.x, touchPoint.y);
				ghostIndex++;
				// The modulo wraps the pool index. For example, with four ghost pieces the index
				// after 3 is back to 0.
				ghostIndex %= ghostPiecesArray.Length;
				AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_NULLPRESS);
			}
		}
		
		if (Input.GetMouseButton(0)) {
			Vector3 touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			
			if (particlesDrag.isPlaying) {
				particlesDrag.transform.position = new Vector3(touchPosition.x, 
				                                   touchPosition.y, 
				                                   particlesDrag.transform.position.z);
			}
		}
		
		if (Input.GetMouseButtonUp(0)) {
			particlesDrag.Stop();
		}
		/*	Mouse techno	*/
		
	} //	Update()
	
	
	/*	Return to main menu scene */
	public void GotoMainMenu() {
		AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
		SceneManager.LoadScene("Main-Menu");
	} //	GotoMainMenu()
	
	
	/*	Goto credits scene*/
	public void GotoCredits() {
		SceneManager.LoadScene("Credits");
	} //	GotoCredits()
	
	
	/*	Toggle the state of the sound FX	*/
	public void ToggleSound() {
		// The mute flag on the manager's clip source is the only record of this setting. Start
		// reads it back, so the button sprite matches when the scene is reopened.
		if (AudioMgr.audioMgr.m_audioClipSrc.mute) {
			AudioMgr.audioMgr.m_audioClipSrc.mute = false;
			soundButton.image.sprite = audioStateSprites[(int)AUDIOSTATE.AUDIO_SON];
		}
		else {
			AudioMgr.audioMgr.m_audioClipSrc.mute = true;
			soundButton.image.sprite = audioStateSprites[(int)AUDIOSTATE.AUDIO_SOFF];
		}
		
		AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_MUTE);
	} //	ToggleSound()
	
	
	/*	Toggle the state of the music state	*/
	public void ToggleMusic() {
		// This changes the mute flag on the music track source only. The confirmation sound below
		// still goes through AudioMgr.
		if (MusicMgr.musicMgr.m_audioTrackSrc.mute) {
			MusicMgr.musicMgr.m_audioTrackSrc.mute = false;
			musicButton.image.sprite = audioStateSprites[(int)AUDIOSTATE.MUSIC_SON];
		}
		else {
			MusicMgr.musicMgr.m_audioTrackSrc.mute = true;
			musicButton.image.sprite = audioStateSprites[(int)AUDIOSTATE.MUSIC_SOFF];
		}
		
		AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_MUTE);
	} //	ToggleMusic()
	
	
	/*	Show the reset confirmation dialog	*/
	public void ResetDataButton() {
		dialogAreYouSure.GetComponent<Animation>().Play("Slide-BackDialog-In");
		dialogGel.GetComponent<Animation>().Play("Fade-In-Gel");
		// All five buttons stay disabled until ResetConfirmYes or ResetConfirmNo sets them
		// interactable again. Without this, the buttons behind the dialog could still be pressed.
		soundButton.interactable = false;
		musicButton.interactable = false;
		creditsButton.interactable = false;
		backButton.interactable = false;
		resetButton.interactable = false;
		
		AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
		AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);
	} //	ResetDataButton()
	
	
	/*	Confirm reset of save data	*/
	public void ResetConfirmYes() {
		Debug.Log("Resetting Save Data");

		/*	Reset stored save game data	*/
		LevelProgressControl.control.ResetProgressData();
		
		/* Push revised info to PlayerPrefs */
		PlayerPrefs.SetInt("Story Skip", 0);
		// Both keys are set to 0 and then written out by PlayerPrefs.Save. This happens before the
		// dialog starts to close.
		PlayerPrefs.SetInt("SuggestHint", 0);
		PlayerPrefs.Save();
		
		/* Animate exit, then dismiss	*/
		dialogAreYouSure.GetComponent<Animation>().Play("Slide-BackDialog-Out");
		dialogGel.GetComponent<Animation>().Play("Fade-Out-Gel");
		soundButton.interactable = true;
		musicButton.interactable = true;
		creditsButton.interactable = true;
		backButton.interactable = true;
		resetButton.interactable = true;
		
		AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
		AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);
	} //	ResetConfirmYes()
	
	
	/// <summary>
	/// Performs the same dismissal as ResetConfirmYes, including the sounds, but leaves the saved
	/// progress untouched.
	/// </summary>
	public void ResetConfirmNo() {
		/* Animate exit, then dismiss	*/
		dialogAreYouSure.GetComponent<Animation>().Play("Slide-BackDialog-Out");
		dialogGel.GetComponent<Animation>().Play("Fade-Out-Gel");
		soundButton.interactable = true;
		musicButton.interactable = true;
		creditsButton.interactable = true;
		backButton.interactable = true;
		resetButton.interactable = true;
		
		AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
		AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);
	} //	ResetConfirmNo()
	
} // OptionLogic
