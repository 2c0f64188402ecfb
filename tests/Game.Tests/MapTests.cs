/*
 * Builds the chapter hub and the node map inside Load's build callback. Nodes sit on waypoints,
 * and each node's refSplineRatio is found by sampling the same path the map script walks. The
 * scenes are then driven with Tap, Drag and stepped frames. Both OpenHub and OpenMap rely on the
 * Title scene having created LevelProgressControl.control; the test sets progress on it before the
 * map scene loads. Each build refills marker and dialog, and each open refills nodes.
 * AssertMarkerOn and WalkTo always read the latest scene's objects.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The chapter hub and the node map, walked at the scripts' own speed and 60 frames a second.
public class MapTests : EngineTest
{
	GameObject marker;
	NodeDialogScript dialog;
	GameObject[] nodes;

	/// <summary>
	/// The names are "Node" plus a two-digit pack number, so sorting by name gives pack order. For
	/// example, Node02 sorts before Node10, which would not hold with "Node2".
	/// </summary>
	static GameObject[] Nodes => GameObject.FindGameObjectsWithTag("nodepostcard").OrderBy(n => n.name).ToArray();

	// What both maps hold beside their own script.
	void Common()
	{
		Scenes.Persistent();
		Scenes.MainCamera();
		Scenes.Make<EventSystem>("EventSystem");
		// Two ghost pieces are made for the map scenes, against three in the menu scenes.
		Scenes.GhostPieces(2);
		marker = Scenes.Make("Marker", null, typeof(SpriteRenderer));
		Scenes.Make("MarkerShadow", marker.transform, typeof(SpriteRenderer));
		// The dialog's tag and its 3 by 1.5 collider are what the map test's tap at the dialog's
		// position relies on.
		dialog = Scenes.Make<NodeDialogScript>("NodeDialog", null, typeof(Animation), typeof(BoxCollider2D));
		dialog.tag = "nodedialog";
		dialog.GetComponent<BoxCollider2D>().size = new Vector2(3, 1.5f);
		// The text is the dialog's first child, which Hub and OpenMap both wire as nodeDialogText
		// through GetChild(0).
		Scenes.Make("NodeDialogText", dialog.transform, typeof(TextMesh));
	}

	// Nodes on the waypoints, in pack order; the ratio is measured on the built path by place2d.
	static void Node(int pack, Transform waypoint, Action<Transform, float> place2d)
	{
		// Each node starts at its waypoint's position and is then parented to the waypoint's
		// parent, so a hub node belongs to its chapter's grid.
		NodeSelectScript node = Scenes.Tagged<NodeSelectScript>("Node" + pack.ToString("00"), "nodepostcard", waypoint.position,
			typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animation));
		node.transform.parent = waypoint.parent;
		Scenes.Make("Badge", node.transform, typeof(SpriteRenderer));
		node.targetPostcardSceneName = "Postcard-" + pack;
		node.dialogRevealText = "Pack " + pack;
		// Fourteen score sprites, score0 to score13, are created. The hub test expects score12 and
		// score3 by name.
		node.scoreSprites = Enumerable.Range(0, 14).Select(i => new Sprite { name = "score" + i }).ToArray();
		node.pcAvailableSprite = new Sprite { name = "available" };
		// Only pack 0 starts out available. Every other node starts locked, and the scripts are
		// expected to unlock them from progress.
		node.postcardNodeState = pack == 0 ? NodeSelectScript.PostcardNodeState.PCARD_AVAILABLE : NodeSelectScript.PostcardNodeState.PCARD_LOCKED;
		Transform probe = new GameObject("probe").transform;
		// This is a brute-force search over 2001 ratios, from 0 to 1 in steps of 0.0005. Each
		// ratio is placed on the path through place2d, and the one whose point lies nearest the
		// waypoint is kept.
		node.refSplineRatio = Enumerable.Range(0, 2001).Select(i => i / 2000f)
			.OrderBy(r => { place2d(probe, r); return Vector3.Distance(probe.position, waypoint.position); }).First();
		UnityEngine.Object.Destroy(probe.gameObject);
	}

	HubLogicScript Hub()
	{
		Common();
		HubLogicScript hub = Scenes.Make<HubLogicScript>("HubLogic");
		hub.playerMarker = marker;
		hub.nodeDialog = dialog.gameObject;
		hub.nodeDialogText = dialog.transform.GetChild(0).gameObject;
		hub.nodeDialogGel = Scenes.Dialog("Gel");
		hub.dustTrailParticles = Scenes.Particles("Dust");
		hub.particlesDrag = Scenes.Particles("ParticlesDrag");
		hub.backButton = Scenes.UiButton("Back");
		hub.nextButton = Scenes.UiButton("Next");
		hub.prevButton = Scenes.UiButton("Previous");
		hub.prevButton.interactable = false;
		Transform[][] chapters = new Transform[2][];
		// Three hubgrid objects are made but only two chapters are filled. The loop breaks right
		// after creating the third grid, so the slide check later covers three grids.
		for (int g = 0; g < 3; g++)
		{
			GameObject grid = Scenes.Make("Grid" + g, Scenes.Make("GridParent" + g, null).transform, typeof(Animation));
			grid.tag = "hubgrid";
			if (g == 2) break;
			chapters[g] = Enumerable.Range(0, 6).Select(i => Scenes.Make("Waypoint" + i, grid.transform).transform).ToArray();
			// Node 1 sits at a ratio that steps of 2 x 1/60 pass by more than the old 0.01 window.
			for (int i = 0; i < 6; i++) chapters[g][i].position = new Vector3(16 * g + (i % 2 == 0 ? -3 : 3), -8 + 3 * i + (i == 1 ? 1 : 0), 0);
			// Each neighbouring pair of waypoints a, b becomes four points a, a, b, b. A cubic
			// with its control points on its ends is a straight line, so the path is five straight
			// segments made of 20 points.
			Vector3[] path = chapters[g].Zip(chapters[g].Skip(1), (a, b) => new[] { a.position, a.position, b.position, b.position }).SelectMany(p => p).ToArray();
			LTBezierPath bezier = new LTBezierPath(path);
			// Nodes are numbered 6g + i, so chapter 1 holds nodes 6 to 11.
			for (int i = 0; i < 6; i++) Node(6 * g + i, chapters[g][i], bezier.place2d);
		}
		hub.transformArrayCh1 = chapters[0];
		hub.transformArrayCh2 = chapters[1];
		marker.transform.position = chapters[0][0].position;
		return hub;
	}

	HubLogicScript OpenHub()
	{
		// Title is loaded only when no progress exists. A reopen therefore keeps any progress the
		// test set beforehand.
		if (LevelProgressControl.control == null) Load("Title", Scenes.Title);
		HubLogicScript hub = null;
		Load("Hub", () => hub = Hub());
		// The extra frame after loading lets the hub's start-up run before nodes are read.
		EngineHost.Step();
		nodes = Nodes;
		return hub;
	}

	void AssertMarkerOn(int node) => Assert.InRange(Vector3.Distance(marker.transform.position, nodes[node].transform.position), 0, 0.05f);

	[Fact]
	public void TheHubUnlocksNodesWalksToThemAndOpensTheirPostcards()
	{
		Load("Title", Scenes.Title);
		// Completing the first LevelsToUnlock levels is expected to make node 1 available and to
		// give nodes 0 and 2 their score badges.
		for (int i = 0; i < LevelProgressControl.LevelsToUnlock; i++) LevelProgressControl.control.completeArray[i] = 1;
		HubLogicScript hub = OpenHub();
		Assert.Equal(NodeSelectScript.PostcardNodeState.PCARD_AVAILABLE, nodes[1].GetComponent<NodeSelectScript>().postcardNodeState);
		Assert.Equal("available", nodes[1].GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("score12", nodes[2].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("score3", nodes[0].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
		Assert.True(nodes[0].GetComponent<Animation>().IsPlaying("Scale-Node"));

		// Node 2 is still locked, so tapping it plays the not-available clip once and leaves the
		// marker on node 0.
		Tap(nodes[2].transform.position.x, nodes[2].transform.position.y);
		Assert.Equal(1, TimesPlayed(AudioMgr.AudioClipId.CLIP_NODE_NOT_AVAILABLE));
		AssertMarkerOn(0);

		Tap(nodes[1].transform.position.x, nodes[1].transform.position.y);
		// Right after the tap, the marker is already partway between nodes 0 and 1. Half a second
		// later it has arrived and the dialog is sliding in with the pack's text.
		Assert.True(marker.transform.position.y > nodes[0].transform.position.y && marker.transform.position.y < nodes[1].transform.position.y);
		EngineHost.Run(0.5f);
		AssertMarkerOn(1);
		Assert.True(dialog.GetComponent<Animation>().IsPlaying("Slide-Dialog-In"));
		Assert.Equal("Pack 1", dialog.transform.GetChild(0).GetComponent<TextMesh>().text);
		// Ending the slide-in with 0 starts the way into the postcard. The scene is still Hub
		// after 1.2 seconds and becomes Postcard-1 half a second later.
		dialog.SendMessage("NodeDialogEndSlide", 0);
		EngineHost.Run(1.2f);
		Assert.Equal("Hub", ActiveScene);
		EngineHost.Run(0.5f);
		Assert.Equal("Postcard-1", ActiveScene);

		OpenHub();
		// The reopened hub starts with the marker on node 0, so tapping that node opens its
		// postcard at once, without a walk.
		Tap(nodes[0].transform.position.x, nodes[0].transform.position.y);
		Assert.Equal("Postcard-0", ActiveScene);
	}

	[Fact]
	public void TheHubChangesChapterAndComesBackOnTheNodeOfAReturn()
	{
		Load("Title", Scenes.Title);
		// Unlocking levels by purchase makes chapter 2's nodes reachable without completed levels.
		LevelProgressControl.control.iapUnlockLevels = true;
		HubLogicScript hub = OpenHub();
		// The chapter change ends the walk to node 1, and a second swipe during the slide does nothing.
		Tap(nodes[1].transform.position.x, nodes[1].transform.position.y);
		hub.ChapterNext();
		Assert.All(GameObject.FindGameObjectsWithTag("hubgrid"), g => Assert.True(g.GetComponent<Animation>().IsPlaying("Slide-Left-16")));
		Assert.False(marker.GetComponent<Renderer>().enabled);
		Scenes.Drag(new Vector3(8, 0, 0), Vector3.zero);
		// After the slide the marker sits on node 6, the first node of chapter 2. Next is disabled
		// because there is no third chapter.
		AssertMarkerOn(6);
		Assert.False(dialog.GetComponent<Animation>().IsPlaying("Slide-Dialog-In"));
		Assert.True(marker.GetComponent<Renderer>().enabled);
		Assert.False(hub.nextButton.interactable);
		Assert.True(hub.prevButton.interactable);

		// A return id of 7 puts the reopened hub on chapter 2 with the marker on node 7. Node 7 is
		// built at x = 16 + 3 = 19 and is expected at x = 3, one chapter width of 16 to the left.
		LevelProgressControl.control.postcardReturnId = 7;
		hub = OpenHub();
		AssertMarkerOn(7);
		Assert.Equal(3, nodes[7].transform.position.x, 3);
		Assert.False(hub.nextButton.interactable);

		hub.GoBack();
		EngineHost.Step();
		Assert.Equal("Main-Menu", ActiveScene);
	}

	MapLogic OpenMap()
	{
		MapLogic map = null;
		Load("Title", Scenes.Title);
		// Pack p uses levels 12p to 12p + 11. Three levels of pack 0 and all twelve of pack 5
		// (levels 60 to 71) are completed, which gives the expected "3 / 12" and "12 / 12".
		for (int i = 0; i < 3; i++) LevelProgressControl.control.completeArray[i] = 1;
		for (int i = 0; i < 12; i++) LevelProgressControl.control.completeArray[60 + i] = 1;
		Load("Map", () =>
		{
			Common();
			map = Scenes.Make<MapLogic>("MapLogic");
			map.playerMarker = marker;
			map.nodeDialog = dialog.gameObject;
			map.nodeDialogText = dialog.transform.GetChild(0).gameObject;
			map.dustTrailParticles = Scenes.Particles("Dust");
			// Twelve through-points in a zigzag, with a control point at each end; node 2's ratio,
			// like node 1's on the hub, lies between two frames' steps from 0.
			map.transformArray = Enumerable.Range(-1, 14).Select(i => Scenes.Make("Waypoint" + i, null).transform).ToArray();
			// Waypoints alternate between x = 4 and x = -4 and climb 2 units each. Index 1, node
			// 0's waypoint, is at (-4, -8).
			for (int i = 0; i < 14; i++) map.transformArray[i].position = new Vector3(i % 2 == 0 ? 4 : -4, -10 + 2 * i, 0);
			LTSpline spline = new LTSpline(map.transformArray.Select(t => t.position).ToArray());
			for (int i = 0; i < 12; i++) Node(i, map.transformArray[i + 1], spline.place2d);
			// Node 2 is made available by hand so the walk and the dialog can be tried on it.
			Nodes[2].GetComponent<NodeSelectScript>().postcardNodeState = NodeSelectScript.PostcardNodeState.PCARD_AVAILABLE;
			for (int i = 0; i < 12; i++) Scenes.Tagged<Text>("Score" + i.ToString("00"), "nodescore", Vector3.zero, typeof(RectTransform));
			marker.transform.position = map.transformArray[1].position;
		});
		EngineHost.Step();
		nodes = Nodes;
		return map;
	}

	// The last step of a walk stops short of the node; arriving puts the marker on it.
	void WalkTo(int node)
	{
		Tap(nodes[node].transform.position.x, nodes[node].transform.position.y);
		EngineHost.Run(0.5f);
		AssertMarkerOn(node);
	}

	[Fact]
	public void TheMapScoresPacksWalksToNodesAndEntersThroughTheDialog()
	{
		MapLogic map = OpenMap();
		string[] scores = GameObject.FindGameObjectsWithTag("nodescore").OrderBy(s => s.name).Select(s => s.GetComponent<Text>().text).ToArray();
		// Score texts are read in name order: Score00, Score01 and Score05.
		Assert.Equal(("3 / 12", "0 / 12", "12 / 12"), (scores[0], scores[1], scores[5]));

		WalkTo(2);
		Assert.True(dialog.GetComponent<Animation>().IsPlaying("Slide-Dialog-In"));
		// The dialog is expected to sit 2 units below the marker.
		Assert.Equal(marker.transform.position.y - 2, dialog.transform.position.y, 3);
		dialog.SendMessage("NodeDialogEndSlide", 0);
		// A tap at (-8, 0), away from the dialog, sends the dialog out. After that slide ends, the
		// scene stays Map.
		Tap(-8, 0);
		Assert.True(dialog.GetComponent<Animation>().IsPlaying("Slide-Dialog-Out"));
		dialog.SendMessage("NodeDialogEndSlide", 1);
		EngineHost.Step();
		Assert.Equal("Map", ActiveScene);

		WalkTo(0);
		dialog.SendMessage("NodeDialogEndSlide", 0);
		// A tap on the dialog itself, with the slide-in ended, leads into node 0's postcard once
		// the slide-out ends.
		Tap(dialog.transform.position.x, dialog.transform.position.y);
		dialog.SendMessage("NodeDialogEndSlide", 1);
		EngineHost.Step();
		Assert.Equal("Postcard-0", ActiveScene);
	}

	[Fact]
	public void TheMapNodeUnderTheMarkerOpensAtOnceAndTheMenuIsOneTapAway()
	{
		MapLogic map = OpenMap();
		WalkTo(2);
		// Without an end-of-slide message, the dialog stays in its pre-offscreen state. Tapping
		// the node under the marker then opens Postcard-2 at once.
		Assert.Equal(NodeDialogScript.DialogSlideState.SLIDE_PREOFFSCREEN, dialog.dialogSlideState);
		Tap(nodes[2].transform.position.x, nodes[2].transform.position.y);
		Assert.Equal("Postcard-2", ActiveScene);

		map = OpenMap();
		map.GotoMenu();
		EngineHost.Step();
		Assert.Equal("Main-Menu", ActiveScene);
	}
}
