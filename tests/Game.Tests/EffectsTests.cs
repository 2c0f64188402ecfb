/*
 * Exercises the small visual effect components one at a time, each created by On<T> on an object
 * of its own with whatever extra components it needs. Each test drives its component with
 * EngineHost.Step and EngineHost.Run and then checks the renderer's material, the transform or
 * child renderers. The effects tests build their own objects after the reset in EngineTest's
 * constructor. Only the cat test loads the Title scene, so that the audio manager whose played
 * clips TimesPlayed counts exists.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The small effect components, each on an object of its own under stepped frames.
public class EffectsTests : EngineTest
{
	/// <summary>
	/// The object is named after the component type and has no parent. Every listed type is added
	/// beside T, and T itself is returned so the test can call its methods and read its fields
	/// directly.
	/// </summary>
	static T On<T>(params System.Type[] types) where T : Component => Scenes.Make<T>(typeof(T).Name, null, types);

	/// <summary>
	/// Renderer.material needs a renderer on the object, so every component whose material is
	/// checked here is made with typeof(SpriteRenderer).
	/// </summary>
	static Material MaterialOf(Component c) => c.GetComponent<Renderer>().material;

	[Fact]
	public void RotationPulsesAndLayersChangeTheirObject()
	{
		Scenes.MainCamera();
		RotationScript rotation = On<RotationScript>();
		PulseScript pulse = On<PulseScript>(typeof(SpriteRenderer));
		PulseMaterial blend = On<PulseMaterial>(typeof(SpriteRenderer));
		ChangeRenderQueue queue = On<ChangeRenderQueue>(typeof(SpriteRenderer));
		RaiseAboveSprites raise = On<RaiseAboveSprites>(typeof(SpriteRenderer));
		// A single frame runs the components' start-up. After it, the render queue and the sorting
		// layer are expected to be set already.
		EngineHost.Step();
		Assert.Equal(3000, MaterialOf(queue).renderQueue);
		Assert.Equal("AboveSprites", raise.GetComponent<Renderer>().sortingLayerName);

		blend.StartBlending();
		Assert.Equal(0f, MaterialOf(blend).GetFloat("_Blend"), 4);
		// The blend starts at 0 and runs for 14 frames at 60 a second. At that point the pulse
		// alpha is expected to be 0.7.
		EngineHost.Run(14f / 60);
		Assert.Equal(0.7f, MaterialOf(pulse).color.a, 3);
		// While paused the pulse holds its alpha, so the same 0.7 is expected after 16 more
		// frames.
		pulse.Pause(true);
		EngineHost.Run(16f / 60);
		Assert.Equal(0.7f, MaterialOf(pulse).color.a, 3);
		// The blend has now run for 30 frames, and it keeps ramping regardless of the pulse's
		// pause.
		Assert.Equal(0.7f, MaterialOf(blend).GetFloat("_Blend"), 3);
		// StopBlending drops _Blend back to 0 immediately, with no frame stepped in between.
		blend.StopBlending();
		Assert.Equal(0f, MaterialOf(blend).GetFloat("_Blend"), 4);
		// 20 degrees a second over 31 frames.
		Assert.Equal(31 * 20f / 60, rotation.transform.eulerAngles.z, 3);
	}

	[Fact]
	public void TheBounceLightsTheStarsWonAndRestsOnItsTarget()
	{
		BounceToYPosition bounce = On<BounceToYPosition>();
		// The stars are disabled child sprites named Star1 to Star3, which the bounce looks up by
		// name.
		foreach (string star in new[] { "Star1", "Star2", "Star3" })
			Scenes.Make<SpriteRenderer>(star, bounce.transform).enabled = false;
		EngineHost.Step();
		// StartBounce(2) is expected to take effect at once. It places the object at startY,
		// lights Star2 and leaves Star3 dark.
		bounce.StartBounce(2);
		Assert.Equal(bounce.startY, bounce.transform.position.y);
		Assert.True(bounce.transform.Find("Star2").GetComponent<Renderer>().enabled);
		Assert.False(bounce.transform.Find("Star3").GetComponent<Renderer>().enabled);
		// After two seconds, y must lie between targetY and 0.02 above it. The extra half second
		// that follows must not move it, showing the bounce has come to rest.
		EngineHost.Run(2f);
		float y = bounce.transform.position.y;
		Assert.InRange(y, bounce.targetY, bounce.targetY + 0.02f);
		EngineHost.Run(0.5f);
		Assert.Equal(y, bounce.transform.position.y);
	}

	[Fact]
	public void TheLockFadesSlidesAwayAndOpens()
	{
		OpenLock lockSide = On<OpenLock>(typeof(SpriteRenderer));
		lockSide.lockSide = OpenLock.LockSide.LOCK_LEFT;
		EngineHost.Step();
		lockSide.BeginOpenLock();
		// Half a second in, the lock is still locked and about half faded. After another second it
		// has opened, hidden its renderer and slid left.
		EngineHost.Run(0.5f);
		Assert.True(lockSide.isLocked);
		Assert.InRange(MaterialOf(lockSide).color.a, 0.4f, 0.6f);
		EngineHost.Run(1f);
		Assert.False(lockSide.isLocked);
		Assert.False(lockSide.GetComponent<Renderer>().enabled);
		// Each step moves 0.8 times the last: 0.1 (1 - 0.8^20) / 0.2 in all.
		Assert.Equal(-0.494f, lockSide.transform.position.x, 3);
	}

	[Fact]
	public void APostcardFlipsOverHiddenPastNinetyAndBack()
	{
		FlipPostcardScript card = On<FlipPostcardScript>(typeof(SpriteRenderer));
		int calls = 0;
		// The callback counts finished flips: one is expected after the first flip and two after
		// flipping back.
		card.finishFlipCallback = () => calls++;
		EngineHost.Step();
		card.Flip();
		List<(float, bool)> seen = new List<(float, bool)>();
		// Each of 60 single frames records the y angle and whether the renderer is shown. One
		// second is enough for the flip to finish.
		for (int i = 0; i < 60; i++)
		{
			EngineHost.Step();
			seen.Add((card.transform.eulerAngles.y, card.GetComponent<Renderer>().enabled));
		}
		// On every recorded frame, the renderer is visible exactly when the angle is below 90. So
		// the card disappears once it passes edge-on and stays hidden at 180.
		Assert.All(seen, s => Assert.Equal(s.Item1 < 90, s.Item2));
		Assert.Equal((180f, true, 1), (card.transform.eulerAngles.y, card.isFlipped, calls));
		// Flipping back returns the card to 0, clears isFlipped and shows the renderer again.
		card.Flip();
		EngineHost.Run(1f);
		Assert.Equal((0f, false, true, 2), (card.transform.eulerAngles.y, card.isFlipped, card.GetComponent<Renderer>().enabled, calls));
	}

	[Fact]
	public void AButterflyFliesToTheTopOfTheViewAndHides()
	{
		Scenes.MainCamera();
		ButterflyScript butterfly = On<ButterflyScript>(typeof(SpriteRenderer), typeof(Animator));
		// The butterfly starts at y = -8. After one second it is expected to be visible between y
		// = 1 and 3. By 2.5 seconds it should be hidden, its animator stopped, and its y between
		// 9.75 and 10.
		butterfly.transform.position = new Vector3(0, -8, 0);
		EngineHost.Step();
		butterfly.Play();
		Assert.Equal("Flap-Wings", butterfly.GetComponent<Animator>().playingState);
		EngineHost.Run(1f);
		Assert.True(butterfly.GetComponent<Renderer>().enabled);
		Assert.InRange(butterfly.transform.position.y, 1, 3);
		EngineHost.Run(1.5f);
		Assert.False(butterfly.GetComponent<Renderer>().enabled);
		Assert.Null(butterfly.GetComponent<Animator>().playingState);
		Assert.InRange(butterfly.transform.position.y, 9.75f, 10f);
	}

	[Fact]
	public void TheCatPlaysItsClipsTellsOfAPhotoAndSoundsIt()
	{
		// Loading Title first provides the audio manager that TimesPlayed reads.
		Load("Title", Scenes.Title);
		// A fixed seed makes the cat's random clip choices repeat from run to run.
		Random.InitState(3);
		KitzelAnimation cat = On<KitzelAnimation>(typeof(Animator));
		HashSet<string> clips = new HashSet<string>();
		// The loop runs at most 3600 frames, one minute at 60 a second. It stops as soon as the
		// photo animation reports completion and records each frame's playing state.
		for (int i = 0; i < 3600 && !cat.animPhotoComplete; i++)
		{
			EngineHost.Step();
			clips.Add(cat.GetComponent<Animator>().playingState);
		}
		Assert.True(cat.animPhotoComplete);
		Assert.Contains("Kitzel-Photo", clips);
		// The superset comes first: every state seen must be one of the three clips. A frame with
		// no clip playing would add null and fail the check.
		Assert.Subset(new HashSet<string> { "Kitzel-Blink", "Kitzel-Turn", "Kitzel-Photo" }, clips);
		// Calling the callback directly must play the intro clip exactly once.
		cat.KitzelAudioCallback();
		Assert.Equal(1, TimesPlayed(AudioMgr.AudioClipId.CLIP_INTRO_KITZEL));
	}
}
