/*
 * Runs the pre-game menu: it loads key bindings and resolution from a plain-text "data" file,
 * restores graphics and audio options from PlayerPrefs, and shows one named screen at a time
 * through SwitchScreens. The online flow goes through NetworkManager. A Local or Online click
 * connects and registers this menu and its chat widgets, and NetworkManager then calls back into
 * OnConnect, OnJoinRoom and the failure handlers. In a room, each client instantiates its own
 * networked player button, and the map choice and game start travel as Photon RPCs on this
 * object's PhotonView. Awake must run before Start because ReadDataFile parses the lines Awake
 * loaded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// Win32 imports used only by SetWindowPosition to move or resize the game window, which is
	/// found by its title.
	/// </summary>
	[DllImport("user32.dll")]
	private static extern bool SetWindowPos(IntPtr hwnd, Int32 hWndInsertAfter, Int32 x, Int32 Y, Int32 cx, Int32 cy, int wFlags);
	[DllImport("user32.dll")]
	public static  extern IntPtr FindWindow(string className, string windowName);

    public Canvas canvas;

    /// <summary>
    /// Menu pages matched by GameObject name in SwitchScreens; index i here pairs with
    /// firstSelectButtons[i], so both arrays must stay in the same order.
    /// </summary>
    public GameObject[] screens;
    public EditCharacter editCharacter;
    /// <summary>
    /// Index into screens of the page last activated by SwitchScreens; UpdateTotalPlayers and the
    /// initial button selection read it.
    /// </summary>
    private int currentScreenIndex;

    [Header("Input")]
    public InputField usernameInput;
    public InputField roomNameInput;
    public InputField passwordInput;
    public InputField privateRoomPassInput;

    [Header("Player List")]
    public GameObject playerList;
    public GameObject policePlayerList;
    public GameObject criminalPlayerList;
    public GameObject joinGameBtn;
    public GameObject customCharacterButton;

    [Header("Host Options")]
    public Dropdown mapDropdown;
    public Dropdown resolutionDropdown;
    public Dropdown regionDropdown;
    public Dropdown aaDropdown;

    public GameObject mapArrow;
    public Text mapLabel;
    public Text regionLabel;

    [Header("Lobbies")]
    public GameObject passwordWindow;
    public Text infoText;
    public Text serverNameText;
    public Text pingText;
    public Text totalPlayersText;
    public Text totalServersText;
    public Text dataCenterText;
    public Image background;

    public GameObject serverGrid;
    public GameObject serverButtonPrefab;
    public GameObject playerBtnPrefab;
    public RectTransform serverContent;

    [Header("Options")]
    public Toggle aaToggle;
    public Toggle aoToggle;
    public Toggle vsToggle;
    public Toggle vlToggle;
    public Toggle publicToggle;
    public Toggle ccToggle;
    public Toggle botsToggle;
    public Toggle fullscreenToggle;
    public Slider graphicsSlider;
    public Slider audioSlider;
    public Slider musicSlider;
    public Slider voipSlider;
    public Slider aimSlider;
    public Slider fovSlider;

    public InputField chatInput;
    public Text chatText;
    public ScrollRect chatScrollRect;

    public GameObject copModel;
    public GameObject criminalModel;

    [HideInInspector]
    public string levelToLoad = "bank";
    private DateTime END_DATE = new DateTime(2016, 12, 25);

    /// <summary>
    /// Sum of PlayerCount over the rooms seen by the last RefreshServerList; UpdateTotalPlayers
    /// adds it to the lobby count.
    /// </summary>
    private int totalPlayersInRooms;
    private int totalServers;
    private const string serverURL = "http://www.syvilio.example/date.php";

    public GameObject myPlayerBtn;
    /// <summary>
    /// Room whose "pa" property TryPassword compares against; set when a locked room's button is
    /// clicked.
    /// </summary>
    private RoomInfo roomTryingToJoin;
    private EventSystem eventSys;

    /// <summary>
    /// Button selected first on each screen, indexed in step with screens; an entry may be null to
    /// skip selection.
    /// </summary>
    public GameObject[] firstSelectButtons;
    /// <summary>
    /// Resolution staged by ChangeResolution and applied only when ApplySettings runs; Start seeds
    /// it with the current screen size.
    /// </summary>
    private int newWidth, newHeight;
    /// <summary>
    /// Lines of the data file, loaded in Awake and parsed in Start.
    /// </summary>
    private string[] dataFile;

    /// <summary>
    /// With resX or resY at zero the product is 0 and the flag passed is 1 (SWP_NOSIZE), so only
    /// the position changes; e.g. (100, 50) moves the window and keeps its size, while (100, 50,
    /// 1280, 720) passes 0 and resizes too. Insert-after 0 places the window at the top of the
    /// z-order.
    /// </summary>
    public void SetWindowPosition(int x, int y, int resX = 0, int resY = 0)
    {
        var handle = FindWindow(null, "Recession");
        SetWindowPos(handle, 0, x, y, resX, resY, resX * resY == 0 ? 1 : 0);
    }

    void Awake()
    {
        // On first launch the file is created with a single header line, and it is read back only
        // after GameMaster.SetDefaultInputs has run.
        if (!File.Exists("data"))
        {
            File.WriteAllText("data", "Recession Data File");
            GameMaster.SetDefaultInputs();
            dataFile = File.ReadAllLines("data");
        }
        else
        {
            dataFile = File.ReadAllLines("data");
        }
    }

    /// <summary>
    /// The file is a sequence of tag lines, each followed by its value line. A tag such as
    /// FORWARDKEY makes the next line parse as a KeyCode name, and the line after RESOLUTION is
    /// split on 'x' and '@'. Lines that match no tag, including the value lines themselves, fall
    /// through the switch untouched.
    /// </summary>
    private void ReadDataFile()
    {
        for (int i = 0; i < dataFile.Length; i++)
        {
            switch (dataFile[i])
            {
                case "RESOLUTION":
                    // For "1920x1080 @60Hz", parts is ["1920", "1080 @60Hz"] and heightParts[0] is
                    // "1080 ", which int.Parse accepts because surrounding whitespace is allowed;
                    // the refresh rate is ignored and the fullscreen state is kept.
                    string[] parts = dataFile[i + 1].Split('x');
                    string[] heightParts = parts[1].Split('@');

                    int width = int.Parse(parts[0]);
                    int height = int.Parse(heightParts[0]);
                    Screen.SetResolution(width, height, Screen.fullScreen);
                    break;
                case "FORWARDKEY":
                    // Enum.Parse matches the stored text to a KeyCode member name, e.g. "W" gives
                    // KeyCode.W; the same pattern repeats for every binding below.
                    GameMaster.forwardKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "BACKWARDKEY":
                    GameMaster.backwardKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "LEFTKEY":
                    GameMaster.leftKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "RIGHTKEY":
                    GameMaster.rightKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "SHOOTKEY":
                    GameMaster.shootKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "AIMKEY":
                    GameMaster.aimKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "ACTIONKEY":
                    GameMaster.actionKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "JUMPKEY":
                    GameMaster.jumpKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "SPRINTKEY":
                    GameMaster.sprintKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "CROUCHKEY":
                    GameMaster.crouchKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "RELOADKEY":
                    GameMaster.reloadKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "SLOT1KEY":
                    GameMaster.inv1Key = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "SLOT2KEY":
                    GameMaster.inv2Key = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "SWAPKEY":
                    GameMaster.quickSwapKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "ABILITY1KEY":
                    GameMaster.ability1Key = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "ABILITY2KEY":
                    GameMaster.ability2Key = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "MELEEKEY":
                    GameMaster.meleeKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "EQUIPMENTKEY":
                    GameMaster.equipmentKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "PUSHTOTALKKEY":
                    GameMaster.pushToTalkKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
                case "CHATKEY":
                    GameMaster.chatKey = (KeyCode)Enum.Parse(typeof(KeyCode), dataFile[i + 1]);
                    break;
            }
        }
    }

    void Start()
    {
        // Depends on dataFile having been loaded in Awake.
        ReadDataFile();

        editCharacter.LoadFromFile();

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        serverContent = serverGrid.GetComponent<RectTransform>();

        // Builds one option per distinct "WxH @RHz" text; an entry whose text was already added is
        // skipped, so the list holds each text once.
        List<Dropdown.OptionData> res = new List<Dropdown.OptionData>();
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            Dropdown.OptionData data = new Dropdown.OptionData(Screen.resolutions[i].width + "x" + Screen.resolutions[i].height + " @" + Screen.resolutions[i].refreshRate + "Hz");
            bool contains = res.Exists(o => o.text == data.text);
            if (!contains)
            {
                res.Add(data);
            }
        }
        resolutionDropdown.AddOptions(res);

        // Seeds the staged resolution with the current size, so ApplySettings without a dropdown
        // change keeps this size.
        newWidth = Screen.width;
        newHeight = Screen.height;

        Screen.SetResolution(newWidth, newHeight, Screen.fullScreen);

        // The option text is rebuilt in the same format as above to select the matching entry; if
        // none matches, e.g. a window size not listed in Screen.resolutions, the dropdown keeps
        // its default index.
        string currentResolution = newWidth + "x" + newHeight + " @" + Screen.currentResolution.refreshRate + "Hz";
        for (int i = 0; i < resolutionDropdown.options.Count; i++)
        {
            if (currentResolution == resolutionDropdown.options[i].text)
            {
                resolutionDropdown.value = i;
                break;
            }
        }
        resolutionDropdown.RefreshShownValue();
        fullscreenToggle.isOn = Screen.fullScreen;

        // The listener is attached in code, so every value change of the region dropdown runs
        // OnClickRegion.
        regionDropdown.onValueChanged.AddListener(delegate {
            OnClickRegion();
        });
        // Cached for SwitchScreens, which skips setting the first selected button while this is
        // null.
        eventSys = EventSystem.current;
    }

    /// <summary>
    /// Registers this menu and the chat widgets in NetworkManager's static fields and loads the
    /// saved options while the "Connecting..." screen is shown.
    /// </summary>
    public void OnLocalClick()
    {
        LoadTransition("Connecting...");
        NetworkManager.ConnectLocal();

        NetworkManager.mainMenu = this;
        NetworkManager.chatText = chatText;
        NetworkManager.scrollRect = chatScrollRect;

        SetupOptions();
    }

    /// <summary>
    /// Same sequence as OnLocalClick, but through ConnectOnline.
    /// </summary>
    public void OnOnlineClick()
    {
        LoadTransition("Connecting to servers...");
        NetworkManager.ConnectOnline();

        NetworkManager.mainMenu = this;
        NetworkManager.chatText = chatText;
        NetworkManager.scrollRect = chatScrollRect;

        SetupOptions();
    }

    /// <summary>
    /// Each control is first set from PlayerPrefs, then its handler applies the value and writes it
    /// back, so the defaults here (e.g. FOV 80, texture quality 5) are stored on the first run. The
    /// bots toggle comes from GameMaster.spawnBots instead and is not re-applied.
    /// </summary>
    void SetupOptions()
    {
		aaDropdown.value = PlayerPrefs.GetInt("aa", 1);
		aaDropdown.RefreshShownValue();
		aoToggle.isOn = Convert.ToBoolean(PlayerPrefs.GetInt("ao", 1));
        vsToggle.isOn = Convert.ToBoolean(PlayerPrefs.GetInt("vs", 1));
		vlToggle.isOn = Convert.ToBoolean(PlayerPrefs.GetInt("vl", 0));
		ccToggle.isOn = Convert.ToBoolean(PlayerPrefs.GetInt("cc", 1));
        botsToggle.isOn = GameMaster.spawnBots;

		graphicsSlider.value = PlayerPrefs.GetInt("tq", 5);
        audioSlider.value = PlayerPrefs.GetFloat("vol", 0.3f);
        musicSlider.value = PlayerPrefs.GetFloat("mvol", 0.3f);
        voipSlider.value = PlayerPrefs.GetFloat("vvol", 1.0f);
        aimSlider.value = PlayerPrefs.GetFloat("aim", 4.0f);
        fovSlider.value = PlayerPrefs.GetInt("fov", 80);

        ToggleAA();
		ToggleAO();
		ToggleVL();
		ToggleVS();
		ToggleCC();
        // ChangeMusicAudio runs after ChangeMasterAudio and both set the AudioSource volume, so
        // the music volume is the one left; the assignment below sets the same value again before
        // playback starts.
        ChangeMasterAudio();
        ChangeMusicAudio();
        ChangeVoipAudio();
        ChangeTextureQuality();
        ChangeAimSensitivity();
        ChangeFOV();
        // Takes the level from the map label currently shown, e.g. "Bank" becomes "bank".
        levelToLoad = mapLabel.text.ToLower();

		GetComponent<AudioSource>().volume = AudioManager.musicVolume;
		GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// Called once connected: shows the Help screen and displays the region that NetworkManager
    /// reports.
    /// </summary>
    public void OnConnect()
    {
        SwitchScreens("Help", false);
        regionLabel.text = NetworkManager.CurrentRegion().ToString();
    }

    /// <summary>
    /// Only the master client keeps the map dropdown and bots toggle usable; other clients see the
    /// host's map through SendMapLabel. Each joiner then spawns its own networked player button.
    /// </summary>
    public void OnJoinRoom()
    {
        if (!NetworkManager.IsMasterClient())
        {
            ToggleMapDropdown(false);
        }

        botsToggle.gameObject.SetActive(NetworkManager.IsMasterClient());
        SwitchScreens("Lobby", false);
        CreateNewPlayerBtn();
        serverNameText.text = NetworkManager.GetRoomName();
    }

    public void OnFailedJoinRandomRoom()
    {
        DelayMessage("No available rooms found!", 3.0f);
    }

    public void OnFailedJoinRoom()
    {
        DelayMessage("Room not found!", 3.0f);
    }

    void Update()
    {
        // In a room, the start button reads "Start Solo" with one player and "Join Game" with two
        // or more, and F11 or the P1_Start button triggers the same start as clicking it.
        if (PhotonNetwork.inRoom)
        {
            if (NetworkManager.Room().PlayerCount > 1)
            {
                joinGameBtn.transform.GetChild(0).GetComponent<Text>().text = "Join Game";
            }
            else
            {
                joinGameBtn.transform.GetChild(0).GetComponent<Text>().text = "Start Solo";
            }

            if (Input.GetKeyDown(KeyCode.F11) || Input.GetButtonDown("P1_Start"))
            {
                OnJoinGameClick();
            }
        }
        else
        {
            // Outside a room, F12 sets TempLevel as the target and opens the LoadScene loading
            // scene; the lobby player count is refreshed every frame.
            if (Input.GetKeyDown(KeyCode.F12))
            {
                SceneLoader.sceneToLoad = "TempLevel";
                SceneManager.LoadScene("LoadScene");
            }

            UpdateTotalPlayers();
        }

    }

    /// <summary>
    /// Updates the data-centre ping label every frame from NetworkManager.GetPing.
    /// </summary>
    void LateUpdate()
    {
        SetDataCenterPingText(NetworkManager.GetPing().ToString());
    }

    /// <summary>
    /// Counts only while the Servers screen is shown; the figure adds NetworkManager's total to the
    /// players summed over rooms in the last refresh, e.g. 3 plus rooms of 2 and 4 gives 9.
    /// </summary>
    void UpdateTotalPlayers()
    {
        if (screens[currentScreenIndex].name == "Servers")
        {
            int newTotalPlayers = NetworkManager.GetTotalPlayers() + totalPlayersInRooms;
            totalPlayersText.text = "PLAYERS IN LOBBY: " + newTotalPlayers;
        }
    }

	/// <summary>
	/// Shows the text on the Info screen and returns to Start after the delay in seconds; Invoke
	/// looks the method up by name, so renaming ReturnToMenu breaks this without a compile error.
	/// </summary>
	public void DelayMessage(string text, float delay)
	{
		LoadTransition(text);
		Invoke("ReturnToMenu", delay);
	}

    public void LoadTransition(string loadText)
    {
        SwitchScreens("Info", false);
        infoText.text = loadText;
    }

    /// <summary>
    /// Shows the error on the Info screen, then quits the application after three seconds through
    /// the same name-based Invoke.
    /// </summary>
    public void ErrorMessage(string errorText)
    {
        LoadTransition(errorText);
        Invoke("OnQuitClick", 3.0f);
    }

    /// <summary>
    /// Leaving a room also clears the chat and destroys every object tagged Network before the
    /// Start screen is shown with a character model.
    /// </summary>
    public void ReturnToMenu()
    {
        if (NetworkManager.AmInRoom())
        {
            NetworkManager.LeaveRoom();
            CleanUpNetworkedObjects();
        }
        SwitchScreens("Start", true);
    }

    /// <summary>
    /// Activates the screen whose GameObject name equals newScreen and deactivates the rest; if no
    /// name matches, every screen is hidden and currentScreenIndex keeps its old value. With
    /// modelEnabled, either the cop or the criminal model is shown at random and the canvas
    /// switches to camera space. Otherwise both models are hidden and the canvas goes to overlay,
    /// except on the Character screen, which keeps its current mode.
    /// </summary>
    public void SwitchScreens(string newScreen, bool modelEnabled)
    {
        // Range with int arguments excludes the upper bound, so the choice is 0 or 1, each about
        // half the time.
        int modelChoice = UnityEngine.Random.Range(0, 2);
        if (modelEnabled)
        {
            if (customCharacterButton)
            {
                customCharacterButton.SetActive(true);
            }
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            if (modelChoice == 0)
            {
                criminalModel.SetActive(false);
                copModel.SetActive(modelEnabled);
            }
            else
            {
                copModel.SetActive(false);
                criminalModel.SetActive(modelEnabled);
            }
        }
        else
        {
            if (customCharacterButton)
            {
                customCharacterButton.SetActive(false);
            }
            if (newScreen != "Character" && canvas)
            {
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            }
            if (criminalModel)
            {
                criminalModel.SetActive(false);
            }
            if (copModel)
            {
                copModel.SetActive(false);
            }
        }
        for (int i = 0; i < screens.Length; i++)
        {
            if (screens[i] != null && newScreen != null)
            {
                if (screens[i].name != newScreen)
                {
                    screens[i].SetActive(false);
                }
                else
                {
                    screens[i].SetActive(true);
                    currentScreenIndex = i;
                }
            }

        }

        // Gives keyboard or gamepad navigation a starting button on the new screen;
        // firstSelectButtons needs at least as many entries as screens because it uses the same
        // index.
        if (eventSys && firstSelectButtons[currentScreenIndex] != null)
        {
            eventSys.SetSelectedGameObject(firstSelectButtons[currentScreenIndex]);
        }
    }

    private bool CanBePolice()
    {
        if (PhotonNetwork.inRoom && (int)NetworkManager.GetRoomProperty("numOfPolice") > 0)
        {
            return false;
        }
        return true;
    }

    private bool CanStartGame()
    {
        if (PhotonNetwork.inRoom)
        {
            if (PhotonNetwork.room.playerCount > 2)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Spawns this client's entry in the lobby list over the network, named "playerBtn" plus the
    /// player ID so that the RemovePlayerBtn RPC can find it by that name later; the username and
    /// Steam ID are passed along.
    /// </summary>
    private void CreateNewPlayerBtn()
    {
        myPlayerBtn = PhotonNetwork.Instantiate("player_name", Vector3.zero, Quaternion.identity, 0);
        myPlayerBtn.GetComponent<PlayerButton>().RPC_SetupButton("playerBtn" + NetworkManager.GetPlayerID(), NetworkManager.username, (long)SteamManager.s_steamID.m_SteamID);
    }

    public void RemovePlayerBtn()
    {
        PhotonNetwork.Destroy(myPlayerBtn);
    }

    /// <summary>
    /// Runs for a player who left. It destroys the local copy of their button, found by name, and
    /// on the master client it decrements the room's team counter, e.g. team "Police" lowers
    /// "numOfPolice" by one. An empty team string leaves the counter alone.
    /// </summary>
    [PunRPC]
    void RemovePlayerBtn(PhotonPlayer leftPlayer)
    {
        GameObject existingBtn = null;
        if (leftPlayer != null)
        {
            existingBtn = GameObject.Find("playerBtn" + leftPlayer.ID);
        }

        if (existingBtn != null)
        {
            string team = (string)leftPlayer.customProperties["team"];
            Destroy(existingBtn);
            if (NetworkManager.IsMasterClient() && team != string.Empty)
            {
                NetworkManager.UpdateRoomProperties("numOf" + team, (int)NetworkManager.GetRoomProperty("numOf" + team) - 1);
            }
        }
    }

    /// <summary>
    /// Keeps NetworkManager.username and the Photon player name in step with the text field.
    /// </summary>
    public void ChangeUsername()
    {
		NetworkManager.username = usernameInput.text;
        PhotonNetwork.player.name = NetworkManager.username;
    }

    public void OnHelpComplete()
    {
        SwitchScreens("Setup", false);
    }

    public void OnSetupComplete()
    {
        SwitchScreens("Start", true);
    }

    // Start Game -> Create a game!
    public void OnCreateMatchClick()
    {
        // A blank room name leaves NetworkManager.hostRoomName as it was. Any non-empty password
        // marks the room private, and the password text, possibly empty, is passed to CreateRoom.
        LoadTransition("Creating room...");

        if (roomNameInput.text != string.Empty)
        {
            NetworkManager.hostRoomName = roomNameInput.text;
        }

        if (passwordInput.text != string.Empty)
        {
            NetworkManager.publicRoom = false;
        }
        else
        {
            NetworkManager.publicRoom = true;
        }

        NetworkManager.CreateRoom(passwordInput.text);
    }

    // Join a random Quick Match
    public void OnQuickMatchClick()
    {
        LoadTransition("Searching for available games...");
		NetworkManager.JoinRandomRoom();
	}

    public void OnStartGameClick()
    {
        SwitchScreens("Host", true);
    }

    public void OnServerListClick()
    {
        // Opening the server list also hides any open password window and rebuilds the room
        // buttons.
        SwitchScreens("Servers", true);
        OnClosePrivateGameWindow();
        RefreshServerList();
    }

    public void OnOptionsClick()
    {
        SwitchScreens("Options", false);
    }

    public void OnCharacterClick()
    {
        SwitchScreens("Character", false);
    }

    public void OnQuitClick()
    {
        Application.Quit();
    }

    public void OnJoinGameClick()
    {
        // Goes through RPC_StartGame so every client reacts; only the master client loads the
        // level.
        RPC_StartGame();
    }

    public void OnHelpClick()
    {
        SwitchScreens("Help", false);
    }

    public void OnOpenPrivateGameWindow()
    {
        passwordWindow.SetActive(true);
    }

    public void OnJoinPrivateGame()
    {
        TryPassword();
    }

    public void OnClosePrivateGameWindow()
    {
        passwordWindow.SetActive(false);
    }

    public void OnRebindClick()
    {
        SwitchScreens("KeyRebinding", true);
    }

    /// <summary>
    /// Runs on every client: each shows the joining screen, and only the master client assigns
    /// teams and calls PhotonNetwork.LoadLevel with levelToLoad.
    /// </summary>
    [PunRPC]
    void StartGame()
    {
        LoadTransition("Joining game..");
        if (NetworkManager.IsMasterClient())
        {
            NetworkManager.instance.SetupTeams();
            PhotonNetwork.LoadLevel(levelToLoad);
        }
    }

    /// <summary>
    /// Offline, StartGame is called directly with no RPC. Online, it is sent AllViaServer, so the
    /// sender also receives it back through the server rather than running it locally at once.
    /// </summary>
    void RPC_StartGame()
    {
        if (NetworkManager.isOffline)
        {
            StartGame();
            return;
        }
        NetworkManager.SendRPC("StartGame", GetComponent<PhotonView>(), PhotonTargets.AllViaServer);
    }

    /// <summary>
    /// Clears networked objects and shows a transition before switching regions. The label text
    /// chooses the region, and the expanded "Dropdown List" child object is destroyed afterwards.
    /// </summary>
    public void OnClickRegion()
    {
        CleanUpNetworkedObjects();
        LoadTransition("Changing region...");

		NetworkManager.isChangingRegion = true;

        ChangeRegion(regionLabel.text);

		Destroy(regionDropdown.transform.FindChild("Dropdown List").gameObject);
	}

	public void SetDataCenterPingText(string _text)
	{
		dataCenterText.text = "PING TO DATA CENTER: " + _text + " ms";
	}

    /// <summary>
    /// Maps the label text to a Photon region code, e.g. "EU" to CloudRegionCode.eu; any other text
    /// matches no case and requests no region change.
    /// </summary>
    void ChangeRegion(string value)
    {
        switch(value)
        {
            case "NA":
                NetworkManager.ChangeRegion(CloudRegionCode.us);
                break;
            case "EU":
                NetworkManager.ChangeRegion(CloudRegionCode.eu);
                break;
            case "ASIA":
                NetworkManager.ChangeRegion(CloudRegionCode.asia);
                break;
            case "AU":
                NetworkManager.ChangeRegion(CloudRegionCode.au);
                break;
            case "SA":
                NetworkManager.ChangeRegion(CloudRegionCode.sa);
                break;
            case "JP":
                NetworkManager.ChangeRegion(CloudRegionCode.jp);
                break;
        }
    }

    public void InvokeServerList(float _time)
    {
        // Schedules RefreshServerList by name after _time seconds.
        Invoke("RefreshServerList", _time);
    }

    /// <summary>
    /// Rebuilds the browser from PhotonNetwork.GetRoomList: it clears old Network-tagged objects,
    /// resets the totals and the content height, then adds one button per room.
    /// </summary>
    public void RefreshServerList()
    {
        CleanUpNetworkedObjects();

        totalPlayersInRooms = 0;
        totalServers = 0;

        // Content height starts at 256 and grows by 32 per room, so five rooms give 416.
        serverContent.sizeDelta = new Vector2(0, 256);
        RoomInfo[] roomsArray = PhotonNetwork.GetRoomList();
        totalServersText.text = "Games found: " + roomsArray.Length;
        for (int i = 0; i < roomsArray.Length; i++)
        {
            // serverName and room are declared inside the loop, so each listener below captures
            // its own room rather than the last one.
            string serverName = roomsArray[i].Name;
            RoomInfo room = roomsArray[i];
            // Room custom properties used here: "pu" marks a public room, "n" is the text shown
            // before the room's name in brackets, and "pa", read in TryPassword, holds the
            // password.
            bool isPublic = (bool)roomsArray[i].CustomProperties["pu"];
            serverContent.sizeDelta = new Vector2(0, serverContent.sizeDelta.y + 32);
            GameObject newServerButton = Instantiate(serverButtonPrefab, Vector3.zero, Quaternion.identity);
            newServerButton.transform.SetParent(serverGrid.transform);

			newServerButton.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -32);
            newServerButton.transform.GetChild(0).GetComponent<Text>().text = (string)roomsArray[i].CustomProperties["n"] + " (" + serverName + ")";
            newServerButton.transform.localScale = new Vector3(.3418926f, .3418926f, .3418926f);

            // Open public rooms join directly, open private rooms open the password window with
            // that room stored for TryPassword, and closed rooms show the in-progress message.
            if (roomsArray[i].open)
            {
                if (isPublic)
                {
                    newServerButton.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        NetworkManager.JoinRoom(serverName);
                    });
                }
                else
                {
                    newServerButton.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        roomTryingToJoin = room;
                        OnClickLockedRoom();
                    });
                    roomTryingToJoin = roomsArray[i];
                }
            }
            else
            {
                newServerButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickInProgressRoom();
                });
            }

            // Child order on the prefab matters: 0 is the name text, 1 the player count, 2 the
            // ping text and 3 the lock image shown for private rooms.
            newServerButton.transform.GetChild(1).GetComponent<Text>().text = roomsArray[i].PlayerCount + "/" + roomsArray[i].MaxPlayers;
            newServerButton.transform.GetChild(3).GetComponent<Image>().enabled = !isPublic;

            // The ping is the client's single NetworkManager.GetPing value, shown on every row. It
            // is clamped to 0–999; below 50 is green, 50–99 yellow and 100 or more red, so 75
            // shows yellow.
            int ping = NetworkManager.GetPing();
            ping = Mathf.Clamp(ping, 0, 999);
            string col = "<color=#00ff00ff>";
            if (ping >= 50 && ping < 100)
            {
                col = "<color=#ffff00ff>";
            }
            else if (ping >= 100)
            {
                col = "<color=#ff0000ff>";
            }

            newServerButton.transform.GetChild(2).GetComponent<Text>().text = col + ping.ToString() + " </color> ms";

            totalPlayersInRooms += roomsArray[i].playerCount;
        }
		
    }

    public void OnClickLockedRoom()
    {
        passwordWindow.SetActive(true);
    }

    public void OnClickInProgressRoom()
    {
        DelayMessage("Failed to join! Game already in progress!", 3.0f);
    }

    /// <summary>
    /// Compares the typed text with the room's "pa" property. A match joins by room name; otherwise
    /// the window closes and the menu returns after one second.
    /// </summary>
    public void TryPassword()
    {
        if (privateRoomPassInput.text == (string)roomTryingToJoin.CustomProperties["pa"])
        {
            LoadTransition("Trying password...");
            NetworkManager.JoinRoom(roomTryingToJoin.Name);
        }
        else
        {
            passwordWindow.SetActive(false);
            DelayMessage("Incorrect password!", 1.0f);
        }
    }

    /// <summary>
    /// Empties the chat and destroys every object tagged Network.
    /// </summary>
    void CleanUpNetworkedObjects()
    {
        chatText.text = string.Empty;

        GameObject[] netObjs = GameObject.FindGameObjectsWithTag("Network");
        for (int i = 0; i < netObjs.Length; i++)
        {
            Destroy(netObjs[i]);
        }
    }

    /// <summary>
    /// Receives the host's chosen map label so it shows on other clients.
    /// </summary>
    [PunRPC]
    void SendMapLabel(string label)
    {
        mapLabel.text = label;
    }

    void RPC_SendMapLabel(string label)
    {
        // Skipped offline. Online, the label is sent OthersBuffered, so players who join later
        // still receive the buffered calls.
        if (NetworkManager.isOffline)
        {
            return;
        }

        NetworkManager.SendRPC("SendMapLabel", GetComponent<PhotonView>(), PhotonTargets.OthersBuffered, label);
    }

    public void SetLevel()
    {
        // levelToLoad comes from the label lower-cased, e.g. "Bank" gives "bank", and the label
        // text is then sent to other clients.
        levelToLoad = mapLabel.text.ToLower();
        RPC_SendMapLabel(mapLabel.text);
    }


    public void OpenSupportURL()
    {
        Application.OpenURL("https://forms.example/support");
    }

    public void OpenRedditURL()
    {
        Application.OpenURL("https://www.reddit.com/r/recessiongame");
    }

    public void ToggleMapDropdown(bool toggle)
    {
        // Disabling also hides the arrow graphic.
        mapDropdown.interactable = toggle;
        mapArrow.SetActive(toggle);
    }

    /// <summary>
    /// Each option handler applies the value to GameMaster and saves it to PlayerPrefs under the
    /// key that SetupOptions reads; booleans are stored as 0 or 1.
    /// </summary>
    public void ToggleAA()
    {
		GameMaster.ToggleAntiAliasing(aaDropdown.value);
		PlayerPrefs.SetInt("aa", aaDropdown.value);
    }

    public void ToggleAO()
    {
		GameMaster.ambientOcclusion = aoToggle.isOn;
		PlayerPrefs.SetInt("ao", Convert.ToInt32(aoToggle.isOn));
    }

    public void ToggleVS()
    {
		GameMaster.ToggleVSync(vsToggle.isOn);
		PlayerPrefs.SetInt("vs", Convert.ToInt32(vsToggle.isOn));
    }

    public void ToggleVL()
    {
		GameMaster.lightShafts = vlToggle.isOn;
		PlayerPrefs.SetInt("vl", Convert.ToInt32(vlToggle.isOn));
    }

    public void ToggleCC()
    {
		GameMaster.colorCorrection = ccToggle.isOn;
		PlayerPrefs.SetInt("cc", Convert.ToInt32(ccToggle.isOn));
    }

    public void ToggleBots()
    {
        GameMaster.spawnBots = botsToggle.isOn;
    }

    /// <summary>
    /// Anti-aliasing and ambient occlusion are applied again after the quality change, and their
    /// saved values are rewritten.
    /// </summary>
    public void ChangeTextureQuality()
    {
		GameMaster.ChangeTextureQuality((int)graphicsSlider.value);
        ToggleAA();
        ToggleAO();
		PlayerPrefs.SetInt("tq", (int)graphicsSlider.value);
    }

    public void ChangeResolution()
    {
        string[] parts = resolutionDropdown.captionText.text.Split('x');
        string[] heightParts = parts[1].Split('@');
        int x = int.Parse(parts[0]);
        int y = int.Parse(heightParts[0]);

        Debug.Log("New Resolution: " + x + "x" + y);

        newWidth = x;
        newHeight = y;
    }

    /// <summary>
    /// Applies the staged size with the fullscreen toggle, forces the canvases to rebuild, then
    /// calls GameMaster.WriteDataToFile.
    /// </summary>
    public void ApplySettings()
    {
        Screen.SetResolution(newWidth, newHeight, fullscreenToggle.isOn);

        Canvas.ForceUpdateCanvases();

        GameMaster.WriteDataToFile();
    }

    /// <summary>
    /// Master volume also sets this object's AudioSource, so the menu music plays at whichever of
    /// master or music volume was changed last.
    /// </summary>
    public void ChangeMasterAudio()
    {
		AudioManager.masterVolume = audioSlider.value;
		GetComponent<AudioSource>().volume = AudioManager.masterVolume;
        PlayerPrefs.SetFloat("vol", AudioManager.masterVolume);
    }

    public void ChangeMusicAudio()
    {
		AudioManager.musicVolume = musicSlider.value;
		GetComponent<AudioSource>().volume = AudioManager.musicVolume;
        PlayerPrefs.SetFloat("mvol", AudioManager.musicVolume);
    }

    /// <summary>
    /// Voice volume is stored but does not touch the menu's AudioSource.
    /// </summary>
    public void ChangeVoipAudio()
    {
        AudioManager.voipVolume = voipSlider.value;
        PlayerPrefs.SetFloat("vvol", AudioManager.voipVolume);
    }

    public void ChangeAimSensitivity()
    {
        GameMaster.aimSensitivity = aimSlider.value;
        PlayerPrefs.SetFloat("aim", GameMaster.aimSensitivity);
    }

    public void ChangeFOV()
    {
        GameMaster.fov = (int)fovSlider.value;
        PlayerPrefs.SetInt("fov", GameMaster.fov);
    }

    /// <summary>
    /// Passes the chat input field itself to NetworkManager.SubmitNewChatText.
    /// </summary>
    public void SendChatText()
    {
		NetworkManager.SubmitNewChatText(chatInput);
    }
}
