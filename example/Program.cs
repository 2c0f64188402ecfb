// The start: does the host's part, as Unity would, and plays as a player would.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

EngineHost.Reset();
MainLogic puzzle = null;
SceneManager.sceneLoaded += (scene, mode) =>
{
	if (scene.name == "Title") Scenes.Title();
	if (scene.name == "P-Generic") puzzle = Scenes.Puzzle();
};

SceneManager.LoadScene("Title");
EngineHost.Run(1f);
Scenes.Tap(0, 0);
EngineHost.Run(0.1f);
Console.WriteLine("Tapped the title; scene: " + SceneManager.GetActiveScene().name + " loaded");

// As a postcard would: the first puzzle of the first pack.
LevelProgressControl progress = LevelProgressControl.control;
progress.currentLevelId = 0;
progress.puzzleBasename = "Observatory-01";
progress.postcardOrigin = "Postcard-Observatory";
SceneManager.LoadScene("P-Generic");
EngineHost.Run(0.5f);
Console.WriteLine("Puzzle: " + puzzle.titleText.text + " " + puzzle.goesText.text);

// Each piece in the tray goes to its place; held pieces ride touchYOffset above the pointer.
PuzzleLoader loader = puzzle.GetComponent<PuzzleLoader>();
PieceScript[] pieces = GameObject.FindGameObjectsWithTag("pieces").Select(go => go.GetComponent<PieceScript>()).OrderBy(p => p.pieceIndex).ToArray();
foreach (PieceScript piece in pieces.Where(p => p.trayIndex >= 0))
{
	PieceData data = loader.pieceList[piece.pieceIndex];
	Vector3 place = new Vector3(data.worldCol - loader.pX / 2, data.worldRow - loader.pY / 2 - puzzle.touchYOffset, 0);
	Scenes.Drag(piece.transform.position, place);
	Console.WriteLine(puzzle.piecesOkText.text + ", " + puzzle.movesText.text);
}

EngineHost.Run(6f);
int stars = GameObject.FindGameObjectsWithTag("FullStars").Count(s => s.GetComponent<Renderer>().enabled);
Console.WriteLine("Complete: " + puzzle.piecesOkText.text + ", " + puzzle.movesText.text + ", " + stars + " stars");
Console.WriteLine("Saved progress: level 0 complete " + progress.completeArray[0] + ", attempts " + progress.attemptsTakenArray[0] + ", best stars " + progress.starsArray[0] + ", hints " + progress.hintPotCount);

Scenes.Tap(0, 0);
Console.WriteLine("Tapped the finished puzzle; back to " + SceneManager.GetActiveScene().name);
