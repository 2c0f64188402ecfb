/*
 * Builds the main menu, options and credits scenes inside Load's build callback and drives them
 * with pointer events, taps, an Android escape key and direct calls to the button methods. The
 * tests check the active scene, the renderers, the particles, and the sound and music managers.
 * Some tests load Title first so that progress, music or mute can be set before the scene opens.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The main menu, options and credits scenes, each built as its scene would hold it.
public class MenuTests : EngineTest
{
	static void Common()
	{
		Scenes.Persistent();
		Scenes.MainCamera();
		Scenes.Make<EventSystem>("EventSystem");
		// Three ghost pieces are made for the menu scenes. The credits taps reuse them in turn.
		Scenes.GhostPieces(3);
	}

	static GameObject[] Ghosts => GameObject.FindGameObjectsWithTag("ghostpiece");

	static MenuLogicScript Menu()
	{
		Common();
		MenuLogicScript menu = Scenes.Make<MenuLogicScript>("MenuLogic");
		menu.particlesDrag = Scenes.Particles("ParticlesDrag");
		menu.catObject = Scenes.Make("Cat", null, typeof(Animator), typeof(KitzelAnimation));
		menu.shopButton = Scenes.UiButton("ButtonShop").gameObject;
		// Six postcards are tagged pcmenu and placed at x = -3 to 2, y = 3, each with SlideToStop
		// and hidden at first. The menu is expected to reveal some of them.
		for (int i = 0; i < 6; i++)
			Scenes.Tagged<SlideToStop>("Postcard" + i, "pcmenu", new Vector3(i - 3, 3, 0), typeof(SpriteRenderer)).GetComponent<Renderer>().enabled = false;
		return menu;
	}

	static Renderer[] Postcards => GameObject.FindGameObjectsWithTag("pcmenu").Select(p => p.GetComponent<Renderer>()).ToArray();

	[Fact]
	public void MenuShowsPostcardsPerPhotoLeavesGhostsAndStartsItsMusic()
	{
		// A fixed seed keeps the cat's clip sequence, and with it the timing of the photos, the
		// same on every run.
		Random.InitState(7);
		MenuLogicScript menu = null;
		Load("Main-Menu", () => menu = Menu());
		EngineHost.Step();
		// Four postcards are expected to be shown straight after the menu starts.
		Assert.Equal(new[] { true, true, true, true, false, false }, Postcards.Select(r => r.enabled));
		Assert.Equal("menu-track", MusicMgr.musicMgr.m_audioTrackSrc.clip.name);

		// Each photo the cat finishes reveals one more postcard, which slides into its place.
		for (int i = 0; i < 3600 && !Postcards[4].enabled; i++) EngineHost.Step();
		Assert.True(Postcards[4].enabled);
		Assert.False(Postcards[5].enabled);
		// Postcard 4 was built at x = 4 - 3 = 1. After 1.1 seconds its slide is expected to end at
		// that same spot, (1, 3, 0).
		EngineHost.Run(1.1f);
		Assert.Equal(new Vector3(1, 3, 0), Postcards[4].transform.position);

		// Pressing the mouse at world (2, -4) puts a ghost there and starts the drag particles.
		// The particles then follow the move and stop on release.
		EngineHost.MouseDown(Scenes.Screen(2, -4));
		EngineHost.Step();
		Assert.Equal(new Vector3(2, -4, 0), Ghosts[0].transform.position);
		Assert.True(Ghosts[0].GetComponent<Renderer>().enabled);
		Assert.True(menu.particlesDrag.isPlaying);
		EngineHost.MouseMove(Scenes.Screen(3, -5));
		EngineHost.Step();
		Assert.Equal(new Vector3(3, -5, 0), menu.particlesDrag.transform.position);
		EngineHost.MouseUp(Scenes.Screen(3, -5));
		EngineHost.Step();
		Assert.False(menu.particlesDrag.isPlaying);

		// While the pointer is over UI, a tap shows no ghost and starts no particles.
		EngineHost.PointerOverUI = true;
		Tap(0, 0);
		Assert.False(Ghosts[1].GetComponent<Renderer>().enabled);
		Assert.False(menu.particlesDrag.isPlaying);

		menu.GotoNodemap();
		EngineHost.Step();
		Assert.Equal("Story1", ActiveScene);
		// Going to the node map is expected to open Story1 and to clear any postcard return by
		// setting postcardReturnId to -1.
		Assert.Equal(-1, LevelProgressControl.control.postcardReturnId);
	}

	[Fact]
	public void MenuQueuesItsTrackBehindAnotherAndOpensOptionsAndShop()
	{
		MenuLogicScript menu = null;
		Load("Title", Scenes.Title);
		// The postcard track is started on Title. The menu must let it keep playing at first, then
		// switch to the menu track at full volume within 1.1 seconds.
		MusicMgr.musicMgr.PlayTrack(1, true);
		Load("Main-Menu", () => menu = Menu());
		EngineHost.Step();
		Assert.Equal("postcard-track", MusicMgr.musicMgr.m_audioTrackSrc.clip.name);
		EngineHost.Run(1.1f);
		Assert.Equal("menu-track", MusicMgr.musicMgr.m_audioTrackSrc.clip.name);
		Assert.Equal(1f, MusicMgr.musicMgr.m_audioTrackSrc.volume);

		menu.GotoOptions();
		EngineHost.Step();
		Assert.Equal("Options", ActiveScene);
		Load("Main-Menu", () => menu = Menu());
		menu.GotoShop();
		EngineHost.Step();
		Assert.Equal("Shoppe", ActiveScene);
	}

	static OptionsLogic Options()
	{
		Common();
		OptionsLogic options = Scenes.Make<OptionsLogic>("OptionsLogic");
		options.soundButton = Scenes.UiButton("ButtonSound");
		options.musicButton = Scenes.UiButton("ButtonMusic");
		options.creditsButton = Scenes.UiButton("ButtonCredits");
		options.backButton = Scenes.UiButton("ButtonBack");
		options.resetButton = Scenes.UiButton("ButtonReset");
		options.dialogAreYouSure = Scenes.Dialog("DialogAreYouSure");
		// The confirm dialog is parked at x = 20. The escape test moves it to the origin to stand
		// for the dialog being shown.
		options.dialogAreYouSure.transform.position = new Vector3(20, 0, 0);
		options.dialogGel = Scenes.Dialog("DialogGel");
		options.particlesDrag = Scenes.Particles("ParticlesDrag");
		options.particlesSounds = Scenes.Particles("ParticlesSounds");
		options.particlesMusic = Scenes.Particles("ParticlesMusic");
		// The sprites are named after AUDIOSTATE's names, so the tests read each button's state
		// from its sprite name.
		options.audioStateSprites = System.Enum.GetNames(typeof(AUDIOSTATE)).Select(n => new Sprite { name = n }).ToArray();
		return options;
	}

	static Button[] Buttons(OptionsLogic o) => new[] { o.soundButton, o.musicButton, o.creditsButton, o.backButton, o.resetButton };

	[Fact]
	public void OptionsToggleTheAudioAndResetTheProgressOnlyWhenConfirmed()
	{
		OptionsLogic options = null;
		Load("Title", Scenes.Title);
		// Sound is muted before options opens, so the sound button starts at AUDIO_SOFF while
		// music starts at MUSIC_SON. Each toggle flips both the mute and the sprite.
		AudioMgr.audioMgr.m_audioClipSrc.mute = true;
		Load("Options", () => options = Options());
		EngineHost.Step();
		Assert.Equal("AUDIO_SOFF", options.soundButton.image.sprite.name);
		Assert.Equal("MUSIC_SON", options.musicButton.image.sprite.name);
		options.ToggleSound();
		options.ToggleMusic();
		Assert.False(AudioMgr.audioMgr.m_audioClipSrc.mute);
		Assert.True(MusicMgr.musicMgr.m_audioTrackSrc.mute);
		Assert.Equal("AUDIO_SON", options.soundButton.image.sprite.name);
		Assert.Equal("MUSIC_SOFF", options.musicButton.image.sprite.name);

		LevelProgressControl progress = LevelProgressControl.control;
		progress.completeArray[3] = progress.starsArray[3] = progress.attemptsTakenArray[3] = 1;
		progress.hintPotCount = 7;
		progress.iapUnlockLevels = true;
		// Saving stores a completed level, stars, attempts, a hint pot of 7 and the unlock
		// purchase. The checks after the reset show which of these survive.
		progress.SaveProgressData();
		PlayerPrefs.SetInt("Story Skip", 1);
		PlayerPrefs.SetInt("SuggestHint", 1);
		// While the confirm dialog slides in, all five buttons are disabled. Answering No enables
		// them again and leaves the progress alone.
		options.ResetDataButton();
		Assert.All(Buttons(options), b => Assert.False(b.interactable));
		Assert.True(options.dialogAreYouSure.GetComponent<Animation>().IsPlaying("Slide-BackDialog-In"));
		options.ResetConfirmNo();
		Assert.All(Buttons(options), b => Assert.True(b.interactable));
		Assert.Equal(1, progress.completeArray[3]);

		options.ResetDataButton();
		// Answering Yes clears level 3 and both PlayerPrefs keys. After reloading, the hint pot of
		// 7 and the unlock purchase are still there.
		options.ResetConfirmYes();
		Assert.All(Buttons(options), b => Assert.True(b.interactable));
		Assert.Equal(0, progress.completeArray[3] + progress.starsArray[3] + progress.attemptsTakenArray[3]);
		Assert.Equal(0, PlayerPrefs.GetInt("Story Skip") + PlayerPrefs.GetInt("SuggestHint"));
		progress.LoadProgressData();
		Assert.Equal(0, progress.completeArray[3]);
		Assert.Equal(7, progress.hintPotCount);
		Assert.True(progress.iapUnlockLevels);
	}

	[Fact]
	public void OptionsEscapeOnAndroidLeavesOnlyWhileTheDialogIsAway()
	{
		Application.platform = RuntimePlatform.Android;
		OptionsLogic options = null;
		Load("Options", () => options = Options());
		// With the dialog on screen, escape keeps the scene at Options. Once the dialog is moved
		// back away, escape leads to Main-Menu.
		options.dialogAreYouSure.transform.position = Vector3.zero;
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step();
		Assert.Equal("Options", ActiveScene);
		options.dialogAreYouSure.transform.position = new Vector3(20, 0, 0);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step();
		Assert.Equal("Main-Menu", ActiveScene);

		Load("Options", () => options = Options());
		options.GotoCredits();
		EngineHost.Step();
		Assert.Equal("Credits", ActiveScene);
	}

	[Fact]
	public void CreditsTapsFadeTheGhostsInTurnAndLeadBackToOptions()
	{
		CreditsScript credits = null;
		Load("Credits", () =>
		{
			Common();
			credits = Scenes.Make<CreditsScript>("Credits");
			credits.particlesDrag = Scenes.Particles("ParticlesDrag");
		});
		// Four taps land at (0,0) to (3,3) with only three ghosts. The fourth tap reuses the ghost
		// placed first, so the ghosts end at 3, 1 and 2.
		for (int i = 0; i < 4; i++) Tap(i, i);
		Assert.Equal(new Vector3(3, 3, 0), Ghosts[0].transform.position);
		Assert.Equal(new Vector3(1, 1, 0), Ghosts[1].transform.position);
		Assert.Equal(new Vector3(2, 2, 0), Ghosts[2].transform.position);
		Assert.False(credits.particlesDrag.isPlaying);
		// Within 1.5 seconds every ghost has faded and its renderer is off.
		EngineHost.Run(1.5f);
		Assert.All(Ghosts, g => Assert.False(g.GetComponent<Renderer>().enabled));

		credits.GotoOptions();
		EngineHost.Step();
		Assert.Equal("Options", ActiveScene);
	}
}
