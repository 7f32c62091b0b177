using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game as the example does, in a fresh working folder (the data file and the prefs live there).
/// </summary>
static class TestGame {
	public static string Folder;

	public static void Start(string folder = null) {
		Folder = folder ?? Path.Combine(Path.GetTempPath(), "heist-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Folder);
		Directory.SetCurrentDirectory(Folder);
		Restart();
	}

	/// <summary>A new start in the same folder: everything goes but the files.</summary>
	public static void Restart() {
		Host.Reset();
		Prefabs.RegisterAll();
		MenuScene.RegisterPrefabs();
		Host.BuildScene = Scenes.Build;
		SceneManager.LoadScene("menu");
		Host.Frame();
	}

	/// <summary>The offline test level, as F12 in the menu loads it; the player is a criminal.</summary>
	public static void StartOffline() {
		Start();
		Press(KeyCode.F12);
		Host.Frames(3);
	}

	/// <summary>An online solo game in "bank": connect, host a room, "Start Solo"; the player is police.</summary>
	public static void StartSolo() {
		Start();
		MainMenu menu = Find<MainMenu>();
		menu.OnOnlineClick();
		Host.Frames(3);
		menu.OnCreateMatchClick();
		Host.Frames(3);
		menu.OnJoinGameClick();
		Host.Frames(5);
	}

	public static T Find<T>() where T : UnityEngine.Object {
		return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();
	}

	public static void Press(KeyCode key, int frames = 1) {
		Input.SetKey(key, true);
		Host.Frames(frames);
		Input.SetKey(key, false);
		Host.Frame();
	}
}
