/*
 * Controls one networked player character. The owning client reads keyboard, mouse and XInput
 * gamepad input each frame and turns it into look rotation, speed and animator values, then moves
 * the Rigidbody in FixedUpdate. Every other copy only mirrors camera rotation onto the gun holder.
 * Setup runs once per copy: from Start on the owner or a bot, and from OnPhotonInstantiate on
 * remote copies. State that all clients see, such as crouching, sounds, appearance, hits and
 * blood, goes through RPC_ wrappers that call the [PunRPC] method directly when offline and send
 * it over Photon otherwise. Hit applies armor and health, and Death on the owner awards score,
 * spawns a ragdoll and destroys the object.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Events;
using CodeStage.AntiCheat.Detectors;
using UnityStandardAssets.ImageEffects;
using XInputDotNetPure;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Police and Criminal get different starting health, armor, speed, jump and footstep timing in
    /// Setup and RunFootStepTimer, and only the Police setup enables boosting.
    /// </summary>
    public enum PlayerType { Police, Criminal };
    /// <summary>
    /// Sent as an int through Hit; Explosion adds a second, stronger ragdoll force in Death.
    /// </summary>
    public enum DeathType { Default, Explosion };
    protected bool isBot;
    protected bool isAlive = true;
    protected bool playingFootstepSound;
    /// <summary>
    /// Counts down only while a step is playing; when it expires it restarts at the walk or run
    /// interval.
    /// </summary>
    protected float footstepTimer = 0.5f;
    /// <summary>
    /// Targets and starting values for the crouch blend set by StartCrouchLerping;
    /// animationLerpRate scales the per-second smoothing of animator speed and direction.
    /// </summary>
    protected float targetStance, targetLegLayerWeight, startStance, startLegLayerWeight, animationLerpRate = 10f;
    /// <summary>
    /// jumped and boosted are cleared by IsGrounded, the triggered flags are set in Update or by
    /// setters and consumed once in Movement, and lerpCrouch keeps CrouchLerp running each frame.
    /// </summary>
    protected bool crouching, jumped, triggeredJump, triggeredBoost, triggeredSideDash, strafing, lerpCrouch, canBoost, boosted;
    /// <summary>
    /// Target for the animator "speed" chosen in HandleAnimator: 0 idle, .5 walking, 1 sprinting.
    /// </summary>
    protected float animatorSpeed;
    /// <summary>
    /// Seconds between footsteps; for both types the running interval is half the walking one.
    /// </summary>
    protected const float WALK_FOOTSTEP_TIMER_CRIMINAL = .4f;
    protected const float RUN_FOOTSTEP_TIMER_CRIMINAL = .2f;
    protected const float WALK_FOOTSTEP_TIMER_POLICE = .5f;
    protected const float RUN_FOOTSTEP_TIMER_POLICE = .25f;
    [SerializeField]
    [Header("Shaders")]
    protected Shader overlayShader;
    /// <summary>
    /// currentCamRotX is the accumulated pitch, held within ±70 degrees; cameraKickback is added to
    /// pitch in Look and decays in ResetKickback; shakeTimer counts up while a shake runs, and 0
    /// means no shake.
    /// </summary>
    protected float currentCamRotX, timeTakenToLerp, timeStartedLerping, cameraKickback,
                    timeToKickback = 10f, shakeTimer, shakeIntensity;
    /// <summary>
    /// Local camera rest positions captured in Setup; the crouch one is the standing one lowered by
    /// 1.5 units, and ShakeCamera and ResetLocalCameraPosition return to these.
    /// </summary>
    protected Vector3 gunCamStartPos, fpsCamStartPos, fpsCamCrouchStartPos;
    /// <summary>
    /// Set by Hit and RPC_Hit; Death credits or penalises this player, and offline score and kill
    /// calls go straight to it.
    /// </summary>
    public Player lastPlayerThatShotMe;
    private CustomModel cm;
    public string username = string.Empty;
    /// <summary>
    /// Local copies of the Photon player properties, used only as fallbacks when a property has not
    /// been stored yet.
    /// </summary>
    private int score, kills, deaths;
    /// <summary>
    /// Replaced in OwnerSetup with "P" plus the zero-based player number.
    /// </summary>
    public string playerPrefix = "P1_";
    [HideInInspector]
    public DeathType deathType;
    [SerializeField]
    protected PlayerType playerType;
    [SerializeField]
    [Header("Model Properties")]
    protected GameObject modelObject;//the visible player model
    [SerializeField]
    [Header("Model Properties")]
    protected Avatar tpsAvatar;
    /// <summary>
    /// Anti-Cheat Toolkit obscured values keep the raw number hidden in memory; they are assigned
    /// from plain floats in Setup and read back as floats.
    /// </summary>
    [SerializeField]
    [Header("Player Properties")]
    protected ObscuredFloat moveSpeed;
    [SerializeField]
    [Header("Player Properties")]
    protected ObscuredFloat jumpHeight;
    [SerializeField]
    [Header("Player Properties")]
    protected ObscuredFloat lookSensitivity;
    [SerializeField]
    [Header("Player Properties")]
    protected ObscuredFloat health;
    [SerializeField]
    [Header("Player Properties")]
    protected ObscuredFloat armor;
    /// <summary>
    /// maxHealth copies the starting health (100 or 400); maxArmor is always 100.
    /// </summary>
    public float maxHealth, maxArmor;
    [SerializeField]
    [Header("Current Movement Vars")]
    protected bool sprinting;
    [SerializeField]
    [Header("Current Movement Vars")]
    protected bool walking;
    [SerializeField]
    [Header("Cameras")]
    protected Camera fpsCam;
    [SerializeField]
    [Header("Cameras")]
    protected Camera gunCam;
    [SerializeField]
    [Header("Cameras")]
    protected Camera spectateCam;
    [SerializeField]
    [Header("Collision Properties")]
    protected LayerMask collisionLayers;
    [SerializeField]
    [Header("Collision Properties")]
    protected LayerMask wallLayers;
    [SerializeField]
    [Header("Camera and Gun Holder Positions")]
    protected Transform fpsCamPos;
    [SerializeField]
    [Header("Camera and Gun Holder Positions")]
    protected Transform fpsCamCrouchPos;
    [SerializeField]
    [Header("Camera and Gun Holder Positions")]
    protected Transform tpsSniperGunHolderPos;
    [SerializeField]
    [Header("Camera and Gun Holder Positions")]
    protected Transform tpsRifleGunHolderPos;
    /// <summary>
    /// Only the world heights of these points matter: hits above headshotPoint count as headshots
    /// and hits below torsoPoint as low hits.
    /// </summary>
    [SerializeField]
    [Header("Camera and Gun Holder Positions")]
    protected Transform headshotPoint, torsoPoint;
    protected Vector3 currentFpsCamPos;
    [SerializeField]
    [Header("Gun Holder Properties")]
    protected Transform gunHolder;
    [SerializeField]
    [Header("Ragdoll Properties")]
    protected GameObject ragdoll;
    [SerializeField]
    [Header("Root of skeleton")]
    protected GameObject pelvis;
    /// <summary>
    /// Enabled only while crouching, alongside the shortened capsule.
    /// </summary>
    [SerializeField]
    protected BoxCollider crouchHeadCollider;
    protected InventoryControl inventoryControl;
    protected EquipmentControl equipmentControl;
    [HideInInspector]
    public GameObject objectToGrab;
    [SerializeField]
    [Header("Audio Clips")]
    protected AudioClip boostClip;
    [SerializeField]
    [Header("Audio Clips")]
    protected AudioClip jumpClip;
    [SerializeField]
    [Header("Audio Clips")]
    protected AudioClip landClip;
    [SerializeField]
    protected AudioClip[] footstepClips;
    [SerializeField]
    [Header("Spectator")]
    protected SpectatorCamera specCamera;
    protected IKControl ikControl;
    /// <summary>
    /// When false, the owner stops reading input and moving, but animator updates and kickback
    /// decay continue.
    /// </summary>
    [HideInInspector]
    public bool receiveInput = true;
    protected Animator animator;
    protected Rigidbody rb;
    protected AudioSource audioSource;
    protected CapsuleCollider capsuleCol;
    [HideInInspector]
    public PhotonView pV;
    /// <summary>
    /// currentVelocity is in local space (x strafe, z forward) and is rotated into world space only
    /// in Movement; inputValues holds the -1..1 axes from HandleInput.
    /// </summary>
    protected Vector3 currentVelocity, inputValues, sideDashDirection;
    /// <summary>
    /// currentSpeed is rebuilt from moveSpeed every frame in HandleInput; sprintSpeed and
    /// crouchSpeed are fixed multiples set in Setup.
    /// </summary>
    protected ObscuredFloat currentSpeed, sprintSpeed, crouchSpeed;

    [System.NonSerialized]
    public PlayerIndex playerIndex;
    /// <summary>
    /// The previous frame's state is kept so buttons act only on the frame they change from
    /// Released to Pressed.
    /// </summary>
    private GamePadState gamePadState, prevGamePadState;

    protected void Start()
    {
        // Starts Anti-Cheat Toolkit detection of tampered obscured values; on detection the HUD
        // shows an error code.
        ObscuredCheatingDetector.StartDetection(OnCheatDetected);
        // The owning client and bots set up here; remote copies set up from OnPhotonInstantiate.
        if (NetworkManager.AmOwner(pV) || isBot) { Setup(); }
    }
    private void OnCheatDetected() { GameMaster.hud.ShowError("ID #4024"); }
    protected void Setup()
    {
        // Criminal defaults; the Police branch below replaces all four.
        health = 100f;
        armor = 0f;
        moveSpeed = 14;
        jumpHeight = 750f;
        // Police: 400 health, 100 armor, speed 10, jump 600, boosting allowed.
        if (playerType == PlayerType.Police)
        {
            health = 400;
            armor = 100;
            moveSpeed = 10f;
            jumpHeight = 600f;
            canBoost = true;
        }
        else
        {
            GameMaster.gameMode.offlineCriminals += 1; //bots are added in the gamemode script, but the player needs to added here as offlinemode ignores the photonnetwork call where normally this is handled
        }
        // Taken after the type branch, so it is 100 for criminals and 400 for police.
        maxHealth = health;
        maxArmor = 100f;
        gunCamStartPos = gunCam.transform.localPosition;
        fpsCamStartPos = fpsCam.transform.localPosition;
        fpsCamCrouchStartPos = fpsCamStartPos;
        // Example: a camera at local y 3 gives a crouch rest position at y 1.5.
        fpsCamCrouchStartPos.y -= 1.5f;
        currentFpsCamPos = fpsCamPos.position;
        targetStance = 0f;
        targetLegLayerWeight = 0f;
        rb = GetComponent<Rigidbody>();
        pV = GetComponent<PhotonView>();
        capsuleCol = GetComponent<CapsuleCollider>();
        animator = modelObject.GetComponent<Animator>();
        ikControl = modelObject.GetComponent<IKControl>();
        inventoryControl = GetComponent<InventoryControl>();
        equipmentControl = GetComponent<EquipmentControl>();
        audioSource = GetComponent<AudioSource>();
        // Example: criminals get sprint 21 and crouch about 4.67 from speed 14; police get 15 and
        // about 3.33 from 10.
        sprintSpeed = moveSpeed * 1.5f;
        crouchSpeed = moveSpeed / 3f;
        walking = false;
        sprinting = false;
        currentCamRotX = 0f;
        // The settings sensitivity is halved here, and SetSensitivity halves it the same way.
        lookSensitivity = GameMaster.aimSensitivity / 2f;
        fpsCam.gameObject.GetComponent<ColorCorrectionCurves>().enabled = GameMaster.colorCorrection;
        // rb and animator are fetched above because OtherSetup uses them.
        if (NetworkManager.AmOwner(pV) && !isBot) { OwnerSetup(); }
        else { OtherSetup(); }
    }

    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // Strips variant suffixes and the clone marker from the spawned name and appends the owner
        // id, so "X_Suit(Clone)" owned by id 2 becomes "X2".
        gameObject.name = gameObject.name.Replace("(Clone)", string.Empty).Trim();
        gameObject.name = gameObject.name.Replace("_Suit", string.Empty).Trim();
        gameObject.name = gameObject.name.Replace("_NoMask", string.Empty).Trim();
        gameObject.name = gameObject.name.Replace("_Female", string.Empty).Trim();
        gameObject.name += GetComponent<PhotonView>().ownerId;
        // pV is filled in here if missing, so AmOwner can be checked.
        if (pV == null) { pV = GetComponent<PhotonView>(); }
        // Only remote, non-bot copies set up here, so the owner's copy is not set up a second
        // time.
        if (!NetworkManager.AmOwner(pV) && !isBot) { Setup(); }
    }

    protected void OwnerSetup()
    {
        // Photon player ids start at 1, so ID 1 gives pID 0, prefix "P0_" and PlayerIndex.One for
        // the gamepad.
        int pID = NetworkManager.MyPlayer().ID-1;
        playerPrefix = "P" + pID.ToString() + "_";
        playerIndex = (PlayerIndex)pID;
        GameMaster.myPlayer = this;
        // Only the owner's camera gets its audio listener enabled; remote copies disable their
        // cameras in OtherSetup.
        fpsCam.GetComponent<AudioListener>().enabled = true;
        fpsCam.fieldOfView = GameMaster.fov;
        HideBody();
        ChangeBodyShaders();
        SwitchCam(fpsCamPos);
        username = PhotonNetwork.player.name;
        specCamera.playerName = username;
        // Sent OthersBuffered, so clients joining later also receive the name.
        RPC_ReceiveUsername(username);
        // Police pass every equipment flag from the saved customisation; criminals always pass
        // false for armor, hat, glasses and helmet.
        if (playerType == PlayerType.Police)
        { RPC_SetupCustomModel(GameMaster.myCustomPoliceCharacter.currentSkin, GameMaster.myCustomPoliceCharacter.currentHead, GameMaster.myCustomPoliceCharacter.currentBody,
                               GameMaster.myCustomPoliceCharacter.currentLegs, GameMaster.myCustomPoliceCharacter.hasArmor, GameMaster.myCustomPoliceCharacter.hasHat,
                               GameMaster.myCustomPoliceCharacter.hasGlasses, GameMaster.myCustomPoliceCharacter.hasHelmet, 
                               GameMaster.myCustomPoliceCharacter.torsoTex, GameMaster.myCustomPoliceCharacter.legTex); }
        else
        { RPC_SetupCustomModel(GameMaster.myCustomCriminalCharacter.currentSkin, GameMaster.myCustomCriminalCharacter.currentHead, GameMaster.myCustomCriminalCharacter.currentBody,
                               GameMaster.myCustomCriminalCharacter.currentLegs, false, false, false, false, 
                               GameMaster.myCustomCriminalCharacter.torsoTex, GameMaster.myCustomCriminalCharacter.legTex); }
    }

    /// <summary>
    /// Runs on every client through an AllBuffered RPC. The body index drives the body, arm and
    /// forearm meshes, and the armor flag drives both armor and vest. Optional parts are skipped
    /// when the model lacks them.
    /// </summary>
    [PunRPC]
    private void SetupCustomModel(string skin, int head, int body, int legs, bool armor, bool hat, bool glasses, bool helmet, int torsoTex, int legTex)
    {
        cm = modelObject.GetComponent<CustomModel>();
        cm.body.ChangeToMesh(body);
        cm.arm.ChangeToMesh(body);
        cm.forearm.ChangeToMesh(body);
        cm.head.ChangeToMesh(head);
        cm.legs.ChangeToMesh(legs);
        if (cm.hat != null) { cm.hat.enabled = hat; }
        if (cm.armor != null) { cm.armor.enabled = armor; }
        if (cm.vest != null) { cm.vest.enabled = armor; }
        if (cm.glasses != null) { cm.glasses.enabled = glasses; }
        if (cm.helmet != null) { cm.helmet.enabled = helmet; }
        cm.body.ChangePartTexture(torsoTex);
        cm.arm.ChangePartTexture(torsoTex);
        cm.forearm.ChangePartTexture(torsoTex);
        cm.legs.ChangePartTexture(legTex);
        cm.ChangeSkin(skin);
    }
    /// <summary>
    /// Offline, this calls the method directly; online it is AllBuffered, so later joiners rebuild
    /// the same look.
    /// </summary>
    private void RPC_SetupCustomModel(string skin, int head, int body, int legs, bool armor, bool hat, bool glasses, bool helmet, int torsoTex, int legTex)
    {
        if (NetworkManager.isOffline) { SetupCustomModel(skin, head, body, legs, armor, hat, glasses, helmet, torsoTex, legTex); }
        else { NetworkManager.SendRPC("SetupCustomModel", pV, PhotonTargets.AllBuffered, skin, head, body, legs, armor, hat, glasses, helmet, torsoTex, legTex); }
    }
    [PunRPC]
    private void ReceiveUsername(string newName)
    {
        username = newName;
        specCamera.playerName = username;
    }

    private void RPC_ReceiveUsername(string newName)
    {
        // Offline there are no other clients to inform.
        if (NetworkManager.isOffline) { return; }
        NetworkManager.SendRPC("ReceiveUsername", pV, PhotonTargets.OthersBuffered, username);
    }
    /// <summary>
    /// Turns this copy into a remote view. It gets the third-person avatar and a kinematic body so
    /// local physics does not move it, its cameras are disabled, and the camera is reparented to
    /// the pelvis.
    /// </summary>
    protected void OtherSetup()
    {
        if (tpsAvatar != null)
        {
            modelObject.GetComponent<Animator>().avatar = tpsAvatar;
        }
        rb.isKinematic = true;
        animator.SetBool("owner", false);
        fpsCam.transform.parent = pelvis.transform;
        // Start positions are recomputed in pelvis space because the parent just changed.
        fpsCam.transform.localPosition = fpsCamPos.localPosition;
        fpsCamStartPos = fpsCam.transform.localPosition;
        fpsCamCrouchStartPos = fpsCamStartPos;
        fpsCamCrouchStartPos.y -= 1.5f;
        fpsCam.enabled = false;
        gunCam.enabled = false;
        // Direct children on the Gun or InvisibleArmature layers are moved to Default on remote
        // copies.
        for (int i = 0; i < modelObject.transform.childCount; i++)
        {
            if (modelObject.transform.GetChild(i).gameObject.layer == LayerMask.NameToLayer("Gun") || modelObject.transform.GetChild(i).gameObject.layer == LayerMask.NameToLayer("InvisibleArmature")) { modelObject.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("Default"); }
        }
    }

    protected void HideBody()
    {
        for (int i = 0; i < modelObject.transform.childCount; i++)
        {
            // Only direct children are checked; matching ones are deactivated rather than just
            // hidden.
            if (modelObject.transform.GetChild(i).gameObject.layer == LayerMask.NameToLayer("Invisible")) { modelObject.transform.GetChild(i).gameObject.SetActive(false); }
        }
    }

    protected void ChangeBodyShaders()
    {
        // Renderer.materials returns per-renderer material instances, so only this player's
        // materials get the overlay shader.
        SkinnedMeshRenderer[] bodyParts = modelObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int a = 0; a < bodyParts.Length; a++)
        {
            for (int b = 0; b < bodyParts[a].materials.Length; b++) { bodyParts[a].materials[b].shader = overlayShader; }
        }
    }

    /// <summary>
    /// Puts the Standard shader back on body, weapons and equipment; ChangeShadersToOverlay
    /// reverses it.
    /// </summary>
    public void ChangeShadersToDefault()
    {
        SkinnedMeshRenderer[] bodyParts = modelObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int a = 0; a < bodyParts.Length; a++)
        {
            for (int b = 0; b < bodyParts[a].materials.Length; b++) { bodyParts[a].materials[b].shader = Shader.Find("Standard"); }
        }
        inventoryControl.ChangeShadersToDefault();
        equipmentControl.ChangeShadersToDefault();
    }

    public void ChangeShadersToOverlay()
    {
        ChangeBodyShaders();
        // The gun shader is changed only when a gun is held.
        if (inventoryControl.GetCurrentGun()) { inventoryControl.ChangeGunShader(); }
        equipmentControl.ChangeShaders();
    }

    protected void SwitchCam(Transform newCamPos) { fpsCam.transform.position = newCamPos.position; }

    public void SetFOV(float FOV)
    {
        fpsCam.fieldOfView = FOV;
        gunCam.fieldOfView = FOV;
    }
    /// <summary>
    /// Per frame, the owner samples the gamepad, reads movement input, applies look, checks crouch,
    /// then starts a footstep if moving.
    /// </summary>
    protected void Update()
    {
        // Only the owning human player reads input; every other copy, bots included, only aligns
        // its gun holder.
        if (NetworkManager.AmOwner(pV) && !isBot)
        {
            if (receiveInput)
            {
                // The old state must be saved before the new read so press edges can be detected.
                prevGamePadState = gamePadState;
                gamePadState = GamePad.GetState(playerIndex);
                HandleInput();
                Look();
                HandleActions();
                // A footstep starts only when no step timer is running and the player is not
                // crouching.
                if (currentVelocity.magnitude > 0f && !playingFootstepSound && !crouching) { RPC_PlayFootStepAudio(); }
            }
            HandleAnimator();
            ResetKickback();
        }
        else { OtherLook(); }
        // These three run on every copy, so remote crouch blends, shakes and footstep timers also
        // progress.
        if (lerpCrouch) { CrouchLerp(); }
        if (shakeTimer > 0) { ShakeCamera(shakeIntensity); }
        if (playingFootstepSound) { RunFootStepTimer(); }
    }

    protected void FixedUpdate()
    {
        if (NetworkManager.AmOwner(pV) && !isBot)
        {
            if (receiveInput) { Movement(); } //jumping etc. depend on physics so it must be in fixed update.
        }
    }

    protected void Look()
    {
        float mouseX = Input.GetAxisRaw("Mouse X");
        float mouseY = Input.GetAxisRaw("Mouse Y");
        float senstivity = lookSensitivity;
        // Aiming down the sights of a sniper cuts turn speed to 75 percent.
        if (GetCurrentGun() != null && GetCurrentGun().GetGunType() == Gun.GunType.Sniper && GetCurrentGun().IsADS()) { senstivity *= .75f; }
        float lookX = gamePadState.ThumbSticks.Right.X;
        float lookY = gamePadState.ThumbSticks.Right.Y;
        // Any right-stick deflection replaces mouse input for this frame.
        if (Mathf.Abs(lookX) > 0f || Mathf.Abs(lookY) > 0) {
            mouseX = lookX;
            mouseY = lookY;
        }
        float xMov = mouseY * senstivity;
        // Subtracting makes upward mouse motion pitch the camera up.
        currentCamRotX -= xMov;
        float clampValue = 70f;
        currentCamRotX = Mathf.Clamp(currentCamRotX, -clampValue, clampValue);
        // Mathf.Lerp clamps t to 0..1, so the default timeToKickback of 10 adds the full kick,
        // while a kickbackTime of .5 adds half. The kick is added only while pitch is strictly
        // inside the limit.
        if (Mathf.Abs(currentCamRotX) < clampValue) { currentCamRotX = Mathf.Lerp(currentCamRotX, currentCamRotX + cameraKickback, timeToKickback); }
        // Moves the camera to the stand or crouch anchor before rotating it; this step is skipped
        // while shaking.
        ChangeCamPos();
        fpsCam.transform.eulerAngles = new Vector3(currentCamRotX, fpsCam.transform.eulerAngles.y, fpsCam.transform.eulerAngles.z);
        // Yaw turns the whole body; pitch turns only the camera.
        transform.Rotate(0f, mouseX * senstivity, 0f);
        //animation properties
        float xRot = fpsCam.transform.localEulerAngles.x;
        // Maps the 0..360 angle to a signed one and scales it to -1..1 for the animator. Looking
        // 35 degrees up reads 325, becomes -35, then -0.5, then 0.5 after inverting.
        if (xRot > 180f) { xRot -= 360f; }
        xRot /= clampValue;
        xRot *= -1f;//invert the x axis
        xRot = Mathf.Clamp(xRot, -1, 1);
        animator.SetFloat("yRot", xRot);
    }

    protected void OtherLook()
    {
        // Aligns the gun holder with the camera rotation, so the held weapon follows where this
        // copy looks.
        gunHolder.transform.eulerAngles = fpsCam.transform.eulerAngles;
    }

    /// <summary>
    /// Sets the pitch kick added in Look and the lerp factor it is applied with.
    /// </summary>
    [PunRPC]
    public void Kickback(float value, float timeToReset, float kickbackTime)
    {
        cameraKickback = value;
        timeToKickback = kickbackTime;
    }

    protected void ResetKickback()
    {
        // Decays by one degree per second of frame time, so a kick of .5 is gone after half a
        // second; negative values are zeroed at once.
        if (cameraKickback > 0f) { cameraKickback -= Time.deltaTime; }
        else { cameraKickback = 0f; }
    }

    protected void HandleActions()
    {
        // Fires on the crouch key, or on the frame the B button goes down.
        if (Input.GetKeyDown(GameMaster.crouchKey) || (gamePadState.Buttons.B == ButtonState.Pressed && prevGamePadState.Buttons.B == ButtonState.Released))
        {
            // Crouching is blocked while sprinting; pressing again while crouched stands up.
            if (!crouching && !sprinting) { RPC_Crouch(true); }
            else if (crouching) { RPC_Crouch(false); }
        }
    }
    
    protected void HandleInput()
    {
        float xInput = 0f, zInput = 0f;
        // Later steps override this in order: crouch, sprint, aiming, then division by gun weight.
        currentSpeed = moveSpeed;
        if (crouching) { currentSpeed = crouchSpeed; }
        //handle input
        if (Input.GetKey(GameMaster.leftKey)) { xInput = -1f; strafing = true; }
        else if (Input.GetKey(GameMaster.rightKey)) { xInput = 1f; strafing = true; }
        if (Input.GetKeyUp(GameMaster.leftKey) || Input.GetKeyUp(GameMaster.rightKey)) { strafing = false; }
        if (Input.GetKey(GameMaster.forwardKey)) { zInput = 1f; strafing = false; }
        else if (Input.GetKey(GameMaster.backwardKey)) { zInput = -1f; strafing = false; }
        float gamePadInputX = gamePadState.ThumbSticks.Left.X;
        float gamePadInputZ = gamePadState.ThumbSticks.Left.Y;
        // Any left-stick deflection replaces the keyboard axes with analog values between -1 and
        // 1.
        if (Mathf.Abs(gamePadInputX) > 0f || Mathf.Abs(gamePadInputZ) > 0)
        {
            xInput = gamePadInputX;
            zInput = gamePadInputZ;
        }
        // Final strafing rule: any sideways input means strafing, diagonals included; only pure
        // forward or backward input clears it.
        if(xInput > 0f || xInput < 0f) { strafing = true; }
        else if(zInput > 0f || zInput < 0f) { strafing = false; }
        //handle rigidbody movement
        if(xInput != 0f || zInput != 0f)
        {
            // Only the second assignment stays, so whenever one of these blocks runs it leaves
            // rotation frozen and position free.
            rb.constraints = RigidbodyConstraints.None;
            rb.constraints = RigidbodyConstraints.FreezeRotation;
        }
        if (zInput == 0f && rb.constraints != RigidbodyConstraints.FreezePositionZ)
        {
            rb.constraints = RigidbodyConstraints.FreezePositionZ;
            rb.constraints = RigidbodyConstraints.FreezeRotation;
        }
        if (xInput == 0 && rb.constraints != RigidbodyConstraints.FreezePositionX)
        {
            rb.constraints = RigidbodyConstraints.FreezePositionX;
            rb.constraints = RigidbodyConstraints.FreezeRotation;
        }
        // A jump is queued only if not already airborne from a jump; Movement consumes it in
        // FixedUpdate.
        if (Input.GetKeyDown(GameMaster.jumpKey) || (gamePadState.Buttons.A == ButtonState.Pressed && prevGamePadState.Buttons.A == ButtonState.Released)) { if (!jumped) { triggeredJump = true; } }
        // Sprinting needs standing and ground contact; the IsGrounded call also clears jumped and
        // boosted on contact.
        if (Input.GetKey(GameMaster.sprintKey) || gamePadState.Buttons.LeftStick == ButtonState.Pressed) { if (!crouching && IsGrounded()) { currentSpeed = sprintSpeed; } }
        if(IsGrounded())//decline speed if weapon is too heavy or the player is ads
        {
            if (GetCurrentGun() != null && GetCurrentGun().gameObject.activeInHierarchy)
            {
                // Example: a criminal aiming while standing gets 14/3*1.25, about 5.83, and a gun
                // weight of 2 then halves that to about 2.92.
                if (GetCurrentGun().IsADS() && !crouching) { currentSpeed = crouchSpeed * 1.25f; }
                currentSpeed /= GetCurrentGun().GetWeight();
            }
        }
        else { if (GetCurrentGun() != null && GetCurrentGun().gameObject.activeInHierarchy) { currentSpeed = moveSpeed/ GetCurrentGun().GetWeight(); } }
        inputValues = new Vector3(xInput, 0f, zInput);
    }

    protected void Movement()
    {
        // Clamping stops diagonal input from being faster: (1,0,1) at speed 14 has length about
        // 19.8 and is cut back to 14, about 9.9 per axis.
        currentVelocity = inputValues * currentSpeed;
        currentVelocity = Vector3.ClampMagnitude(currentVelocity, currentSpeed);
        // Moves the body position directly by one step of local movement, rotated into world space
        // by the player's rotation.
        rb.position += transform.TransformDirection(currentVelocity * Time.deltaTime);
        // A jump queued while airborne is dropped rather than firing on landing.
        if (triggeredJump) { if (!IsGrounded()) { triggeredJump = false; } else { Jump(); } }
        // Boost and side dash fire once per trigger because each flag is cleared before the call.
        if (triggeredBoost) { triggeredBoost = false; Boost(transform.up); }
        if (triggeredSideDash) { triggeredSideDash = false; SideDash(sideDashDirection); }
    }

    /// <summary>
    /// A crouched player stands up instead of jumping. Otherwise vertical velocity becomes
    /// jumpHeight times the step time: with a 0.02 s fixed step, 750 × 0.02 = 15 for criminals and
    /// 600 × 0.02 = 12 for police.
    /// </summary>
    public void Jump()
    {
        if (IsGrounded())
        {
            triggeredJump = false;
            if (crouching) { DisableCrouch(); }
            else
            {
                // The sound is requested before jumped is set, since PlayJumpSound returns early
                // while jumped is true.
                RPC_PlayJumpSound();
                jumped = true;
                animator.SetBool("inAir", true);
                rb.velocity = new Vector3(rb.velocity.x, jumpHeight * Time.deltaTime, rb.velocity.z);
            }
        }
    }

    /// <summary>
    /// Like Boost, but a continuous-mode force of 250 along dir for one physics step. It needs
    /// canBoost and no boost since the last ground contact.
    /// </summary>
    public void SideDash(Vector3 dir)
    {
        if (canBoost)
        {
            if (!boosted)
            {
                AudioManager.PlaySound(boostClip, audioSource, false, 1f);
                boosted = true;
                rb.AddForce(dir * 250f, ForceMode.Force);
            }
        }
    }

    /// <summary>
    /// An upward impulse of 15, allowed at most once until IsGrounded clears boosted on landing.
    /// </summary>
    public void Boost(Vector3 dir)
    {
        if (canBoost)
        {
            if (!boosted)
            {
                AudioManager.PlaySound(boostClip, audioSource, false, 1f);
                boosted = true;
                rb.AddForce(dir * 15f, ForceMode.Impulse);
            }
        }
    }

    /// <summary>
    /// When the timer reaches zero it restarts at the interval for type and sprint state. Clearing
    /// playingFootstepSound then lets Update start the next step, so a walking criminal steps about
    /// every 0.4 s.
    /// </summary>
    protected void RunFootStepTimer()
    {
        if (footstepTimer > 0f) { footstepTimer -= Time.deltaTime; }
        else
        {
            if (playerType == PlayerType.Criminal)
            {
                if (!IsSprinting()) { footstepTimer = WALK_FOOTSTEP_TIMER_CRIMINAL; }
                else { footstepTimer = RUN_FOOTSTEP_TIMER_CRIMINAL; }
            }
            else if (playerType == PlayerType.Police)
            {
                if (!IsSprinting()) { footstepTimer = WALK_FOOTSTEP_TIMER_POLICE; }
                else { footstepTimer = RUN_FOOTSTEP_TIMER_POLICE; }
            }
            playingFootstepSound = false;
        }
    }


    /// <summary>
    /// Sent to all clients, so each client plays the step and runs its own footstep timer for this
    /// player.
    /// </summary>
    [PunRPC]
    protected void PlayFootStepAudio()
    {
        if (!IsGrounded() || boosted) { return; }
        // Random.Range with ints excludes the upper bound, so slot 0 is never picked. The chosen
        // slot then takes slot 0's clip, and slot 0 takes the audio source's current clip.
        int index = UnityEngine.Random.Range(1, footstepClips.Length);
        AudioManager.PlayOneShot(audioSource, footstepClips[index], 0.6f);
        footstepClips[index] = footstepClips[0];
        footstepClips[0] = audioSource.clip;
        playingFootstepSound = true;
    }

    protected void RPC_PlayFootStepAudio()
    {
        if (NetworkManager.isOffline) { PlayFootStepAudio(); }
        else { NetworkManager.SendRPC("PlayFootStepAudio", pV, PhotonTargets.All); }
    }

    /// <summary>
    /// Animator values move toward their targets at animationLerpRate per second. The speed target
    /// is read before it is updated, so a change shows one frame later.
    /// </summary>
    protected void HandleAnimator()
    {
        // Local velocity is clamped to -1..1, so any real movement maps to full forward, backward
        // or side values.
        float zMagnitude = Mathf.Clamp(currentVelocity.z, -1f, 1f);
        float xMagnitude = Mathf.Clamp(currentVelocity.x, -1f, 1f);
        if (animator.GetFloat("speed") != animatorSpeed) { animator.SetFloat("speed", Mathf.Lerp(animator.GetFloat("speed"), animatorSpeed, Time.deltaTime * animationLerpRate)); }
        // The checks run in this order, so idle wins over sprinting and sprinting wins over
        // walking.
        if (IsWalking()) { animatorSpeed = .5f; }
        if (IsSprinting()) { animatorSpeed = 1f; }
        if (IsIdle()) { animatorSpeed = 0f; }
        if (animator.GetFloat("direction") != zMagnitude) { animator.SetFloat("direction", Mathf.Lerp(animator.GetFloat("direction"), zMagnitude, Time.deltaTime * animationLerpRate)); }
        animator.SetBool("isCrouching", crouching);
        animator.SetBool("isStrafing", strafing);
        if(strafing) { animator.SetFloat("strafe", xMagnitude); }
    }

    /// <summary>
    /// Runs on every client: sets the collider shape, starts the stance blend and tells the gun.
    /// </summary>
    [PunRPC]
    protected void Crouch(bool toggle)
    {
        crouching = toggle;
        crouchHeadCollider.enabled = toggle;
        if (!crouching)
        {
            // Standing capsule has center 2.5 and height 4.54; the crouched one below has 1.7 and
            // 2.83.
            capsuleCol.center = new Vector3(0, 2.5f, 0); capsuleCol.height = 4.54f;
            StartCrouchLerping(0f, 0f, 1f);
            if (GetCurrentGun() != null) { GetCurrentGun().Standup(); }
        }
        else
        {
            // When a wall is within 2 units ahead, the player moves back along local -z by a third
            // of the distance from the wall hit to the player origin, so 1.5 units gives 0.5.
            if (IsInFrontOfWall())
            {
                RaycastHit wallHit;
                Physics.Raycast(GetFPSCam().transform.position, GetFPSCam().transform.forward, out wallHit, 2f, wallLayers);
                float dist = (Vector3.Distance(wallHit.point, transform.position)) / 3;
                transform.Translate(-GetForwardVector() * dist);
            }
            capsuleCol.center = new Vector3(0, 1.7f, 0); capsuleCol.height = 2.83f;
            StartCrouchLerping(.8f, 1f, 1f);
            if (GetCurrentGun() != null) { GetCurrentGun().Crouch(); }
        }
    }
    protected void RPC_Crouch(bool toggle)
    {
        // AllBuffered, so late joiners see the current stance.
        if (NetworkManager.isOffline) { Crouch(toggle); }
        else { NetworkManager.SendRPC("Crouch", pV, PhotonTargets.AllBuffered, toggle); }
    }

    /// <summary>
    /// Restarts any running blend, starting from the animator's current "crouched" value and
    /// lasting lerpTime seconds.
    /// </summary>
    private void StartCrouchLerping(float endStance, float endLayerWeight, float lerpTime)
    {
        if (lerpCrouch) { lerpCrouch = false; }
        targetStance = endStance; targetLegLayerWeight = endLayerWeight; timeTakenToLerp = lerpTime;
        startStance = animator.GetFloat("crouched");
        startLegLayerWeight = animator.GetLayerWeight(2);
        timeStartedLerping = Time.time;
        lerpCrouch = true;
    }
    
    /// <summary>
    /// Each frame lerps from the current value toward the target by a growing fraction, so the
    /// blend eases in and lands on the target once lerp time has passed.
    /// </summary>
    private void CrouchLerp()
    {
        float timeSinceStarted = Time.time - timeStartedLerping;
        float percentageComplete = timeSinceStarted / timeTakenToLerp;
        animator.SetFloat("crouched", Mathf.Lerp(animator.GetFloat("crouched"), targetStance, percentageComplete));//front lerp
        // Non-owners and bots don't run Look, so their camera follows the stance here.
        if (!NetworkManager.AmOwner(pV) || isBot) { ChangeCamPos(); }
        if (percentageComplete >= 1f) { lerpCrouch = false; }
    }

    /// <summary>
    /// Only the owner sends the stand-up; Jump calls this when crouched.
    /// </summary>
    private void DisableCrouch()
    {
        if (NetworkManager.AmOwner(pV) && !isBot)
        {
            if (crouching)
            {
                lerpCrouch = false;
                RPC_Crouch(false);
            }
        }
    }

    /// <summary>
    /// Skipped while shaking, so the jitter offset is not overwritten.
    /// </summary>
    private void ChangeCamPos()
    {
        if (shakeTimer <= 0)
        {
            if (!crouching) { currentFpsCamPos = fpsCamPos.position; }
            else { currentFpsCamPos = fpsCamCrouchPos.position; }
            fpsCam.transform.position = currentFpsCamPos;
        }
    }

    /// <summary>
    /// Starts when a first call makes shakeTimer positive, then repeats from Update. Each call
    /// jitters the camera inside a sphere of radius intensity, and after 0.3 s in total the camera
    /// returns to rest. Only the owner shakes.
    /// </summary>
    public void ShakeCamera(float intensity)
    {
        if (NetworkManager.AmOwner(pV))
        {
            shakeIntensity = intensity;
            shakeTimer += Time.deltaTime;
            if (!crouching) { fpsCam.transform.localPosition = fpsCamStartPos + UnityEngine.Random.insideUnitSphere * shakeIntensity; }
            else { fpsCam.transform.localPosition = fpsCamCrouchStartPos + UnityEngine.Random.insideUnitSphere * shakeIntensity; }
            if (shakeTimer > .3f)
            {
                // Bots skip the position reset but still clear the timer.
                if (!isBot) { ResetLocalCameraPosition(); }
                shakeTimer = 0f;
            }
        }
    }

    /// <summary>
    /// Snaps to the standing or crouching rest position, matching the current stance.
    /// </summary>
    [PunRPC]
    protected void ResetLocalCameraPosition()
    {
        if (!crouching) { fpsCam.transform.localPosition = fpsCamStartPos; }
        else { fpsCam.transform.localPosition = fpsCamCrouchStartPos; }
    }

    protected void RPC_ResetLocalCameraPosition()
    {
        if (NetworkManager.isOffline) { ResetLocalCameraPosition(); }
        else { NetworkManager.SendRPC("ResetLocalCameraPosition", pV, PhotonTargets.All); }
    }
    /// <summary>
    /// Requires a current gun; copies its hand, elbow and aim transforms into the IK controller.
    /// </summary>
    public void SetupGunIK()
    {
        ikControl.leftIKTarget = inventoryControl.GetCurrentGun().ikLeft;
        ikControl.rightIKTarget = inventoryControl.GetCurrentGun().ikRight;
        ikControl.leftElbow = inventoryControl.GetCurrentGun().ikElbowLeft;
        ikControl.rightElbow = inventoryControl.GetCurrentGun().ikElbowRight;
        ikControl.leftHandRoot = inventoryControl.GetCurrentGun().handLRoot;
        ikControl.rightHandRoot = inventoryControl.GetCurrentGun().handRRoot;
        ikControl.SetAimIK(inventoryControl.GetCurrentGun().aimTransform, ikControl.leftIKTarget, ikControl.rightIKTarget, 
                           ikControl.leftElbow, ikControl.rightElbow,
                           ikControl.leftHandRoot, ikControl.rightHandRoot);
    }
    /// <summary>
    /// True clears IK; otherwise IK follows the current gun when one is held.
    /// </summary>
    public void ResetIK(bool ignoreGun)
    {
        if (ignoreGun) { ikControl.ResetIK(); }
        else
        {
            if (inventoryControl.GetCurrentGun() != null) { SetupGunIK(); }
            else { ikControl.ResetIK(); }
        }
    }
    public void ToggleIKLeft(bool toggle) { ikControl.ToggleIKLeft(toggle); }
    public void ToggleIKRight(bool toggle) { ikControl.ToggleIKRight(toggle); }
    public void SetIKLeft(Transform _left) { ikControl.SetIKLeft(_left); }
    public void SetIKRight(Transform _right) { ikControl.SetIKRight(_right); }
    /// <summary>
    /// Reads the stored Photon property, falls back to the local field if none exists, adds value
    /// and writes it back: 300 plus 100 gives 400.
    /// </summary>
    [PunRPC]
    public void AddScore(int value)
    {
        score = (int)(NetworkManager.GetPlayerProperty("score") ?? score) + value;
        NetworkManager.UpdatePlayerProperties("score", score);
    }

    /// <summary>
    /// Online, the RPC targets the shooter's owner, so that client updates its own properties;
    /// offline it goes straight to lastPlayerThatShotMe.
    /// </summary>
    public void RPC_AddScore(PhotonPlayer target, int value)
    {
        if (NetworkManager.isOffline) { lastPlayerThatShotMe.AddScore(value); }
        else {  NetworkManager.SendRPC("AddScore", pV, target, value); }
    }

    [PunRPC]
    public void AddKills(int value)
    {
        kills = (int)(NetworkManager.GetPlayerProperty("kills") ?? kills) + value;
        NetworkManager.UpdatePlayerProperties("kills", kills);
    }

    public void RPC_AddKills(PhotonPlayer target, int value)
    {
        if (NetworkManager.isOffline) { lastPlayerThatShotMe.AddKills(value); }
        else { NetworkManager.SendRPC("AddKills", pV, target, value); }
    }

    /// <summary>
    /// Runs locally on the dying player without an RPC.
    /// </summary>
    public void AddDeaths(int value)
    {
        deaths = (int)(NetworkManager.GetPlayerProperty("deaths") ?? deaths) + value;
        NetworkManager.UpdatePlayerProperties("deaths", deaths);
    }
    
    /// <summary>
    /// Runs on every client; bots hand damage to AIPlayer and stop. Headshots deal 1.5× and skip
    /// armor, while low hits deal 0.5×. Armor takes the whole hit while positive and can drop below
    /// zero; the next armored hit zeroes it and hits health. Example: 30 to a police torso with 100
    /// armor leaves 70 armor, and a 30 headshot takes 45 health.
    /// </summary>
    [PunRPC]
    public void Hit(float damage, Vector3 hitPoint, Vector3 hitDirection, bool blood, int newDeathType, bool _bypassArmor, int shooterViewID = 0)
    {
        // Resolves the shooter from the view id sent with the RPC.
        if (PhotonView.Find(shooterViewID) != null) { lastPlayerThatShotMe = PhotonView.Find(shooterViewID).GetComponent<Player>(); }
        if (isBot)
        {
            GetComponent<AIPlayer>().HitBot(damage, hitPoint, hitDirection, blood, newDeathType, _bypassArmor);
            return;
        }
        deathType = (DeathType)newDeathType;
        if (NetworkManager.AmOwner(pV) && !isBot)
        {
            GameMaster.hud.ToggleBloodStain(true);
            ShakeCamera(.2f);
        }
        if (blood) { CreateBloodHit(); }
        bool bypassArmor = _bypassArmor;
        if (hitPoint.y > headshotPoint.position.y) { damage *= 1.5f; bypassArmor = true; }
        else if (hitPoint.y < torsoPoint.position.y) { damage *= 0.5f; }
        if (armor > 0 && !bypassArmor) { armor -= damage; }
        else if(armor <= 0 && !bypassArmor) { armor = 0f; if (health > 0) { health -= damage; } }
        else if (health > 0) { health -= damage; }
        // Only the owner runs Death, so each kill is counted once.
        if (NetworkManager.AmOwner(pV) && health <= 0) { Death(hitDirection); }
    }

    /// <summary>
    /// Records the shooter locally, then sends the hit to all clients with the shooter's view id,
    /// or 0 if none.
    /// </summary>
    public void RPC_Hit(float damage, Vector3 hitPoint, Vector3 hitDirection, bool blood, int newDeathType, bool _bypassArmor, Player hitPlayer)
    {
        if (hitPlayer != null) { lastPlayerThatShotMe = hitPlayer; }
        else { Debug.LogError("Hit player was null!"); }
        if (NetworkManager.isOffline) { Hit(damage, hitPoint, hitDirection, blood, newDeathType, _bypassArmor); }
        else { NetworkManager.SendRPC("Hit", pV, PhotonTargets.All, damage, hitPoint, hitDirection, blood, newDeathType, _bypassArmor, hitPlayer != null ? hitPlayer.pV.viewID : 0); }
    }

    protected void CreateBloodHit()
    {
        RaycastHit raycastHit;
        // Casts backward up to 10 units from 5 units above the player, looking for a surface
        // behind them.
        Vector3 rayPos = new Vector3(transform.position.x, transform.position.y + 5f, transform.position.z);
        if (Physics.Raycast(rayPos, -transform.forward, out raycastHit, 10f))
        {
            // Ignores the player's own layer and the NoPlayerRaycastCollision layer.
            if (raycastHit.collider.gameObject.layer != gameObject.layer && raycastHit.collider.gameObject.layer != LayerMask.NameToLayer("NoPlayerRaycastCollision"))
            {
                GameObject newBloodHit = GameMaster.bloodSplatPool.GetObject();
                newBloodHit.SetActive(true);
                newBloodHit.transform.position = raycastHit.point - (newBloodHit.transform.right * .5f);
                // FromToRotation turns the splat's forward axis onto the surface normal.
                newBloodHit.transform.rotation = Quaternion.FromToRotation(Vector3.forward, raycastHit.normal);
                // Parenting to the hit collider makes the splat move with that object.
                newBloodHit.transform.SetParent(raycastHit.collider.transform);
            }
        }
    }

    [PunRPC]
    public void CreateBlood(Vector3 point, Vector3 normal)
    {
        GameObject newBlood = GameMaster.bloodPool.GetObject();
        newBlood.SetActive(true);
        newBlood.transform.position = point;
        newBlood.transform.rotation = Quaternion.FromToRotation(Vector3.forward, normal);
    }

    /// <summary>
    /// Both overloads send only the point and normal, the values CreateBlood needs.
    /// </summary>
    public void RPC_CreateBlood(RaycastHit hit)
    {
        if (NetworkManager.isOffline) { CreateBlood(hit.point, hit.normal); }
        else { NetworkManager.SendRPC("CreateBlood", pV, PhotonTargets.All, hit.point, hit.normal); }
    }
    public void RPC_CreateBlood(Vector3 point, Vector3 normal)
    {
        if (NetworkManager.isOffline) { CreateBlood(point, normal); }
        else { NetworkManager.SendRPC("CreateBlood", pV, PhotonTargets.All, point, normal); }
    }

    /// <summary>
    /// An opponent kill gives the shooter +100 score and +1 kill, while a self or teammate kill
    /// gives -100 and -1. Bot shooters get nothing, and a human victim always adds one death.
    /// </summary>
    protected void GiveScoreToLastPlayerHit()
    {
        if (lastPlayerThatShotMe != null)
        {
            if (lastPlayerThatShotMe != this && lastPlayerThatShotMe.playerType != playerType)
            {
                if (!lastPlayerThatShotMe.IsBot()) { RPC_AddScore(lastPlayerThatShotMe.pV.owner, 100); RPC_AddKills(lastPlayerThatShotMe.pV.owner, 1); }
            }
            else { if (!lastPlayerThatShotMe.IsBot()) { RPC_AddScore(lastPlayerThatShotMe.pV.owner, -100); RPC_AddKills(lastPlayerThatShotMe.pV.owner, -1); } } //kill yourself or teammate
        }
        else { Debug.LogError("Last player that shot: " + gameObject.name + " was null!"); }
        if (!isBot) { AddDeaths(1); }
    }

    /// <summary>
    /// Order matters: score, money bag drop and game mode notice come first. Then a networked
    /// ragdoll with the same appearance is pushed with force 200, plus 500 more on explosions. Its
    /// first camera and listener take over before buffered RPCs are removed and the player is
    /// destroyed.
    /// </summary>
    protected void Death(Vector3 hitDirection)
    {
        if (isAlive && !isBot)
        {
            GiveScoreToLastPlayerHit();
            if (equipmentControl.IsHoldingMoneyBag()) { equipmentControl.DropMoneyBag(); }
            GameMaster.gameMode.OnDeath();
            GameObject newRagdoll = NetworkManager.CreateObject(ragdoll, transform.position, transform.rotation);
            newRagdoll.GetComponent<RagdollControl>().HitForce(200f, hitDirection, transform.position);
            newRagdoll.GetComponent<RagdollControl>().RPC_SetupCustomModel(cm.currentSkin, cm.head.currentMesh, cm.body.currentMesh, cm.legs.currentMesh,
                                                          cm.HasArmor(), cm.HasHat(), cm.HasGlasses(), cm.HasHelmet(), cm.body.currentTex, cm.legs.currentTex);
            if (deathType == DeathType.Explosion) { newRagdoll.GetComponent<RagdollControl>().HitForce(500f, hitDirection, transform.position); }
            // The true argument includes inactive cameras.
            Camera[] newRagdollCams = newRagdoll.transform.GetComponentsInChildren<Camera>(true);
            newRagdollCams[0].GetComponent<Camera>().enabled = true;
            newRagdollCams[0].GetComponent<AudioListener>().enabled = true;
            isAlive = false;
            // Clears this view's buffered RPCs, so late joiners don't receive crouch or appearance
            // calls for a destroyed player.
            PhotonNetwork.RemoveRPCs(pV);
            NetworkManager.DestroyObject(this.gameObject);
        }
    }

    [PunRPC]
    private void OtherDeath()
    {
        isAlive = false;
    }

    /// <summary>
    /// Sent to others only; the owner's copy marks itself dead in Death.
    /// </summary>
    public void RPC_OtherDeath()
    {
        if (NetworkManager.isOffline) { OtherDeath(); }
        else { NetworkManager.SendRPC("OtherDeath", pV, PhotonTargets.Others); }
    }

    protected void OnCollisionEnter(Collision col)
    {
        // After any collision, the air animation is cleared once the player is grounded.
        if (IsGrounded()) { animator.SetBool("inAir", false); }
    }

    /// <summary>
    /// Side effects: ground contact clears jumped and boosted and plays the landing sound if a jump
    /// was active, so any caller can end a jump. The ray starts one unit above the origin and is
    /// one unit long, so only ground between those points counts.
    /// </summary>
    public bool IsGrounded()
    {
        RaycastHit groundHit;
        bool grounded = Physics.Raycast(transform.position + transform.up, -transform.up, out groundHit, 1f, collisionLayers);
        if (grounded)
        {
            if (jumped) { RPC_PlayLandSound(); }
            boosted = false;
            jumped = false;
        }
        return grounded;
    }

    [PunRPC]
    protected void PlayLandSound()
    {
        // Skipped while the source is still playing another clip.
        if (!audioSource.isPlaying) { AudioManager.PlaySound(landClip, audioSource, false, 1f); }
    }
    protected void RPC_PlayLandSound()
    {
        if (NetworkManager.isOffline) { PlayLandSound(); }
        else { NetworkManager.SendRPC("PlayLandSound", pV, PhotonTargets.All); }
    }
    [PunRPC]
    protected void PlayJumpSound()
    {
        // Plays only when neither boosted nor jumped is set on this client's copy.
        if (boosted || jumped) { return; }
        if (!jumped) { AudioManager.PlaySound(jumpClip, audioSource, false, 1f); }
    }
    protected void RPC_PlayJumpSound()
    {
        if (NetworkManager.isOffline) { PlayJumpSound(); }
        else { NetworkManager.SendRPC("PlayJumpSound", pV, PhotonTargets.All); }
    }
    /// <summary>
    /// Draws a one-unit editor ray along the camera's forward; needs fpsCam assigned.
    /// </summary>
    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawRay(GetFPSCam().transform.position, GetFPSCam().transform.forward);
    }

    public void SetSensitivity(float _sens) { lookSensitivity = _sens / 2f; }
    public void SetTriggerJump(bool _val) { triggeredJump = _val; }
    public void SetTriggerBoost(bool _val) { triggeredBoost = _val; }
    public void TriggerSideDash(bool _val, Vector3 _dir) { triggeredSideDash = _val; sideDashDirection = _dir; }
    public Collider GetCurrentCollider() { return capsuleCol; }
    /// <summary>
    /// A constant local forward; Crouch translates along its negative in self space.
    /// </summary>
    public Vector3 GetForwardVector() { return new Vector3(0f, 0f, 1f); }

    public bool IsInFrontOfWall()
    {
        RaycastHit wallHit;
        return Physics.Raycast(GetFPSCam().transform.position, GetFPSCam().transform.forward, out wallHit, 2f, wallLayers);
    }
    public bool IsInFrontOfPlayer()
    {
        RaycastHit playerHit;
        // A bit mask with only layer 11 set.
        int layerMask = 1 << 11;//include only the player layer in the raycast
        return Physics.Raycast(GetFPSCam().transform.position, GetFPSCam().transform.forward, out playerHit, 2f, layerMask);
    }
    public Player PlayerInFrontOf()
    {
        RaycastHit playerHit;
        int layerMask = 1 << 11;//include only the player layer in the raycast
        // Returns the Player on the first collider within 2 units on layer 11, or null; a collider
        // without a Player also gives null.
        if (Physics.Raycast(GetFPSCam().transform.position, GetFPSCam().transform.forward, out playerHit, 2f, layerMask)) { return playerHit.collider.gameObject.GetComponent<Player>(); }
        else { return null; }
    }

    public PlayerType GetPlayerType() { return playerType; }
    public float GetHealth() { return health; }
    public bool IsAlive() { return isAlive; }
    public float GetArmor() { return armor; }
    public bool IsIdle() { return currentVelocity.magnitude == 0f; }
    /// <summary>
    /// Since crouchSpeed is below moveSpeed, the first test reduces to currentSpeed &gt;=
    /// crouchSpeed.
    /// </summary>
    public bool IsWalking() { return (currentSpeed >= moveSpeed || currentSpeed >= crouchSpeed) && currentSpeed < sprintSpeed && !IsIdle(); }
    /// <summary>
    /// True at sprint speed, or while sprint input is held, standing and grounded; the IsGrounded
    /// call carries its side effects.
    /// </summary>
    public bool IsSprinting()
    {
        bool retVal = false;
        if (currentSpeed >= sprintSpeed) { retVal = true; }
        else { if ((Input.GetKey(GameMaster.sprintKey) || gamePadState.Buttons.LeftStick == ButtonState.Pressed) && !IsCrouching()) { retVal = IsGrounded(); } else { retVal = false; } }
        return retVal;
    }
    public bool IsCrouching() { return crouching; }
    public bool IsBoosting() { return boosted; }
    public bool HasJumped() { return jumped; }
    /// <summary>
    /// The sign of local x while boosted gives the side.
    /// </summary>
    public bool IsBoostingLeft() { return boosted && currentVelocity.x < 0; }
    public bool IsBoostingRight() { return boosted && currentVelocity.x > 0; }
    /// <summary>
    /// Normalized magnitude: 1 while moving, 0 when idle.
    /// </summary>
    public float GetCurrentVelocityMagnitude() { return currentVelocity.normalized.magnitude; }
    public float GetCurrentSpeed() { return currentSpeed; }
    public Vector3 GetCurrentVelocity() { return currentVelocity; }
    public float GetSprintSpeed() { return sprintSpeed; }
    public Camera GetFPSCam() { return fpsCam; }
    public Camera GetGunCam() { return gunCam; }
    public Camera GetSpectateCam() { return spectateCam; }
    public Animator GetAnimator() { return animator; }
    public int GetCurrentGunIndex() { return inventoryControl.GetCurrentGunIndex(); }
    public Gun GetCurrentGun() { return inventoryControl.GetCurrentGun(); }
    public GameObject GetGunHolder() { return gunHolder.gameObject; }
    public InventoryControl GetInventory() { return inventoryControl; }
    public IKControl GetIKControl() { return ikControl; }
    public EquipmentControl GetEquipment() { return equipmentControl; }
    public bool IsBot() { return isBot; }
}
