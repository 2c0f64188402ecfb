/*
 * Builds the Observatory postcard scene for pack 1 with four flip cards and three puzzle pieces.
 * It then checks flipping, puzzle selection, returns from a level, the pack dialogs, the daily
 * free hint and adverts. Pack 1's levels are 12 to 23, and Complete and ReturnFrom add that offset
 * of 12. Open keeps LevelProgressControl.control when it already exists, so values set before a
 * reopen carry over.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The postcard of pack 1, "Observatory", with three of its twelve puzzles laid out.
public class PostcardTests : EngineTest
{
	const string Scene = "Postcard-Observatory";
	PostcardLogic postcard;
	LevelProgressControl progress;

	void Open()
	{
		if (LevelProgressControl.control == null) Load("Title", Scenes.Title);
		progress = LevelProgressControl.control;
		Load(Scene, () =>
		{
			Scenes.Persistent();
			Scenes.MainCamera();
			Scenes.Make<EventSystem>("EventSystem");
			postcard = Scenes.Make<PostcardLogic>("PostcardLogic");
			postcard.postcardName = "Observatory";
			postcard.postcardIndex = 1;
			// Puzzle names run from "01" to "12".
			postcard.puzzleNames = Enumerable.Range(1, 12).Select(i => i.ToString("00")).ToArray();
			postcard.postcardMainGO = Card("Observatory_Postcard");
			// A 12 by 16 collider makes the tap at (0, 5) land on the main card.
			postcard.postcardMainGO.AddComponent<BoxCollider2D>().size = new Vector2(12, 16);
			postcard.postcardFlipGO = Card("PostcardFlip");
			postcard.postcardDropGO = Card("PostcardDrop");
			postcard.postcardDropFlipGO = Card("PostcardDropFlip");
			for (int i = 0; i < 3; i++)
			{
				// Puzzles 1 to 3 sit at x = -3, 0 and 3 with z = -1. Each starts hidden with its
				// collider off, and the flip is expected to turn them on.
				PuzzleSelectScript puzzle = Scenes.Tagged<PuzzleSelectScript>("Observatory-0" + (i + 1), "puzzles", new Vector3(3 * i - 3, 0, -1), typeof(SpriteRenderer), typeof(BoxCollider2D));
				puzzle.GetComponent<Renderer>().enabled = puzzle.GetComponent<BoxCollider2D>().enabled = false;
				// Each puzzle has three stars and three empty star slots as disabled children,
				// found by name through Lit.
				foreach (string star in new[] { "starL", "starM", "starR", "starLempty", "starMempty", "starRempty" })
					Scenes.Make<SpriteRenderer>(star, puzzle.transform).enabled = false;
			}
			postcard.completeStamp = Scenes.Make("CompleteStamp", null, typeof(SpriteRenderer));
			postcard.dialogBox = Scenes.Dialog("DialogBox");
			postcard.dialogGel = Scenes.Dialog("DialogGel");
			postcard.dialogText = Scenes.Ui<Text>("DialogText");
			postcard.dialogTextPartial = "partial";
			postcard.dialogTextComplete = "complete";
			postcard.dialogTextFreeHint = "free hint";
			postcard.dialogImageBonusHints = Scenes.Ui<Image>("BonusHints");
			postcard.awardParticles = Scenes.Make("AwardParticles", null, typeof(ParticleSystem), typeof(RadialParticlesScript));
			postcard.puzzlesClearedText = Scenes.Ui<Text>("ClearedText");
			postcard.storytextImage = Scenes.Ui<Image>("StoryText");
			postcard.flipButton = Scenes.UiButton("ButtonFlip");
			postcard.backButton = Scenes.UiButton("ButtonBack");
			postcard.collectButton = Scenes.UiButton("ButtonCollect");
			// The collect button starts inactive, and the free-hint test expects the flip to
			// activate it.
			postcard.collectButton.gameObject.SetActive(false);
		});
		EngineHost.Step();
	}

	static GameObject Card(string name) => Scenes.Make(name, null, typeof(SpriteRenderer), typeof(FlipPostcardScript));

	static GameObject Puzzle(int n) => GameObject.FindGameObjectsWithTag("puzzles").Single(p => p.name == "Observatory-0" + n);

	static bool Lit(int n, string star) => Puzzle(n).transform.Find(star).GetComponent<Renderer>().enabled;

	void Complete(int levels)
	{
		for (int i = 0; i < levels; i++) progress.completeArray[12 + i] = 1;
	}

	void ReturnFrom(int level)
	{
		progress.isReturningFromLevel = true;
		// A return from level 12 + n means puzzle n + 1. ReturnFrom(1) is level 13, and the burst
		// is expected on Observatory-02.
		progress.puzzleReturnId = 12 + level;
		Open();
		// One second is enough for the automatic flip on return.
		EngineHost.Run(1f);
	}

	[Fact]
	public void ATapFlipsTheCardsAndAPuzzleChosenOpensItsLevel()
	{
		Load("Title", Scenes.Title);
		LevelProgressControl.control.completeArray[13] = 1;
		// Level 13 is puzzle 2. With two stars, its left and middle stars are lit, the right star
		// is dark and the empty right slot is lit.
		LevelProgressControl.control.starsArray[13] = 2;
		Open();
		Tap(0, 5);
		EngineHost.Run(1f);
		FlipPostcardScript[] cards = new[] { postcard.postcardMainGO, postcard.postcardFlipGO, postcard.postcardDropGO, postcard.postcardDropFlipGO }
			.Select(c => c.GetComponent<FlipPostcardScript>()).ToArray();
		Assert.All(cards, c => Assert.True(c.isFlipped));
		Assert.True(Puzzle(1).GetComponent<BoxCollider2D>().enabled);
		Assert.Equal((true, 1f), (Puzzle(1).GetComponent<Renderer>().enabled, Puzzle(1).GetComponent<Renderer>().material.color.a));
		Assert.Equal(1f, Puzzle(1).GetComponent<Renderer>().material.GetFloat("_EffectBlend"));
		Assert.Equal(0f, Puzzle(2).GetComponent<Renderer>().material.GetFloat("_EffectBlend"));
		Assert.Equal((true, true, false, true), (Lit(2, "starL"), Lit(2, "starM"), Lit(2, "starR"), Lit(2, "starRempty")));
		Assert.False(Lit(1, "starL"));
		Assert.EndsWith("Pieces Repaired 1/12", postcard.puzzlesClearedText.text);
		Assert.False(postcard.postcardMainGO.GetComponent<Renderer>().enabled);

		// Tapping puzzle 3 at (3, 0) is expected to open P-Generic. It records level 12 + 2 = 14,
		// the puzzle's name and this scene as the origin.
		Tap(3, 0);
		Assert.Equal("P-Generic", ActiveScene);
		Assert.Equal(14, progress.currentLevelId);
		Assert.Equal("Observatory-03", progress.puzzleBasename);
		Assert.Equal(Scene, progress.postcardOrigin);
	}

	[Fact]
	public void AReturnFlipsAtOnceBurstsOnThePuzzleAndShowsEachPackDialogOnce()
	{
		Load("Title", Scenes.Title);
		progress = LevelProgressControl.control;
		Complete(LevelProgressControl.LevelsToUnlock);
		ReturnFrom(1);
		Assert.True(postcard.postcardMainGO.GetComponent<FlipPostcardScript>().isFlipped);
		Assert.Equal(Puzzle(2).transform.position, postcard.awardParticles.transform.position);
		Assert.True(postcard.awardParticles.GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal("partial", postcard.dialogText.text);
		// Pack 1's dialog state becomes 1, and the saved comma-separated array starts with pack
		// 0's 0 followed by this 1.
		Assert.Equal(1, progress.postcardCompleteStateArray[1]);
		Assert.StartsWith("0,1,", PlayerPrefs.GetString("postcardCompleteStateArray"));
		// Back stays disabled until the dialog is cleared.
		Assert.False(postcard.backButton.interactable);
		postcard.ClearDialog();
		Assert.True(postcard.backButton.interactable);
		Assert.True(postcard.dialogBox.GetComponent<Animation>().IsPlaying("Slide-PC-Dialog-Out"));

		ReturnFrom(1);
		// A second return in the same state shows no dialog, so each state's dialog appears only
		// once.
		Assert.Equal("", postcard.dialogText.text ?? "");

		Complete(12);
		// With all twelve levels complete, the return from level 23 shows the complete dialog. It
		// moves the state to 2, leaves a hint pot of 5, shows the bonus hint image and turns on
		// the stamp.
		ReturnFrom(11);
		Assert.Equal("complete", postcard.dialogText.text);
		Assert.Equal(2, progress.postcardCompleteStateArray[1]);
		Assert.Equal(5, progress.hintPotCount);
		Assert.True(postcard.dialogImageBonusHints.enabled);
		Assert.True(postcard.completeStamp.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void TheFreeHintIsOfferedOnceADay()
	{
		Open();
		postcard.FlipToBackSide();
		EngineHost.Run(1f);
		Assert.True(postcard.collectButton.gameObject.activeSelf);
		// Collecting the free hint leaves 3 in the pot, shows its dialog and hides the button.
		postcard.CollectHint();
		Assert.Equal(3, progress.hintPotCount);
		Assert.Equal("free hint", postcard.dialogText.text);
		Assert.False(postcard.collectButton.gameObject.activeSelf);

		// A reopen on the same day is expected not to offer the hint again.
		Open();
		postcard.FlipToBackSide();
		EngineHost.Run(1f);
		Assert.False(postcard.collectButton.gameObject.activeSelf);
	}

	[Theory]
	[InlineData(false, 1)]
	[InlineData(true, 0)]
	public void AnAdvertFollowsEnoughPlayTimeUnlessAdsWereBought(bool disabled, int adverts)
	{
		// The stored value is 287462819 plus three times one more than the advert period.
		PlayerPrefs.SetInt("PuzzleStateId", 287462819 + 3 * (LevelProgressControl.adPeriodInSeconds + 1));
		Open();
		progress.iapDisableAds = disabled;
		postcard.FlipToBackSide();
		EngineHost.Run(1f);
		Assert.Equal(adverts, Advertisement.Shown.Count);
		// After the flip, the stored value is expected back at 287462819 exactly, whether or not
		// an advert was shown.
		Assert.Equal(287462819, PlayerPrefs.GetInt("PuzzleStateId"));
	}

	[Fact]
	public void TheBackSideStaysAndTheMapRemembersThePostcard()
	{
		Open();
		postcard.FlipToBackSide();
		EngineHost.Run(1f);
		// A second FlipToBackSide must leave the card on its back side rather than flip it over.
		postcard.FlipToBackSide();
		EngineHost.Run(1f);
		Assert.True(postcard.postcardMainGO.GetComponent<FlipPostcardScript>().isFlipped);

		postcard.GotoNodemap();
		EngineHost.Step();
		Assert.Equal("Hub", ActiveScene);
		// The return id recorded for the map equals this postcard's index, 1.
		Assert.Equal(1, progress.postcardReturnId);
	}
}
