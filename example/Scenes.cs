// The host's part: what the game's scenes would hold, built in code. Scenes and prefabs are
// Unity assets and are not written; the example and the tests share these builders.
using System;
using UnityEngine;

public static class Scenes
{
	public static GameObject Make(string name, Transform parent, params Type[] types)
	{
		GameObject go = new GameObject(name, types);
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	public static T Make<T>(string name, Transform parent = null, params Type[] types) where T : Component =>
		Make(name, parent, types).AddComponent<T>();

	// The first scene's persistent object: the audio and music players, the progress and ads.
	public static GameObject Persistent()
	{
		GameObject root = Make("Persistent", null, typeof(LevelProgressControl), typeof(AdsUnityMgr));
		AudioMgr audio = Make<AudioMgr>("Audio", root.transform, typeof(AudioSource));
		string[] clips = Enum.GetNames(typeof(AudioMgr.AudioClipId));
		audio.m_audioClips = Array.ConvertAll(clips, n => new AudioClip(n));
		MusicMgr music = Make<MusicMgr>("Music", root.transform, typeof(AudioSource));
		music.m_audioTracks = new[] { new AudioClip("menu-track"), new AudioClip("postcard-track") };
		return root;
	}

	public static Camera MainCamera()
	{
		Camera cam = Make<Camera>("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		return cam;
	}

	public static void Title()
	{
		Persistent();
		MainCamera();
		Make<TitleScript>("Title");
	}

	// The screen point over a world point, for taps and drags.
	public static Vector2 Screen(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
}
