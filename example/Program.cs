// The start: does the host's part, as Unity would, and plays as a player would.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

EngineHost.Reset();
SceneManager.sceneLoaded += (scene, mode) =>
{
	if (scene.name == "Title") Scenes.Title();
};

SceneManager.LoadScene("Title");
EngineHost.Run(1f);
Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);

EngineHost.MouseDown(Scenes.Screen(0, 0));
EngineHost.Step();
EngineHost.MouseUp(Scenes.Screen(0, 0));
EngineHost.Step();
EngineHost.Step();
Console.WriteLine("Tapped the title; scene: " + SceneManager.GetActiveScene().name + " loaded");
