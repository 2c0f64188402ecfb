using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one global engine, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a reset engine with its own PlayerPrefs folder, and fails if a script
/// threw during its frames.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected EngineTest()
	{
		EngineHost.Reset();
		Application.persistentDataPath = dataPath;
	}

	public virtual void Dispose()
	{
		Assert.Empty(EngineHost.Errors);
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}

	protected static string ActiveScene => SceneManager.GetActiveScene().name;

	// Loads a scene the way the game does, with the builder standing in for the scene asset once.
	protected static void Load(string scene, Action build)
	{
		System.Action<Scene, LoadSceneMode> once = null;
		once = (s, m) => { SceneManager.sceneLoaded -= once; build(); };
		SceneManager.sceneLoaded += once;
		SceneManager.LoadScene(scene);
		EngineHost.Step();
	}

	protected static void Tap(float x, float y) => Scenes.Tap(x, y);

	protected static int TimesPlayed(AudioMgr.AudioClipId clip) =>
		AudioMgr.audioMgr.m_audioClipSrc.played.Count(c => c.name == clip.ToString());
}
