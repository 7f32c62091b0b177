/*
 * Turns keyboard and XInput gamepad input on the owning client into two ability slots, melee and a
 * money bag drop. Boost runs locally; other actions go through RPC_ wrappers, which call the
 * matching [PunRPC] method directly when offline and otherwise send it through
 * NetworkManager.SendRPC so each client plays the same animation, IK and visibility changes. The
 * shared flags throwing, holdingMoneyBag, riotShield, baseballBat, melee and blowtorch decide
 * which actions may start, and Invoke timers clear them after fixed durations. Hits are raycasts
 * from the first-person camera in CheckForMeleeHit.
 */
using UnityEngine;
using XInputDotNetPure;

[RequireComponent(typeof(Player))]
public class EquipmentControl : MonoBehaviour
{
    /// <summary>
    /// Resource name of the thrown prefab, loaded from the Equipment Resources folder;
    /// SwitchAbility overwrites it when slot 1 becomes Frag, Molotov or Smoke.
    /// </summary>
    [SerializeField]
    private string grenadeType = "grenade";

    /// <summary>
    /// Two slots: index 0 answers ability1Key or the left shoulder, index 1 answers ability2Key or
    /// the right shoulder. These arrays are created only in SetupDefaultAbilities.
    /// </summary>
    private Ability[] abilities;

    /// <summary>
    /// Counts up from 0 after a use until it reaches abilityMaxCooldown; the two are equal when the
    /// slot is ready.
    /// </summary>
    public float[] abilityCooldown;
    public float[] abilityMaxCooldown;
    /// <summary>
    /// True while a slot is cooling down; PerformAbility ignores the slot until
    /// HandleAbilityCooldown clears it.
    /// </summary>
    public bool[] usedAbility;

    private Animator animator;
    private Player player;

    private GameObject grenadePrefab;

    /// <summary>
    /// These flags are set and cleared by the RPC methods on every client, so remote copies also
    /// track what the player is doing.
    /// </summary>
    private bool throwing;
    private bool holdingMoneyBag;
    private bool riotShield;
    private bool baseballBat;
    private bool melee;
    private bool blowtorch;

    [SerializeField]
    private Transform ikGrenadeLeft;
    [SerializeField]
    private Transform ikRight;
    [SerializeField]
    private GameObject riotShieldObj;
    [SerializeField]
    private GameObject moneybagObj;
    [SerializeField]
    private GameObject batObj;
    [SerializeField]
    private GameObject blowtorchObj;
    [SerializeField]
    private Transform grenadeExitPoint;
    [SerializeField]
    private LayerMask meleeHitLayers;


    private PhotonView pV;

    /// <summary>
    /// Seconds between blowtorch hit checks; it is reset to 0.25 after each check, giving about
    /// four checks per second while the torch is held.
    /// </summary>
    private float blowtorchCooldown = 0.25f;

    public AudioClip meleeClip;
    private AudioSource audioSource;

    /// <summary>
    /// Update copies this into prevGamePadState before polling, so comparing the two gives press
    /// and release edges.
    /// </summary>
    private GamePadState gamePadState;
    private GamePadState prevGamePadState;

    /// <summary>
    /// Multiplied by the camera's forward vector and passed to AddForce on the spawned grenade's
    /// Rigidbody.
    /// </summary>
    [SerializeField]
    private float throwSpeed = 900;

    void Start()
    {
        player = GetComponent<Player>();
        animator = player.GetGunHolder().GetComponent<Animator>();
        // Replaces the serialized exit point with the second child of the left-hand grenade IK
        // target.
        grenadeExitPoint = ikGrenadeLeft.GetChild(1);
        pV = player.GetComponent<PhotonView>();


        audioSource = GetComponent<AudioSource>();

        if (NetworkManager.AmOwner(pV) && !player.IsBot())
        {
            // Only the owning human player gets ability arrays; Update and SwitchAbility index
            // them.
            SetupDefaultAbilities();

            // Restores the grenade picked earlier; SetGrenadeType also reloads the prefab and
            // rebinds slot 1.
            if (GameMaster.gameMode.prevGrenade != string.Empty)
            {
                SetGrenadeType(GameMaster.gameMode.prevGrenade);
            }
        }
        // Runs after SetupDefaultAbilities, which may have rewritten grenadeType; a criminal's
        // default Molotov loads the "molotov" prefab here.
        grenadePrefab = Resources.Load<GameObject>("Prefabs/Equipment/Resources/" + grenadeType);

        if(NetworkManager.AmOwner(pV) && !player.IsBot())
        {
            // Only the local human's own equipment gets the overlay shader; remote copies keep
            // their materials.
            ChangeShaders();
        }
    }


    /// <summary>
    /// Sets the named shader on every MeshRenderer under the money bag, bat and blowtorch. Reading
    /// .material gives each renderer its own material instance, so shared materials stay unchanged.
    /// </summary>
    public void ChangeShaders()
    {
        GameObject[] equipment = { moneybagObj, batObj, blowtorchObj };
        for (int e = 0; e < equipment.Length; e++)
        {
            MeshRenderer[] renderers = equipment[e].GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material.shader = Shader.Find("Custom/OverlayShader");
            }
        }
    }

    /// <summary>
    /// Reverses ChangeShaders by putting the Standard shader back on the same renderers.
    /// </summary>
    public void ChangeShadersToDefault()
    {
        GameObject[] equipment = { moneybagObj, batObj, blowtorchObj };
        for (int e = 0; e < equipment.Length; e++)
        {
            MeshRenderer[] renderers = equipment[e].GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material.shader = Shader.Find("Standard");
            }
        }
    }

    /// <summary>
    /// Both slots start as None; the player type then picks the pair. Other player types keep None
    /// with zero cooldowns.
    /// </summary>
    protected void SetupDefaultAbilities()
    {
        usedAbility = new bool[2];

        abilities = new Ability[]{
            new Ability(false, Ability.AbilityType.None),
            new Ability(false, Ability.AbilityType.None)
        };

        abilityCooldown = new float[2];
        abilityMaxCooldown = new float[2];

        switch (player.GetPlayerType())
        {
            case (Player.PlayerType.Police):
                {
                    SwitchAbility(0, Ability.AbilityType.Boost, false);

                    SwitchAbility(1, Ability.AbilityType.Frag, false);
                }
                break;

            case (Player.PlayerType.Criminal):
                {
                    SwitchAbility(0, Ability.AbilityType.Bat, false);

                    SwitchAbility(1, Ability.AbilityType.Molotov, false);
                }
                break;
        }

        // SwitchAbility already set both arrays to the same value, so this copy leaves each slot
        // ready at the start, because usedAbility is still false.
        abilityMaxCooldown = new float[] { abilityCooldown[0], abilityCooldown[1] };
    }

    /// <summary>
    /// Holding the money bag is not counted as an action here; callers check holdingMoneyBag on
    /// their own.
    /// </summary>
    public bool IsPerformingAction()
    {
        if(baseballBat || melee || blowtorch || throwing || riotShield)
        {
            return true;
        }

        return false;
    }

    void Update()
    {
        if (NetworkManager.AmOwner(pV) && player.receiveInput)
        {
            prevGamePadState = gamePadState;
            gamePadState = GamePad.GetState(player.playerIndex);

            // Gamepad buttons fire on the release edge (pressed last frame, released now), except
            // that a hold-to-use ability starts on the press edge; keyboard fires on key down.
            if (Input.GetKeyDown(GameMaster.actionKey) || (gamePadState.Buttons.X == ButtonState.Released && prevGamePadState.Buttons.X == ButtonState.Pressed))
            {
                if (holdingMoneyBag)
                {
                    DropMoneyBag();
                }
            }

            // Uses GetKey rather than GetKeyDown, so holding the melee key swings again as soon as
            // the melee flag clears 0.667 s later.
            if(Input.GetKey(GameMaster.meleeKey) || (gamePadState.Buttons.RightStick == ButtonState.Released && prevGamePadState.Buttons.RightStick == ButtonState.Pressed))
            {
                if (!melee)
                {
                    // A raised riot shield does not block melee; with riotShield set,
                    // CheckForMeleeHit uses 150 damage and range 6.
                    if (!IsPerformingAction() || riotShield)
                    {
                        RPC_Melee();
                    }
                }
            }

            // Hold-button slots are switched on at the press and off at the release; a tap slot
            // fires once.
            if (abilities[0].holdButton)
            {
                if (Input.GetKeyDown(GameMaster.ability1Key) || (gamePadState.Buttons.LeftShoulder == ButtonState.Pressed && prevGamePadState.Buttons.LeftShoulder == ButtonState.Released))
                {
                    ToggleAbility(0, true);
                }

                if (Input.GetKeyUp(GameMaster.ability1Key) || (gamePadState.Buttons.LeftShoulder == ButtonState.Released && prevGamePadState.Buttons.LeftShoulder == ButtonState.Pressed))
                {
                    ToggleAbility(0, false);
                }
            }
            else
            {
                if (Input.GetKeyDown(GameMaster.ability1Key) || (gamePadState.Buttons.LeftShoulder == ButtonState.Released && prevGamePadState.Buttons.LeftShoulder == ButtonState.Pressed))
                {
                    PerformAbility(0);
                }
            }

            if (abilities[1].holdButton)
            {
                if (Input.GetKeyDown(GameMaster.ability2Key) || (gamePadState.Buttons.RightShoulder  == ButtonState.Pressed && prevGamePadState.Buttons.RightShoulder == ButtonState.Released))
                {
                    ToggleAbility(1, true);
                }

                if (Input.GetKeyUp(GameMaster.ability2Key) || (gamePadState.Buttons.RightShoulder == ButtonState.Released && prevGamePadState.Buttons.RightShoulder == ButtonState.Pressed))
                {
                    ToggleAbility(1, false);
                }
            }
            else
            {
                if (Input.GetKeyDown(GameMaster.ability2Key) || (gamePadState.Buttons.RightShoulder == ButtonState.Released && prevGamePadState.Buttons.RightShoulder == ButtonState.Pressed))
                {
                    PerformAbility(1);
                }
            }

            // The blowtorch deals damage on a timer instead of per swing, and only on the owner.
            // At 60 fps the 0.25 s counter reaches zero about every 15 frames.
            if(blowtorch)
            {
                if(blowtorchCooldown > 0)
                {
                    blowtorchCooldown -= Time.deltaTime;
                }
                else
                {
                    blowtorchCooldown = 0.25f;
                    CheckForMeleeHit();
                }
            }

            HandleAbilityCooldown();
        }
    }

    /// <summary>
    /// After a use, adds deltaTime each frame until the max is reached, then clamps and clears
    /// usedAbility. With a max of 5, the slot is free again about 5 s after use; with a max of 0
    /// (Blowtorch) it is freed on the next frame.
    /// </summary>
    protected void HandleAbilityCooldown()
    {
        for (int i = 0; i < abilities.Length; i++)
        {
            if (usedAbility[i])
            {
                if (abilityCooldown[i] < abilityMaxCooldown[i])
                {
                    abilityCooldown[i] += Time.deltaTime;
                }
                else
                {
                    abilityCooldown[i] = abilityMaxCooldown[i];
                    usedAbility[i] = false;
                }
            }
        }
    }

    /// <summary>
    /// Only the Blowtorch type reacts to hold input. The release is guarded by the same conditions
    /// as the press.
    /// </summary>
    protected void ToggleAbility(int index, bool toggle)
    {
        if (abilities[index].type == Ability.AbilityType.Blowtorch)
        {
            if (toggle)
            {
                if (holdingMoneyBag || baseballBat || melee || !player.GetInventory().CanPickupGun())
                    return;

                RPC_UseBlowtorch();
            }
            if (!toggle)
            {
                if (holdingMoneyBag || baseballBat || melee || !player.GetInventory().CanPickupGun())
                    return;

                RPC_DisableBlowtorch();
            }
            
        }
    }

    /// <summary>
    /// Restarts the cooldown from zero and blocks the slot until HandleAbilityCooldown finishes it.
    /// </summary>
    protected void CooloffAbility(int index)
    {
        abilityCooldown[index] = 0;
        usedAbility[index] = true;
    }

    /// <summary>
    /// Boost always starts its cooldown. Grenade, shield and bat start it only when their guard
    /// passes, so a blocked press costs nothing.
    /// </summary>
    protected void PerformAbility(int index)
    {
        if (!usedAbility[index])
        {
            if (abilities[index].type == Ability.AbilityType.Boost)
            {
                // Only the keyboard strafe keys choose a side dash; gamepad input always gives a
                // forward boost.
                if (Input.GetKey(GameMaster.leftKey))
                {
                    player.TriggerSideDash(true, -transform.right);
                }
                else if (Input.GetKey(GameMaster.rightKey))
                {
                    player.TriggerSideDash(true, transform.right);
                }
                else
                {
                    player.SetTriggerBoost(true);
                }

                CooloffAbility(index);
            }
            else if (abilities[index].type == Ability.AbilityType.Frag || abilities[index].type == Ability.AbilityType.Molotov || abilities[index].type == Ability.AbilityType.Smoke)
            {
                if (!holdingMoneyBag && !baseballBat && !blowtorch && !melee && player.GetInventory().CanPickupGun())
                {
                    RPC_ThrowGrenade();
                    CooloffAbility(index);
                }
            }
            else if(abilities[index].type == Ability.AbilityType.RiotShield)
            {
                if (!holdingMoneyBag && !baseballBat && !throwing && !melee && player.GetInventory().CanPickupGun())
                {
                    // Pressing again lowers a raised shield, but only once its cooldown has run
                    // out.
                    RPC_ToggleRiotShield(!riotShield);
                    CooloffAbility(index);
                }
            }
            else if(abilities[index].type == Ability.AbilityType.Bat)
            {
                if (!holdingMoneyBag && !blowtorch && !melee && !throwing && !riotShield && player.GetInventory().CanPickupGun())
                {
                    RPC_UseBat();
                    CooloffAbility(index);
                }
            }
        }
    }

    void EnableAnimator()
    {
        animator.enabled = true;
    }

    void DisableAnimator()
    {
        animator.enabled = false;
    }

    [PunRPC]
    void ThrowGrenade()
    {
        if (!throwing)
        {

            HideGun();

            CancelInvoke();

            player.SetIKLeft(ikGrenadeLeft);
            player.ToggleIKRight(false);


            animator.SetTrigger("grenade");

            float duration = 0.9f;
            float halfDur = duration / 2;

            Invoke("ResetIK", duration);
            Invoke("ShowGun", duration);

            if (NetworkManager.AmOwner(pV))
            {
                // Only the owner spawns the networked grenade, at half the animation (0.45 s);
                // other clients only animate.
                Invoke("SpawnGrenade", halfDur);
            }

            throwing = true;
        }
    }

    /// <summary>
    /// Targets All, so the sender also runs ThrowGrenade through the network instead of calling it
    /// directly.
    /// </summary>
    void RPC_ThrowGrenade()
    {
        if (NetworkManager.isOffline)
        {
            ThrowGrenade();
        }
        else
        {
            NetworkManager.SendRPC("ThrowGrenade", pV, PhotonTargets.All);
        }
    }

    void SpawnGrenade()
    {
        // Checked again because this runs from Invoke, after the original call.
        if (NetworkManager.AmOwner(pV))
        {
            Vector3 spawnPos = player.GetFPSCam().transform.position;
            // Starts 1.01 units ahead of the camera along the body's forward vector, but the force
            // follows the camera's forward vector, so pitch changes only the direction of travel.
            spawnPos += transform.forward * 1.01f;

            GameObject spawned = NetworkManager.CreateObject(grenadePrefab, spawnPos, transform.rotation);
            spawned.GetComponent<Rigidbody>().AddForce(player.GetFPSCam().transform.forward * throwSpeed);
            // Gives the projectile its owning player.
            spawned.GetComponent<Projectile>().SetOwner(player);
        }
    }

    void DisableThrow()
    {

    }

    /// <summary>
    /// Ends both throws and bat swings. It turns both arm IKs back on before the player resets its
    /// IK, and clears throwing whichever action scheduled it.
    /// </summary>
    void ResetIK()
    {
        player.ToggleIKLeft(true);
        player.ToggleIKRight(true);
        player.ResetIK(false);

        throwing = false;
    }

    public void DropMoneyBag()
    {
        RPC_ToggleMoneyBag(false);
    }

    [PunRPC]
    public void ToggleRiotShield(bool toggle)
    {
        animator.SetBool("riotshield", toggle);
        riotShield = toggle;
        riotShieldObj.SetActive(toggle);

        if (player.GetCurrentGun() != null)
        {
            player.GetInventory().ToggleGunVisibility(!toggle);
        }

        if (toggle)
        {
            player.SetIKLeft(ikGrenadeLeft);
            player.SetIKRight(ikRight);
        }
        else
        {
            player.ResetIK(false);
        }
    }

    void RPC_ToggleRiotShield(bool toggle)
    {
        if (NetworkManager.isOffline)
        {
            ToggleRiotShield(toggle);
        }
        else
        {
            NetworkManager.SendRPC("ToggleRiotShield", pV, PhotonTargets.All, toggle);
        }
    }

    [PunRPC]
    public void ToggleMoneyBag(bool toggle)
    {
        animator.SetBool("moneybag", toggle);
        holdingMoneyBag = toggle;

        if (player.GetCurrentGun() != null)
        {
            player.GetInventory().ToggleGunVisibility(!toggle);
        }

        if (toggle)
        {
            if (!NetworkManager.AmOwner(pV))
            {
                EnableAnimator();
                moneybagObj.layer = LayerMask.NameToLayer("Default");
            }
            else if (!player.IsBot())
            {
                GameMaster.hud.ToggleCriminalInstructions(true);
                GameMaster.hud.ChangeCriminalInstructions("Drop off the moneybags");
            }

            player.SetIKLeft(ikGrenadeLeft);
            player.SetIKRight(ikRight);
        }
        else if (!toggle)
        {
            if (!NetworkManager.AmOwner(pV))
            {
                moneybagObj.SetActive(false);
            }

            player.ResetIK(false);

            // Only the owner asks the master client, through the NetworkManager's view, to spawn a
            // "MoneyBag" 5 units above the player. The player's view ID is passed along as
            // instantiation data.
            if (NetworkManager.AmOwner(pV))
            {
                if (!player.IsBot()) { GameMaster.hud.ToggleCriminalInstructions(false); }

                Vector3 spawnPos = transform.position;
                spawnPos.y += 5;

                NetworkManager.pV.RPC("DropMoneyBag", PhotonTargets.MasterClient, "MoneyBag", spawnPos, transform.rotation, new object[] { player.pV.viewID });
            }
        }
    }

    public void RPC_ToggleMoneyBag(bool toggle)
    {
        if (NetworkManager.isOffline)
        {
            ToggleMoneyBag(toggle);
        }
        else
        {
            // AllBuffered, unlike the other wrappers, so players who join later also receive the
            // carried state.
            NetworkManager.SendRPC("ToggleMoneyBag", pV, PhotonTargets.AllBuffered, toggle);
        }
    }

    [PunRPC]
    void UseBat()
    {
        HideGun();

        player.ToggleIKLeft(false);
        player.SetIKRight(ikRight);

        animator.ResetTrigger("melee");
        animator.SetTrigger("baseball");

        AudioManager.PlaySound(meleeClip, audioSource);

        float duration = 0.667f;

        if (!NetworkManager.AmOwner(pV))
        {
            EnableAnimator();
            batObj.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Default");
        }

        CancelInvoke();

        Invoke("DisableMelee", 0.02f);
        Invoke("TurnOffMelee", duration);
        Invoke("ResetIK", duration);
        Invoke("ShowGun", duration);

        melee = true;
        baseballBat = true;
    }

    void RPC_UseBat()
    {
        if (NetworkManager.isOffline)
        {
            UseBat();
        }
        else
        {
            NetworkManager.SendRPC("UseBat", pV, PhotonTargets.All);
        }
    }

    [PunRPC]
    void UseBlowtorch()
    {
        HideGun();

        player.SetIKRight(ikRight);
        animator.SetBool("blowtorch", true);

        if (!NetworkManager.AmOwner(pV))
        {
            EnableAnimator();
            blowtorchObj.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Default");
        }

        blowtorch = true;
    }

    void RPC_UseBlowtorch()
    {
        if (NetworkManager.isOffline)
        {
            UseBlowtorch();
        }
        else
        {
            NetworkManager.SendRPC("UseBlowtorch", pV, PhotonTargets.All);
        }
    }

    [PunRPC]
    void DisableBlowtorch()
    {
        blowtorchObj.SetActive(false);
        animator.SetBool("blowtorch", false);
        blowtorch = false;

        ResetIK();
        ShowGun();
        TurnOffMelee();
    }

    void RPC_DisableBlowtorch()
    {
        if (NetworkManager.isOffline)
        {
            DisableBlowtorch();
        }
        else
        {
            NetworkManager.SendRPC("DisableBlowtorch", pV, PhotonTargets.All);
        }
    }

    void HideGun()
    {
        if (player.GetCurrentGun() != null)
        {
            player.GetInventory().ToggleGunVisibility(false);
        }
    }

    void ShowGun()
    {
        if (player.GetCurrentGun() != null)
        {
            player.GetInventory().ToggleGunVisibility(true);
        }
    }

    [PunRPC]
    void Melee()
    {
        AudioManager.PlaySound(meleeClip, audioSource);

        if (!NetworkManager.AmOwner(pV))
        {
            EnableAnimator();

            if (batObj.activeInHierarchy)
            {
                batObj.SetActive(false);
            }
        }


        CancelInvoke();
        animator.ResetTrigger("baseball");
        animator.SetTrigger("melee");

        Invoke("DisableMelee", 0.02f);

        float duration = 0.667f;
        Invoke("TurnOffMelee", duration);
        melee = true;
    }

    void RPC_Melee()
    {
        if (NetworkManager.isOffline)
        {
            Melee();
        }
        else
        {
            NetworkManager.SendRPC("Melee", pV, PhotonTargets.All);
        }
    }

    /// <summary>
    /// On remote copies, the bat model is hidden again once a bat swing ends.
    /// </summary>
    private void TurnOffMelee()
    {
        if (baseballBat)
        {
            if (!NetworkManager.AmOwner(pV))
            {
                batObj.SetActive(false);
            }
        }

        melee = false;
        baseballBat = false;
    }

    /// <summary>
    /// Holds the hit check that the swing schedules 0.02 s after it starts.
    /// </summary>
    void DisableMelee()
    {
        CheckForMeleeHit();
    }

    /// <summary>
    /// Damage and range by state: base 50 at range 3; shield or bat 150 at range 6; blowtorch 200,
    /// lowered to 75 when a player is hit. A blowtorch alone keeps range 3 and deals 200 to
    /// destructible objects. The ray starts at the camera and only meets meleeHitLayers.
    /// </summary>
    void CheckForMeleeHit()
    {
        RaycastHit hit;
        float range = 3;
        float damage = 50f;
        if(riotShield)
        {
            damage = 150f;
            range = 6;
        }
        if(baseballBat)
        {
            damage = 150f;
            range = 6;
        }
        if(blowtorch)
        {
            damage = 200f;
        }
        if (Physics.Raycast(player.GetFPSCam().transform.position, player.GetFPSCam().transform.forward, out hit, range, meleeHitLayers))
        {
            Player enemy = hit.collider.GetComponent<Player>();

            if (enemy != null)
            {
                // Skips the attacker's own colliders.
                if (enemy != this.player)
                {
                    if(blowtorch)
                    {
                        damage = 75f;
                    }
                    // Swings run on every client, so this guard lets only the victim's owning
                    // client apply damage, unless a bot is on either side. Blood is requested on
                    // every run.
                    if (NetworkManager.AmOwner(enemy.pV) || enemy.IsBot() || player.IsBot())
                    {
                        enemy.RPC_Hit(damage, hit.point, transform.forward, true, (int)Player.DeathType.Default, false, player);
                    }
                    enemy.RPC_CreateBlood(hit);
                }
            }
            else if (hit.collider.GetComponent<DestructableObject>() != null)
            {
                GameMaster.CreateBulletHit(transform, hit);
                hit.collider.GetComponent<DestructableObject>().Hit(damage);
            }
            else
            {
                GameMaster.CreateBulletHit(transform, hit);
            }
        }
    }

    /// <summary>
    /// Takes a pooled blood object, places it at the hit point and turns its forward axis to the
    /// surface normal.
    /// </summary>
    void CreateBlood(RaycastHit hit)
    {
        GameObject blood = GameMaster.bloodPool.GetObject();
        blood.SetActive(true);
        blood.transform.position = hit.point;
        blood.transform.rotation = Quaternion.FromToRotation(Vector3.forward, hit.normal);
    }

    [PunRPC]
    void CreateOnlineBlood(float length)
    {
        // Receivers repeat the attacker's camera ray with no layer mask, up to the sent length,
        // and place blood where their own copy of the scene is hit.
        RaycastHit hit;
        if(Physics.Raycast(player.GetFPSCam().transform.position, player.GetFPSCam().transform.forward, out hit, length))
        {
            GameObject blood = GameMaster.bloodPool.GetObject();
            blood.SetActive(true);
            blood.transform.position = hit.point;
            blood.transform.rotation = Quaternion.FromToRotation(Vector3.forward, hit.normal);
        }
    }

    void RPC_CreateOnlineBlood(float length)
    {
        if(NetworkManager.isOffline)
        {
            return;
        }

        // Sent only to other clients, and not at all offline.
        NetworkManager.SendRPC("CreateOnlineBlood", pV, PhotonTargets.Others, length);
    }

    public string GetGrenadeType()
    {
        return grenadeType;
    }

    public void SetGrenadeType(string _type)
    {
        // Loads the prefab before the switch, so even names that match no case change the prefab,
        // while slot 1 keeps its old ability.
        grenadeType = _type;
        grenadePrefab = Resources.Load<GameObject>("Prefabs/Equipment/Resources/" + grenadeType);

        switch (grenadeType)
        {
            case ("grenade"): SwitchAbility(1, Ability.AbilityType.Frag, false); break;
            case ("smokegrenade"): SwitchAbility(1, Ability.AbilityType.Smoke, false); break;
            case ("molotov"): SwitchAbility(1, Ability.AbilityType.Molotov, false); break;
            case ("riotshield"): SwitchAbility(1, Ability.AbilityType.RiotShield, false); break;
            // Only the blowtorch is set up as a hold-button ability.
            case ("blowtorch"): SwitchAbility(1, Ability.AbilityType.Blowtorch, true); break;

        }
    }

    public bool IsHoldingMoneyBag()
    {
        return holdingMoneyBag;
    }

    public bool IsHoldingRiotShield()
    {
        return riotShield;
    }

    /// <summary>
    /// Sets the current and max cooldown to the same value, so the new ability is ready. If the
    /// slot was cooling, the next HandleAbilityCooldown sees current equal to max and clears
    /// usedAbility. Unknown types get a max of 1.
    /// </summary>
    public void SwitchAbility(int index, Ability.AbilityType newType, bool holdButton)
    {
        switch (newType)
        {
            case (Ability.AbilityType.Boost): { abilityCooldown[index] = GameMaster.boostCooldown; abilityMaxCooldown[index] = GameMaster.boostCooldown; GameMaster.hud.SwitchAbility(index, "Boost"); break; }

            case (Ability.AbilityType.Frag): { grenadeType = "grenade"; abilityCooldown[index] = GameMaster.fragCooldown; abilityMaxCooldown[index] = GameMaster.fragCooldown; GameMaster.hud.SwitchAbility(index, "Frag"); break; }
            case (Ability.AbilityType.Molotov): { grenadeType = "molotov"; abilityCooldown[index] = GameMaster.molotovCooldown; abilityMaxCooldown[index] = GameMaster.molotovCooldown; GameMaster.hud.SwitchAbility(index, "Molotov"); break; }
            case (Ability.AbilityType.Smoke): { grenadeType = "smokegrenade"; abilityCooldown[index] = GameMaster.smokeCooldown; abilityMaxCooldown[index] = GameMaster.smokeCooldown; GameMaster.hud.SwitchAbility(index, "Smoke"); break; }

            case (Ability.AbilityType.RiotShield): { abilityCooldown[index] = GameMaster.riotShieldCooldown; abilityMaxCooldown[index] = GameMaster.riotShieldCooldown; GameMaster.hud.SwitchAbility(index, "RiotShield"); break; }
            case (Ability.AbilityType.Bat): { abilityCooldown[index] = GameMaster.batCooldown; abilityMaxCooldown[index] = GameMaster.batCooldown; GameMaster.hud.SwitchAbility(index, "BaseballBat"); break; }
            case (Ability.AbilityType.Blowtorch): { abilityCooldown[index] = 0; abilityMaxCooldown[index] = 0; GameMaster.hud.SwitchAbility(index, "Blowtorch"); break; }

            default:
                {
                    abilityCooldown[index] = 1;
                    abilityMaxCooldown[index] = 1;
                    GameMaster.hud.SwitchAbility(index, "null");
                    break;
                }
        }

        // The slot's Ability is replaced only after the cooldowns and HUD are updated;
        // ToggleAbility and PerformAbility read its type and holdButton.
        abilities[index] = new Ability(holdButton, newType);
    }
}
