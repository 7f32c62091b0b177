/*
 * Checks what the menus save and load again: key bindings and resolution in the data file, options
 * in PlayerPrefs and the character in saved prefs. Most tests change a setting, then overwrite the
 * in-memory value, then restart, so each passing check proves the value came from storage. The
 * data file holds tag lines, each followed by its value line; After returns the line after the
 * first matching tag. Screen switching, delayed messages, quitting, model rotation and option
 * defaults are also driven here.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests {
	static MainMenu Menu() { return TestGame.Find<MainMenu>(); }
	static string[] Data() { return File.ReadAllLines("data"); }
	/// <summary>
	/// A missing tag gives IndexOf -1, and then the header line at index 0 comes back instead of
	/// throwing.
	/// </summary>
	static string After(string tag) { string[] d = Data(); return d[System.Array.IndexOf(d, tag) + 1]; }
	static Texture Tex(BodyPart p, int m) { return p.GetComponent<SkinnedMeshRenderer>().materials[m].mainTexture; }
	static Mesh MeshOf(BodyPart p) { return p.GetComponent<SkinnedMeshRenderer>().sharedMesh; }

	[Fact]
	public void DataFileAndKeysWrittenByApplyAndQuitAndReadOnNextStart() {
		// Clearing the key first shows that starting up sets the default again, while a fresh data
		// file holds only its header line.
		GameMaster.jumpKey = KeyCode.None;
		TestGame.Start();
		Assert.Equal(new[] { "Recession Data File" }, Data());
		Assert.Equal(KeyCode.Space, GameMaster.jumpKey);
		Menu().resolutionDropdown.value = Menu().resolutionDropdown.options.FindIndex(o => o.text == "1280x720 @60Hz");
		Menu().ApplySettings();
		Assert.Equal("1280x720 @60Hz", After("RESOLUTION"));
		Assert.Equal("Space", After("JUMPKEY"));
		GameMaster.forwardKey = KeyCode.UpArrow;
		// Quitting also saves the keys, so forwardKey's new value is written, and no temporary or
		// other save file is left behind.
		Application.Quit();
		Assert.Equal("UpArrow", After("FORWARDKEY"));
		Assert.False(File.Exists("data.temp") || File.Exists("savefile"));
		string[] d = Data();
		// Replaces the value line after JUMPKEY with J; the i > 0 check keeps d[i - 1] in range.
		File.WriteAllLines("data", d.Select((l, i) => i > 0 && d[i - 1] == "JUMPKEY" ? "J" : l));
		// Reset in memory so that UpArrow after the restart can only come from the file.
		GameMaster.forwardKey = KeyCode.W;
		TestGame.Restart();
		Assert.Equal(KeyCode.J, GameMaster.jumpKey);
		Assert.Equal(KeyCode.UpArrow, GameMaster.forwardKey);
		Assert.Equal(1280, Screen.width);
	}

	[Fact]
	public void OptionsSavedInPrefsRestoredOnConnectAndInLevel() {
		TestGame.Start();
		MainMenu m = Menu();
		m.OnLocalClick();
		Host.Frames(2);
		m.aaDropdown.value = 3; m.vsToggle.isOn = false; m.vlToggle.isOn = true; m.aoToggle.isOn = false; m.ccToggle.isOn = false;
		m.graphicsSlider.value = 2; m.audioSlider.value = 0.7f; m.musicSlider.value = 0f; m.voipSlider.value = 0.2f; m.aimSlider.value = 7; m.fovSlider.value = 95;
		m.resolutionDropdown.value = m.resolutionDropdown.options.FindIndex(o => o.text == "1366x768 @60Hz");
		// The resolution choice does nothing until ApplySettings runs.
		Assert.Equal(1920, Screen.width);
		m.ApplySettings();
		Assert.Equal(1366, Screen.width);
		// These values differ from the saved ones, so the restart must load the saved ones back
		// from the prefs.
		GameMaster.aimSensitivity = 4; GameMaster.fov = 80; GameMaster.lightShafts = GameMaster.ambientOcclusion = GameMaster.colorCorrection = true;
		AudioManager.masterVolume = AudioManager.musicVolume = AudioManager.voipVolume = 1;
		TestGame.Restart();
		m = Menu();
		m.OnLocalClick();
		Host.Frames(2);
		Assert.Equal(3, m.aaDropdown.value);
		// Anti-aliasing choice 3 maps to 8 samples, as in the defaults test below.
		Assert.Equal(8, QualitySettings.antiAliasing);
		Assert.Equal(0, QualitySettings.vSyncCount);
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.True(GameMaster.lightShafts && !GameMaster.ambientOcclusion && !GameMaster.colorCorrection);
		Assert.Equal((0.7f, 0f, 0.2f), (AudioManager.masterVolume, AudioManager.musicVolume, AudioManager.voipVolume));
		Assert.Equal((7f, 95), (GameMaster.aimSensitivity, GameMaster.fov));
		Assert.Equal(1366, Screen.width);

		// The same panel in the offline level: shown on pause, it reads the prefs and acts on the local player.
		TestGame.Restart();
		TestGame.Press(KeyCode.F12);
		Host.Frames(5);
		TestGame.Press(KeyCode.Escape);
		Options o = TestGame.Find<Options>();
		Assert.NotNull(o);
		Assert.Equal((3, 95f, false), (o.aaDropdown.value, o.fovSlider.value, o.ccToggle.isOn));
		Assert.NotNull(GameMaster.myPlayer);
		// The panel acts without an apply step: the FPS camera gets the new field of view, colour
		// correction turns on, and the prefs are written at once.
		o.fovSlider.value = 70; o.aimSlider.value = 2; o.ccToggle.isOn = true;
		Assert.Equal(70, GameMaster.myPlayer.GetFPSCam().fieldOfView);
		Assert.Equal(70, PlayerPrefs.GetInt("fov"));
		Assert.True(GameMaster.colorCorrection && GameMaster.myPlayer.GetFPSCam().GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>().enabled);
		Assert.Equal(2f, PlayerPrefs.GetFloat("aim"));
		// Dead in a solo game, no local player (the destroyed one set to null, as Unity sees it): the setting is still taken and saved.
		TestGame.StartSolo();
		GameMaster.myPlayer.Hit(1000, GameMaster.myPlayer.transform.position, Vector3.forward, false, 0, true);
		// Destroyed objects compare equal to null in Unity; setting the field to null here checks
		// that the options panel copes with no player.
		GameMaster.myPlayer = null;
		TestGame.Press(KeyCode.Escape);
		TestGame.Find<Options>().ccToggle.isOn = false;
		Assert.Equal((false, 0), (GameMaster.colorCorrection, PlayerPrefs.GetInt("cc")));
	}

	[Fact]
	public void CharacterEditsActOnModelAndBackSavesThemForNextStart() {
		TestGame.Start();
		EditCharacter e = Menu().editCharacter;
		Menu().OnCharacterClick();
		Host.Frame();
		// One step right gives head mesh 1. With the hat on and armor off, both the armor and the
		// vest are hidden.
		e.OnChangeHeadRight(); e.OnChangeBodyRight(); e.ChangeTorsoColor(2); e.ChangeLegColor(1); e.OnChangeSkin("Black");
		e.hatToggle.isOn = true; e.armorToggle.isOn = false;
		CustomModel p = e.malePoliceModel;
		Assert.Equal(p.head.customMeshes[1], MeshOf(p.head));
		Assert.Equal(p.blackSkinTexture, Tex(p.head, 0));
		Assert.True(p.hat.enabled && !p.armor.enabled && !p.vest.enabled);
		e.OnChangeTeam("Criminals"); e.OnChangeGender("Female"); e.OnChangeLegsRight();
		Assert.True(e.criminalFemaleModel.gameObject.activeSelf && !p.gameObject.activeSelf);
		// Back saves both teams' edits and returns to Start; the skin is also stored in obscured
		// prefs under mpskin.
		e.OnBackClick();
		Host.Frame();
		Assert.Equal("Start", Menu().screens.Single(s => s.activeSelf).name);
		GameMaster.CustomCharacter pc = GameMaster.myCustomPoliceCharacter, cc = GameMaster.myCustomCriminalCharacter;
		Assert.Equal((1, 1, 2, 1, "Black", true, false, true), (pc.currentHead, pc.currentBody, pc.torsoTex, pc.legTex, pc.currentSkin, pc.hasHat, pc.hasArmor, pc.hasHelmet));
		Assert.Equal(("Female", 1), (cc.currentGender, cc.currentLegs));
		Assert.Equal("Black", CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("mpskin"));
		// Resets the characters in memory, so after the restart the edits can only come from the
		// saved prefs.
		GameMaster.SetDefaultCharacters();
		TestGame.Restart();
		e = Menu().editCharacter; p = e.malePoliceModel;
		Menu().OnCharacterClick();
		Host.Frame();
		Assert.Equal(("Black", 1, "Female", 1), (GameMaster.myCustomPoliceCharacter.currentSkin, GameMaster.myCustomPoliceCharacter.currentHead, GameMaster.myCustomCriminalCharacter.currentGender, GameMaster.myCustomCriminalCharacter.currentLegs));
		Assert.Equal(p.head.customMeshes[1], MeshOf(p.head));
		// Torso colour 2 shows on the body's second material.
		Assert.Equal(p.body.customTextures[2], Tex(p.body, 1));
		Assert.Equal(p.blackSkinTexture, Tex(p.head, 0));
		Assert.True(p.hat.enabled && !p.armor.enabled && !p.vest.enabled && p.helmet.enabled);
		Assert.Equal(e.criminalFemaleModel.legs.customMeshes[1], MeshOf(e.criminalFemaleModel.legs));
		e.OnBackClick();
		Assert.Equal(("Female", 1), (GameMaster.myCustomCriminalCharacter.currentGender, GameMaster.myCustomCriminalCharacter.currentLegs));
		// Only looking at the criminal tab keeps the saved gender too.
		e.OnChangeTeam("Criminals");
		e.OnBackClick();
		Assert.Equal("Female", GameMaster.myCustomCriminalCharacter.currentGender);
	}

	[Fact]
	public void ScreensMessagesQuitRotationAndLinks() {
		TestGame.Start();
		MainMenu m = Menu();
		string Shown() { return m.screens.Single(s => s.activeSelf).name; }
		// Each click, followed by one frame, must leave exactly the named screen active, in this
		// order.
		foreach ((System.Action click, string screen) in new (System.Action, string)[] { (m.OnHelpClick, "Help"), (m.OnHelpComplete, "Setup"), (m.OnOptionsClick, "Options"),
			(m.OnCharacterClick, "Character"), (m.OnStartGameClick, "Host"), (m.OnServerListClick, "Servers"), (m.OnRebindClick, "KeyRebinding"), (m.OnSetupComplete, "Start") }) {
			click(); Host.Frame();
			Assert.Equal(screen, Shown());
		}
		// The menu shows exactly one of the two models.
		Assert.True(m.copModel.activeSelf ^ m.criminalModel.activeSelf);
		GameObject model = m.copModel.activeSelf ? m.copModel : m.criminalModel;
		// While the mouse is down, a frame of Mouse X input turns the model to 355 degrees; after
		// mouse up the same input leaves it there.
		model.SendMessage("OnMouseDown");
		Input.SetAxis("Mouse X", 0.5f); Host.Frame(); Input.SetAxis("Mouse X", 0); Host.Frame();
		Assert.Equal(355f, model.transform.eulerAngles.y, 1);
		model.SendMessage("OnMouseUp");
		Input.SetAxis("Mouse X", 0.5f); Host.Frame(); Input.SetAxis("Mouse X", 0);
		Assert.Equal(355f, model.transform.eulerAngles.y, 1);

		// The message shows on the next frame, is still up 40 frames later, and 15 more frames
		// bring the menu back to Start.
		m.DelayMessage("Room not found!", 1f);
		Host.Frame();
		Assert.Equal(("Info", "Room not found!"), (Shown(), m.infoText.text));
		Host.Frames(40);
		Assert.Equal("Info", Shown());
		Host.Frames(15);
		Assert.Equal("Start", Shown());
		m.OpenSupportURL(); m.OpenRedditURL();
		Assert.Contains("OpenURL: https://forms.example/support", Host.Log);
		Assert.Contains("OpenURL: https://www.reddit.com/r/recessiongame", Host.Log);
		// The error message quits the game after more than 140 frames but within 160.
		m.ErrorMessage("Cheater detected");
		Host.Frames(140);
		Assert.False(Host.HasQuit);
		Host.Frames(20);
		Assert.True(Host.HasQuit);
	}

	[Fact]
	public void OptionDefaultsAntiAliasingSamplesAndVSync() {
		TestGame.Start();
		MainMenu m = Menu();
		m.OnLocalClick();
		Host.Frames(2);
		// Defaults: anti-aliasing choice 1 gives 2 samples, with vsync on and quality level 5.
		Assert.Equal((1, 2, 1, 5), (m.aaDropdown.value, QualitySettings.antiAliasing, QualitySettings.vSyncCount, QualitySettings.GetQualityLevel()));
		Assert.Equal((false, 0.3f, 4f, 80), (GameMaster.lightShafts, AudioManager.masterVolume, GameMaster.aimSensitivity, GameMaster.fov));
		// Each choice maps to a sample count (0 to 0, 2 to 4, 3 to 8), and anti-aliasing counts as
		// on for any choice above 0.
		foreach ((int choice, int samples) in new[] { (0, 0), (2, 4), (3, 8) }) {
			m.aaDropdown.value = choice;
			Assert.Equal((samples, choice > 0), (QualitySettings.antiAliasing, GameMaster.antiAliasing));
		}
		// Choice 5 also ends up at 8 samples.
		GameMaster.ToggleAntiAliasing(5);
		Assert.Equal(8, QualitySettings.antiAliasing);
		m.vsToggle.isOn = false;
		Assert.Equal(0, QualitySettings.vSyncCount);
	}

	[Fact]
	public void EditorMeshEndsSkinKeptUnknownSkinAccessoriesAndTeams() {
		TestGame.Start();
		EditCharacter e = Menu().editCharacter;
		Menu().OnCharacterClick();
		Host.Frame();
		BodyPart h = e.malePoliceModel.head;
		Texture asian = e.malePoliceModel.asianSkinTexture;
		e.OnChangeHeadRight();
		// With the default skin, head mesh 1 shows the white skin texture.
		Assert.Equal(e.malePoliceModel.whiteSkinTexture, Tex(h, 0));
		e.OnChangeSkin("Asian");
		// From mesh 1, three steps right stop at 2 instead of wrapping. On mesh 2 the skin texture
		// moves to the second material and the first shows the mesh's own texture.
		for (int i = 0; i < 3; i++) e.OnChangeHeadRight();
		Assert.Equal((2, h.customMeshes[2], asian, (Texture)h.customTextures[0]), (h.currentMesh, MeshOf(h), Tex(h, 1), Tex(h, 0)));
		// Three steps left stop at 0, where the skin goes back to the first material.
		for (int i = 0; i < 3; i++) e.OnChangeHeadLeft();
		Assert.Equal((0, asian), (h.currentMesh, Tex(h, 0)));
		// An unknown skin name leaves the current skin in place.
		e.OnChangeSkin("Green");
		Assert.Equal(asian, Tex(h, 0));
		e.OnChangeGender("Female");
		// The female police model offers a hat but no helmet, and criminals default to male with
		// every accessory toggle hidden.
		Assert.True(e.femalePoliceModel.gameObject.activeSelf && !e.helmetToggle.gameObject.activeSelf && e.hatToggle.gameObject.activeSelf);
		e.OnChangeTeam("Criminals");
		Assert.True(e.currentCrimGender == "Male" && e.criminalMaleModel.gameObject.activeSelf && !e.femalePoliceModel.gameObject.activeSelf);
		Assert.False(new[] { e.helmetToggle, e.hatToggle, e.glassesToggle, e.armorToggle }.Any(t => t.gameObject.activeSelf));
		e.OnBackClick();
		GameMaster.CustomCharacter pc = GameMaster.myCustomPoliceCharacter, cc = GameMaster.myCustomCriminalCharacter;
		// Back saves the hidden accessories as off, and after a restart the editor opens on the
		// saved female police model.
		Assert.Equal(("Female", false, "Male"), (pc.currentGender, pc.hasHelmet, cc.currentGender));
		Assert.False(cc.hasArmor || cc.hasHat || cc.hasGlasses || cc.hasHelmet);
		TestGame.Restart();
		Menu().OnCharacterClick();
		Host.Frame();
		Assert.True(Menu().editCharacter.femalePoliceModel.gameObject.activeSelf);
	}

	[Fact]
	public void DataFileUnknownLinesIgnoredAndRewriteKeepsOneCopy() {
		TestGame.Start();
		// The VERSION tag and its value are not keys and are skipped without an exception, while
		// JUMPKEY is still read.
		File.WriteAllText("data", "Recession Data File\nVERSION\n2\nJUMPKEY\nK\n");
		GameMaster.jumpKey = KeyCode.Space;
		TestGame.Restart();
		Assert.Equal(KeyCode.K, GameMaster.jumpKey);
		Assert.DoesNotContain(Host.Log, l => l.StartsWith("Exception"));
		// Saving twice leaves one JUMPKEY line, so rewriting replaces the file's contents instead
		// of adding to them.
		Menu().ApplySettings(); Menu().ApplySettings();
		Assert.Single(Data(), l => l == "JUMPKEY");
		Assert.Equal("K", After("JUMPKEY"));
	}
}
