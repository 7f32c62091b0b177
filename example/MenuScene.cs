// The menu scene ("menu") and its prefabs: what MainMenu, NetworkManager, EditCharacter, CustomModel/BodyPart and RotateModel reach.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public static class MenuScene {
	static GameObject serverButton, voice;
	static readonly string[] screens = { "Start", "Help", "Setup", "Host", "Servers", "Options", "Character", "KeyRebinding", "Info", "Lobby" };
	static readonly string[] firstLabels = { "Start Game", "Next", "Done", "Create", "Quick Match", "Apply", "Back", "Back", "", "Leave" };
	// MainMenu's fields that sit on each screen; the rest go where Builder.Fill puts them (on the canvas, always shown).
	static readonly string[][] content = {
		new[] { "customCharacterButton" }, new string[0], new[] { "usernameInput" }, new[] { "roomNameInput", "passwordInput", "publicToggle" },
		new[] { "serverGrid", "totalPlayersText", "totalServersText", "passwordWindow" },
		new[] { "aaDropdown", "resolutionDropdown", "aaToggle", "aoToggle", "vsToggle", "vlToggle", "ccToggle", "fullscreenToggle", "graphicsSlider", "audioSlider", "musicSlider", "voipSlider", "aimSlider", "fovSlider" },
		new[] { "editCharacter" }, new string[0], new[] { "infoText" },
		new[] { "serverNameText", "playerList", "policePlayerList", "criminalPlayerList", "joinGameBtn", "chatInput", "chatText", "chatScrollRect", "mapDropdown", "mapArrow", "botsToggle" } };
	// Per body part: which meshes show skin, and which of those keep the skin in the second material.
	static readonly string[] parts = { "head", "arm", "forearm", "body", "legs" }, skin = { "TTT", "FTT", "TTF", "FTF", "FFT" }, second = { "FFT", "FTF", "TFF", "FFF", "FFT" };

	public static void RegisterPrefabs() {
		GameObject p = Builder.Prefab("player_name", "player_name");
		p.AddComponent<PhotonView>(); p.AddComponent<PlayerButton>();
		Builder.Ui("Name", p.transform, typeof(Text));
		serverButton = Builder.Prefab("ServerButton", "ServerButton");
		serverButton.AddComponent<Button>();
		serverButton.tag = "Network";
		foreach (string n in new[] { "ServerName", "Players", "Ping" }) Builder.Ui(n, serverButton.transform, typeof(Text));
		Builder.Ui("Lock", serverButton.transform, typeof(Image));
		voice = Builder.Prefab("Voice", "Voice");
		voice.AddComponent<Dissonance.DissonanceComms>(); voice.AddComponent<Dissonance.VoiceBroadcastTrigger>();
	}

	public static void Build() {
		if (NetworkManager.instance == null) Builder.Obj("NetworkManager", null, typeof(PhotonView), typeof(NetworkManager)).GetComponent<NetworkManager>().voipPrefab = voice;
		Builder.Obj("EventSystem", null, typeof(EventSystem));
		MainMenu m = Builder.Ui("Canvas", null, typeof(Canvas), typeof(AudioSource), typeof(PhotonView), typeof(MainMenu)).GetComponent<MainMenu>();
		m.canvas = m.GetComponent<Canvas>();
		m.serverButtonPrefab = serverButton;
		m.screens = new GameObject[screens.Length];
		m.firstSelectButtons = new GameObject[screens.Length];
		for (int i = 0; i < screens.Length; i++) {
			Transform s = (m.screens[i] = Builder.Ui(screens[i], m.transform)).transform;
			m.firstSelectButtons[i] = Builder.Ui(screens[i] + "Button", s, typeof(Button));
			Builder.Ui(screens[i] + "Label", m.firstSelectButtons[i].transform, typeof(Text)).GetComponent<Text>().text = firstLabels[i];
			foreach (string f in content[i]) Put(m, f, s);
		}
		Put(m, "privateRoomPassInput", m.passwordWindow.transform);
		Builder.Ui("joinGameLabel", m.joinGameBtn.transform, typeof(Text));
		m.joinGameBtn.AddComponent<Button>();
		m.mapLabel = Caption(m.mapDropdown, "mapLabel", "Bank");
		m.regionDropdown = (Dropdown)Put(m, "regionDropdown", m.transform);
		m.regionLabel = Caption(m.regionDropdown, "regionLabel", "NA", "EU", "ASIA", "AU", "SA", "JP");
		Caption(m.aaDropdown, "aaLabel", "Off", "2x", "4x", "8x");
		Caption(m.resolutionDropdown, "resolutionLabel");
		Range(m.graphicsSlider, 0, 5); Range(m.audioSlider, 0, 1); Range(m.musicSlider, 0, 1); Range(m.voipSlider, 0, 1); Range(m.aimSlider, 0.5f, 10); Range(m.fovSlider, 60, 110);
		foreach (string n in new[] { "copModel", "criminalModel" }) {
			GameObject g = Builder.Obj(n, null, typeof(BoxCollider), typeof(RotateModel));
			g.SetActive(false);
			typeof(MainMenu).GetField(n).SetValue(m, g);
		}
		EditCharacter e = m.editCharacter;
		e.menu = m;
		e.malePoliceModel = Model("malePoliceModel", e.transform);
		e.femalePoliceModel = Model("femalePoliceModel", e.transform);
		e.criminalMaleModel = Model("criminalMaleModel", e.transform);
		e.criminalFemaleModel = Model("criminalFemaleModel", e.transform);
		Builder.Fill(m.gameObject);
		// Female police wear no helmet and criminals no accessories: those slots stay empty, so their toggles hide.
		Drop(e.femalePoliceModel, "helmet");
		foreach (CustomModel c in new[] { e.criminalMaleModel, e.criminalFemaleModel }) Drop(c, "helmet", "hat", "glasses", "armor", "vest");
		// Police start in helmet and armour, as their toggles show.
		foreach (CustomModel c in new[] { e.malePoliceModel, e.femalePoliceModel }) c.hat.enabled = c.glasses.enabled = false;
		e.helmetToggle.isOn = e.armorToggle.isOn = true;
		// The scene's persistent listeners.
		m.aaDropdown.onValueChanged.AddListener(v => m.ToggleAA()); m.resolutionDropdown.onValueChanged.AddListener(v => m.ChangeResolution());
		m.mapDropdown.onValueChanged.AddListener(v => m.SetLevel());
		m.aoToggle.onValueChanged.AddListener(v => m.ToggleAO()); m.vsToggle.onValueChanged.AddListener(v => m.ToggleVS());
		m.vlToggle.onValueChanged.AddListener(v => m.ToggleVL()); m.ccToggle.onValueChanged.AddListener(v => m.ToggleCC());
		m.botsToggle.onValueChanged.AddListener(v => m.ToggleBots());
		m.graphicsSlider.onValueChanged.AddListener(v => m.ChangeTextureQuality()); m.audioSlider.onValueChanged.AddListener(v => m.ChangeMasterAudio());
		m.musicSlider.onValueChanged.AddListener(v => m.ChangeMusicAudio()); m.voipSlider.onValueChanged.AddListener(v => m.ChangeVoipAudio());
		m.aimSlider.onValueChanged.AddListener(v => m.ChangeAimSensitivity()); m.fovSlider.onValueChanged.AddListener(v => m.ChangeFOV());
		e.helmetToggle.onValueChanged.AddListener(v => e.ToggleHelmet()); e.hatToggle.onValueChanged.AddListener(v => e.ToggleHat());
		e.glassesToggle.onValueChanged.AddListener(v => e.ToggleGlasses()); e.armorToggle.onValueChanged.AddListener(v => e.ToggleArmor());
		for (int i = 1; i < screens.Length; i++) m.screens[i].SetActive(false);
	}

	// A UI child named after the field, holding the field's type, assigned to the field.
	static object Put(object owner, string field, Transform parent) {
		System.Reflection.FieldInfo f = owner.GetType().GetField(field);
		GameObject go = Builder.Ui(field, parent);
		object v = f.FieldType == typeof(GameObject) ? go : (object)go.AddComponent(f.FieldType);
		f.SetValue(owner, v);
		return v;
	}

	static Text Caption(Dropdown d, string name, params string[] options) {
		d.captionText = Builder.Ui(name, d.transform, typeof(Text)).GetComponent<Text>();
		d.AddOptions(options.Select(o => new Dropdown.OptionData(o)).ToList());
		d.RefreshShownValue();
		return d.captionText;
	}

	static void Range(Slider s, float min, float max) { s.minValue = min; s.maxValue = max; }

	static void Drop(CustomModel c, params string[] fields) {
		foreach (string f in fields) {
			System.Reflection.FieldInfo fi = typeof(CustomModel).GetField(f);
			Object.Destroy(((Component)fi.GetValue(c)).gameObject);
			fi.SetValue(c, null);
		}
	}

	static CustomModel Model(string name, Transform parent) {
		CustomModel c = Builder.Obj(name, parent, typeof(CustomModel)).GetComponent<CustomModel>();
		for (int p = 0; p < parts.Length; p++) {
			GameObject g = Builder.Obj(parts[p], c.transform, typeof(SkinnedMeshRenderer), typeof(BodyPart));
			g.GetComponent<SkinnedMeshRenderer>().sharedMaterials = new[] { Builder.Blank<Material>(name + "_" + parts[p] + "_cloth"), Builder.Blank<Material>(name + "_" + parts[p] + "_skin") };
			BodyPart b = g.GetComponent<BodyPart>();
			b.customMeshes = new List<Mesh>();
			for (int i = 0; i < 3; i++) b.customMeshes.Add(Builder.Blank<Mesh>(name + "_" + parts[p] + i));
			g.GetComponent<SkinnedMeshRenderer>().sharedMesh = b.customMeshes[0];
			b.customTextures = Enumerable.Range(0, 3).Select(i => Builder.Blank<Texture2D>(name + "_" + parts[p] + "_tex" + i)).ToArray();
			b.hasSkinShowing = skin[p].Select(ch => ch == 'T').ToArray();
			b.useSecondMaterialForSkin = second[p].Select(ch => ch == 'T').ToArray();
			typeof(CustomModel).GetField(parts[p]).SetValue(c, b);
		}
		return c;
	}
}
