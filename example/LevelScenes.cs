// The level scenes as their scene files would hold them: "LoadScene" (loads SceneLoader.sceneToLoad), and "TempLevel"
// (the offline test level) and "bank" (the heist level), which share one layout: a floor at y = 0, the criminals'
// spawns at the origin, the vault and its money bags 15-22 m ahead, the police spawns at 80 m, the extraction point
// 40 m behind, a death barrier below the floor; the HUD, the game mode with its pools, spectator cameras and pickups.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using static Prefabs;

public static class LevelScenes {
	public static void Build(string scene) {
		if (scene == "LoadScene") {
			Builder.Obj("SceneLoader", null, typeof(SceneLoader));
			Label(Builder.Ui("Canvas", null, typeof(Canvas)).transform, "Loading...");
			return;
		}
		Box(Builder.Obj("Floor", null, typeof(BoxCollider)), new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200));
		GameObject barrier = Builder.Obj("DeathBarrier", null, typeof(BoxCollider), typeof(DeathBarrier));
		barrier.transform.position = new Vector3(0, -30, 0);
		Box(barrier, Vector3.zero, new Vector3(400, 2, 400)).isTrigger = true;
		barrier.GetComponent<DeathBarrier>().yPos = 10;
		GameObject vault = Builder.Obj("Vault", null, typeof(BoxCollider), typeof(PhotonView), typeof(DestructableObject));
		vault.tag = "Destructable";
		vault.transform.position = new Vector3(0, 0, 15);
		Box(vault, new Vector3(0, 3, 0), new Vector3(8, 6, 2));
		Mesh("VaultDoor", vault.transform);
		GameObject exit = Builder.Obj("ExtractionPoint", null, typeof(BoxCollider), typeof(ExtractionPointControl));
		exit.transform.position = new Vector3(0, 0, -40);
		Box(exit, new Vector3(0, 5, 0), new Vector3(10, 10, 10)).isTrigger = true;
		Mesh("ExtractionMarker", exit.transform);
		foreach (var c in new[] { ("VAULT", new Vector3(12, 8, 15), vault), ("EXTRACTION", new Vector3(12, 8, -40), exit), ("STREET", new Vector3(0, 25, -10), barrier) }) {
			GameObject cam = Builder.Obj(c.Item1 + " Camera", null, typeof(Camera), typeof(AudioListener), typeof(SpectatorCamera));
			cam.tag = "SpectateCamera";
			cam.transform.position = c.Item2;
			cam.transform.LookAt(new Vector3(c.Item3.transform.position.x, 2, c.Item3.transform.position.z));
			cam.GetComponent<Camera>().enabled = cam.GetComponent<AudioListener>().enabled = false;
			cam.GetComponent<SpectatorCamera>().playerName = c.Item1 + " CAMERA";
		}
		foreach (var p in new[] { ("AR447", 4, 4), ("SG251", -4, 4), ("DE601", 12, 4), ("blowtorch", -12, 4), ("SR501", 4, 76), ("MG51", -4, 76), ("smokegrenade", 12, 76) })
			Object.Instantiate(Res(Pickups + p.Item1 + "Pickup"), new Vector3(p.Item2, 0.5f, p.Item3), Quaternion.identity).name = p.Item1 + "Pickup";
		Transform world = Builder.Ui("WorldCanvas", null, typeof(Canvas)).transform;
		world.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
		Text vaultText = Label(world, "Break open the vault"), baseText = Label(world, "POLICE BASE");
		vaultText.name = "vaultInstructions";
		vaultText.transform.position = new Vector3(0, 8, 15);
		baseText.name = "baseBlockerText";
		baseText.transform.position = new Vector3(0, 8, 70);

		// The game mode wakes last, once its pools, spawns and the HUD are there.
		GameObject mode = Builder.Obj("GameMode");
		mode.SetActive(false);
		foreach (System.Type t in new[] { typeof(PhotonView), typeof(HeistGameMode), typeof(NetworkGameMode), typeof(SpectatorCameraControl) }) mode.AddComponent(t);
		HeistGameMode gm = mode.GetComponent<HeistGameMode>();
		Transform pools = Builder.Obj("Pools").transform;
		foreach (var p in Prefabs.pools) {
			ObjectPool pool = Builder.Obj(p.prefab + "Pool", pools, typeof(ObjectPool)).GetComponent<ObjectPool>();
			pool.prefab = Res(Effects + p.prefab);
			pool.pooledAmount = 10;
			Set(gm, p.field, pool);
		}
		Set(gm, "policeSpawns", Spawns("PoliceSpawn", 180, (-4, 80), (4, 80)), "criminalSpawns", Spawns("CriminalSpawn", 0, (-8, 0), (0, 0), (8, 0)),
			"moneyBagSpawns", Spawns("MoneyBagSpawn", 0, (-2, 19), (2, 19), (-2, 22), (2, 22)), "extractionPoint", exit.transform,
			"vault", vault.GetComponent<DestructableObject>(), "baseBlockerText", baseText.gameObject, "vaultInstructions", vaultText.gameObject);

		HUD h = Builder.Ui("HUD", Builder.Ui("Canvas", null, typeof(Canvas)).transform, typeof(HUD)).GetComponent<HUD>();
		Transform hud = h.transform;
		h.worldSpaceCanvas = world.GetComponent<Canvas>();
		Transform game = Group(h, hud, "inGameScreen", "ammoText", "magText", "gunTypeText", "healthBar", "armorBar", "healthText", "armorText", "roundText", "timerText",
			"copScoreText", "criminalScoreText", "criminalInstructionText", "fpsText", "pingText", "criminalsLeftText", "moneyBagsLeftText", "crosshairImage", "dotImage",
			"scopeImage", "actionImage", "actionText", "bloodStain");
		((GameObject)Get(h, "criminalInstructionText")).AddComponent<Text>();
		Group(h, game, "actionBarHolder", "actionBar");
		Image[] icons = new Image[2], bars = new Image[2];
		Text[] keys = new Text[2];
		for (int i = 0; i < 2; i++) {
			Transform a = Builder.Ui("Ability" + (i + 1), game).transform;
			(icons[i] = Builder.Ui("Icon", a, typeof(Image)).GetComponent<Image>()).enabled = false;
			(bars[i] = Builder.Ui("Bar", a, typeof(Image)).GetComponent<Image>()).enabled = false;
			(keys[i] = Builder.Ui("Key", a, typeof(Text)).GetComponent<Text>()).enabled = false;
		}
		Set(h, "abilityImages", icons, "abilityBars", bars, "abilityTexts", keys);
		Transform sides = Group(h, hud, "startScreen", "policeBtn");
		Label(sides, "Choose a side");
		Btn((GameObject)Get(h, "policeBtn"), "Police", () => gm.ChooseTeam("Police"));
		Btn(Builder.Ui("criminalBtn", sides), "Criminals", () => gm.ChooseTeam("Criminals"));
		Label(Group(h, hud, "deathScreen", "deathSpawnText"), "YOU DIED");
		Label(Group(h, hud, "cameraOperationScreen", "spectateText"), "[A] / [D] change camera");
		Transform pause = Group(h, hud, "pauseScreen", "pauseText");
		Btn(Builder.Ui("resumeBtn", pause), "Resume", () => gm.TogglePause(false));
		Btn(Builder.Ui("leaveBtn", pause), "Leave", () => gm.ToggleConfirm(true));
		Transform confirm = Group(h, hud, "confirmScreen");
		Label(confirm, "Leave the game?");
		Btn(Builder.Ui("yesBtn", confirm), "Yes", gm.LeaveGame);
		Btn(Builder.Ui("noBtn", confirm), "No", () => gm.ToggleConfirm(false));
		Group(h, hud, "chatBox", "chatText", "chatInput", "chatScrollRect");
		Group(h, hud, "instructionHolder", "roundInstructionText", "roundDisplayText");
		Group(h, hud, "voipObject", "voipName");

		// The in-game options, at the defaults Options.Start reads when nothing is saved; its listeners as the scene wires them.
		Options o = Builder.Ui("Options", pause, typeof(Options)).GetComponent<Options>();
		Builder.Fill(o.gameObject);
		Set(h, "ccToggle", o.ccToggle, "aimSlider", o.aimSlider, "audioSlider", o.audioSlider);
		Range(o.graphicsSlider, 0, 5, 5); Range(o.audioSlider, 0, 1, 0.3f); Range(o.musicSlider, 0, 1, 0.3f); Range(o.voipSlider, 0, 1, 1); Range(o.aimSlider, 0.5f, 10, 4); Range(o.fovSlider, 60, 110, 80);
		o.aoToggle.isOn = o.vsToggle.isOn = o.ccToggle.isOn = o.fullscreenToggle.isOn = true;
		Caption(o.aaDropdown, "Off", "2x", "4x", "8x").value = 1;
		Caption(o.resolutionDropdown);
		o.aaDropdown.onValueChanged.AddListener(v => o.ToggleAA()); o.resolutionDropdown.onValueChanged.AddListener(v => o.ChangeResolution());
		o.aoToggle.onValueChanged.AddListener(v => o.ToggleAO()); o.vsToggle.onValueChanged.AddListener(v => o.ToggleVS());
		o.vlToggle.onValueChanged.AddListener(v => o.ToggleVL()); o.ccToggle.onValueChanged.AddListener(v => o.ToggleCC());
		o.graphicsSlider.onValueChanged.AddListener(v => o.ChangeTextureQuality()); o.audioSlider.onValueChanged.AddListener(v => o.ChangeMasterAudio());
		o.musicSlider.onValueChanged.AddListener(v => o.ChangeMusicAudio()); o.voipSlider.onValueChanged.AddListener(v => o.ChangeVoipAudio());
		o.aimSlider.onValueChanged.AddListener(v => o.ChangeAimSensitivity()); o.fovSlider.onValueChanged.AddListener(v => o.ChangeFOV());
		Btn(Builder.Ui("applyBtn", o.transform), "Apply", o.ApplySettings);

		Builder.Fill(hud.gameObject);
		foreach (var t in new[] { ("copWinText", "POLICE WIN!"), ("criminalWinText", "CRIMINALS WIN!"), ("gameOverText", "GAME OVER") }) ((Text)Get(h, t.Item1)).text = t.Item2;
		((InputField)Get(h, "chatInput")).interactable = false;
		foreach (string n in new[] { "inGameScreen", "actionBarHolder", "criminalInstructionText", "startScreen", "deathScreen", "cameraOperationScreen", "pauseScreen", "confirmScreen",
			"chatBox", "instructionHolder", "voipObject", "winBG", "gameOverBG", "copWinText", "criminalWinText", "gameOverText" })
			(Get(h, n) as GameObject ?? ((Component)Get(h, n)).gameObject).SetActive(false);
		foreach (string n in new[] { "announcementText", "bottomAnnouncementText", "actionText", "actionImage", "scopeImage", "dotImage", "bloodStain" }) ((Behaviour)Get(h, n)).enabled = false;
		mode.SetActive(true);
	}

	static BoxCollider Box(GameObject o, Vector3 center, Vector3 size) {
		BoxCollider b = o.GetComponent<BoxCollider>();
		b.center = center;
		b.size = size;
		return b;
	}

	static Transform[] Spawns(string name, float yaw, params (float x, float z)[] at) {
		return at.Select((p, i) => {
			Transform t = Builder.Obj(name + (i + 1)).transform;
			t.position = new Vector3(p.x, 1, p.z);
			t.rotation = Quaternion.Euler(0, yaw, 0);
			return t;
		}).ToArray();
	}

	// A HUD screen (or other object the HUD reaches through a field) holding the objects of the given fields.
	static Transform Group(HUD h, Transform parent, string field, params string[] content) {
		Transform t = Put(h, parent, field);
		foreach (string f in content) Put(h, t, f);
		return t;
	}

	static Transform Put(object owner, Transform parent, string field) {
		System.Type type = Field(owner, field).FieldType;
		GameObject o = Builder.Ui(field, parent);
		Set(owner, field, type == typeof(GameObject) ? o : (object)o.AddComponent(type));
		return o.transform;
	}

	static Text Label(Transform parent, string text) {
		Text t = Builder.Ui("Label", parent, typeof(Text)).GetComponent<Text>();
		t.text = text;
		return t;
	}

	static void Btn(GameObject o, string label, UnityAction click) {
		o.AddComponent<Button>().onClick.AddListener(click);
		Label(o.transform, label);
	}

	static void Range(Slider s, float min, float max, float value) {
		s.minValue = min;
		s.maxValue = max;
		s.value = value;
	}

	static Dropdown Caption(Dropdown d, params string[] options) {
		d.captionText = Builder.Ui(d.name + "Label", d.transform, typeof(Text)).GetComponent<Text>();
		d.AddOptions(options.Select(x => new Dropdown.OptionData(x)).ToList());
		return d;
	}
}
