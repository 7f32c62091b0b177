/*
 * Drives the main menu's online flow: connecting, hosting, the server list, joining public and
 * private rooms, changing region, lobby chat and leaving a room. Connect can seed the listed rooms
 * from a file named by the PHOTON_ROOMS variable, which is read while OnOnlineClick connects. The
 * variable is cleared straight afterwards, so any later Connect without a list sees no rooms.
 * Lobby helpers pick buttons by their label text and pick screens by which single one is active.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class LobbyTests {
	// Other players' rooms: closed (a game in progress), full, public, private and one listed without a name.
	const string Rooms = "p3;Gamma;true;;3;false\np4;Delta;true;;5;true\np1;Alpha;true;;2;true\np2;Beta;false;secret;1;true\n;Nameless;true;;1;true";

	// A fresh start, connected online (reaching the Help screen); rooms are read at connect.
	static MainMenu Connect(string rooms = null) {
		TestGame.Start();
		if (rooms != null) {
			File.WriteAllText("rooms", rooms);
			Environment.SetEnvironmentVariable("PHOTON_ROOMS", Path.GetFullPath("rooms"));
		}
		MainMenu m = TestGame.Find<MainMenu>();
		// The finally block clears the variable even when connecting throws, so the room list does
		// not carry over into other tests.
		try { m.OnOnlineClick(); } finally { Environment.SetEnvironmentVariable("PHOTON_ROOMS", null); }
		Host.Frame();
		return m;
	}

	/// <summary>
	/// Single throws unless exactly one screen is active, so a test also fails when screens
	/// overlap.
	/// </summary>
	static string Shown(MainMenu m) { return m.screens.Single(s => s.activeSelf).name; }

	static void HostRoom(MainMenu m, string name, string password) {
		// Opens the host screen before filling it, and the frame after creating lets the join
		// finish.
		m.OnStartGameClick();
		m.roomNameInput.text = name;
		m.passwordInput.text = password;
		m.OnCreateMatchClick();
		Host.Frame();
	}

	static string Child(Component c, int i) { return c.transform.GetChild(i).GetComponent<Text>().text; }

	// The server list's button for a room, as listed: "display name (id)".
	static Button Server(MainMenu m, string label) {
		// Labels must be unique; the room with an empty id is labelled "Nameless ()".
		return m.serverGrid.GetComponentsInChildren<Button>().Single(b => Child(b, 0) == label);
	}

	static object Prop(string key) { return PhotonNetwork.room.CustomProperties[key]; }

	[Fact]
	public void ConnectShowsHelpWithRegionAndNamesThePlayer() {
		MainMenu m = Connect();
		Assert.Equal(("Help", "us"), (Shown(m), m.regionLabel.text));
		// A fresh connect makes up a Player-and-digits name and gives it to the network player.
		// ChangeUsername updates both places at once.
		Assert.Matches(@"^Player\d+$", NetworkManager.username);
		Assert.Equal(NetworkManager.username, PhotonNetwork.player.name);
		m.usernameInput.text = "Bob";
		m.ChangeUsername();
		Assert.Equal(("Bob", "Bob"), (NetworkManager.username, PhotonNetwork.player.name));
	}

	[Fact]
	public void HostingWithPasswordMakesPrivateRoomAndShowsItsLobby() {
		MainMenu m = Connect();
		HostRoom(m, "MyRoom", "pw");
		string[] keys = { "n", "pu", "pa", "numOfPolice", "numOfCriminals", "state", "round" };
		// A password makes the room non-public and stores the password. Counts and round start at
		// zero while it is in the lobby state.
		Assert.Equal(new object[] { "MyRoom", false, "pw", 0, 0, "lobby", 0 }, keys.Select(Prop));
		Assert.Equal((5, true), (PhotonNetwork.room.MaxPlayers, PhotonNetwork.isMasterClient));
		Assert.Equal(("Lobby", "MyRoom"), (Shown(m), m.serverNameText.text));
		GameObject btn = GameObject.Find("playerBtn1");
		Assert.Equal(NetworkManager.username, btn.GetComponentInChildren<Text>().text);
		Assert.Same(m.playerList.transform, btn.transform.parent);
		// As master client the host sees the bots toggle and can change the map.
		Assert.True(m.botsToggle.gameObject.activeSelf && m.mapDropdown.interactable && m.mapArrow.activeSelf);
	}

	[Fact]
	public void ServerListShowsRoomsAndAPublicOneJoinsAsGuest() {
		MainMenu m = Connect(Rooms);
		m.OnServerListClick();
		Button alpha = Server(m, "Alpha (p1)"), beta = Server(m, "Beta (p2)");
		// Alpha lists 2 players out of 5; after joining, the room count is 3.
		Assert.Equal("2/5", Child(alpha, 1));
		// The ping is the loopback's measured time, so its colour varies.
		Assert.Matches("^<color=#(00ff00|ffff00|ff0000)ff>" + NetworkManager.GetPing() + " </color> ms$", Child(alpha, 2));
		// The fourth child is the lock icon, enabled only for the password-protected Beta.
		Assert.Equal((false, true), (alpha.transform.GetChild(3).GetComponent<Image>().enabled, beta.transform.GetChild(3).GetComponent<Image>().enabled));
		alpha.onClick.Invoke();
		Host.Frame();
		Assert.Equal(("Lobby", "Alpha", 3), (Shown(m), m.serverNameText.text, PhotonNetwork.room.PlayerCount));
		// Only the master client picks the map and bots.
		Assert.False(PhotonNetwork.isMasterClient || m.botsToggle.gameObject.activeSelf || m.mapDropdown.interactable || m.mapArrow.activeSelf);
	}

	[Fact]
	public void ChangingRegionReconnectsThereAndRefreshesTheServerList() {
		MainMenu m = Connect();
		// The list the dropdown opens while the user picks, which OnClickRegion closes.
		new GameObject("Dropdown List").transform.SetParent(m.regionDropdown.transform, false);
		// Setting the value fires the change handler at once, so the Info screen shows before any
		// frame passes.
		m.regionDropdown.value = m.regionDropdown.options.FindIndex(o => o.text == "EU");
		Assert.Equal(("Info", "Changing region..."), (Shown(m), m.infoText.text));
		Host.Frames(2);
		Assert.Equal((CloudRegionCode.eu, "Servers", "EU"), (NetworkManager.CurrentRegion(), Shown(m), m.regionLabel.text));
		Assert.Null(m.regionDropdown.transform.Find("Dropdown List"));
		// After a further 51 frames the server list has refreshed; no rooms file was given, so it
		// is empty.
		Host.Frames(51);
		Assert.Equal("Games found: 0", m.totalServersText.text);
	}

	[Fact]
	public void LobbyChatSendsNameAndTextAndSkipsAnEmptyLine() {
		MainMenu m = Connect();
		HostRoom(m, "Chat", "");
		m.chatInput.text = "hello";
		m.SendChatText();
		// The second call finds the input already cleared and adds nothing, so the chat holds one
		// line.
		m.SendChatText();
		Host.Frame();
		Assert.Equal((NetworkManager.username + ": hello\n", ""), (m.chatText.text, m.chatInput.text));
	}

	[Fact]
	public void LobbyButtonStartsTheLevelWithTeamsAndLeavingGoesBackToHelp() {
		MainMenu m = Connect(Rooms);
		m.OnServerListClick();
		Server(m, "Alpha (p1)").onClick.Invoke();
		Host.Frames(2);
		Assert.Equal(("Join Game", 1), (Child(m.joinGameBtn.transform, 0), m.playerList.transform.childCount));
		m.usernameInput.text = "Bob";
		m.ChangeUsername();
		// Leaving the room goes back to the Help screen, clears the player list and keeps the
		// changed name.
		m.ReturnToMenu();
		Host.Frames(2);
		// Back in the lobby, the menu goes on from the Help screen, and the typed name stays.
		Assert.Equal(("Help", false, 0, "Bob"), (Shown(m), PhotonNetwork.inRoom, m.playerList.transform.childCount, PhotonNetwork.player.name));
		// No name or password given, as at a fresh start: a public room with a generated name.
		NetworkManager.hostRoomName = "roomName";
		HostRoom(m, "", "");
		Host.Frame();
		Assert.Matches(@"^Server\d+$", (string)Prop("n"));
		// The host's button reads Start Solo, and pressing it loads the level, records it as
		// curScn and seats the host on the police side.
		Assert.Equal((true, "", "Start Solo"), (Prop("pu"), Prop("pa"), Child(m.joinGameBtn.transform, 0)));
		m.OnJoinGameClick();
		Host.Frame();
		Assert.Equal(("bank", "bank"), (SceneManager.GetActiveScene().name, Prop("curScn")));
		Assert.Equal(("Police", 1, 0), (PhotonNetwork.player.CustomProperties["team"], Prop("numOfPolice"), Prop("numOfCriminals")));
	}

	[Fact]
	public void PrivateRoomAsksForThePasswordAndOnlyTheRightOneJoins() {
		MainMenu m = Connect(Rooms);
		m.OnServerListClick();
		Server(m, "Beta (p2)").onClick.Invoke();
		// A private room first opens the password window, without joining yet.
		Assert.True(m.passwordWindow.activeInHierarchy);
		m.privateRoomPassInput.text = "nope";
		m.OnJoinPrivateGame();
		Assert.Equal(("Info", "Incorrect password!", false), (Shown(m), m.infoText.text, m.passwordWindow.activeSelf));
		// The wrong password closes the window and shows a message; 51 frames later the menu is
		// back at Start, outside any room.
		Host.Frames(51);
		Assert.Equal(("Start", false), (Shown(m), PhotonNetwork.inRoom));
		// Reconnecting gives a fresh menu to try the right password on.
		m = Connect(Rooms);
		m.OnServerListClick();
		Server(m, "Beta (p2)").onClick.Invoke();
		m.privateRoomPassInput.text = "secret";
		m.OnJoinPrivateGame();
		Host.Frame();
		Assert.Equal(("Lobby", "Beta"), (Shown(m), m.serverNameText.text));
	}

	[Fact]
	public void ClosedNamelessAndMissingRoomsShowTheirMessages() {
		MainMenu m = Connect(Rooms);
		m.OnServerListClick();
		Server(m, "Gamma (p3)").onClick.Invoke();
		Assert.Equal("Failed to join! Game already in progress!", m.infoText.text);
		// 151 frames after the failure message, the menu is back at Start and not in a room.
		Host.Frames(151);
		Assert.Equal(("Start", false), (Shown(m), PhotonNetwork.inRoom));
		// Quick match passes over the closed and the full room listed first.
		m.OnQuickMatchClick();
		Host.Frame();
		Assert.Equal(("Lobby", "Alpha"), (Shown(m), m.serverNameText.text));
		m = Connect(Rooms);
		m.OnServerListClick();
		Server(m, "Nameless ()").onClick.Invoke();
		// Joining the empty-id entry fails with the not-found message.
		Assert.Equal("Room not found!", m.infoText.text);
		m = Connect();
		// With no rooms listed, quick match reports that at once, within the same frame.
		m.OnQuickMatchClick();
		Assert.Equal(("Info", "No available rooms found!"), (Shown(m), m.infoText.text));
	}
}
