// The host's part: what the game's scenes would hold, built in code. Scenes and prefabs are
// Unity assets and are not written; the example and the tests share these builders.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Creates the object with the listed components; a null parent leaves it at the scene's root,
/// where the next scene load destroys it unless it is kept on load.
/// </summary>
public static class Scenes
{
	public static GameObject Make(string name, Transform parent, params Type[] types)
	{
		GameObject go = new GameObject(name, types);
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// Returns the added T rather than the object, so callers can set its fields at once; T is
	/// added after the listed types.
	/// </summary>
	public static T Make<T>(string name, Transform parent = null, params Type[] types) where T : Component =>
		Make(name, parent, types).AddComponent<T>();

	// The first scene's persistent object: the audio and music players, the progress and ads.
	public static GameObject Persistent()
	{
		// Built each time Title loads. When Title is loaded again, the new LevelProgressControl
		// finds control already set and destroys its own root, so the progress held by the first
		// one carries on.
		GameObject root = Make("Persistent", null, typeof(LevelProgressControl), typeof(AdsUnityMgr));
		AudioMgr audio = Make<AudioMgr>("Audio", root.transform, typeof(AudioSource));
		// Enum.GetNames lists the names in the order of their values, so clip i is named after the
		// id with the i-th value.
		string[] clips = Enum.GetNames(typeof(AudioMgr.AudioClipId));
		audio.m_audioClips = Array.ConvertAll(clips, n => new AudioClip(n));
		MusicMgr music = Make<MusicMgr>("Music", root.transform, typeof(AudioSource));
		// Index 0 is MusicTracks.MUSIC_MENU, the one track the enum names.
		music.m_audioTracks = new[] { new AudioClip("menu-track"), new AudioClip("postcard-track") };
		return root;
	}

	public static Camera MainCamera()
	{
		Camera cam = Make<Camera>("Main Camera");
		// Camera.main finds the camera by this tag. With the default size 10 and the 640 by 960
		// screen that EngineHost.Reset sets, the view spans about 13.3 wide and 20 high about the
		// camera.
		cam.tag = "MainCamera";
		// With x and y at 0, world (0, 0) sits at the screen centre, (320, 480).
		cam.transform.position = new Vector3(0, 0, -10);
		return cam;
	}

	public static void Title()
	{
		// Uses the same builder as the persistent object, so a later visit to Title builds a
		// second copy for the singletons to weed out.
		Persistent();
		MainCamera();
		Make<TitleScript>("Title");
	}

	public static T Ui<T>(string name, Transform parent = null) where T : Component => Make<T>(name, parent, typeof(RectTransform));

	public static Button UiButton(string name, Transform parent = null) => Make<Button>(name, parent, typeof(RectTransform), typeof(Image));

	public static GameObject Dialog(string name) => Make(name, null, typeof(SpriteRenderer), typeof(Animation));

	public static ParticleSystem Particles(string name, Transform parent = null) => Make<ParticleSystem>(name, parent, typeof(Renderer));

	/// <summary>
	/// new int[count] only sets the length; each element is its own Sprite, and all of them share
	/// the one name.
	/// </summary>
	public static Sprite[] Sprites(string name, int count) =>
		Array.ConvertAll(new int[count], i => new Sprite { name = name });

	public static T Tagged<T>(string name, string tag, Vector3 at, params Type[] types) where T : Component
	{
		T c = Make<T>(name, null, types);
		c.tag = tag;
		c.transform.position = at;
		return c;
	}

	public static void GhostPieces(int count)
	{
		// Each ghost starts at the origin with its renderer off.
		for (int i = 0; i < count; i++)
			Tagged<GhostFadeScript>("Ghost" + i, "ghostpiece", Vector3.zero, typeof(SpriteRenderer)).GetComponent<Renderer>().enabled = false;
	}

	// The puzzle scene "P-Generic": a 4 x 4 grid about the origin, the tray below y -4.
	public static MainLogic Puzzle()
	{
		MainCamera();
		Make<EventSystem>("EventSystem");
		PuzzlePrefabs();
		GameObject divider = Make("TrayDivider", null);
		divider.tag = "traydivide";
		divider.transform.position = new Vector3(0, -4, 0);
		// The five tray points sit at x -5, -2.5, 0, 2.5 and 5 (i = 4 gives -5 + 10) and y -7,
		// below the divider at y -4. On screen that y is 144, because the viewport y is (-7 / 10 +
		// 1) / 2 = 0.15 of 960.
		for (int i = 0; i < 5; i++)
			Tagged<TrayPointScript>("TrayPoint" + i, "traypoints", new Vector3(-5 + 2.5f * i, -7, 0)).transform.parent = divider.transform;
		GhostPieces(3);
		// The stars sit at y 6 and the butterflies at y -8, with each set of three at x -1, 0 and
		// 1.
		for (int i = 0; i < 3; i++)
		{
			Tagged<Animation>("EmptyStar" + i, "EmptyStars", new Vector3(i - 1, 6, 0));
			Tagged<RadialParticlesScript>("FullStar" + i, "FullStars", new Vector3(i - 1, 6, 0), typeof(SpriteRenderer), typeof(ParticleSystem))
				.GetComponent<Renderer>().enabled = false;
			Tagged<ButterflyScript>("Butterfly" + i, "butterfly", new Vector3(i - 1, -8, 0), typeof(SpriteRenderer), typeof(Animator));
		}
		// The cat has a box collider of its own, so Physics2D.Raycast can hit it at (4, 5).
		Make("Cat", null, typeof(SpriteRenderer), typeof(BoxCollider2D)).transform.position = new Vector3(4, 5, 0);

		// PuzzleLoader is on the same object, so puzzle.GetComponent<PuzzleLoader>() in the
		// example reaches it through MainLogic.
		MainLogic main = Make("PuzzleLogic", null, typeof(PuzzleLoader)).AddComponent<MainLogic>();
		main.guiTimerText = Ui<Text>("TimerText");
		main.piecesOkText = Ui<GUIText>("PiecesOkText");
		main.movesText = Ui<Text>("MovesText");
		main.goesText = Ui<Text>("GoesText");
		main.titleText = Ui<Text>("TitleText");
		main.hintNumText = Ui<Text>("HintNumText");
		main.clearedText = Ui<Text>("ClearedText");
		main.clearedText.gameObject.AddComponent<Animation>();
		main.debugText = Ui<GUIText>("DebugText");
		main.hintButton = UiButton("ButtonHint");
		main.hintButton.gameObject.AddComponent<Animation>();
		main.backButton = UiButton("ButtonBack");
		main.shareViaFBButton = UiButton("ButtonShare");
		main.shareViaFBButton.gameObject.SetActive(false);
		main.dialogAreYouSure = Dialog("DialogAreYouSure");
		main.dialogAdvertHint = Dialog("DialogAdvertHint");
		UiButton("ButtonUse", main.dialogAdvertHint.transform);
		UiButton("ButtonReveal", main.dialogAdvertHint.transform);
		main.dialogPremiumHint = Dialog("DialogPremiumHint");
		main.dialogSuggestHint = Dialog("DialogSuggestHint");
		main.dialogGel = Dialog("DialogGel");
		main.dialogComplete = Dialog("DialogComplete");
		main.completeSprite = Make("CompleteSprite", null, typeof(SpriteRenderer), typeof(FadeInScript), typeof(Animation));
		main.completeSprite.GetComponent<Renderer>().enabled = false;
		EmoticonScript emoticon = Make<EmoticonScript>("Emoticon", null, typeof(SpriteRenderer));
		// Uses the same ordering as the audio clips: one sprite per EmoticonType, in the order of
		// the values, each named after its type.
		emoticon.emoticonSprites = Array.ConvertAll(Enum.GetNames(typeof(EmoticonScript.EmoticonType)), n => new Sprite { name = n });
		main.emoticonSprite = emoticon.gameObject;
		main.particlesDrag = Particles("ParticlesDrag");
		main.particlesCascade = Particles("ParticlesCascade");
		main.particlesPlacePiece = Particles("ParticlesPlacePiece");
		// Four hint-count sprites that share one name.
		main.hintCountSprites = Sprites("hint-count", 4);
		return main;
	}

	// Prefabs are assets: registered, not placed in the scene.
	static void PuzzlePrefabs()
	{
		// new GameObject puts each prefab in the scene list. RegisterPrefab then takes it and its
		// children back out and marks them as assets, so Wake passes them over and only copies
		// made from them run their scripts.
		EngineHost.RegisterPrefab("Prefabs/Piece-Prefab", new GameObject("Piece", typeof(PieceScript)));
		EngineHost.RegisterPrefab("Prefabs/PieceBG-Prefab", new GameObject("PieceBG"));
		// Registers one cell prefab and one background prefab for each of the 16 cells of the 4 x
		// 4 grid, cell0 to cell15. Only the cells get colliders, so a raycast can hit a cell but
		// never its background.
		for (int i = 0; i < 16; i++)
		{
			EngineHost.RegisterPrefab("Prefabs/cell" + i + "-prefab", new GameObject("cell" + i, typeof(SpriteRenderer), typeof(BoxCollider2D)));
			EngineHost.RegisterPrefab("Prefabs/cell" + i + "-bg-prefab", new GameObject("cell" + i + "-bg", typeof(SpriteRenderer)));
		}
		GameObject fill = new GameObject("cell-diag-fill", typeof(SpriteRenderer));
		fill.GetComponent<Renderer>().enabled = false;
		EngineHost.RegisterPrefab("Prefabs/cell-diag-fill", fill);
	}

	// A press and release at one world point, as a player's tap; the point is taken before the
	// tap, since a scene it loads has a camera of its own.
	public static void Tap(float x, float y)
	{
		// Tap(0, 0) under the main camera gives the screen point (320, 480).
		Vector2 at = Screen(x, y);
		EngineHost.MouseDown(at);
		// The press and the release each get a frame of their own, and one more frame follows the
		// release.
		EngineHost.Step();
		EngineHost.MouseUp(at);
		EngineHost.Step();
	}

	// Drags with the mouse as a player would: press, move over several frames, release.
	public static void Drag(Vector3 from, Vector3 to, int frames = 10)
	{
		EngineHost.MouseDown(Screen(from.x, from.y));
		EngineHost.Step();
		// Frame i moves the pointer i / frames of the way. From (0, -7) to (1, 1) with 10 frames,
		// i = 5 puts it at (0.5, -3), and i = frames lands exactly on the end point.
		for (int i = 1; i <= frames; i++)
		{
			EngineHost.MouseMove(Screen(from.x + (to.x - from.x) * i / frames, from.y + (to.y - from.y) * i / frames));
			EngineHost.Step();
		}
		EngineHost.MouseUp(Screen(to.x, to.y));
		// Runs some 90 frames at 1/60 s after the release, so the piece can settle before the next
		// drag starts.
		EngineHost.Run(1.5f);
	}

	// The screen point over a world point, for taps and drags.
	public static Vector2 Screen(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
}
