/*
 * Process-wide static state for a match: graphics settings, character loadouts, ability cooldowns,
 * key bindings, effect pools, loaded weapon and pickup prefabs, and references to the local
 * player, HUD and game modes. Other scripts fill it in through setters and read the fields
 * directly. The setup order matters: SetArrays must run before the gun and pickup lookups, and
 * SetPools must run before CreateBulletHit. On quit, WriteDataToFile saves the resolution and
 * every key binding to a "data" file.
 */
using UnityEngine;
using System;
using System.IO;

public static class GameMaster {
	/// <summary>
	/// A struct, so the static loadouts below are edited in place through field access; changing a
	/// local copy would leave the stored loadout as it was.
	/// </summary>
	public struct CustomCharacter {
		public int currentHead;
		public int currentBody;
		public int currentLegs;
		
		public string currentSkin;
		public string currentGender;
		
		public bool hasArmor;
		public bool hasGlasses;
		public bool hasHat;
		public bool hasHelmet;

		public int torsoTex;
		public int legTex;
	}

	//Settings
	static public bool ambientOcclusion= true;
	static public bool lightShafts= true;
	static public bool vSync= true;
	static public bool antiAliasing = true;
	static public bool colorCorrection = true;
	static public bool spawnBots = true;
	static public float aimSensitivity = 4;
	static public int fov = 80;
	
	
	//Loadouts
	static public CustomCharacter myCustomPoliceCharacter;
	static public CustomCharacter myCustomCriminalCharacter;
	
	//Class Cooldowns
	static public float fragCooldown = 3f;
	static public float molotovCooldown = 6f;
	static public float smokeCooldown = 3f;
	static public float riotShieldCooldown = 1.5f;
	static public float boostCooldown = 1f;
	static public float batCooldown = 1f;
	
	static public Player myPlayer;
	static public GameObject myRagdoll;
	
	static public GameMode gameMode;
	static public HeistGameMode heistGameMode;

	static public Gun myGun;
	
	static public GameObject[] gunsArray;
	static public GameObject[] pickupsArray;

	//INPUT
	static public KeyCode leftKey;
	static public KeyCode rightKey;
	static public KeyCode forwardKey;
	static public KeyCode backwardKey;
	static public KeyCode jumpKey;
	static public KeyCode sprintKey;
	static public KeyCode crouchKey;
	static public KeyCode meleeKey;

	static public KeyCode shootKey;
	static public KeyCode aimKey;
	static public KeyCode equipmentKey;
	static public KeyCode actionKey;
	static public KeyCode reloadKey;

	static public KeyCode inv1Key;
	static public KeyCode inv2Key;
	static public KeyCode ability1Key;
	static public KeyCode ability2Key;
	static public KeyCode quickSwapKey;

	static public KeyCode pushToTalkKey;
	static public KeyCode chatKey;

	static public string actionKeyString;
	
	static public HUD hud;

	static public ObjectPool bulletPool;
	static public ObjectPool shellPool;
	static public ObjectPool sgShellPool;
	static public ObjectPool bulletHitPool;
	static public ObjectPool bloodPool;
	static public ObjectPool bloodSplatPool;
	static public ObjectPool grenadePool;
	static public ObjectPool audioSrcPool;
	static public ObjectPool thumpNadePool;

	/// <summary>
	/// Starts at 0, so the first key handed out by GetNewUniqueKey is 1.
	/// </summary>
	static public int currentUniqueKey;

	static public bool usingFreeCam;

	static public GameObject devCanvas;

	static public GameObject bulletHolePrefab;

	/// <summary>
	/// The two defaults differ only in armor and helmet, which the police loadout has and the
	/// criminal loadout lacks.
	/// </summary>
	static public void SetDefaultCharacters() {
		myCustomPoliceCharacter.currentGender = "Male";	
		myCustomPoliceCharacter.currentSkin = "White";
		myCustomPoliceCharacter.currentBody = 0;		
		myCustomPoliceCharacter.currentHead = 0;
		myCustomPoliceCharacter.currentLegs = 0;
		myCustomPoliceCharacter.hasArmor = true;
		myCustomPoliceCharacter.hasHat = false;
		myCustomPoliceCharacter.hasHelmet = true;
		myCustomPoliceCharacter.hasGlasses = false;	
		myCustomPoliceCharacter.torsoTex = 0;
		myCustomPoliceCharacter.legTex = 0;
		
		myCustomCriminalCharacter.currentGender = "Male";
		myCustomCriminalCharacter.currentSkin = "White";
		myCustomCriminalCharacter.currentBody = 0;
		myCustomCriminalCharacter.currentHead = 0;
		myCustomCriminalCharacter.currentLegs = 0;
		myCustomCriminalCharacter.hasArmor = false;
		myCustomCriminalCharacter.hasHat = false;
		myCustomCriminalCharacter.hasHelmet = false;
		myCustomCriminalCharacter.hasGlasses = false;	
		myCustomCriminalCharacter.torsoTex = 0;
		myCustomCriminalCharacter.legTex = 0;
	}

	static public bool HasGamepad() {
		return false;
	}

	static public void OnQuit() {
		WriteDataToFile();
	}

	static public void WriteDataToFile() {
		File.AppendAllText("data.temp","RESOLUTION\n"+Screen.width+"x"+Screen.height+" @"+Screen.currentResolution.refreshRate+"Hz\n");
		File.AppendAllText("data.temp","FORWARDKEY\n"+forwardKey.ToString()+"\n");
		File.AppendAllText("data.temp","BACKWARDKEY\n"+backwardKey.ToString()+"\n");
		File.AppendAllText("data.temp","LEFTKEY\n"+leftKey.ToString()+"\n");
		File.AppendAllText("data.temp","RIGHTKEY\n"+rightKey.ToString()+"\n");
		File.AppendAllText("data.temp","JUMPKEY\n"+jumpKey.ToString()+"\n");
		File.AppendAllText("data.temp","SPRINTKEY\n"+sprintKey.ToString()+"\n");
		File.AppendAllText("data.temp","CROUCHKEY\n"+crouchKey.ToString()+"\n");
		File.AppendAllText("data.temp","SHOOTKEY\n"+shootKey.ToString()+"\n");
		File.AppendAllText("data.temp","AIMKEY\n"+aimKey.ToString()+"\n");
		File.AppendAllText("data.temp","RELOADKEY\n"+reloadKey.ToString()+"\n");
		File.AppendAllText("data.temp","MELEEKEY\n"+meleeKey.ToString()+"\n");
		File.AppendAllText("data.temp","EQUIPMENTKEY\n"+equipmentKey.ToString()+"\n");
		File.AppendAllText("data.temp","ACTIONKEY\n"+actionKey.ToString()+"\n");
		File.AppendAllText("data.temp","ABILITY1KEY\n"+ability1Key.ToString()+"\n");
		File.AppendAllText("data.temp","ABILITY2KEY\n"+ability2Key.ToString()+"\n");
		File.AppendAllText("data.temp","SLOT1KEY\n"+inv1Key.ToString()+"\n");
		File.AppendAllText("data.temp","SLOT2KEY\n"+inv2Key.ToString()+"\n");
		File.AppendAllText("data.temp","SWAPKEY\n"+quickSwapKey.ToString()+"\n");
		File.AppendAllText("data.temp","PUSHTOTALKKEY\n"+pushToTalkKey.ToString()+"\n");
		File.AppendAllText("data.temp","CHATKEY\n"+chatKey.ToString()+"\n");
		
		// File.Replace needs an existing "data" file. It moves data.temp over "data" and keeps the
		// old contents in "savefile", which is then deleted, so only "data" is left.
		File.Replace("data.temp","data","savefile");
		File.Delete("savefile");
	}
	
	/// <summary>
	/// The value is a menu index from 0 to 3 that maps to 0, 2, 4 or 8 samples; for example, 2
	/// gives 4x. Any value above 3 sets the flag but leaves QualitySettings unchanged.
	/// </summary>
	static public void ToggleAntiAliasing(int value) {
		if (value > 0)
			antiAliasing = true;
		else
			antiAliasing = false;

		switch(value) {
		case 0:
			QualitySettings.antiAliasing = 0;
			break;
		case 1:
			QualitySettings.antiAliasing = 2;
			break;
		case 2:
			QualitySettings.antiAliasing = 4;
			break;
		case 3:
			QualitySettings.antiAliasing = 8;
			break;
		}
		
		Debug.Log("AA Set to: "+QualitySettings.antiAliasing);
	}
	
	/// <summary>
	/// A vSyncCount of 1 waits for every screen refresh, and 0 turns syncing off.
	/// </summary>
	static public void ToggleVSync(bool toggle) {
		vSync = toggle;
		if (!vSync)
			QualitySettings.vSyncCount = 0;
		else
			QualitySettings.vSyncCount = 1;
		
		Debug.Log("V-Sync Set to: "+ QualitySettings.vSyncCount);
	}
	
	/// <summary>
	/// The value is an index into the project's quality levels, and the log reads the applied level
	/// back.
	/// </summary>
	static public void ChangeTextureQuality(int value) {
		QualitySettings.SetQualityLevel(value);
		
		Debug.Log("Graphics Quality Set to: "+ QualitySettings.GetQualityLevel());
	}

	static public int GetNewUniqueKey() {
		currentUniqueKey++;
		return currentUniqueKey;
	}

	static public void SetHUD(HUD hud) {

	}

	/// <summary>
	/// Fills the arrays that GetGunFromArray, GetRandomGun and GetPickupFromArray index directly.
	/// </summary>
	static public void SetArrays() {
		gunsArray = Resources.LoadAll<GameObject>("Prefabs/Weapons/Resources/");
		pickupsArray = Resources.LoadAll<GameObject>("Prefabs/Pickups/Resources/");
	}

	static public void SetBulletHolePrefab(GameObject _newPrefab) {
		bulletHolePrefab = _newPrefab;
	}

	static public void SetPools(ObjectPool _bulletPool, ObjectPool _shellPool, ObjectPool _sgShellPool, ObjectPool _bulletHitPool, ObjectPool _bloodPool, ObjectPool _bloodSplatPool, ObjectPool _grenadePool, ObjectPool _audioSrcPool, ObjectPool _thumpNadePool) {
		bulletPool = _bulletPool;
		shellPool = _shellPool;
		sgShellPool = _sgShellPool;
		bulletHitPool = _bulletHitPool;
		bloodPool = _bloodPool;
		bloodSplatPool = _bloodSplatPool;
		grenadePool = _grenadePool;
		audioSrcPool = _audioSrcPool;
		thumpNadePool = _thumpNadePool;
	}

	/// <summary>
	/// Linear search that returns the first prefab whose Gun reports this name, or null when none
	/// matches; every entry needs a Gun component.
	/// </summary>
	static public GameObject GetGunFromArray(string gunName) {
		for (int i = 0; i < gunsArray.Length; i++) {
			if (gunsArray[i].GetComponent<Gun>().GetGunName() == gunName) {
				return gunsArray[i];
			}
		}

		return null;
	}

	static public string GetRandomGun() {
		// The int overload of Random.Range excludes its maximum, so 5 guns give an index from 0 to
		// 4; the array must not be empty.
		return gunsArray[UnityEngine.Random.Range(0,gunsArray.Length)].GetComponent<Gun>().GetGunName();
	}

	/// <summary>
	/// Pickups are matched by the gunType they give, so a gun name finds the pickup that hands out
	/// that gun.
	/// </summary>
	static public GameObject GetPickupFromArray(string gunName) {
		for (int i = 0; i < pickupsArray.Length;i++) {
			if (pickupsArray[i].GetComponent<Pickup>().gunType == gunName) {
				return pickupsArray[i];
			}
		}

		return null;
	}

	static public void SetDefaultInputs() {
		leftKey = KeyCode.A;
		rightKey = KeyCode.D;
		forwardKey = KeyCode.W;
		backwardKey = KeyCode.S;
		sprintKey = KeyCode.LeftShift;
		crouchKey = KeyCode.C;
		jumpKey = KeyCode.Space;

		meleeKey = KeyCode.V;
		equipmentKey = KeyCode.G;
		actionKey = KeyCode.E;

		shootKey = KeyCode.Mouse0;
		reloadKey = KeyCode.R;
		aimKey = KeyCode.Mouse1;

		inv1Key = KeyCode.Alpha1;
		inv2Key = KeyCode.Alpha2;
		ability1Key = KeyCode.Z;
		ability2Key = KeyCode.X;
		quickSwapKey = KeyCode.Q;
		pushToTalkKey = KeyCode.Tab;
		chatKey = KeyCode.T;
	}

	/// <summary>
	/// Reuses a pooled impact object rather than creating a new one, and hands the struck
	/// collider's object to its ObjectWatcher.
	/// </summary>
	static public void CreateBulletHit(Transform _transform, RaycastHit hit) {
		GameObject bulletHit = bulletHitPool.GetObject();
		
		bulletHit.SetActive(true);
		// The object is pulled back 0.01 units along the shooter's forward direction so it sits
		// just in front of the surface and not inside it.
		bulletHit.transform.position = hit.point - _transform.forward*0.01f;
		// Turns the object's local forward onto the surface normal so it faces out of the hit
		// surface.
		bulletHit.transform.rotation = Quaternion.FromToRotation(Vector3.forward,hit.normal);
		bulletHit.GetComponent<ObjectWatcher>().SetTarget(hit.collider.transform.gameObject);
	}
}
