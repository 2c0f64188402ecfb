using System;
using UnityEngine;
using Xunit;

// The story intro, played with the mouse and stepped time.
public class StoryTests : EngineTest
{
	StoryLogicScript story;

	static GameObject Image(string name, float x, float y, params Type[] types)
	{
		GameObject go = Scenes.Make(name, null, types);
		if (go.GetComponent<Renderer>() == null) go.AddComponent<SpriteRenderer>();
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}

	void Open()
	{
		Type clip = typeof(Animation), clears = typeof(StoryClearPieceScript), box = typeof(BoxCollider2D);
		Load("Title", Scenes.Title);
		Load("Story1", () =>
		{
			Scenes.Persistent();
			Scenes.MainCamera();
			story = Scenes.Make<StoryLogicScript>("StoryLogic");
			story.part1Img = Image("Part1", 0, 7, clears);
			story.globeImg = Image("Story-Globe", 0, -8, box, clip, clears);
			story.globeOutlineImg = Image("GlobeOutline", 0, 5, clip, clears);
			story.part2Img = Image("Part2", 0, 8, clears);
			story.part3Img = Image("Part3", 0, 8, clears);
			story.part4Img = Image("Part4", 0, 8, clip);
			story.part5Img = Image("Part5", 0, 8);
			story.part6Img = Image("Part6", 0, 8);
			story.dragPtrImg = Image("DragPointer", 0, 0, clip);
			story.p1Img = Image("piece1", -4.5f, -9, box, clip, clears);
			story.p2Img = Image("piece2", -1.5f, -9, box, clip, clears);
			story.p3Img = Image("piece3", 1.5f, -9, box, clip, clears);
			story.p4Img = Image("piece4", 4.5f, -9, box, clip, clears);
			story.p1outlineImg = Image("Outline1", -3, 4, clip, clears);
			story.p2outlineImg = Image("Outline2", 3, 4, clip, clears);
			story.p3outlineImg = Image("Outline3", -3, 0, clip, clears);
			story.p4outlineImg = Image("Outline4", 3, 0, clip, clears);
			story.catOutlineImg = Image("CatOutline", 0, 4);
			story.catP1Img = Image("Cat1", -4.5f, -6, box);
			story.catP2Img = Image("Cat2", -1.5f, -6, box);
			story.catP3Img = Image("Cat3", 1.5f, -6, box);
			story.catP4Img = Image("Cat4", 4.5f, -6, box);
			foreach (GameObject cat in new[] { story.catP1Img, story.catP2Img, story.catP3Img, story.catP4Img })
				cat.GetComponent<Renderer>().enabled = cat.GetComponent<Collider2D>().enabled = false;
			story.catP1Target = Image("CatTarget1", -2, 6);
			story.catP2Target = Image("CatTarget2", 2, 6);
			story.catP3Target = Image("CatTarget3", -2, 2);
			story.catP4Target = Image("CatTarget4", 2, 2);
			story.catSlitherImgTop = Image("SlitherTop", 0, 6);
			story.catSlitherImgBottom = Image("SlitherBottom", 0, 2);
			story.catSlitherImgTop.GetComponent<Renderer>().enabled = story.catSlitherImgBottom.GetComponent<Renderer>().enabled = false;
			story.buttonSkip = Scenes.UiButton("ButtonSkip").gameObject;
			story.buttonNext = Scenes.UiButton("ButtonNext").gameObject;
			story.buttonNext.SetActive(false);
			story.particlesStoryFG = Scenes.Particles("StoryFG");
			story.particlesStoryBG = Scenes.Particles("StoryBG");
			story.particlesKitzelFG = Scenes.Particles("KitzelFG");
			story.particlesKitzelBG = Scenes.Particles("KitzelBG");
		});
		EngineHost.Step();
	}

	static bool Shown(GameObject go) => go.GetComponent<Renderer>().enabled;

	static void DragOnto(GameObject piece, GameObject target) => Scenes.Drag(piece.transform.position, target.transform.position);

	[Fact]
	public void TheStoryRevealsItselfAsEachDragStageIsSolved()
	{
		Open();
		Assert.False(story.buttonSkip.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("Story Skip"));
		Assert.False(Shown(story.globeImg));
		EngineHost.Run(2.1f);
		Assert.True(Shown(story.globeImg) && Shown(story.globeOutlineImg) && Shown(story.dragPtrImg));

		Scenes.Drag(story.globeImg.transform.position, new Vector3(0.5f, 4.5f, 0));
		Assert.Equal(story.globeOutlineImg.transform.position, story.globeImg.transform.position);
		Assert.False(Shown(story.dragPtrImg));
		EngineHost.Run(1f);
		Assert.True(Shown(story.p1Img) && Shown(story.p4outlineImg));

		// Dropped on another's outline a piece does not count; on its own it snaps and stays.
		DragOnto(story.p1Img, story.p2outlineImg);
		Assert.Equal(story.p2outlineImg.transform.position, story.p1Img.transform.position);
		Assert.True(story.p1Img.GetComponent<Collider2D>().enabled);
		Scenes.Drag(story.p1Img.transform.position, story.p1outlineImg.transform.position + new Vector3(0.3f, 0.3f, 0));
		Assert.Equal(story.p1outlineImg.transform.position, story.p1Img.transform.position);
		Assert.False(story.p1Img.GetComponent<Collider2D>().enabled);
		DragOnto(story.p2Img, story.p2outlineImg);
		DragOnto(story.p3Img, story.p3outlineImg);
		Assert.False(story.catP1Img.GetComponent<Collider2D>().enabled);
		DragOnto(story.p4Img, story.p4outlineImg);

		EngineHost.Run(11f);
		Assert.False(story.globeImg.activeSelf || story.p4outlineImg.activeSelf || story.part1Img.activeSelf);
		Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);
		Assert.True(Shown(story.catP1Img) && story.catP4Img.GetComponent<Collider2D>().enabled);

		DragOnto(story.catP1Img, story.catP1Target);
		Assert.True(Shown(story.catSlitherImgTop));
		Assert.False(Shown(story.catSlitherImgBottom));
		DragOnto(story.catP2Img, story.catP2Target);
		Assert.True(Shown(story.catSlitherImgBottom));
		DragOnto(story.catP3Img, story.catP3Target);
		DragOnto(story.catP4Img, story.catP4Target);
		EngineHost.Run(2f);
		Assert.True(Shown(story.part5Img) && Shown(story.part6Img));
		Assert.True(story.particlesKitzelFG.isPlaying);
		Assert.True(story.buttonNext.activeSelf);

		story.SkipScene();
		EngineHost.Step();
		Assert.Equal("Hub", ActiveScene);
		Open();
		Assert.True(story.buttonSkip.activeSelf);
	}
}
