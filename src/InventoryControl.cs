/*
 * Keeps a player's two-slot gun inventory, creates networked guns on pickup and switches the held
 * gun from keyboard, gamepad or scroll input. Only the owning client reads input: Update calls
 * HandleInventory, which calls SwitchGuns; after a short swap animation, ReplaceGun equips the gun
 * and sends a buffered RPC so ReplaceOtherGun mirrors the held gun on other clients. The slot
 * array, currentGunIndex and currentGun are shared by all these steps. Awake must set player and
 * gunHolder before Start reads cameras and the animator and restores the previous weapons.
 */
using UnityEngine;

/// <summary>
/// Guarantees the Player component that Awake fetches and that every other method depends on.
/// </summary>
[RequireComponent(typeof(Player))]
public class InventoryControl : MonoBehaviour
{
	//The gun the player is currently holding.
	Gun currentGun;
	//The index of the gun currently being held in the inventory.
	int currentGunIndex;
	//The inventory of guns.
	//The Player will always have two guns.
	public Gun[] gunInventory;

	Player player;

	/// <summary>
	/// Used for ownership checks and as the view that RPCs are sent through.
	/// </summary>
	PhotonView pV;
	Transform gunHolder;
	/// <summary>
	/// Both cameras are enabled only for a local human owner in ReplaceGun.
	/// </summary>
	Camera fpsCam;
	Camera gunCam;

	Animator animator;

	/// <summary>
	/// Looked up once in Start and applied only to the local human owner's held gun.
	/// </summary>
	Shader overlayShader;

	/// <summary>
	/// Set once dev_weapons runs; from then on DropPickup spawns no pickup.
	/// </summary>
	bool isUsingDevWeapons;
	/// <summary>
	/// The previous and current gamepad states are compared so that Y counts only on the frame it
	/// goes from released to pressed.
	/// </summary>
	private XInputDotNetPure.GamePadState gamePadState;
	private XInputDotNetPure.GamePadState prevGamePadState;


	/// <summary>
	/// The array is replaced only when no slot holds a gun, so guns already assigned are kept.
	/// </summary>
	void Awake()
	{
		if (IsGunInventoryEmpty())
		{
			gunInventory = new Gun[2];
		}

		player = GetComponent<Player>();
		gunHolder = player.GetGunHolder().transform;
	}

	/// <summary>
	/// When the inventory starts empty, each PickupGun fills the next free slot, so the previous
	/// primary lands in slot 0 and the secondary in slot 1.
	/// </summary>
	void Start()
	{
		pV = player.pV;
		fpsCam = player.GetFPSCam();
		gunCam = player.GetGunCam();
		animator = player.GetAnimator();

		if (GameMaster.gameMode.prevWeapon != string.Empty)
		{
			PickupGun(GameMaster.gameMode.prevWeapon);
		}

		if (GameMaster.gameMode.prevSecondaryWeapon != string.Empty)
		{
			PickupGun(GameMaster.gameMode.prevSecondaryWeapon);
		}

		overlayShader = Shader.Find("Custom/OverlayShader");

		// A locally owned bot gets GetGuns called on its Player two seconds later.
		if (player.IsBot() && NetworkManager.AmOwner(pV))
		{
			player.Invoke("GetGuns", 2);
		}
	}

	void Update()
	{
		if (NetworkManager.AmOwner(pV) && player.receiveInput)
		{
			// The old state is saved before polling, so the edge check compares consecutive
			// frames.
			prevGamePadState = gamePadState;
			gamePadState = XInputDotNetPure.GamePad.GetState(player.playerIndex);
			HandleInventory();
		}
	}

	/// <summary>
	/// Each keypad key picks up one fixed gun by name; bots are ignored.
	/// </summary>
	void dev_weapons()
	{
		if (!player.IsBot())
		{
			if (!isUsingDevWeapons)
			{
				isUsingDevWeapons = true;
			}
			if (Input.GetKeyDown(KeyCode.Keypad0))
			{
				PickupGun("BR301");
			}
			if (Input.GetKeyDown(KeyCode.Keypad1))
			{
				PickupGun("DE601");
			}
			if (Input.GetKeyDown(KeyCode.Keypad2))
			{
				PickupGun("GL1001");
			}
			if (Input.GetKeyDown(KeyCode.Keypad3))
			{
				PickupGun("AR447");
			}
			if (Input.GetKeyDown(KeyCode.Keypad4))
			{
				PickupGun("SG251");
			}
			if (Input.GetKeyDown(KeyCode.Keypad5))
			{
				PickupGun("MG701");
			}
			if (Input.GetKeyDown(KeyCode.Keypad6))
			{
				PickupGun("SR501");
			}
			if (Input.GetKeyDown(KeyCode.Keypad7))
			{
				PickupGun("AR111");
			}
			if (Input.GetKeyDown(KeyCode.Keypad8))
			{
				PickupGun("RE891");
			}
			if (Input.GetKeyDown(KeyCode.Keypad9))
			{
				PickupGun("SA101");
			}
			if (Input.GetKeyDown(KeyCode.KeypadDivide))
			{
				PickupGun("MG51");
			}
			if (Input.GetKeyDown(KeyCode.KeypadMultiply))
			{
				PickupGun("SR101");
			}
		}
	}

	/// <summary>
	/// Every swap path requires CanPickupGun and that no money bag or riot shield is held.
	/// </summary>
	protected void HandleInventory()
	{
		//Swap guns when the swap key is pressed if all the conditions are met.
		if (Input.GetKeyDown(GameMaster.quickSwapKey) || (gamePadState.Buttons.Y == XInputDotNetPure.ButtonState.Pressed && prevGamePadState.Buttons.Y == XInputDotNetPure.ButtonState.Released))
		{
			if (CanPickupGun() && !player.GetEquipment().IsHoldingMoneyBag() && !player.GetEquipment().IsHoldingRiotShield())
			{
				// Quick swap toggles between the two slots; for example, index 1 goes to 0.
				if (currentGunIndex == 0)
				{
					SwitchGuns(1);
				}
				else
				{
					SwitchGuns(0);
				}
			}
		}


		// Direct slot keys; SwitchGuns ignores an empty target slot.
		if (Input.GetKeyDown(GameMaster.inv1Key) && CanPickupGun() && !player.GetEquipment().IsHoldingMoneyBag() && !player.GetEquipment().IsHoldingRiotShield())
		{
			SwitchGuns(0);
		}
		if (Input.GetKeyDown(GameMaster.inv2Key) && CanPickupGun() && !player.GetEquipment().IsHoldingMoneyBag() && !player.GetEquipment().IsHoldingRiotShield())
		{
			SwitchGuns(1);
		}

		//Swap guns when the scroll wheel is scrolled and if all the conditions are met.
		float scroll = Input.GetAxis("Mouse ScrollWheel");
		if (CanPickupGun() && !player.GetEquipment().IsHoldingMoneyBag() && !player.GetEquipment().IsHoldingRiotShield())
		{
			// Scrolling moves one slot without wrapping; at index 1 of 2, scrolling up does
			// nothing.
			if (scroll > 0f && currentGunIndex < (gunInventory.Length - 1))
			{
				SwitchGuns(currentGunIndex + 1);
			}
			else if (scroll < 0f && currentGunIndex > 0)
			{
				SwitchGuns(currentGunIndex - 1);
			}
		}
	}

	/// <summary>
	/// True when every slot is null, and also for a zero-length array.
	/// </summary>
	bool IsGunInventoryEmpty()
	{
		for (int i = 0; i < gunInventory.Length; i++)
		{
			if (gunInventory[i] != null)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// With no held gun the answer is true; otherwise the gun in the current slot must be neither
	/// reloading nor pumping.
	/// </summary>
	public bool CanPickupGun()
	{
		if (!player.receiveInput)
		{
			return false;
		}
		if (currentGun != null)
		{
			if (!gunInventory[currentGunIndex].IsReloading() && !gunInventory[currentGunIndex].IsPumping())
			{
				return true;
			}
		}
		else
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Fills the first empty slot, with bots spawning a scene object tied to their bot id. When
	/// both slots are full, the current gun is dropped as a pickup, its network object is destroyed
	/// and the new gun takes the same slot. For example, holding slot 1 with both full replaces
	/// slot 1 and leaves slot 0 untouched.
	/// </summary>
	public void PickupGun(string newGunType)
	{
		bool assigned = false;

		//Check the entire inventory of the Player for an empty slot.
		for (int i = 0; i < gunInventory.Length; i++)
		{
			//If the spot in the inventory is empty, assign the gun to
			//this spot.
			if (gunInventory[i] == null)
			{
				if (player.IsBot())
				{
					gunInventory[i] = NetworkManager.CreateSceneObject(GameMaster.GetGunFromArray(newGunType), transform.position, transform.rotation).GetComponent<Gun>();
					gunInventory[i].RPC_FindBotOwner(GetComponent<AIPlayer>().botID);
				}
				else
				{
					gunInventory[i] = NetworkManager.CreateObject(GameMaster.GetGunFromArray(newGunType), transform.position, transform.rotation).GetComponent<Gun>();
				}
				
				// Tells the new gun which slot it occupies.
				gunInventory[i].RPC_SetIndexOfGunInventory(i);
				// The new gun is equipped at once.
				SwitchGuns(i);
				assigned = true;
				break;
			}
		}
		//If no gun spot is empty, drop the current gun and pickup the other gun.
		if (!assigned)
		{
			DropPickup();
			// The old networked gun is destroyed before its slot reference is overwritten.
			PhotonNetwork.Destroy(gunInventory[currentGunIndex].gameObject);
			gunInventory[currentGunIndex] = (player.IsBot() ? NetworkManager.CreateSceneObject(GameMaster.GetGunFromArray(newGunType), transform.position, transform.rotation) : NetworkManager.CreateObject(GameMaster.GetGunFromArray(newGunType), transform.position, transform.rotation)).GetComponent<Gun>();
			if (player.IsBot())
			{
				gunInventory[currentGunIndex].RPC_FindBotOwner(GetComponent<AIPlayer>().botID);
			}
			gunInventory[currentGunIndex].RPC_SetIndexOfGunInventory(currentGunIndex);
			SwitchGuns(currentGunIndex);
		}
	}

	/// <summary>
	/// Uses the same slot logic but also sets the gun's remaining bullets; every gun is created
	/// with CreateObject, bots included.
	/// </summary>
	public void PickupGun(string newGunType, int bullets, int mags)
	{
		bool assigned = false;
		//Check the entire inventory of the Player for an empty slot.
		for (int i = 0; i < gunInventory.Length; i++)
		{
			//If the spot in the inventory is empty, assign the gun to
			//this spot.
			if (gunInventory[i] == null)
			{
				gunInventory[i] = NetworkManager.CreateObject(GameMaster.GetGunFromArray(newGunType), transform.position, transform.rotation).GetComponent<Gun>();
				if (player.IsBot())
				{
					gunInventory[i].RPC_FindBotOwner(GetComponent<AIPlayer>().botID);
				}
				// Bullets are set before the gun is equipped.
				gunInventory[i].SetBulletsLeft(bullets);
				gunInventory[i].RPC_SetIndexOfGunInventory(i);
				SwitchGuns(i);
				assigned = true;
				break;
			}
		}
		//If no gun spot is empty, drop the current gun and pickup the other gun.
		if (!assigned)
		{
			DropPickup();
			PhotonNetwork.Destroy(gunInventory[currentGunIndex].gameObject);
			gunInventory[currentGunIndex] = NetworkManager.CreateObject(GameMaster.GetGunFromArray(newGunType), transform.position, transform.rotation).GetComponent<Gun>();
			if (player.IsBot())
			{
				gunInventory[currentGunIndex].RPC_FindBotOwner(GetComponent<AIPlayer>().botID);
			}
			gunInventory[currentGunIndex].SetBulletsLeft(bullets);
			gunInventory[currentGunIndex].RPC_SetIndexOfGunInventory(currentGunIndex);
			SwitchGuns(currentGunIndex);
		}
	}

	/// <summary>
	/// Places a gun straight into a slot without creating or equipping it; if every slot is empty,
	/// a new two-slot array is made first, so index must be 0 or 1.
	/// </summary>
	public void AssignGunToInventory(Gun gun, int index)
	{
		if (IsGunInventoryEmpty())
		{
			gunInventory = new Gun[2];
		}

		gunInventory[index] = gun;
	}

	protected void SwitchGuns(int newGunIndex)
	{
		if (gunInventory[newGunIndex] != null)
		{
			// The index changes at once, so a delayed ReplaceGun reads the new slot.
			currentGunIndex = newGunIndex;

			if (currentGun != null)
			{
				currentGun.GetGunHolderAnimator().SetTrigger("swap");
				// A 0.05 s delay lets the swap trigger start before the gun is replaced; with
				// nothing held, the replacement is immediate.
				Invoke("ReplaceGun", 0.05f);
			}
			else
			{
				ReplaceGun();
			}
		}
	}

	/// <summary>
	/// Hides the old gun and its zoom camera, then parents and shows the new one. A local human
	/// owner gets its cameras and the overlay shader, remote copies get Default layers, and a
	/// locally owned bot gets neither.
	/// </summary>
	protected void ReplaceGun()
	{
		if (currentGun != null)
		{
			currentGun.gameObject.SetActive(false);
			if (currentGun.GetZoomCam() != null)
			{
				currentGun.GetZoomCam().gameObject.SetActive(false);
			}
		}

		currentGun = gunInventory[currentGunIndex];
		currentGun.transform.SetParent(gunHolder);
		currentGun.SetPlayer(player);
		currentGun.gameObject.SetActive(true);

		if (NetworkManager.AmOwner(pV) && !player.IsBot())
		{
			fpsCam.enabled = true;
			gunCam.enabled = true;
			ChangeGunShader();
		}
		else if (!NetworkManager.AmOwner(pV))
		{
			ChangeGunLayers();
		}

		animator.SetBool("twoHandThin", currentGun.IsThin());
		player.SetupGunIK();

		// Lets other clients show the same gun.
		RPC_ReplaceOtherGun(currentGunIndex);
	}

	/// <summary>
	/// Runs on remote copies and mirrors ReplaceGun, minus the cameras and shader, always resetting
	/// layers.
	/// </summary>
	[PunRPC]
	public void ReplaceOtherGun(int index)
	{
		if (currentGun != null)
		{
			currentGun.gameObject.SetActive(false);
			if (currentGun.GetZoomCam() != null)
			{
				currentGun.GetZoomCam().gameObject.SetActive(false);
			}
		}

		// A buffered call can reach a copy whose player or animator has not been set yet (before
		// Start), so they are fetched here.
		if (player == null)
		{
			player = GetComponent<Player>();
			gunHolder = player.GetGunHolder().transform;
		}
		if (animator == null) animator = player.GetAnimator();
		currentGun = gunInventory[index];
		currentGun.transform.SetParent(gunHolder);
		currentGun.SetPlayer(player);
		currentGun.gameObject.SetActive(true);

		ChangeGunLayers();

		animator.SetBool("twoHandThin", currentGun.IsThin());
		player.SetupGunIK();
	}

	private void RPC_ReplaceOtherGun(int index)
	{
		// Offline there are no other clients, so nothing is sent.
		if (NetworkManager.isOffline)
		{
			return;
		}

		// OthersBuffered also delivers the call to clients that join later.
		NetworkManager.SendRPC("ReplaceOtherGun", pV, PhotonTargets.OthersBuffered, currentGunIndex);
	}

	public void ChangeGunShader()
	{
		// Renderer.material gives each renderer its own material instance, so the shared asset is
		// not changed.
		MeshRenderer[] renders = currentGun.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < renders.Length; i++)
		{
			renders[i].material.shader = overlayShader;
		}
	}

	/// <summary>
	/// Puts every renderer of the held gun back on the Standard shader, which is looked up on each
	/// call.
	/// </summary>
	public void ChangeShadersToDefault()
	{
		MeshRenderer[] renders = currentGun.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < renders.Length; i++)
		{
			renders[i].material.shader = Shader.Find("Standard");
		}
	}

	/// <summary>
	/// Covers the gun root, its children and grandchildren only; a great-grandchild such as gun,
	/// body, sight, lens keeps the lens's layer.
	/// </summary>
	protected void ChangeGunLayers()
	{
		currentGun.transform.gameObject.layer = LayerMask.NameToLayer("Default");
		for (int i = 0; i < currentGun.transform.childCount; i++)
		{
			currentGun.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("Default");
			if (currentGun.transform.GetChild(i).childCount > 0)
			{
				for (int j = 0; j < currentGun.transform.GetChild(i).childCount; j++)
				{
					currentGun.transform.GetChild(i).GetChild(j).gameObject.layer = LayerMask.NameToLayer("Default");
				}
			}
		}
	}

	protected void StopSwapGun()
	{

	}

	protected void DropPickup()
	{
		if (!isUsingDevWeapons)
		{
			// The pickup is spawned locally, five units above the player, and carries the held
			// gun's remaining bullets.
			Vector3 pos = transform.position;
			pos.y += 5f;
			GameObject clone = Instantiate(GameMaster.GetPickupFromArray(currentGun.GetGunName()), pos, transform.rotation);
			clone.GetComponent<Pickup>().bulletsLeft = currentGun.GetBulletsLeft();
			clone.tag = "DropPickup";
		}
	}

	public void ToggleGunVisibility(bool toggle)
	{
		// A local human owner first leaves the zoom view and restores the FPS camera, so hiding
		// the gun does not leave that owner looking through the zoom camera.
		if (currentGun.GetZoomCam() != null && NetworkManager.AmOwner(player.pV) && !player.IsBot())
		{
			currentGun.GetZoomCam().gameObject.SetActive(false);
			player.GetFPSCam().enabled = true;
			currentGun.Aim(false);
		}
		currentGun.gameObject.SetActive(toggle);
		// IK is reset when the gun is hidden and restored when it is shown.
		player.ResetIK(!toggle);
	}

	public Gun GetCurrentGun()
	{
		return currentGun;
	}

	/// <summary>
	/// During the swap delay this index can already point to the next slot while GetCurrentGun
	/// still returns the old gun.
	/// </summary>
	public int GetCurrentGunIndex()
	{
		return currentGunIndex;
	}
}
