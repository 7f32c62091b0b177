/*
 * Runs a networked first-person weapon: for the owning human player it reads keyboard and XInput
 * gamepad input, fires pooled projectiles, and mirrors shots, reloads and pumps to other clients
 * through Photon RPCs. A local shot goes Fire, then CreateBullets, while RPC_FireOtherGun makes
 * every other copy run FireOtherGun, which repeats the ammo, recoil and projectile spawning with
 * the sender's spread values. Flags tie the timers together: a shot clears canShoot, and
 * RunFireRateTimer (or FinishPump for shotguns and snipers) sets it again; reloading drives
 * RunReloadTimer until FinishReload or EndReload; endShooting drives the spread timer. Recoil,
 * aiming, crouching and reloading move the weapon by changing currentPos, and SmoothDamping eases
 * the model toward it every physics step. Setup, reached through SetPlayer, fills the audio
 * source, animators, projectile pool and FOV values that the input, firing and reload paths use.
 */
using UnityEngine;
using XInputDotNetPure;
using CodeStage.AntiCheat.ObscuredTypes;

public class Gun : MonoBehaviour 
{
	public enum GunType { SemiAuto, Auto, Shotgun, Sniper, Launcher};
	public enum ProjectileType { Bullet, Grenade, ThumpNade};
	[SerializeField] GunType gunType;
	[SerializeField] ProjectileType projectileType;
	[SerializeField] string gunName;
	[SerializeField] float damage;
	[SerializeField] float accuracy;
	/// <summary>
	/// Serves as the cooldown between shots as well as the setting: RunFireRateTimer counts it down
	/// to zero and then restores it from maxFireRate.
	/// </summary>
	[SerializeField] float fireRate;
	[SerializeField] float recoilAmount;
	[SerializeField] float kickback;
	[SerializeField] float zoomFOV;
	[SerializeField] float bulletSpeed;
	[SerializeField] float damageDropOffRate;
    [SerializeField] float weight = 1f;

    /// <summary>
    /// Number of projectiles each shot spawns; values above 1 switch CreateBullets to its
    /// per-pellet spread pattern.
    /// </summary>
    [SerializeField] int barrelCapacity = 1;
	float reloadTime;
	float maxReloadTime;
	float pumpTime;
	/// <summary>
	/// Countdown that runs after the trigger is released; when it reaches zero, currentSpread goes
	/// back to maxSpread.
	/// </summary>
	float spreadTime;
	float maxSpreadTime;
    [SerializeField] float minSpread = 10f;
    [SerializeField] float maxSpread = 10f;
    float maxAccuracy;
    float maxFireRate;
	float normalRecoilAmount;
	float currentAccuracy;
	[SerializeField] int magazineCapacity;
	[SerializeField] int totalMagazines;
    [SerializeField] float reloadSpeed = 1f;
    [SerializeField] bool thinGun = true;

    /// <summary>
    /// Divisor for the random shot deviation, so a smaller value gives a wider cone; it starts at 0
    /// and Fire raises it to minSpread on the first shot.
    /// </summary>
    float currentSpread;
    /// <summary>
    /// Kept as an ObscuredInt from the anti-cheat library rather than as a plain int.
    /// </summary>
    ObscuredInt bulletsLeft;

    [SerializeField] Vector3 stillPos;
	[SerializeField] Vector3 sightPos;
    [SerializeField] Vector3 crouchPos;
    /// <summary>
    /// Target position for the current recoil kick; Recoil rebuilds it from the rest pose before
    /// each shot.
    /// </summary>
    Vector3 recoilPos;
	Vector3 lerpStartPos, lerpEndPos;
	/// <summary>
	/// Position that SmoothDamping pulls the weapon toward every physics step; StartLerping, Crouch
	/// and Standup change it.
	/// </summary>
	Vector3 currentPos;

	float swayX, swayY;

	[SerializeField] GameObject shellPrefab;
	[SerializeField] GameObject magPrefab;

	[SerializeField] ParticleSystem smoke;
	[SerializeField] ParticleSystem flash;
	Light flashLight;

	[SerializeField] Transform bulletExitPoint;
	[SerializeField] Transform shellExitPoint;
	[SerializeField] Transform magExitPoint;

	/// <summary>
	/// Cleared by every shot and by a reload start; set again by the fire-rate timer, FinishPump or
	/// EndReload.
	/// </summary>
	bool canShoot;
	bool shooting;
	bool isLerping;
	bool isADS;
	bool reloading;
	bool pumping;
	/// <summary>
	/// Set when the shoot input is released after firing, which keeps RunSpreadTimer running in
	/// Update until the spread resets.
	/// </summary>
	bool endShooting;

	[SerializeField] AnimationClip reloadAnimation;
	[SerializeField] AnimationClip pumpAnimation;

	[SerializeField] Camera zoomCam;

    [SerializeField] AudioClip shootClip;
	[SerializeField] AudioClip reloadClip;
	[SerializeField] AudioClip pumpClip;
	[SerializeField] AudioClip magOutClip;
	[SerializeField] AudioClip pullbackClip;
	[SerializeField] AudioClip pullbackCloseClip;

    Player player;

	public Transform ikLeft, ikRight, ikElbowLeft, ikElbowRight, ikLook, aimTransform, handLRoot, handRRoot;
	ObjectPool projectilePool;
	Animator gunHolderAnimator;
	Animator gunAnimator;
	AudioSource audioSource;

    public PhotonView pV;

    float timeTakenToLerp;
	float timeStartedLerping;
    float currentBoostValue, newBoostValue;
    float currentSpeedValue, newSpeedValue;

    float currentFOV, normalFOV;

	int indexOfGunInv;

	private Vector3 flashDefaultSize;

	/// <summary>
	/// Set by SetBulletsLeft so that Start keeps the ammo count of a dropped gun and does not
	/// refill the magazine.
	/// </summary>
	public bool pickupFromGround;

	#region XInput Variables

	/// <summary>
	/// Alternates between 0 and 1 on each shot so that horizontal recoil swings left and right in
	/// turn.
	/// </summary>
	private int recoilXDir;

	/// <summary>
	/// Stays true while the left trigger is held above zero, so HandleInput can enter
	/// aim-down-sights from the gamepad.
	/// </summary>
	private bool pressedLTrigger;
	
	private GamePadState gamePadState;
	private GamePadState prevGamePadState;

	#endregion

    void ResetPitch()
    {
        audioSource.pitch = 1f;
    }

    /// <summary>
    /// Saves fireRate and accuracy as their maxima, because both fields are later changed as
    /// running values and must be restored from these copies.
    /// </summary>
    void Start () 
	{
        canShoot = true;
		shooting = false;
		isLerping = false;
		isADS = false;
		maxFireRate = fireRate;
		maxAccuracy = accuracy;

		// A gun picked up from the ground already had its ammo set through SetBulletsLeft, so it
		// is not refilled here.
		if (!pickupFromGround)
			bulletsLeft = magazineCapacity;

		if (flash)
			flashLight = flash.GetComponent<Light>();
	}

	/// <summary>
	/// Runs each time the component is enabled and reapplies aim state, crosshairs, animator flags
	/// and crouch pose; the null checks skip the steps that need Setup or a player when those are
	/// not yet in place.
	/// </summary>
	void OnEnable()
	{
		Aim(false);

        if (pV == null)
            pV = GetComponent<PhotonView>();

        if (NetworkManager.AmOwner(pV) && player != null)
            ToggleCrosshairs();

        if (gunHolderAnimator != null)
			SetUsingPistol();

        if (gunAnimator != null)
            SetAnimOwner();

        if (player != null && player.IsCrouching())
            Crouch();
    }

    #region Setup

    /// <summary>
    /// Strips the "(Clone)" suffix, appends the Photon owner id, and finds the owning Player by the
    /// name pattern CriminalPlayer or CopPlayer followed by that id.
    /// </summary>
    void OnPhotonInstantiate(PhotonMessageInfo info)
	{
        name = name.Replace("(Clone)", string.Empty).Trim();
        name += GetComponent<PhotonView>().ownerId;

        if (GameObject.Find("CriminalPlayer" + GetComponent<PhotonView>().ownerId) != null)
            player = GameObject.Find("CriminalPlayer" + GetComponent<PhotonView>().ownerId).GetComponent<Player>();
        else if (GameObject.Find("CopPlayer" + GetComponent<PhotonView>().ownerId) != null)
            player = GameObject.Find("CopPlayer" + GetComponent<PhotonView>().ownerId).GetComponent<Player>();

        pV = GetComponent<PhotonView>();
	}

    [PunRPC]
    void FindBotOwner(int id)
    {
        // Drops the last character of the name before appending the bot's id in its place.
        name = name.Substring(0, name.Length - 1);
        name += id;

        if (GameObject.Find("CriminalPlayer" + id) != null)
            player = GameObject.Find("CriminalPlayer" + id).GetComponent<Player>();
        else if (GameObject.Find("CopPlayer" + id) != null)
            player = GameObject.Find("CopPlayer" + id).GetComponent<Player>();
    }

    public void RPC_FindBotOwner(int id)
    {
        if (NetworkManager.isOffline) return;

        // AllBuffered makes Photon keep the call for players who join later, so they also attach
        // this gun to the bot.
        NetworkManager.SendRPC("FindBotOwner", pV, PhotonTargets.AllBuffered, id);
	}

    /// <summary>
    /// Needs player to be set, because the FOV is read from the player's FPS camera and the
    /// crosshair and animator steps query it.
    /// </summary>
    void Setup()
	{
		audioSource = transform.FindChild("BulletExit").GetComponent<AudioSource>();

        if (pV == null)
            pV = GetComponent<PhotonView>();

        // Reload duration is the clip length scaled by reloadSpeed; a 2.4 s clip with reloadSpeed
        // 1.2 gives 2 s, which becomes the reset value for every reload cycle.
        reloadTime = reloadAnimation.length/reloadSpeed;
		maxReloadTime = reloadTime;
		normalRecoilAmount = recoilAmount;

		// Auto guns reset spread after one fire interval and others after 1.25 intervals; for
		// example, fireRate 0.5 gives 0.625 s.
		if (gunType == GunType.Auto) {
			spreadTime = fireRate;
			maxSpreadTime = spreadTime;
		}else {
			spreadTime = fireRate * 1.25f;
			maxSpreadTime = spreadTime;
		}

		if (gunType == GunType.Shotgun || gunType == GunType.Sniper) 
			pumpTime = pumpAnimation.length;
		
		// Chooses the shared pool from which CreateBullets takes projectile objects; any other
		// projectile type leaves projectilePool unset.
		if (projectileType == ProjectileType.Bullet)
			projectilePool = GameMaster.bulletPool;
		else if (projectileType == ProjectileType.Grenade)
			projectilePool = GameMaster.grenadePool;
        else if (projectileType == ProjectileType.ThumpNade)
            projectilePool = GameMaster.thumpNadePool;

        gunAnimator = GetComponent<Animator>();
        gunHolderAnimator = transform.parent.GetComponent<Animator>();

        currentFOV = player.GetFPSCam().fieldOfView;
		normalFOV = currentFOV;

		currentPos = stillPos;
        // Starts the model 2 units below its rest pose so that SmoothDamping raises it into view.
        transform.localPosition = new Vector3(stillPos.x, stillPos.y - 2f, stillPos.z); 

        SetUsingPistol();
        SetAnimOwner();
        ToggleCrosshairs();
	}

    void SetAnimOwner()
    {
        if(NetworkManager.AmOwner(pV) && !player.IsBot())
        {
            if (gunAnimator.isInitialized)
                gunAnimator.SetFloat("owner", 1f);
        }
    }

	void SetUsingPistol()
	{
		// Only these two gun names set the holder animator's pistol blend to 1.
		if (gunName == "DE601" || gunName == "RE891")
			gunHolderAnimator.SetFloat ("usingPistol", 1f);
		else
			gunHolderAnimator.SetFloat("usingPistol", 0f);
	}

	public void SetPlayer(Player newPlayer)
	{
		player = newPlayer;
        
        // Only the local human owner registers this as GameMaster.myGun and sets the exit-point
        // audio volume to 0.5.
        if (NetworkManager.AmOwner(pV) && !player.IsBot())
        {
            GameMaster.myGun = this;

            transform.FindChild("BulletExit").GetComponent<AudioSource>().volume = 0.5f;
        }

		Setup();
	}

	[PunRPC]
	public void SetIndexOfGunInventory(int index)
	{
		indexOfGunInv = index;

		player.GetInventory().AssignGunToInventory(this, indexOfGunInv);
	}

	public void RPC_SetIndexOfGunInventory(int index)
	{
        if (NetworkManager.isOffline) return;

        // OthersBuffered reaches only remote clients, including players who join later; this
        // method does not run the local copy.
        NetworkManager.SendRPC("SetIndexOfGunInventory", pV, PhotonTargets.OthersBuffered, index);
    }

	#endregion


	void Update () 
	{
        // Input, crosshair and animator blending run only for the owning human player; the timers
        // below run on every copy so that mirrored reloads and spread also progress remotely.
        if (NetworkManager.AmOwner(pV) && !player.IsBot()) {
			if(player.receiveInput)
			{
				prevGamePadState = gamePadState;
				gamePadState = GamePad.GetState(player.playerIndex);
				HandleInput();
			}

			HandleCrosshairs();
			HandleAnimator();
		}

		if (reloading) RunReloadTimer();
		if (endShooting) RunSpreadTimer();

        // Aiming is cancelled whenever the player stands against a wall, and CanADS blocks aiming
        // again until the wall is gone.
        if (isADS && player.IsInFrontOfWall()) Aim(false);
	}

	void FixedUpdate()
	{
		// The fire-rate countdown pauses during a pump or reload, since those flows restore
		// canShoot themselves.
		if (!canShoot && !pumping && !reloading)	RunFireRateTimer();
		if (isLerping)	Lerp();

        if (!GameMaster.usingFreeCam)
        {
            Sway();
            SmoothDamping();
        }
	}

	void ToggleCrosshairs()
	{
        if (!player.IsBot() && NetworkManager.AmOwner(player.pV))
        {
            if (gunType != GunType.Sniper)
            {
                GameMaster.hud.ToggleDot(true);
                GameMaster.hud.ToggleCrosshair(true);
            }
            else
            {
                GameMaster.hud.ToggleDot(false);
                GameMaster.hud.ToggleCrosshair(false);
            }
        }
	}

	/// <summary>
	/// Builds the crosshair size from the base accuracy. With accuracy 20 while moving, crouched
	/// and airborne: 20 × 1.5 × 0.8 × 1.25 = 30, sent as 0.15. The ADS halving applies only when
	/// the player is idle.
	/// </summary>
	void HandleCrosshairs()
	{
		currentAccuracy = accuracy;

		if (!GameMaster.myPlayer.IsIdle())
			currentAccuracy *= 1.5f;

		else if (isADS)
			currentAccuracy *= 0.5f;

		if (GameMaster.myPlayer.IsCrouching())
			currentAccuracy *= 0.8f;

		if (!GameMaster.myPlayer.IsGrounded())
			currentAccuracy *= 1.25f;

        GameMaster.hud.ExpandCrosshairs(currentAccuracy / 200f, Time.deltaTime * 10f);
	}
	
	void HandleInput()
	{
		#region XInput Controls

		float rightTrigger = 0f;
		float leftTrigger = 0f;
		
		// Both tap flags start false on each call, so each one is true exactly on frames where its
		// trigger reads above zero.
		bool rightTriggerTapped = false;
		bool leftTriggerTapped = false;
		
		rightTrigger = gamePadState.Triggers.Right;
		leftTrigger = gamePadState.Triggers.Left;
		
		if(Mathf.Abs(rightTrigger) > 0 && !rightTriggerTapped)
		{
			rightTriggerTapped = true;
		}
		else if(rightTrigger == 0)
		{
			rightTriggerTapped = false;
		}
		
		if(Mathf.Abs(leftTrigger) > 0 && !leftTriggerTapped)
		{
			leftTriggerTapped = true;
			pressedLTrigger = true;
		}
		else if(leftTrigger == 0)
		{
			if(pressedLTrigger)
				pressedLTrigger = false;
			
			leftTriggerTapped = false;
		}
		
		// Reloading is allowed only when the magazine is not full; a shotgun reload also waits for
		// canShoot, so it cannot start during a pump or cooldown.
		if (Input.GetKeyDown(GameMaster.reloadKey) || gamePadState.Buttons.X == ButtonState.Pressed && prevGamePadState.Buttons.X == ButtonState.Released)
		{
			if (bulletsLeft != magazineCapacity) 
			{
				if (gunType == GunType.Shotgun) 
				{
					if (canShoot)
						RPC_StartReload();
				} else
					RPC_StartReload ();
			}
		}

		// Aim stays on while the aim key or left trigger is held, and drops once both are released
		// and no lerp is running.
		if (Input.GetKey(GameMaster.aimKey) || (pressedLTrigger && !isADS && !isLerping)) 
		{
			if (!isADS && CanADS())
				Aim (true);
		} 
        else if (!leftTriggerTapped && isADS && !isLerping) 
        {
			Aim (false);
		}

		if (Input.GetKeyUp(GameMaster.aimKey) && isADS)
			Aim(false);

		// Auto guns fire every frame while the input is held, at the pace canShoot allows; an
		// empty magazine starts a reload.
		if (gunType == GunType.Auto) 
		{
			if (Input.GetKey(GameMaster.shootKey) || Mathf.Abs(rightTrigger) > 0) {
				if (bulletsLeft > 0)
					Fire ();
				else if (bulletsLeft <= 0)
					RPC_StartReload ();
			}
		}
        else
        {
			if (Input.GetKeyDown (GameMaster.shootKey) || rightTriggerTapped) 
			{
				// Firing during a shotgun reload ends it first; offline, EndReload runs at once
				// and restores canShoot before Fire checks it.
				if (reloading && gunType == GunType.Shotgun)
					RPC_EndReload ();
				
                if (bulletsLeft > 0)
                    Fire();
				else if (bulletsLeft <= 0)
					RPC_StartReload ();
			}
		}

		// Releasing the shot turns shooting into endShooting, which starts the spread-reset
		// countdown.
		if (Input.GetKeyUp(GameMaster.shootKey) || ((GameMaster.HasGamepad ()) && !rightTriggerTapped)) 
		{
			if (shooting) 
			{
				shooting = false;
				endShooting = true;
			}
		}

		#endregion
	}
	
	void HandleAnimator()
	{
        if (gunHolderAnimator != null)
        {
            // Each blend value moves toward its target by deltaTime × 10 per frame, which avoids
            // snapping between walk states.
            currentSpeedValue = Mathf.Lerp(currentSpeedValue, newSpeedValue, Time.deltaTime * 10f);

            gunHolderAnimator.SetFloat("speed", currentSpeedValue);

            gunHolderAnimator.SetBool("wall", player.IsInFrontOfWall());

            // Target walk speeds: 1 standing, 0.25 standing ADS, 0.5 crouched, 0.1 crouched ADS;
            // idle or airborne gives 0.
            if (!player.IsIdle() && player.IsGrounded())
            {
                if (!player.IsCrouching())
                {
                    if (player.IsWalking() && !isADS)
                        newSpeedValue = 1f;
                    else if (player.IsWalking() && isADS)
                        newSpeedValue = 0.25f;
                }
                else
                {
                    if (player.IsWalking() && !isADS)
                        newSpeedValue = 0.5f;
                    else if (player.IsWalking() && isADS)
                        newSpeedValue = 0.1f;
                }
            }
            else
                newSpeedValue = 0f;

            gunHolderAnimator.SetBool("sprinting", player.IsSprinting());

            gunHolderAnimator.SetBool("isBoosting", player.IsBoosting());

            // Boost blends toward 0 when boosting left and 1 when boosting right, and keeps its
            // last value when boosting stops.
            if (player.IsBoosting())
            {
                currentBoostValue = Mathf.Lerp(currentBoostValue, newBoostValue, Time.deltaTime * 10f);
                gunHolderAnimator.SetFloat("boost", currentBoostValue);

                if (player.IsBoostingLeft())
                    newBoostValue = 0f;
                if (player.IsBoostingRight())
                    newBoostValue = 1f;
            }
        }
    }


	#region Lerping and Recoil

	/// <summary>
	/// Only retargets currentPos and the smoothing time; SmoothDamping performs the actual
	/// movement.
	/// </summary>
	void StartLerping (Vector3 endPos, float lerpTime) 
    {
		currentPos = endPos;
		timeTakenToLerp = lerpTime;
	}

	void EndLerp()
	{
		if (lerpEndPos == recoilPos) 
        {
			float newFireRate = maxFireRate / 2f;
			if (newFireRate > 0.1f)
				newFireRate = 0.1f;
			
			LerpReset (newFireRate);
		}
	}

	void Lerp()
	{
		float timeSinceStart = Time.time - timeStartedLerping;
		float percentageComplete = timeSinceStart / timeTakenToLerp;

		transform.localPosition = Vector3.Lerp (lerpStartPos, lerpEndPos, percentageComplete);

		if (percentageComplete >= 1.0f) 
		{
			isLerping = false;
			EndLerp ();
		}
	}

	/// <summary>
	/// Skipped during reloads so the reload animation can move the weapon. Velocity restarts at
	/// zero on each call, and the smooth time is timeTakenToLerp × deltaTime; for example, 2 × 0.02
	/// = 0.04 s.
	/// </summary>
	void SmoothDamping()
	{
        if (!reloading)
        {
            Vector3 vel = Vector3.zero;
            transform.localPosition = Vector3.SmoothDamp(transform.localPosition, currentPos, ref vel, timeTakenToLerp * Time.deltaTime);
        }
	}

	void Sway()
	{
		float mouseX = Input.GetAxis ("Mouse X");
		float mouseY = Input.GetAxis ("Mouse Y");
		float vel = 0f;

        // Remote copies get no mouse input, so the weapon's own forward direction feeds the sway
        // instead.
        if (!NetworkManager.AmOwner(pV))
        {
            mouseX = transform.forward.y;
            mouseY = transform.forward.x;
        }
        
		swayX = Mathf.SmoothDamp (swayX, mouseY, ref vel, 2f * Time.deltaTime);
		swayY = Mathf.SmoothDamp (swayY, mouseX, ref vel, 2f * Time.deltaTime);
			
		Quaternion rot = Quaternion.Euler (new Vector3 (swayX, swayY, 0f));
		transform.localRotation = Quaternion.Lerp (transform.localRotation, rot, 4.5f * Time.deltaTime);
	}

	/// <summary>
	/// Rebuilds recoilPos from the current rest pose (sight, crouch or still) before offsetting it,
	/// so kicks do not accumulate across shots; ADS halves both the offset and the camera kickback.
	/// </summary>
	void Recoil()
	{
		float newRecoil = normalRecoilAmount;

		if(isADS)
		{
			if (transform.localPosition == recoilPos)
				transform.localPosition = sightPos;
			
			recoilPos = sightPos;
			newRecoil = normalRecoilAmount / 2f;
		} 
        else 
        {
			if (transform.localPosition == recoilPos)
            {
                if(!player.IsCrouching())
				    transform.localPosition = stillPos;
                else
                    transform.localPosition = crouchPos;
            }

            if (!player.IsCrouching())
                recoilPos = stillPos;
            else
                recoilPos = crouchPos;

            newRecoil = normalRecoilAmount;
		}

		//Horizontal Recoil
		if(recoilXDir == 0)
		{
			// With recoil 0.3 the kick is ±0.05 sideways, +0.1 up and −0.3 back from the rest
			// pose.
			recoilPos.x += (newRecoil / 6f);
			recoilXDir = 1;
		}
		else 
		{
			recoilPos.x -= (newRecoil / 6f);
			recoilXDir = 0;
		}

		//Vertical Recoil
		recoilPos.y += (newRecoil / 3f);

		//Backwards Recoil
		recoilPos.z -= newRecoil;

		float newFireRate = maxFireRate / 2f;
		if (newFireRate > 0.1f)
			newFireRate = 0.1f;
		
		// The target becomes currentPos, and RunFireRateTimer later calls LerpReset to pull the
		// weapon back to rest.
		StartLerping (recoilPos, 1f);

		float newKickback = kickback;
		
		if (isADS)
			newKickback /= 2f;

        // Camera kickback applies only for the local human owner, using maxFireRate as its
        // duration.
        if (NetworkManager.AmOwner(pV) && !player.IsBot())
            GameMaster.myPlayer.Kickback(-newKickback, maxFireRate, 10f);
	}

    void FakeRecoil(float recoilAmt)
    {
        //Horizontal Recoil
        if (recoilXDir == 0)
        {
            recoilPos.x += (recoilAmt / 6f);
            recoilXDir = 1;
        }
        else
        {
            recoilPos.x -= (recoilAmt / 6f);
            recoilXDir = 0;
        }

        //Vertical Recoil
        recoilPos.y += (recoilAmt / 3f);

        //Backwards Recoil
        recoilPos.z -= recoilAmt;

        float newFireRate = maxFireRate / 2f;
        if (newFireRate > 0.1f)
            newFireRate = 0.1f;

        StartLerping(recoilPos, 1f);
    }

	/// <summary>
	/// Returns to the pose that matches the current stance, with ADS taking priority over
	/// crouching.
	/// </summary>
	void LerpReset(float lerpTime)
	{
		if (isADS)
			StartLerping (sightPos, lerpTime);
        else if (player.IsCrouching())
            StartLerping(crouchPos, lerpTime);
        else
            StartLerping (stillPos, lerpTime);
	}

	void ToggleMuzzleFlash(bool toggle)
	{
		if (gunType != GunType.Launcher) 
        {
			if (toggle) 
			{
				// A playing effect is stopped and replayed so that every shot restarts the flash
				// and smoke from the beginning.
				if (flash.isStopped)
                {
					flash.Play ();
                }
				else
				{
					flash.Stop ();
					flash.Play ();
				}

				if (smoke.isStopped) {
					smoke.Play ();
                }
				else {
					smoke.Stop ();
					smoke.Play ();
				}

				flashLight.enabled = true;
			} else
				flashLight.enabled = false;
		}
	}

	#endregion


	#region Shooting

    /// <summary>
    /// Entry point for bots: fire if there is ammo, otherwise start a reload.
    /// </summary>
    public void AI_Fire()
    {
        if (bulletsLeft > 0)
            Fire();
        else if (bulletsLeft <= 0)
            RPC_StartReload();
    }

	void Fire()
	{
        if (canShoot && bulletsLeft > 0)
        {
            // Human players cannot fire while sprinting; bots can.
            if (!player.IsSprinting() || player.IsBot())
            {
                endShooting = false;

                bulletsLeft--;

                ToggleMuzzleFlash(true);

                Recoil();

                if (gunType != GunType.Shotgun && gunType != GunType.Sniper && gunType != GunType.Launcher)
                    CreateShell();

                canShoot = false;
                shooting = true;

                float randomX = 0f;
                float randomZ = 0f;

                // Spread shrinks by 5% per shot from maxSpread until it reaches minSpread. With
                // maxSpread 20 and minSpread 10 it goes 19, 18.05 and so on. With currentAccuracy
                // 20, the deviation is ±1 at 20 and ±2 at 10.
                if (currentSpread > minSpread)
                {
                    spreadTime = maxSpreadTime;
                    currentSpread -= currentSpread * 0.05f;
                }
                else
                {
                    currentSpread = minSpread;
                }

                randomX = UnityEngine.Random.Range(-currentAccuracy / currentSpread, currentAccuracy / currentSpread);
                randomZ = UnityEngine.Random.Range(-currentAccuracy / currentSpread, currentAccuracy / currentSpread);

                // A sniper scoped in through zoomCam fires from the zoom camera, and every other
                // shot fires from the FPS camera.
                Vector3 exitPoint = player.GetFPSCam().transform.position;
                Quaternion exitRot = player.GetFPSCam().transform.rotation;

                if (zoomCam != null)
                {
                    if (zoomCam.isActiveAndEnabled)
                    {
                        exitPoint = zoomCam.transform.position;
                        exitRot = zoomCam.transform.rotation;
                    }
                }

                CreateBullets(exitPoint, exitRot, randomX, randomZ, player.GetCurrentVelocity());
                // Sends the same spread and exit values so that remote copies spawn matching
                // projectiles.
                RPC_FireOtherGun(exitPoint, exitRot, randomX, randomZ, player.GetCurrentVelocity(), recoilXDir);

                // Doubles accuracy (a larger value means a wider crosshair and cone) until
                // RunFireRateTimer restores it.
                accuracy = maxAccuracy * 2f;
            }
        }
	}

	void CreateBullets(Vector3 bulletExitPoint, Quaternion bulletRotation, float randX, float randZ, Vector3 velocityAdded)
	{
        // Pitch shifts by up to ±0.15 for variety and is reset to 1 after one fire interval
        // through Invoke.
        audioSource.pitch += UnityEngine.Random.Range(-0.15f, 0.15f);
        Invoke("ResetPitch", maxFireRate);
		AudioManager.PlaySound (shootClip, audioSource, false, 3f);

		// Projectiles spawn only when no wall and no other player is directly in front; a blocking
		// player is hit directly further below.
		if (!player.IsInFrontOfWall ()) {
			if (!player.IsInFrontOfPlayer () || (player.IsInFrontOfPlayer () && player.PlayerInFrontOf () == player)) 
            {
				Rigidbody[] rBody = new Rigidbody[barrelCapacity];

				for (int i = 0; i < rBody.Length; i++) 
				{
					rBody [i] = projectilePool.GetObject ().GetComponent<Rigidbody> ();
					rBody [i].gameObject.SetActive (true);
					rBody [i].transform.position = bulletExitPoint;
					rBody [i].transform.rotation = bulletRotation;

					// Multi-pellet pattern: even i adds i to both angles and odd i uses randX/i
					// and randZ×i. For example, i=2 gives (randX+2, randZ+2) and i=3 gives
					// (randX/3, randZ×3). Index 0 takes the even branch, so i is never 0 in the
					// division.
					if (barrelCapacity > 1) 
					{
						if (i % 2 == 0)
							rBody [i].transform.Rotate (new Vector3 (randX + i, randZ + i, 0));
						else
							rBody [i].transform.Rotate (new Vector3 (randX / i, randZ * i, 0));
					}
					else
						rBody [i].transform.Rotate (new Vector3 (randX, randZ, 0));

					Projectile projectile = rBody [i].GetComponent<Projectile> ();
					rBody [i].velocity = rBody [i].transform.forward * bulletSpeed;
					projectile.damage = damage;
					projectile.dropOffRate = damageDropOffRate;
					projectile.SetOwner (player);
				}
			}
		}

        // When another player blocks the muzzle, only the local human owner applies damage and
        // blood, using RPCs on the victim, so the hit is not applied twice.
        if (player.IsInFrontOfPlayer() && player.PlayerInFrontOf() != player && NetworkManager.AmOwner(pV) && !player.IsBot())
        {
            Player rayHitPlayer = player.PlayerInFrontOf();
            rayHitPlayer.RPC_Hit (damage, transform.position, transform.forward, true, (int)Player.DeathType.Default, false, player);
            rayHitPlayer.RPC_CreateBlood(transform.position, rayHitPlayer.transform.forward);
        }

		gunAnimator.SetTrigger ("fire");
	}

	[PunRPC]
	void FireOtherGun(Vector3 bulletExitPoint, Quaternion bulletRotation, float randX, float randZ, Vector3 velocityAdded, int _recoilXDir)
	{
		// Copies the sender's recoilXDir before Recoil toggles it on this copy.
		recoilXDir = _recoilXDir;

		endShooting = false;

		if (gunType != GunType.Shotgun && gunType != GunType.Sniper && gunType != GunType.Launcher)
			CreateShell ();
		
		bulletsLeft--;
		canShoot = false;
		shooting = true;

		ToggleMuzzleFlash(true);

		Recoil();
		CreateBullets (bulletExitPoint, bulletRotation, randX, randZ, velocityAdded);

		accuracy = maxAccuracy * 2f;
	}

	void RPC_FireOtherGun(Vector3 bulletExitPoint, Quaternion bulletRotation, float randX, float randZ, Vector3 velocityAdded, int _recoilXDir)
	{
        if (NetworkManager.isOffline) return;

        NetworkManager.SendRPC("FireOtherGun", pV, PhotonTargets.Others, bulletExitPoint, bulletRotation, randX, randZ, velocityAdded, _recoilXDir);
	}
	#endregion


	#region Shell

	protected void CreateShell()
	{
		MakeShell ();
	}

	/// <summary>
	/// Takes a shell from the general pool, or from the shotgun shell pool for shotguns, and throws
	/// it to the side and up with the player's velocity added.
	/// </summary>
	protected void MakeShell()
	{
		var shell = GameMaster.shellPool.GetObject ().GetComponent<Rigidbody> ();

		if (gunType == GunType.Shotgun) {
			shell = GameMaster.sgShellPool.GetObject ().GetComponent<Rigidbody> ();
		}

		shell.gameObject.SetActive (true);
		shell.transform.position = shellExitPoint.transform.position;
        shell.transform.rotation = shellExitPoint.rotation;

		// Random yaw and roll keep ejected shells from looking identical.
		Vector3 newRotation = new Vector3(0f, UnityEngine.Random.Range (0, 360), UnityEngine.Random.Range (0, 360));
		shell.transform.Rotate (newRotation);
		shell.GetComponent<Rigidbody> ().velocity = (transform.parent.right * 6f) + (transform.parent.up * 2f) + player.GetCurrentVelocity();
	}

	#endregion


	#region Timers

	void RunSpreadTimer()
	{
		// Runs only while endShooting is set; firing again clears endShooting and pauses this
		// countdown.
		if (spreadTime > 0)
			spreadTime -= Time.deltaTime;
		else 
		{
			currentSpread = maxSpread;
			spreadTime = maxSpreadTime;

			endShooting = false;
		}
	}

	void RunFireRateTimer()
	{
		if (gunType != GunType.Launcher) 
		{
			// Once the cooldown has run a little past its start while the flash still plays,
			// accuracy is restored, the flash is stopped and the weapon returns to rest. Launchers
			// have no flash, so they skip the isPlaying check.
			if (fireRate < maxFireRate - 0.015f && flash.isPlaying) 
			{
				accuracy = maxAccuracy;

				ToggleMuzzleFlash(false);
				LerpReset (2f);
			}
		} 
        else if (fireRate < maxFireRate - 0.015f)
        {
            accuracy = maxAccuracy;

            ToggleMuzzleFlash(false);
            LerpReset(2f);
        }

		// Uses Time.deltaTime, which in FixedUpdate is the fixed step; for example, 0.1 s at 0.02
		// s per step is about five steps.
		if (fireRate > 0)
			fireRate -= Time.deltaTime;
		else 
		{
			fireRate = maxFireRate;

			
			// Shotguns and snipers re-arm only after the pump finishes, not when this countdown
			// ends.
			if (gunType != GunType.Shotgun && gunType != GunType.Sniper)
				canShoot = true;
			else
				StartPump ();
		}
	}

	#endregion


    #region Aiming

    void SmoothZoomIn(float FOV, float smoothness, bool zoomIn)
	{
		GameMaster.myPlayer.SetFOV (currentFOV);

        if (gunType == GunType.Sniper)
            zoomCam.fieldOfView = currentFOV;

        if (zoomIn && currentFOV < normalFOV - 1f)
        {
            if (currentFOV != normalFOV)
                currentFOV += smoothness;    
		}
		else if(!zoomIn && currentFOV > FOV + 1f && currentFOV != FOV)
        {
            currentFOV -= smoothness; 
		}
	}

	/// <summary>
	/// Only changes state on a real transition, so calling Aim(false) when not aiming does nothing.
	/// A sniper's scope swaps the FPS and gun cameras for zoomCam and shows only the dot; other
	/// guns hide both crosshair elements while aiming.
	/// </summary>
	public void Aim(bool toggle)
	{
		if (toggle && !isADS) 
        {
            if (gunType == GunType.Sniper)
            {
                GameMaster.myPlayer.GetFPSCam().enabled = false;
                GameMaster.myPlayer.GetGunCam().enabled = false;
                zoomCam.gameObject.SetActive(true);
                zoomCam.fieldOfView = zoomFOV;

                GameMaster.hud.ToggleDot(true);
                GameMaster.hud.ToggleCrosshair(false);
            }
            else
            {
                GameMaster.hud.ToggleDot(false);
                GameMaster.hud.ToggleCrosshair(false);
            }

            StartLerping(sightPos, 2f);

			isADS = true;
		}
        else if (!toggle && isADS) 
        {
            if (gunType == GunType.Sniper)
            {
                GameMaster.myPlayer.GetFPSCam().enabled = true;
                GameMaster.myPlayer.GetGunCam().enabled = true;
                zoomCam.gameObject.SetActive(false);

                GameMaster.hud.ToggleDot(false);
            }
            else
            {
                GameMaster.hud.ToggleDot(true);
                GameMaster.hud.ToggleCrosshair(true);
            }

            if (player.IsCrouching())
                StartLerping(crouchPos, 2f);
            else
                StartLerping(stillPos, 2f);

            isADS = false;
		}
	}

    #endregion


    #region Reloading
   
    /// <summary>
    /// Only the owner ends each reload cycle, and it does so by RPC so that every copy runs
    /// FinishReload together.
    /// </summary>
    void RunReloadTimer()
	{
		if (reloadTime > 0)
			reloadTime -= Time.deltaTime;
		else if(NetworkManager.AmOwner(pV))
			RPC_FinishReload();
	}

    [PunRPC]
    void StartReload()
    {
        // The pose reset, aim exit and animator changes run even if a reload is already in
        // progress, which keeps a repeated start harmless.
        LerpReset(1f);

        if (isADS) Aim(false);

        gunAnimator.ResetTrigger("fire");
        gunHolderAnimator.enabled = false;
        accuracy = maxAccuracy;

        ToggleMuzzleFlash(false);

        if (!reloading)
        {
            AudioManager.PlaySound(magOutClip, audioSource, false, 1f);

            // Magazine guns empty the count and drop a physical magazine that carries the player's
            // velocity; shotguns keep their loaded shells.
            if (gunType != GunType.Shotgun)
            {
                bulletsLeft = 0;

                GameObject mag = Instantiate(magPrefab, magExitPoint.position, magPrefab.transform.rotation);
                mag.GetComponent<Rigidbody>().velocity += player.GetCurrentVelocity();
            }

            gunAnimator.SetBool("reloading", true);

            reloading = true;
            canShoot = false;
        }
    }

    void RPC_StartReload()
    {
        // Offline play skips Photon and calls the RPC method directly; online, PhotonTargets.All
        // also runs it on this client.
        if (NetworkManager.isOffline)
            StartReload();
        else
            NetworkManager.SendRPC("StartReload", pV, PhotonTargets.All);
    }

	void EnableIKLeft()
	{
		player.ToggleIKLeft (true);
	}

	void DisableIKLeft()
	{
		player.ToggleIKLeft (false);
	}

	void EnableIKRight()
	{
		player.ToggleIKRight (true);
	}

	void DisableIKRight()
	{
		player.ToggleIKRight (false);
	}

    public void Crouch()
    {
        currentPos = crouchPos;
    }

    public void Standup()
    {
        currentPos = stillPos;
    }

    void PlayMagInSound()
    {
        AudioManager.PlaySound(reloadClip, audioSource, false, 1f);
    }

    void PlayPullbackSound()
    {
        AudioManager.PlaySound(pullbackClip, audioSource, false, 1f);
    }

	void PlayPullbackCloseSound()
	{
		AudioManager.PlaySound (pullbackCloseClip, audioSource, false, 1f);
	}

	[PunRPC]
	void FinishReload()
	{
		// A magazine reload refills in one cycle. A shotgun loads one shell per cycle, and
		// reloading stays true so the timer restarts. With capacity 6 and 3 loaded: 4, then 5,
		// then 6 and EndReload, for three cycles.
		if (gunType != GunType.Shotgun) 
		{
			bulletsLeft = magazineCapacity;
			EndReload ();
		} 
		else 
		{
			if (bulletsLeft < magazineCapacity - 1)
				bulletsLeft++;
			else 
			{
				bulletsLeft = magazineCapacity;
				EndReload ();
			}
		}

		// Re-arms the timer for the next shotgun cycle or the next reload.
		reloadTime = maxReloadTime;
	}

	[PunRPC]
	void EndReload()
	{
		// Turns back on the holder animator that StartReload switched off, and re-arms firing.
		gunHolderAnimator.enabled = true;
		canShoot = true;
		reloading = false;

		gunAnimator.SetBool ("reloading", false);
		LerpReset (2f);
	}

	void RPC_EndReload()
	{
        if (NetworkManager.isOffline)
            EndReload();
        else
            NetworkManager.SendRPC("EndReload", pV, PhotonTargets.All);
	}

	void RPC_FinishReload()
	{
        if (NetworkManager.isOffline)
            FinishReload();
        else
            NetworkManager.SendRPC("FinishReload", pV, PhotonTargets.All);
	}

	/// <summary>
	/// Leaves aim, disables the holder animator for the pump, and schedules FinishPump after the
	/// pump clip's length.
	/// </summary>
	void StartPump()
	{
		if (isADS)
			Aim (false);

		AudioManager.PlaySound (pumpClip, audioSource, false, 1f);

		gunHolderAnimator.enabled = false;

		pumping = true;

		gunAnimator.SetBool("pumping", true);
		Invoke ("FinishPump", pumpTime);
	}

	void FinishPump()
	{
		gunHolderAnimator.enabled = true;

		gunAnimator.SetBool ("pumping", false);
		// Resets the cooldown so that the next shot starts a full interval.
		fireRate = maxFireRate;

		canShoot = true;
		pumping = false;
	}

	#endregion


	#region Accessors

	public bool IsADS()
	{
		return isADS;
	}

	public GunType GetGunType()
	{
		return gunType;
	}

	public Animator GetGunHolderAnimator()
	{
		return gunHolderAnimator;
	}

    public Animator GetGunAnimator()
    {
        return gunAnimator;
    }

    public bool IsThin()
    {
        return thinGun;
    }

    public bool IsPumping()
	{
		return pumping;
	}

	public bool IsReloading()
	{
		return reloading;
	}
	
	public string GetGunName()
	{
		return gunName;
	}

	public float GetKickback()
	{
		return kickback;
	}

	public int GetBulletsLeft()
	{
		return bulletsLeft;
	}

	/// <summary>
	/// Aiming is blocked while pumping, reloading or facing a wall.
	/// </summary>
	public bool CanADS()
	{
		return !pumping && !reloading && !player.IsInFrontOfWall();
	}

    /// <summary>
    /// Marks the gun as picked up so that Start keeps this ammo count.
    /// </summary>
    public void SetBulletsLeft(int _bullets)
    {
        bulletsLeft = _bullets;
        pickupFromGround = true;
    }

	public int GetMagazineCapacity()
	{
		return magazineCapacity;
	}

	public Camera GetZoomCam()
	{
		return zoomCam;
	}

    public float GetWeight()
    {
        return weight;
    }

	#endregion
}
