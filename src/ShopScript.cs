/*
 * Runs the shop scene: it hooks four callbacks into the PurchaserScript on the same object, fills
 * in item prices once the purchaser is initialized, and turns item button presses into purchase
 * requests after local checks. Init failures, purchase successes, general messages and the iOS
 * payment restriction all share one report dialog, which slides in over a gel and disables the
 * buttons until PressPopupClose reverses it. Taps on empty space spawn a ghost piece from a fixed
 * pool and start a particle trail that follows the pointer. On entry the music is switched to the
 * menu track.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShopScript : MonoBehaviour
{

	public ParticleSystem particlesDrag;

	
	public GameObject dialogReport;
	public GameObject dialogGel;
	public Text dialogText;
	
	public Text item1PriceText;
	public Text item2PriceText;
	public Text item3PriceText;
	public Button item1Button;
	public Button item2Button;
	public Button item3Button;
	public Button item4Button;
	public Button backButton;
	
	private PurchaserScript purchaserScript;
	/// <summary>
	/// Pool of scene objects tagged "ghostpiece", found once in Start and reused in turn.
	/// </summary>
	private GameObject [] ghostPiecesArray;
	/// <summary>
	/// Index of the next ghost to fade in; it wraps after the last one, so with 3 ghosts it runs 0,
	/// 1, 2, 0.
	/// </summary>
	private int ghostIndex;

	void Start ()
	{
		ghostPiecesArray = GameObject.FindGameObjectsWithTag("ghostpiece");
		
		particlesDrag.GetComponent<Renderer>().sortingLayerName = "AboveSprites";
		
		if (Application.platform == RuntimePlatform.Android) {
			item4Button.gameObject.SetActive (false); // iOS-ONLY BUTTON
		}
		
		// The callbacks are assigned before the IsInitialized check, so initialization that
		// completes later still reaches ConfigureShopUI through the callback.
		purchaserScript = GetComponent<PurchaserScript> ();
		purchaserScript.purchaserInitCallback = ConfigureShopUI;
		purchaserScript.purchaserInitFailCallback = ReportShopInitError;
		purchaserScript.purchaserGeneralCallback = ReportMessage;
		purchaserScript.purchaserSuccessCallback = ReportPurchaseSuccess;
		// If purchaser object already exists, it finished first... call ConfigureShopUI directly
		if (purchaserScript.IsInitialized())
			ConfigureShopUI();
		
		// Music: no point in having multiple overlapping tracks.
		if (MusicMgr.musicMgr.m_audioTrackSrc.isPlaying)
		{
			// The menu track is queued and the current track faded out, rather than starting a
			// second track on top.
			if (MusicMgr.musicMgr.currentTrack != MusicMgr.MusicTracks.MUSIC_MENU)
			{
				// The menu track is queued before the current track is faded out.
				MusicMgr.musicMgr.PreparePendingTrack((int)MusicMgr.MusicTracks.MUSIC_MENU, true);
				MusicMgr.musicMgr.FadeOutTrack();
			}
		}
		else // No audio track playing at all (i.e. coming from loading screen after game start)
		{
			MusicMgr.musicMgr.PlayTrack((int)MusicMgr.MusicTracks.MUSIC_MENU, true);
		}
	}

	void Update ()
	{
		
		// Escape is how Unity reports the Android back key; the return skips the rest of this
		// frame's input handling.
		if (Application.platform == RuntimePlatform.Android && Input.GetKey (KeyCode.Escape))
		{
			SceneManager.LoadScene ("Main-Menu");
			return;
		}
		
		// Presses over UI elements are excluded, so tapping a shop button does not spawn a ghost
		// or start the particle trail.
		if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
		{
			
			// Assigning to a Vector2 drops the world z; only x and y are passed to the ghost.
			Vector2 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			particlesDrag.Play();
			ghostPiecesArray[ghostIndex].GetComponent<GhostFadeScript>().BeginFadeIn(v.x, v.y);
			ghostIndex += 1;
			ghostIndex %= ghostPiecesArray.Length;
			AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_NULLPRESS);
			
		}
		
		if (Input.GetMouseButton(0))
		{

			Vector3 v = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			// The trail only moves while it is playing, that is, after a press that was not over
			// UI; its own z is kept so it stays at its depth.
			if (particlesDrag.isPlaying)
			{
				particlesDrag.transform.position = new Vector3(v.x, v.y, particlesDrag.transform.position.z);
			}
			
		}
			
		if (Input.GetMouseButtonUp(0))
		{
			particlesDrag.Stop();
		}
		
	}
	
	public void GotoMenu ()
	{
		
		AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
		SceneManager.LoadScene ("Main-Menu");
	}
	
	public void PressItem1 ()
	{
		
		// On failure the check has already shown its own dialog and sounds, so the caller only
		// returns.
		if (!CheckIosIapRestriction())
			return;

		AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);

		// The purchase is blocked when the new total would reach or pass the cap, e.g. with a cap
		// of 100 a count of 75 is blocked (75 + 25 = 100) and 74 is allowed.
		if (LevelProgressControl.control.hintPotCount + 25 >= LevelProgressControl.HintPotMax)
		{
			// Give up
			ReportMessage ("Sorry, your purchase was prevented as it would take your number of hints over the maximum allowed.");
			return;
		}
		purchaserScript.BuyConsumableHints();
	
	}
	
	public void PressItem2 ()
	{
	
		if (!CheckIosIapRestriction())
			return;
		AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
		// A non-consumable that is already owned gets a message instead of a second purchase
		// request.
		if(LevelProgressControl.control.iapUnlockLevels)
		{
			// Already bought: no need to buy - just for-warn.
			ReportMessage("No purchase necessary. It looks like you've already unlocked the levels! Visit the map screen.");
			return;
		}
		purchaserScript.BuyNonConsumableUnlockLevels();
		
	}
	
	public void PressItem3 ()
	{
	
		if (!CheckIosIapRestriction())
			return;
		AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
		if(LevelProgressControl.control.iapDisableAds)
		{
			// Already bought: no need to buy - just for-warn.
			ReportMessage("No purchase necessary. It looks like you've already disabled periodic adverts.");
			return;
		}
		purchaserScript.BuyNonConsumableDisableAds();
	
	}
	
	public void PressItem4 () // iOS-ONLY
	{
	

		// Restore runs only on iOS. Elsewhere it just plays the empty-tap clip.
		if (Application.platform != RuntimePlatform.IPhonePlayer)
		{
			AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_NULLPRESS);
			return;
		}
	
		AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
		
		// No dialog is shown here; any feedback has to come through the purchaser callbacks set in
		// Start.
		purchaserScript.RestorePurchases();
		
	}
	
	public void PressPopupClose ()
	{
		// Undoes what the report dialog opened: slides the dialog out, fades the gel and
		// re-enables the buttons.
		dialogReport.GetComponent<Animation>().Play("Slide-BackDialog-Out");
		dialogGel.GetComponent<Animation>().Play("Fade-Out-Gel");
		SetButtonsInteractable(true);
		AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
		AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);
	}

	
	private void SetButtonsInteractable (bool bSetting)
	{

		backButton.interactable = bSetting;
		item1Button.interactable = bSetting;
		item2Button.interactable = bSetting;
		item3Button.interactable = bSetting;
		// The iOS-only button was deactivated in Start on Android, so it is left untouched there.
		if(item4Button.gameObject.activeSelf) // Absent on Android.
			item4Button.interactable = bSetting;
		
	}
	

	private void ConfigureShopUI ()
	{
		
		// Each price text is filled by product ID from the purchaser.
		item1PriceText.text = purchaserScript.ShopGetItemPrice(PurchaserScript.kProductIDConsumableHints);
		item2PriceText.text = purchaserScript.ShopGetItemPrice(PurchaserScript.kProductIDNonConsumableUnlockLevels);
		item3PriceText.text = purchaserScript.ShopGetItemPrice(PurchaserScript.kProductIDNonConsumableDisableAds);
		
	}

	private void ReportShopInitError (string error)
	{
		
		// Shop initialization error - set as message
		dialogReport.GetComponent<Animation>().Play("Slide-BackDialog-In");
		dialogGel.GetComponent<Animation>().Play("Fade-In-Gel");
		dialogText.text = "Sorry, the shop is currently experiencing technical issues.\n" + error;
		SetButtonsInteractable(false);
		AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
		AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);
	
	}

	private void ReportPurchaseSuccess (int id)
	{
		string message;
		// Ids 1, 2 and 3 map to hints, level unlock and ad removal; any other id returns without
		// saving or showing the dialog.
		switch(id)
		{
			case 1:
				message = "25 very useful hints purchased. Don't forget to use them. Thank you!";
				break;
			case 2:
				message = "All puzzles are now unlocked. Visit the map screen and explore. Thank you!";
				break;
			case 3:
				message = "Periodic adverts have been disabled. Thank you!";
				break;
			default:
				return;
		}
			
		// Progress is saved before the dialog appears so the purchase outcome is stored even if
		// the player leaves the scene straight away.
		LevelProgressControl.control.SaveProgressData();
		dialogReport.GetComponent<Animation>().Play("Slide-BackDialog-In");
		dialogGel.GetComponent<Animation>().Play("Fade-In-Gel");
		dialogText.text = message;
		SetButtonsInteractable(false);
		AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
		AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);
		
	}
	
	private void ReportMessage (string error)
	{
		
		dialogReport.GetComponent<Animation>().Play("Slide-BackDialog-In");
		dialogGel.GetComponent<Animation>().Play("Fade-In-Gel");
		dialogText.text = error;
		SetButtonsInteractable(false);
		AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
		AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);
	
	}
	
	/// <summary>
	/// Returns false only on iOS when the purchaser reports that payments cannot be made; on every
	/// other platform it returns true and shows nothing.
	/// </summary>
	private bool CheckIosIapRestriction ()
	
	{
		// This function adds IAP restriction response to buttons on iOS.
		
		bool result = true;
		
		// Check the flag for continued operation rather than hide the buttons.
		
		if (Application.platform == RuntimePlatform.IPhonePlayer && !purchaserScript.canMakePayments)
		{
			result = false;
			dialogReport.GetComponent<Animation>().Play("Slide-BackDialog-In");
			dialogGel.GetComponent<Animation>().Play("Fade-In-Gel");
			dialogText.text = "In App Purchases have been restricted on this device. Please seek the bill payers assistance.";
			SetButtonsInteractable(false);
			AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
			AudioMgr.audioMgr.PlayClipOneShot ((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);

		}
			
		return result;
		
	}
	

}
