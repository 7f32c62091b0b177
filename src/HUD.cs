/*
 * Drives every on-screen HUD element for the local player: crosshair, ammo, health and armor,
 * ability cooldowns, round timer, chat, announcements, end-of-round banners and debug counters.
 * Awake registers the instance as GameMaster.hud, and other scripts then call its public show,
 * hide and set methods. Start loads ability icons and the message box prefab, hands the chat Text
 * and ScrollRect to NetworkManager, and seeds the option sliders. Update refreshes
 * player-dependent widgets only while GameMaster.myPlayer exists, and also runs the chat
 * auto-close and announcement fade timers. LateUpdate refreshes the FPS, ping and counter texts
 * every 0.1 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUD : MonoBehaviour {

    public Canvas worldSpaceCanvas;

    [SerializeField]
    Image crosshairImage;

    [SerializeField]
    Image dotImage;

    [SerializeField]
    Image scopeImage;

    /// <summary>
    /// Interpolation factor passed to Vector2.Lerp every frame. A value of 1 snaps the crosshair to
    /// targetScale, and smaller values close that fraction of the remaining gap per frame.
    /// </summary>
    public float lerpTime;

    /// <summary>
    /// Scale the crosshair eases toward. Only ShrinkCrosshairs and ExpandCrosshairs replace it
    /// after Start.
    /// </summary>
    private Vector3 targetScale;

    /// <summary>
    /// Resting crosshair scale derived from defaultRadius. ShrinkCrosshairs copies it into
    /// targetScale.
    /// </summary>
    private Vector3 defaultScale;

    public float defaultRadius = 1.0f;

    [SerializeField]
    Image actionImage;

    [SerializeField]
    Text actionText;


    [SerializeField]
    GameObject actionBarHolder;

    [SerializeField]
    Image actionBar;



    [SerializeField]
    Text ammoText;

    [SerializeField]
    Text magText;

    [SerializeField]
    Text gunTypeText;

    [SerializeField]
    Image healthBar;

    [SerializeField]
    Image armorBar;

    [SerializeField]
    Text healthText;

    [SerializeField]
    Text armorText;


    [SerializeField]
    GameObject startScreen;

    [SerializeField]
    GameObject inGameScreen;

    [SerializeField]
    GameObject deathScreen;

    [SerializeField]
    GameObject cameraOperationScreen;

    [SerializeField]
    GameObject pauseScreen;

    [SerializeField]
    GameObject confirmScreen;

    [SerializeField]
    GameObject policeBtn;

    [SerializeField]
    Text pauseText;


    [SerializeField]
    Text roundText;

    [SerializeField]
    Text timerText;

    [SerializeField]
    Text copScoreText;

    [SerializeField]
    Text criminalScoreText;

    [SerializeField]
    Text spectateText;

    [SerializeField]
    Text spawnText;

    [SerializeField]
    Text deathSpawnText;

    [SerializeField]
    GameObject criminalInstructionText;

    [SerializeField]
    GameObject instructionHolder;

    [SerializeField]
    Text roundInstructionText;

    [SerializeField]
    Text roundDisplayText;

    [SerializeField]
    Image winBG;

    [SerializeField]
    Image gameOverBG;

    [SerializeField]
    Text copWinText;

    [SerializeField]
    Text criminalWinText;

    [SerializeField]
    Text gameOverText;


    [SerializeField]
    GameObject chatBox;

    [SerializeField]
    Text chatText;

    [SerializeField]
    InputField chatInput;

    [SerializeField]
    ScrollRect chatScrollRect;

    /// <summary>
    /// Seconds left before Update hides a chat box that was reopened after being closed. It returns
    /// to 5 once it runs out.
    /// </summary>
    private float chatBoxDelay = 5.0f;
    /// <summary>
    /// Set by ToggleChatBox(false) and cleared when the delay runs out. It only matters when
    /// ShowChatBox reopens the box without going through ToggleChatBox(true).
    /// </summary>
    private bool endChat;


    [SerializeField]
    Image bloodStain;

    [SerializeField]
    Image[] abilityImages;

    [SerializeField]
    Image[] abilityBars;

    [SerializeField]
    Text[] abilityTexts;

    /// <summary>
    /// Icons matched by SwitchAbility against ability names once "Icon" is stripped from the sprite
    /// name.
    /// </summary>
    Sprite[] abilitySprites;


    [SerializeField]
    Text announcementText;

    [SerializeField]
    Text bottomAnnouncementText;

    /// <summary>
    /// Counts down from the time given to ShowAnnouncement. maxAnnouncementTime keeps the full
    /// length so Update can find the halfway point where fading starts.
    /// </summary>
    float announcementTimer;
    float maxAnnouncementTime;


    [SerializeField]
    GameObject devCanvas;

    [SerializeField]
    Text fpsText;

    [SerializeField]
    Text pingText;

    [SerializeField]
    Text criminalsLeftText;

    [SerializeField]
    Text moneyBagsLeftText;

    [SerializeField]
    Toggle ccToggle;

    [SerializeField]
    Slider aimSlider;

    [SerializeField]
    Slider audioSlider;

    float fpsCounterDelay = 0.1f;

    [SerializeField]
    Text errorMsg;

    /// <summary>
    /// Loaded in Start. Each ShowMessage call instantiates a fresh copy.
    /// </summary>
    GameObject msgBoxPrefab;

    [SerializeField]
    GameObject voipObject;

    [SerializeField]
    Text voipName;


    /// <summary>
    /// Registering in Awake lets other scripts' Start methods in the same scene already find
    /// GameMaster.hud.
    /// </summary>
    void Awake () {

        GameMaster.hud = this;
    }

	// Use this for initialization
	void Start () {

        abilitySprites = Resources.LoadAll<Sprite>("Sprites/abilities/Resources");

        // Both scales start equal, so the crosshair rests at defaultRadius until ShrinkCrosshairs
        // or ExpandCrosshairs changes the target.
        defaultScale = new Vector2(defaultRadius, defaultRadius);
        targetScale = new Vector2(defaultRadius, defaultRadius);

        // NetworkManager holds these as static references to the chat display.
        NetworkManager.chatText = chatText;
        NetworkManager.scrollRect = chatScrollRect;

        // Sliders open at the currently stored sensitivity and volume rather than their Inspector
        // defaults.
        aimSlider.value = GameMaster.aimSensitivity;
        audioSlider.value = AudioManager.masterVolume;

        msgBoxPrefab = Resources.Load<GameObject>("Prefabs/UI/Resources/MsgBox");

        // The crosshair stays hidden until some caller uses ToggleCrosshair(true).
        crosshairImage.enabled = false;

        // Labels for the two ability slots show their bound keys. Index 0 and 1 match the two
        // slots refreshed in Update.
        abilityTexts[0].text = GameMaster.ability1Key.ToString();
        abilityTexts[1].text = GameMaster.ability2Key.ToString();

    }

    // Update is called once per frame
    void Update () {

        // Only does the crosshair and healthbar when there is a player
        // Check there is a player first otherwise will get null pointer exceptions
        if(GameMaster.myPlayer != null) {

                // Each of these reads GameMaster.myPlayer or GameMaster.myGun, so they sit inside
                // the player null check.
                GunHandler();
                LerpCrosshair();

                UpdateHealthAndArmor();

            UpdateAbilityBar(0);
            UpdateAbilityBar(1);
        }

        // These are preserved across scene changes so don't
        // need to worry about disabling them
        ShowRoundInfo();

        // While side selection is visible, the police button is hidden once the room's numOfPolice
        // property is above zero.
        if(startScreen.activeInHierarchy) {
            if(!CanBePolice()) {
                policeBtn.SetActive(false);
            }

        }

        // ToggleChatBox(false) deactivates the box, so this countdown only runs after ShowChatBox
        // reopens it. The box then hides itself again 5 seconds later.
        if (chatBox.activeInHierarchy && endChat) {

            if (chatBoxDelay > 0) {
                chatBoxDelay -= Time.deltaTime;
            } else {
                endChat = false;
                chatBoxDelay = 5.0f;
                ToggleChatBox(false);
            }
        }

        // Example with time 4: the text stays fully opaque for 2 seconds, then alpha falls by 1
        // per second and reaches 0 after another second. It stays enabled but invisible until the
        // timer hits 0 and HideAnnoucement runs.
        if (announcementText.enabled) {
            if (announcementTimer > 0) {
                announcementTimer -= Time.deltaTime;

                if (announcementTimer < (maxAnnouncementTime / 2)) {
                    Color topColor = announcementText.color;
                    Color bottomColor = bottomAnnouncementText.color;

                    topColor.a -= Time.deltaTime;
                    bottomColor.a -= Time.deltaTime;

                    announcementText.color = topColor;
                    bottomAnnouncementText.color = bottomColor;
                }

            } else {
                announcementTimer = 0;
                HideAnnoucement();
            }
        }
    }

    void LateUpdate() {

        // The counters are refreshed roughly ten times a second, and only while ToggleCounterTexts
        // has them shown.
        if(fpsText.gameObject.activeInHierarchy) {
            if (fpsCounterDelay > 0) {
                fpsCounterDelay -= Time.deltaTime;
            } else {
                fpsCounterDelay = 0.1f;
                UpdateFPSText();
                UpdateCriminalsLeftText();
            }
        }

        
    }

    public void HideHUD() {
        gameObject.SetActive(false);
    }

    public void ShowHUD() {
        gameObject.SetActive(true);
    }


    void LerpCrosshair() {
        // Example: scale 1 heading to 3 with lerpTime 0.2 becomes 1.4, then 1.72, approaching 3
        // without a fixed end frame.
        crosshairImage.rectTransform.localScale = Vector2.Lerp(crosshairImage.rectTransform.localScale, targetScale, lerpTime);
    }

    // These functions are used to alter the crosshair from within other classes

    public void SetDefaultCrosshair(float _radius) {
        // Only the resting size changes. targetScale keeps its value, so the new radius shows
        // after the next ShrinkCrosshairs call.
        defaultRadius = _radius;
        defaultScale = new Vector2(defaultRadius, defaultRadius);
    }

    // Make the crosshair shrink quickly to the default crosshair radius
    public void ShrinkCrosshairs(float _lerpTime) {
        targetScale = defaultScale;
        lerpTime = _lerpTime;
    }

    // Make the crosshair expand quickly or slowly
    public void ExpandCrosshairs(float _radius, float _lerpTime) {
        targetScale = new Vector2(_radius, _radius);
        lerpTime = _lerpTime;
    }

    public void ToggleDot(bool toggle) {
        dotImage.enabled = toggle;
    }

    public void ToggleCrosshair(bool toggle) {
        crosshairImage.enabled = toggle;
    }

    public void ToggleScope(bool toggle) {
        scopeImage.enabled = toggle;
    }


    /// <summary>
    /// The text and its background image are shown and hidden together.
    /// </summary>
    public void ShowActionText(string newText) {
        actionText.text = newText;
        actionText.enabled = true;
        actionImage.enabled = true;
    }

    public void HideActionText() {
        actionText.enabled = false;
        actionImage.enabled = false;
    }

    public void ShowActionBar() {
        actionBarHolder.SetActive(true);
    }

    public void HideActionBar() {
        actionBarHolder.SetActive(false);
    }

    /// <summary>
    /// Only the width changes. The current height in sizeDelta is kept.
    /// </summary>
    public void SetActionBarWidth(float width) {
        actionBar.rectTransform.sizeDelta = new Vector2(width, actionBar.rectTransform.sizeDelta.y);
    }

    public bool IsActionBarActive() {
        return actionBarHolder.activeInHierarchy;
    }

    void GunHandler() {
        // Without a gun, placeholders replace the name and counts so stale values don't linger.
        if(GameMaster.myGun != null) {
            gunTypeText.text = GameMaster.myGun.GetGunName();
            ammoText.text = GameMaster.myGun.GetBulletsLeft().ToString();
            magText.text = GameMaster.myGun.GetMagazineCapacity().ToString();
        }
        else {
            gunTypeText.text = "none";
            ammoText.text = "--";
            magText.text = "--";
        }
    }

    void UpdateHealthAndArmor() {
        if(GameMaster.myPlayer != null) {
            float tempHealth = GameMaster.myPlayer.GetHealth();
            float tempArmor = GameMaster.myPlayer.GetArmor();

            float tempMaxHealth = GameMaster.myPlayer.maxHealth;
            float tempMaxArmor = GameMaster.myPlayer.maxArmor;

            // Negative values are raised to 0 so the text never shows a negative number and the
            // bar scale never goes below zero. Example: health 37.6 of max 100 shows "38" and a
            // bar x scale of 0.376.
            if(tempHealth <= 0.0f) {
                tempHealth = 0;
            }

            if (tempArmor <= 0.0f) {
                tempArmor = 0;
            }

            healthText.text = Mathf.Round(tempHealth).ToString();
            armorText.text = Mathf.Round(tempArmor).ToString();

            healthBar.rectTransform.localScale = new Vector3(tempHealth / tempMaxHealth, 1.0f, 1.0f);
            armorBar.rectTransform.localScale = new Vector3(tempArmor / tempMaxArmor, 1.0f, 1.0f);
        }
    }

    bool CanBePolice() {
        // The room property is cast straight to int. Any police already in the room makes the side
        // unavailable.
        if((int)NetworkManager.GetRoomProperty("numOfPolice") > 0) {
            return false;
        }

        return true;
    }


    public void ToggleInGameScreen(bool toggle) {
        inGameScreen.SetActive(toggle);
    }

    public void ToggleDeathScreen(bool toggle) {
        deathScreen.SetActive(toggle);
    }

    public void ToggleSidesScreen(bool toggle) {
        startScreen.SetActive(toggle);
    }

    public void ToggleSpectateScreen(bool toggle) {
        // The spawn text is hidden when spectating starts. ShowSpawnText is what makes it visible
        // again.
        if(toggle) {
            spawnText.gameObject.SetActive(false);
        }
        cameraOperationScreen.SetActive(toggle);
    }

    public void TogglePauseScreen(bool toggle) {
        pauseScreen.SetActive(toggle);
        // The room name is written on both opening and closing.
        pauseText.text = NetworkManager.GetRoomName();
    }

    public void ToggleConfirmScreen(bool toggle) {
        confirmScreen.SetActive(toggle);
    }


    void ShowRoundInfo() {
        int minutes = (int)GameMaster.gameMode.GetMinutesLeft();
        int seconds = (int)GameMaster.gameMode.GetSecondsLeft();

        roundText.text = "Round " + GameMaster.gameMode.GetRound();

        // Seconds below 10 get a leading zero. Example: 3 minutes 7 seconds shows "3:07", and 3
        // minutes 12 seconds shows "3:12".
        if (seconds < 10) {
            timerText.text = minutes + ":" + "0" + seconds;
        } else {
            timerText.text = minutes + ":" + seconds;
        }
    }

    public void SetCriminalScoreText(string _text) {
        criminalScoreText.text = _text;
    }

    public void SetCopScoreText(string _text) {
        copScoreText.text = _text;
    }

    public void SetSpectateText(string _text) {
        spectateText.text = _text;
    }

    public void ShowSpawnText() {
        spawnText.gameObject.SetActive(true);
    }

    public void UpdateDeathText(string _text) {
        deathSpawnText.text = _text;
    }


    public void ToggleCriminalInstructions(bool toggle) {
        criminalInstructionText.SetActive(toggle);
    }

    public void ChangeCriminalInstructions(string text) {
        criminalInstructionText.GetComponent<Text>().text = text;
    }

    public void ToggleNewRoundInstructions(bool toggle) {
        instructionHolder.SetActive(toggle);

        // The instruction text is picked by exact team name. Any other team leaves the previous
        // text in place.
        if(toggle) {
            if(GameMaster.gameMode.GetTeam() == "Criminals") {
                ShowCriminalRoundInstructions();
            }

            if (GameMaster.gameMode.GetTeam() == "Police") {
                ShowCopRoundInstructions();
            }
        }
    }

    void ShowCriminalRoundInstructions() {
        roundInstructionText.text = "Bring all the moneybags to the extraction point";
    }

    void ShowCopRoundInstructions() {
        roundInstructionText.text = "Kill all the criminals";
    }

    public void SetRoundDisplayText(string _text) {
        roundDisplayText.text = _text;
    }

    public void ShowCriminalsWon() {
        // Both winners share winBG. HideWinner turns off the background and both texts, whichever
        // was shown.
        winBG.gameObject.SetActive(true);
        criminalWinText.gameObject.SetActive(true);

    }

    public void ShowPoliceWon() {
        winBG.gameObject.SetActive(true);
        copWinText.gameObject.SetActive(true);
    }

    public void HideWinner() {
        winBG.gameObject.SetActive(false);
        copWinText.gameObject.SetActive(false);
        criminalWinText.gameObject.SetActive(false);
    }

    public void ShowEndGame() {
        gameOverBG.gameObject.SetActive(true);
        gameOverText.gameObject.SetActive(true);
    }


    public bool IsChatShowing() {
        return chatBox.activeInHierarchy;
    }

    public InputField GetChatInput() {
        return chatInput;
    }

    public void ToggleChatBox(bool toggle) {
        // Closing the chat marks it for the auto-close countdown, and opening it clears that mark.
        endChat = !toggle;

        if (GameMaster.myPlayer != null) {
            // Player input is blocked while the chat is open, so typed keys don't also move the
            // player.
            GameMaster.myPlayer.receiveInput = !toggle;
        }

        chatBox.SetActive(toggle);

        if(toggle) {
            // Opening shows the cursor and focuses the input field. Closing reverses both, in the
            // opposite order for the field.
            GameMaster.gameMode.ShowCursor();
            chatInput.interactable = true;
            chatInput.ActivateInputField();
        }
        else {
            GameMaster.gameMode.HideCursor();
            chatInput.DeactivateInputField();
            chatInput.interactable = false;
        }
    }

    public void ShowChatBox() {

        // Unlike ToggleChatBox, the cursor, focus and player input are left untouched here. If the
        // chat was last closed, Update hides the box again after the delay.
        chatBox.SetActive(true);
    }

    public bool GetChatBoxActive() {
        return chatBox.activeInHierarchy;
    }


    public void ToggleBloodStain(bool toggle) {
        bloodStain.enabled = toggle;

        // Alpha rises as health drops. Example: health 80 gives 0.1, 60 gives 0.2, 40 gives 0.5
        // and 10 gives 0.7.
        if (toggle && GameMaster.myPlayer != null) {
            
            Color bloodColor = bloodStain.color;
            
            if (GameMaster.myPlayer.GetHealth() > 75.0f) {
                bloodColor.a = 0.1f;
            }

            if (GameMaster.myPlayer.GetHealth() <= 75.0f && GameMaster.myPlayer.GetHealth() > 50.0f) {
                bloodColor.a = 0.2f;
            }
            else if (GameMaster.myPlayer.GetHealth() <= 50.0f && GameMaster.myPlayer.GetHealth() > 25.0f) {
                bloodColor.a = 0.5f;
            }
            else if (GameMaster.myPlayer.GetHealth() <= 25.0f) {
                bloodColor.a = 0.7f;
            }
            
            bloodStain.color = bloodColor;
        }
    }

    public void SwitchAbility(int index, string name) {

        // The string "null" leaves the slot unchanged. A name with no matching sprite also changes
        // nothing.
        if (!(name == "null")) {

            for (int i = 0; i < abilitySprites.Length; i++) {
                // A sprite named "Dash Icon", for example, becomes "Dash" and is compared against
                // name exactly.
                string spriteName = abilitySprites[i].name.Replace("Icon", string.Empty).Trim();

                if (spriteName == name) {
                    abilityImages[index].sprite = abilitySprites[i];
                    abilityImages[index].enabled = true;
                    abilityBars[index].enabled = true;
                    abilityTexts[index].enabled = true;
                    break;
                }
            }
        }
    }

    void UpdateAbilityBar(int index) {

        float currCooldown = GameMaster.myPlayer.GetEquipment().abilityCooldown[index];
        float maxCooldown = GameMaster.myPlayer.GetEquipment().abilityMaxCooldown[index];

        // Example: 3 seconds of cooldown left out of 10 gives a fill of 0.3.
        float fraction = currCooldown / maxCooldown;

        abilityBars[index].fillAmount = fraction;
    }

    public void ShowAnnouncement(string topText, string bottomText, float time) {
        announcementText.enabled = true;
        bottomAnnouncementText.enabled = true;

        // Colors are reset to opaque so an earlier fade doesn't carry over to the new
        // announcement.
        announcementText.color = Color.white;
        bottomAnnouncementText.color = Color.yellow;

        announcementText.text = topText;
        bottomAnnouncementText.text = bottomText;

        announcementTimer = time;
        maxAnnouncementTime = time;
    }

    public void HideAnnoucement() {
        announcementText.enabled = false;
        bottomAnnouncementText.enabled = false;
    }

    public Toggle GetCCToggle() {
        return ccToggle;
    }

    public Slider GetAimSlider() {
        return aimSlider;
    }

    public Slider GetAudioSlider() {
        return audioSlider;
    }

    public void ShowDevCanvas() {
        // The children are switched rather than the canvas itself, so the dev canvas object stays
        // active.
        for(int i = 0; i < devCanvas.transform.childCount; i++) {
            devCanvas.transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    public void HideDevCanvas() {
        for (int i = 0; i < devCanvas.transform.childCount; i++) {
            devCanvas.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void ToggleCounterTexts(bool toggle) {
        fpsText.gameObject.SetActive(toggle);
        pingText.gameObject.SetActive(toggle);
        criminalsLeftText.gameObject.SetActive(toggle);
        moneyBagsLeftText.gameObject.SetActive(toggle);
    }

    void UpdateCriminalsLeftText() {

        // Offline play skips these reads because they come from room properties.
        if (NetworkManager.isOffline) {
            return;
        }

        criminalsLeftText.text = "Criminals Left: " + (int)NetworkManager.GetRoomProperty("CL");
        moneyBagsLeftText.text = "Money Bags Left: " + (int)NetworkManager.GetRoomProperty("ML");
    }

    void UpdateFPSText() {

        // FPS is estimated from the last frame's deltaTime only. Example: 0.025 seconds gives 40.
        int fps = Mathf.RoundToInt(1.0f / Time.deltaTime);
        int ping = NetworkManager.GetPing();

        string fpsStr = "<color=#00ff00ff>";
        string pingStr = "<color=#00ff00ff>";

        // FPS of 60 or more is green, 31 to 59 is yellow and 30 or less is red. Ping of 50 or less
        // is green, 51 to 99 is yellow and 100 or more is red. The colors are applied with
        // rich-text color tags.
        if(fps < 60 && fps > 30) {
            fpsStr = "<color=#ffff00ff>";
        }
        else if (fps <= 30) {
            fpsStr = "<color=#ff0000ff>";
        }

        if (ping > 50 && ping < 100) {
            pingStr = "<color=#ffff00ff>";
        }
        else if (ping >= 100) {
            pingStr = "<color=#ff0000ff>";
        }


        fpsText.text = "FPS: " + fpsStr + fps.ToString() + "</color>";
        pingText.text = "Ping: " + pingStr + ping + " </color> ms";
    }

    public void ShowError(string _text) {

        ShowMessage("ERROR: " + _text);

        // The game mode is asked to leave the game 5 seconds after the error is shown.
        GameMaster.gameMode.InvokeLeaveGame(5.0f);
    }

    public void ShowMessage(string _text) {

        // The box is parented to the HUD's parent rather than the HUD. The text is written to the
        // Text on its second child, so the prefab must keep that child order.
        GameObject msgBox = Instantiate(msgBoxPrefab, transform.parent);

        msgBox.transform.GetChild(1).GetComponent<Text>().text = _text;
    }

    public void ShowVOIP(string name) {
        // The name shown is whatever string the caller passes. HideVOIP only hides the object and
        // leaves the name text as it was.
        voipObject.SetActive(true);
        voipName.text = name;
    }

    public void HideVOIP() {
        voipObject.SetActive(false);
    }

} // End of class
