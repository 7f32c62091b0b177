/*
 * Plays whole levels through the game's own code and checks what the HUD, the room's custom
 * properties and the active scene show afterwards. Each test starts a fresh game through TestGame
 * and moves time on only with Host.Frame or Host.Frames, so each assertion depends on how many
 * frames have passed since the step before it. The helpers read room properties, write them
 * through NetworkManager as game code does, and find HUD objects by name. Txt and MsgBox throw
 * when their object is inactive, so a screen that is not shown fails the test at that lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests {
	static GameMode Mode => GameMaster.gameMode;
	/// <summary>
	/// Values come back as object, so callers either cast them or compare them against object
	/// arrays, where a boxed int only equals another boxed int.
	/// </summary>
	static object Prop(string key) { return PhotonNetwork.room.CustomProperties[key]; }
	/// <summary>
	/// The change goes through the game's own room-property update, so tests step frames afterwards
	/// to let the level act on it.
	/// </summary>
	static void SetProp(string key, object value) { NetworkManager.UpdateRoomProperties(key, value); }
	// The level's HUD objects are named after the HUD fields holding them; Find sees active ones only.
	static bool Shown(string name) { return GameObject.Find(name) != null; }
	static string Txt(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
	static string Scene() { return SceneManager.GetActiveScene().name; }
	/// <summary>
	/// The message box's text sits on its second child. Find returns whichever clone it meets
	/// first, so tests destroy an old box before they read a new one.
	/// </summary>
	static string MsgBox() { return GameObject.Find("MsgBox(Clone)").transform.GetChild(1).GetComponent<Text>().text; }

	[Fact]
	public void F12LoadsOfflineTestLevelThroughLoadSceneWithCriminalSpawned() {
		TestGame.Start();
		List<string> loaded = new List<string>();
		// Records the name of every scene loaded while F12 is handled, in order.
		Action<UnityEngine.SceneManagement.Scene, LoadSceneMode> log = (s, m) => loaded.Add(s.name);
		SceneManager.sceneLoaded += log;
		// The finally block unhooks the logger even when the key press throws, so later tests do
		// not keep adding to this list.
		try { TestGame.Press(KeyCode.F12); Host.Frames(3); } finally { SceneManager.sceneLoaded -= log; }
		// F12 goes through the loading scene first and only then reaches the offline level.
		Assert.Equal(new[] { "LoadScene", "TempLevel" }, loaded);
		Assert.True(NetworkManager.isOffline);
		Assert.Equal((Player.PlayerType.Criminal, "Criminals", 1), (GameMaster.myPlayer.GetPlayerType(), Mode.GetTeam(), Mode.offlineCriminals));
		// Precision 1 rounds both values to one decimal place, so the criminal must spawn within
		// about 0.05 of z = 0, far from the police spawn at z = 80 checked in the lobby-team test.
		Assert.Equal(0f, GameMaster.myPlayer.transform.position.z, 1);
		Assert.True(Shown("inGameScreen"));
		// Dying offline counts the death on the player itself and shows the death screen.
		GameMaster.myPlayer.Hit(1000, Vector3.zero, Vector3.forward, false, 0, true);
		// One frame is enough for the player object to be destroyed; Unity's overloaded == makes
		// the destroyed reference compare equal to null.
		Host.Frame();
		Assert.True(GameMaster.myPlayer == null && Shown("deathScreen"));
	}

	[Fact]
	public void HeistRoundsFromStartThroughPoliceWinsToGameOver() {
		TestGame.StartSolo();
		// Select(Prop) yields boxed values in key order, so the start of round 1 must have exactly
		// these types as well as these values.
		Assert.Equal(new object[] { "game", 1, 0, 0, 4, 4 }, new[] { "state", "round", "criminalScore", "copScore", "CL", "ML" }.Select(Prop));
		Assert.Equal(new[] { (-2f, 19f), (-2f, 22f), (2f, 19f), (2f, 22f) },
			GameObject.FindGameObjectsWithTag("MoneyBag").Select(b => (b.transform.position.x, b.transform.position.z)).OrderBy(v => v));
		Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<AIPlayer>().Length);
		Assert.Equal(("5:00", "ROUND 1", "Kill all the criminals"), (Txt("timerText"), Txt("roundDisplayText"), Txt("roundInstructionText")));
		DestructableObject vault = UnityEngine.Object.FindObjectsOfType<DestructableObject>().Single();
		// Reads the vault's private health field by reflection on each call, so it always shows
		// the current value; a renamed field makes GetField return null and the call throw.
		float VaultHealth() { return (float)typeof(DestructableObject).GetField("health", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vault); }
		Assert.Equal(4000f, VaultHealth());
		// After 300 frames the intro panel is gone and the five-minute clock has started counting
		// down, but by less than ten seconds.
		Host.Frames(300);
		Assert.False(Shown("instructionHolder"));
		Assert.Matches("^4:5[0-9]$", Txt("timerText"));
		// An open vault sends the bots for the bags, so it opens just before the round ends.
		vault.Hit(VaultHealth()); Host.Frame();
		Assert.True(vault.destroyed);
		// Setting CL to 0 ends the round: two frames later police have scored once and the MVP
		// announcement names the local player.
		SetProp("CL", 0);
		Host.Frames(2);
		Assert.Equal((1, 0, "1"), ((int)Prop("copScore"), (int)Prop("criminalScore"), Txt("copScoreText")));
		Assert.True(Shown("copWinText"));
		Assert.Equal(("MVP", PhotonNetwork.player.NickName), (Txt("announcementText"), Txt("bottomAnnouncementText")));
		Player first = GameMaster.myPlayer;
		// 252 more frames start round 2. The vault is rebuilt to 4000, the bags and bots are back
		// to four each, and the old player object is replaced by a new one.
		Host.Frames(252);
		Assert.Equal((2, "ROUND 2", 4, 4), ((int)Prop("round"), Txt("roundDisplayText"), (int)Prop("CL"), (int)Prop("ML")));
		Assert.False(Shown("copWinText") || vault.destroyed);
		Assert.Equal(4000f, VaultHealth());
		Assert.True(first == null && GameMaster.myPlayer != null);
		Assert.Equal(4, GameObject.FindGameObjectsWithTag("MoneyBag").Length);
		Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<AIPlayer>().Length);

		// Skipping ahead to round 5 and letting another police win happen shows game over instead
		// of a new round; 250 frames later the game has left the room and returned to the menu.
		SetProp("round", 5);
		Host.Frames(250);
		SetProp("CL", 0);
		Host.Frames(2);
		Assert.True(Shown("gameOverText"));
		Host.Frames(250);
		Assert.Equal(("menu", false), (Scene(), PhotonNetwork.inRoom));
	}

	/// <summary>
	/// Online solo start with a hook that runs before the menu is used, so saved character edits
	/// are in place before the player spawns. The frames between clicks give each step time to
	/// finish.
	/// </summary>
	static void Solo(Action beforeJoin) {
		TestGame.Start();
		beforeJoin();
		MainMenu menu = TestGame.Find<MainMenu>();
		menu.OnOnlineClick(); Host.Frames(3);
		menu.OnCreateMatchClick(); Host.Frames(3);
		menu.OnJoinGameClick(); Host.Frames(5);
	}

	[Fact]
	public void SpawnsLobbyTeamInSavedCharacterAndJoinInProgressChoosesSide() {
		Solo(() => {
			GameMaster.myCustomPoliceCharacter.currentGender = "Female";
			GameMaster.myCustomPoliceCharacter.currentHead = 2;
			GameMaster.myCustomPoliceCharacter.legTex = 1;
		});
		Player p = GameMaster.myPlayer;
		CustomModel cm = p.GetComponentInChildren<CustomModel>();
		// A police player spawns at z = 80, and the team is also stored on the network player.
		Assert.Equal((Player.PlayerType.Police, "Police", 80f), (p.GetPlayerType(), (string)PhotonNetwork.player.CustomProperties["team"], p.transform.position.z));
		// The head's mesh name is built from the saved gender and head index, and the saved leg
		// texture reaches the spawned model.
		Assert.Equal(("CopPlayer_Female head 2", 1, true), (cm.head.GetComponent<SkinnedMeshRenderer>().sharedMesh.name, cm.legs.currentTex, (bool)PhotonNetwork.player.CustomProperties["alive"]));

		// With joinInProgress set, reloading the level shows the side-picking start screen with a
		// free cursor and no spawned player, and the police button is not offered.
		NetworkManager.joinInProgress = true;
		SceneManager.LoadScene("bank");
		Host.Frames(2);
		Assert.True(Shown("startScreen") && Cursor.visible);
		Assert.False(Shown("policeBtn"));
		Assert.True(GameMaster.myPlayer == null);
		int left = (int)Prop("CL");
		// Choosing Criminals spawns the player at the criminal spawn and raises both
		// numOfCriminals and CL by one.
		Mode.ChooseTeam("Criminals");
		Host.Frames(2);
		Assert.False(Shown("startScreen"));
		Assert.Equal((Player.PlayerType.Criminal, "Criminals", 1, left + 1), (GameMaster.myPlayer.GetPlayerType(), (string)PhotonNetwork.player.CustomProperties["team"], (int)Prop("numOfCriminals"), (int)Prop("CL")));
		Assert.Equal(0f, GameMaster.myPlayer.transform.position.z, 1);
	}

	[Fact]
	public void HostMigrationChatPauseErrorAndLeave() {
		TestGame.StartSolo();
		// A master-client switch to the local player shows the migration message, and 110 frames
		// later the game is in round 2.
		Host.Broadcast("OnMasterClientSwitched", PhotonNetwork.player);
		Assert.Equal("HOST MIGRATION...", MsgBox());
		Host.Frames(110);
		Assert.Equal((2, "ROUND 2"), ((int)Prop("round"), Txt("roundDisplayText")));
		// Removed so that the later MsgBox lookup finds the error box and not this one.
		UnityEngine.Object.Destroy(GameObject.Find("MsgBox(Clone)"));

		// The chat key opens the box with its input ready. Return sends the line, which ends up in
		// the shared chat text as name, colon and message.
		TestGame.Press(GameMaster.chatKey);
		InputField input = GameObject.Find("chatInput").GetComponent<InputField>();
		Assert.True(Shown("chatBox") && input.interactable);
		input.text = "hello";
		TestGame.Press(KeyCode.Return);
		Assert.EndsWith(PhotonNetwork.player.name + ": hello\n", NetworkManager.chatText.text);
		// The box closed on Return; the message arriving opens it again, and it hides itself 5 s later.
		Assert.Equal(("", false, true), (input.text, input.interactable, Shown("chatBox")));
		// Still shown after 240 frames and gone 15 frames later, so the hide happens between those
		// two counts.
		Host.Frames(240);
		Assert.True(Shown("chatBox"));
		Host.Frames(15);
		Assert.False(Shown("chatBox"));

		TestGame.Press(KeyCode.Escape);
		Assert.True(Shown("pauseScreen") && Cursor.visible);
		// The pause screen shows the room's name, as stored in room property n.
		Assert.Equal((string)Prop("n"), Txt("pauseText"));
		Mode.ToggleConfirm(true);
		Assert.True(Shown("confirmScreen"));
		// 245 frames after the error the level is still loaded, and by 10 frames later the game
		// has gone back to the menu and left the room.
		GameMaster.hud.ShowError("Lost");
		Assert.Equal("ERROR: Lost", MsgBox());
		Host.Frames(245);
		Assert.Equal("bank", Scene());
		Host.Frames(10);
		Assert.Equal(("menu", false), (Scene(), PhotonNetwork.inRoom));
		// The menu works as on a fresh start: it connects, hosts and starts a new game.
		MainMenu menu = TestGame.Find<MainMenu>();
		menu.OnOnlineClick();
		Host.Frames(3);
		Assert.True(Shown("Help"));
		menu.OnCreateMatchClick();
		Host.Frames(3);
		menu.OnJoinGameClick();
		Host.Frames(5);
		Assert.Equal(("bank", "ROUND 1"), (Scene(), Txt("roundDisplayText")));
	}

	[Fact]
	public void DeathScreenRagdollCameraThenSpectatorCameras() {
		TestGame.StartSolo();
		Player p = GameMaster.myPlayer;
		// The death screen replaces the in-game HUD, the network player is marked not alive, and
		// the ragdoll's own camera takes the view.
		p.Hit(1000, p.transform.position, Vector3.forward, false, 0, true);
		Host.Frame();
		Assert.True(p == null && Shown("deathScreen") && !Shown("inGameScreen"));
		Assert.Equal(("You will respawn next round", false), (Txt("deathSpawnText"), (bool)PhotonNetwork.player.CustomProperties["alive"]));
		Camera ragdollCam = GameMaster.myRagdoll.GetComponentInChildren<Camera>(true);
		Assert.True(ragdollCam.enabled);
		// Spectating starts after the 148th frame but by the 150th: at that point the camera
		// screen shows and the ragdoll camera is turned off.
		Host.Frames(148);
		Assert.False(Shown("cameraOperationScreen"));
		Host.Frames(2);
		Assert.True(Shown("cameraOperationScreen") && !ragdollCam.enabled);
		string first = Txt("spectateText");
		// Exactly one spectator camera is enabled, and the HUD shows that camera's player name.
		Assert.Equal(first, Watching().Single().GetComponent<SpectatorCamera>().playerName);
		// D steps to a different camera and A steps back to the first one.
		TestGame.Press(KeyCode.D);
		Assert.Equal(Watching().Single().GetComponent<SpectatorCamera>().playerName, Txt("spectateText"));
		string second = Txt("spectateText");
		Assert.NotEqual(first, second);
		TestGame.Press(KeyCode.A);
		Assert.Equal(first, Txt("spectateText"));
		// Stepping on to the last camera reaches the bots' own cameras, named after them.
		string[] seen = Enumerable.Range(0, 8).Select(i => { TestGame.Press(KeyCode.D); return Txt("spectateText"); }).ToArray();
		Assert.Contains(TestGame.Find<AIPlayer>().username, seen);

		// The next round brings the player back; a second death opens on the first camera again and D steps to the second.
		Host.Frames(80);
		SetProp("CL", 0);
		Host.Frames(255);
		Assert.False(Shown("deathScreen") || Shown("cameraOperationScreen"));
		Assert.Empty(Watching());
		Assert.True(GameMaster.myPlayer != null && (bool)PhotonNetwork.player.CustomProperties["alive"] && Shown("inGameScreen"));
		p = GameMaster.myPlayer;
		p.Hit(1000, p.transform.position, Vector3.forward, false, 0, true);
		// 151 frames covers the same 1 + 148 + 2 frames that led from the first death to the
		// spectator view.
		Host.Frames(151);
		Assert.Equal(first, Txt("spectateText"));
		TestGame.Press(KeyCode.D);
		Assert.Equal(second, Txt("spectateText"));
	}

	/// <summary>
	/// Enabled cameras tagged SpectateCamera; while spectating, tests expect exactly one of them.
	/// </summary>
	static Camera[] Watching() { return UnityEngine.Object.FindObjectsOfType<Camera>().Where(c => c.enabled && c.CompareTag("SpectateCamera")).ToArray(); }

	// Rules the rounds rest on: bags at 0 end nothing during the intro, a round is scored once, and the clock gives it to police.
	[Fact]
	public void RoundEndRules_BagsCountAfterIntroOnly_ScoredOnce_ClockRunsOutForPolice() {
		TestGame.StartSolo();
		HeistGameMode m = GameMaster.heistGameMode;
		// During the intro, zero bags left gives the announcement but no criminal point.
		m.SetMoneyBagsLeft(0);
		Host.Frame();
		Assert.Equal(("MONEYBAG RETRIEVED!\n", "0 MONEYBAGS LEFT!\n", 0), (Txt("announcementText"), Txt("bottomAnnouncementText"), (int)Prop("criminalScore")));
		Host.Frames(250);
		// After the intro the bag count ends the round for the criminals, and the police end
		// requested right after it is not scored, so the tally stays 1 to 0.
		m.SetMoneyBagsLeft(0);
		m.OnHostRoundEnd("Police");
		Host.Frame();
		Assert.Equal((1, 0, "1"), ((int)Prop("criminalScore"), (int)Prop("copScore"), Txt("criminalScoreText")));
		Assert.True(Shown("criminalWinText") && !Shown("copWinText"));
		// 510 frames carry play into round 2, where a clock set to 0.03 s runs out within 3 frames
		// and gives police the round, leaving the timer at 0:00.
		Host.Frames(510);
		Assert.Equal(2, (int)Prop("round"));
		m.SetMinutesLeft(0);
		m.SetSecondsLeft(0.03f);
		Host.Frames(3);
		Assert.Equal((1, "0:00"), ((int)Prop("copScore"), Txt("timerText")));
		// A short announcement goes away whole once its time runs out.
		Mode.RPC_SendAnnouncement("TOP", "BOTTOM", 0.1f);
		Host.Frames(10);
		Assert.False(GameObject.Find("bottomAnnouncementText").GetComponent<Text>().enabled);
	}

	// Spectating: A stops at the first camera, and a lost camera falls back to the first one left.
	[Fact]
	public void SpectatingStopsAtTheFirstCameraAndALostCameraFallsBack() {
		TestGame.StartSolo();
		// The 250 frames let the intro pass, and 151 frames after death the spectator view is up,
		// as in the death-screen test.
		Host.Frames(250);
		Player p = GameMaster.myPlayer;
		p.Hit(1000, p.transform.position, Vector3.forward, false, 0, true);
		Host.Frames(151);
		string first = Txt("spectateText");
		TestGame.Press(KeyCode.A);
		Assert.Equal(first, Txt("spectateText"));
		// Destroying the watched camera moves the view to another camera within two frames, and
		// the HUD names that camera's player.
		UnityEngine.Object.Destroy(Watching().Single().gameObject);
		Host.Frames(2);
		Assert.NotEqual(first, Txt("spectateText"));
		Assert.Equal(Watching().Single().GetComponent<SpectatorCamera>().playerName, Txt("spectateText"));
		// With every camera gone the view has nothing to fall back to, and no frame throws.
		foreach (GameObject c in GameObject.FindGameObjectsWithTag("SpectateCamera")) UnityEngine.Object.Destroy(c);
		// Clearing the log first means the check sees only what these two frames log.
		Host.Log.Clear();
		Host.Frames(2);
		Assert.DoesNotContain(Host.Log, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void GameStartWithoutPoliceShowsCopLeftError() {
		TestGame.StartSolo();
		// With no police counted, starting the game shows the cop-left error right away, with no
		// frame needed.
		SetProp("numOfPolice", 0);
		Mode.OnGameStart();
		Assert.Equal("ERROR: COP LEFT! Leaving game...", MsgBox());
	}
}
