using UnityEngine;
using Xunit;

public class TitleTests : EngineTest
{
	[Fact]
	public void TapOpensTheMenuAfterTheIntroClip()
	{
		Load("Title", Scenes.Title);
		EngineHost.Run(0.5f);

		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal(1, TimesPlayed(AudioMgr.AudioClipId.CLIP_LOADING));
		Assert.Equal("Title", ActiveScene);
		Tap(0, 0);
		Assert.Equal("Main-Menu", ActiveScene);
		Assert.False(EngineHost.HasQuit);
	}

	[Fact]
	public void EscapeQuitsOnAndroid()
	{
		Application.platform = RuntimePlatform.Android;
		Load("Title", Scenes.Title);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step();

		Assert.True(EngineHost.HasQuit);
		Assert.Equal("Title", ActiveScene);
	}
}
