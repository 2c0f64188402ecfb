using UnityEngine;
using Xunit;

// The persistent managers: progress, audio and music.
public class ProgressTests : EngineTest
{
	void Restart()
	{
		EngineHost.Reset();
		Application.persistentDataPath = dataPath;
		Load("Title", Scenes.Title);
	}

	// The first scene again: its persistent object comes a second time and must go.
	static GameObject Reenter()
	{
		GameObject second = null;
		Load("Title", () => second = Scenes.Persistent());
		EngineHost.Step();
		return second;
	}

	[Fact]
	public void ProgressOutlivesScenesAndRestartsAndASecondCopyGoes()
	{
		Load("Title", Scenes.Title);
		LevelProgressControl first = LevelProgressControl.control;
		Assert.Equal(2, first.hintPotCount);
		first.completeArray[25] = 1;
		first.starsArray[25] = 2;
		first.attemptsTakenArray[25] = 3;
		first.postcardCompleteStateArray[2] = 1;
		first.iapDisableAds = true;
		first.SaveProgressData();

		Assert.True(Reenter() == null);
		Assert.Same(first, LevelProgressControl.control);
		Assert.True(first);

		Restart();
		LevelProgressControl next = LevelProgressControl.control;
		Assert.NotSame(first, next);
		Assert.Equal((1, 2, 3, 1), (next.completeArray[25], next.starsArray[25], next.attemptsTakenArray[25], next.postcardCompleteStateArray[2]));
		Assert.True(next.iapDisableAds);
		Assert.False(next.iapUnlockLevels);
	}

	[Fact]
	public void TheHintPotIsCappedHiddenLikeThePostcardWritesItAndFreeOncePerDay()
	{
		Load("Title", Scenes.Title);
		LevelProgressControl progress = LevelProgressControl.control;
		progress.RewardHintPot(200);
		Assert.Equal(LevelProgressControl.HintPotMax, progress.hintPotCount);
		Assert.Equal((99 ^ LevelProgressControl.CipherKey).ToString(), PlayerPrefs.GetString("PuzzleColorKey"));

		progress.RewardHintPot(-90);
		Assert.True(progress.CheckHintPot());
		progress.IncrementHintPot();
		Assert.Equal(10, progress.hintPotCount);
		Assert.False(progress.CheckHintPot());
		progress.freeHintDay--;
		Assert.True(progress.CheckHintPot());

		PlayerPrefs.SetString("PuzzleColorKey", (42 ^ LevelProgressControl.CipherKey).ToString());
		PlayerPrefs.Save();
		Restart();
		Assert.Equal(42, LevelProgressControl.control.hintPotCount);
		Assert.False(LevelProgressControl.control.CheckHintPot());
	}

	[Fact]
	public void ClipsAndTracksPlayAndAPendingTrackFollowsTheFade()
	{
		Load("Title", Scenes.Title);
		AudioMgr audio = AudioMgr.audioMgr;
		MusicMgr music = MusicMgr.musicMgr;
		Assert.True(Reenter() == null);
		Assert.Same(audio, AudioMgr.audioMgr);
		Assert.Same(music, MusicMgr.musicMgr);
		Assert.True(audio && music);

		AudioSource clips = audio.m_audioClipSrc;
		audio.PlayClip(4, true);
		Assert.Equal((audio.m_audioClips[4], true, true), (clips.clip, clips.loop, clips.isPlaying));
		audio.PlayClipOneShot(6);
		Assert.Equal(audio.m_audioClips[6], clips.played[clips.played.Count - 1]);
		Assert.Equal(audio.m_audioClips[4], clips.clip);
		audio.StopClip(4);
		Assert.False(clips.isPlaying);
		Assert.NotSame(clips, music.m_audioTrackSrc);

		AudioSource tracks = music.m_audioTrackSrc;
		music.PlayTrack(1, false);
		music.PreparePendingTrack(0, true);
		music.FadeOutTrack();
		EngineHost.Run(0.5f);
		Assert.InRange(tracks.volume, 0.4f, 0.6f);
		Assert.Equal(music.m_audioTracks[1], tracks.clip);
		EngineHost.Run(0.55f);
		Assert.Equal((music.m_audioTracks[0], true, 1f, true), (tracks.clip, tracks.loop, tracks.volume, tracks.isPlaying));
		Assert.Equal(MusicMgr.MusicTracks.MUSIC_MENU, music.currentTrack);
	}
}
