/*
 * Drives the game through its input and a frame-stepping host to check the local player's
 * movement, guns, damage, pickups, name tags, memory check and network serialization against fixed
 * expected values. Each test starts a fresh game through TestGame, feeds keys or axes for a set
 * number of frames, then reads results from the player, the HUD texts and Photon custom
 * properties. Write and Read call a component's private OnPhotonSerializeView by reflection with a
 * writing or a reading PhotonStream, so a snapshot written by one object can be replayed into
 * another. Hold and Axis each end with one extra frame, so a release takes effect before the next
 * assertion.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests {
	/// <summary>
	/// Read again on every use, so it follows whichever player the latest TestGame start created.
	/// </summary>
	static Player Me => GameMaster.myPlayer;
	static string Txt(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
	static bool Shown(string name) { return GameObject.Find(name).GetComponent<Graphic>().enabled; }
	/// <summary>
	/// A key already held with Input.SetKey stays down during this, which is how sprint and strafe
	/// combine with a held key below.
	/// </summary>
	static void Hold(KeyCode k, int frames) { Input.SetKey(k, true); Host.Frames(frames); Input.SetKey(k, false); Host.Frame(); }
	/// <summary>
	/// The axis is nonzero for exactly one frame, so the value acts as a single mouse delta rather
	/// than a held rate.
	/// </summary>
	static void Axis(string a, float v) { Input.SetAxis(a, v); Host.Frame(); Input.SetAxis(a, 0); }
	/// <summary>
	/// Calls the hit RPC directly at a point height units above the player's origin, so the height
	/// alone chooses where the hit lands.
	/// </summary>
	static void Hit(Player p, float dmg, float height, Player by) { p.RPC_Hit(dmg, p.transform.position + Vector3.up * height, Vector3.forward, false, 0, false, by); Host.Frame(); }
	static object Prop(string key) { return PhotonNetwork.player.CustomProperties[key]; }
	/// <summary>
	/// Reads any instance field of Player by name, public or not; a wrong name gives a null
	/// FieldInfo and the call throws.
	/// </summary>
	static T Get<T>(object x, string field) { return (T)typeof(Player).GetField(field, Any).GetValue(x); }
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	static object[] Write(Component c) {
		// The writing stream collects what the component sends, and ToArray returns it in send
		// order, which the network test compares element by element.
		PhotonStream s = new PhotonStream(true, null);
		c.GetType().GetMethod("OnPhotonSerializeView", Any).Invoke(c, new object[] { s, new PhotonMessageInfo() });
		return s.ToArray();
	}
	/// <summary>
	/// Feeds a written array back through the same method with a reading stream, so the component
	/// takes the values as if they arrived from the network.
	/// </summary>
	static void Read(Component c, object[] data) { c.GetType().GetMethod("OnPhotonSerializeView", Any).Invoke(c, new object[] { new PhotonStream(false, data), new PhotonMessageInfo() }); }

	// The offline level's criminal, given a gun as the dev keys do, settled on the floor.
	static Gun Armed(string gun) {
		TestGame.StartOffline();
		Me.GetInventory().PickupGun(gun);
		// Ten frames give the picked-up gun time to become the current one before it is returned.
		Host.Frames(10);
		return Me.GetCurrentGun();
	}

	[Fact]
	public void MovementLookJumpCrouchSprintFootstepsBarrierBoostAndDash() {
		TestGame.StartOffline();
		Host.Frames(10);
		Vector3 a = Me.transform.position;
		Axis("Mouse X", 45f);   // sensitivity 4 / 2: a quarter turn right
		Hold(GameMaster.forwardKey, 10);
		// After the quarter turn, forward moves along +x: ten frames are expected to cover 2.8
		// units in x, rounded to a tenth, and 0 in z, rounded to a whole unit.
		Assert.Equal((2.8f, 0f), (Mathf.Round(10 * (Me.transform.position.x - a.x)) / 10, Mathf.Round(Me.transform.position.z - a.z)));
		Assert.Contains(Me.GetComponent<AudioSource>().played, c => c.StartsWith("Footstep"));
		Hold(GameMaster.forwardKey, 60);   // more steps than clips: each step puts the clip it played back
		Assert.DoesNotContain(null, Get<AudioClip[]>(Me, "footstepClips"));
		Axis("Mouse Y", 100f);
		Assert.Equal(290f, Me.GetFPSCam().transform.eulerAngles.x, 1);
		a = Me.transform.position;
		Input.SetKey(GameMaster.sprintKey, true);
		Hold(GameMaster.forwardKey, 10);
		Input.SetKey(GameMaster.sprintKey, false);
		// Sprinting ten frames covers 4.2 units, 1.5 times the 2.8 walked in the same number of
		// frames.
		Assert.Equal(4.2f, (Me.transform.position - a).magnitude, 1);
		Hold(GameMaster.jumpKey, 1);
		Host.Frames(5);
		Assert.True(Me.HasJumped() && Me.transform.position.y > 1f);
		// The long wait lets the jump finish before crouch is tested.
		Host.Frames(100);
		Hold(GameMaster.crouchKey, 1);
		Assert.True(Me.IsCrouching());
		Assert.Equal(2.83f, ((CapsuleCollider)Me.GetCurrentCollider()).height);
		Hold(GameMaster.crouchKey, 1);
		Assert.False(Me.IsCrouching());
		// A player dropped to y = -31 is expected to be back at y = 10 after one frame.
		Me.transform.position = new Vector3(0, -31, 0);
		Host.Frame();
		Assert.Equal(10f, Me.transform.position.y, 0);

		// Boost and dash are checked in an online solo game, where the player is police.
		TestGame.StartSolo();
		Host.Frames(10);
		Input.SetKey(GameMaster.leftKey, true);
		Hold(GameMaster.ability1Key, 1);
		Input.SetKey(GameMaster.leftKey, false);
		// With left held, the first ability press must push the body at over 4 units per second
		// toward its own left.
		Assert.True(Vector3.Dot(Me.GetComponent<Rigidbody>().velocity, -Me.transform.right) > 4f);
		Host.Frames(55);   // the boost cooled off
		float y = Me.transform.position.y;
		// Pressed with no direction held, the same key is expected to lift the player over half a
		// unit within three frames.
		Hold(GameMaster.ability1Key, 1);
		Host.Frames(3);
		Assert.True(Me.transform.position.y > y + 0.5f);
	}

	[Fact]
	public void AutoHoldsSemiPerPressReloadAimCrosshairAndBulletHoles() {
		Gun gun = Armed("AR447");
		Assert.Equal(("30", "30"), (Txt("ammoText"), Txt("magText")));
		Assert.True(Shown("crosshairImage") && Shown("dotImage"));
		Axis("Mouse Y", -15f);   // look 30 degrees down at the floor
		// Holding fire for ten frames is expected to spend exactly two of the 30 rounds and leave
		// two active holes at floor height.
		Hold(GameMaster.shootKey, 10);
		Assert.Equal(28, gun.GetBulletsLeft());
		Assert.Equal("28", Txt("ammoText"));
		// Only active watchers count as holes, so inactive pooled entries are left out.
		ObjectWatcher[] holes = Object.FindObjectsOfType<ObjectWatcher>().Where(w => w.gameObject.activeInHierarchy).ToArray();
		Assert.Equal(2, holes.Length);
		Assert.All(holes, h => Assert.Equal(0f, h.transform.position.y, 1));
		// A free hole that gets destroyed has its slot in the pool filled again, not added to.
		int pooled = GameMaster.bulletHitPool.pooledObjects.Count;
		Object.Destroy(GameMaster.bulletHitPool.pooledObjects[2]);

		Me.GetInventory().PickupGun("DE601");
		Host.Frames(5);
		gun = Me.GetCurrentGun();
		Hold(GameMaster.shootKey, 20);
		// The pistol fires once per press: 20 held frames spend one round of 7, and the pool count
		// matches the count taken before the entry was destroyed.
		Assert.Equal((6, pooled), (gun.GetBulletsLeft(), GameMaster.bulletHitPool.pooledObjects.Count));
		Hold(GameMaster.reloadKey, 1);
		Assert.True(gun.IsReloading());
		Host.Frames(100);
		Assert.Equal((false, 7), (gun.IsReloading(), gun.GetBulletsLeft()));
		Input.SetKey(GameMaster.aimKey, true);
		Host.Frame();
		// Aiming down sights hides both the crosshair and the dot on the first frame.
		Assert.Equal((true, false, false), (gun.IsADS(), Shown("crosshairImage"), Shown("dotImage")));
		Input.SetKey(GameMaster.aimKey, false);
		Host.Frames(20);
		Assert.Equal((false, true), (gun.IsADS(), Shown("crosshairImage")));
		float idle = GameObject.Find("crosshairImage").transform.localScale.x;
		Input.SetKey(GameMaster.forwardKey, true);
		Host.Frames(20);
		Input.SetKey(GameMaster.forwardKey, false);
		// Walking widens the crosshair from 0.07 to 0.105, a factor of 1.5.
		Assert.Equal(0.07f, idle, 2);
		Assert.Equal(0.105f, GameObject.Find("crosshairImage").transform.localScale.x, 2);
		// Destroying the floor the holes sit on is expected to deactivate every hole within two
		// frames.
		Object.Destroy(GameObject.Find("Floor"));
		Host.Frames(2);
		Assert.All(holes, h => Assert.False(h.gameObject.activeSelf));
	}

	[Fact]
	public void ArmourHeadshotsLegsHudBarsKillsAndDeath() {
		TestGame.StartSolo();
		Player me = Me;
		// Damage 40 at height 3 leaves 400 health and 60 armour; at 4.5 health drops by 60 and
		// armour stays; at height 1 armour drops by 20 and health stays.
		Hit(me, 40, 3, me);
		Assert.Equal((400f, 60f), (me.GetHealth(), me.GetArmor()));
		Hit(me, 40, 4.5f, me);
		Assert.Equal((340f, 60f), (me.GetHealth(), me.GetArmor()));
		Hit(me, 40, 1, me);
		Assert.Equal((340f, 40f), (me.GetHealth(), me.GetArmor()));
		// 0.85 is 340 divided by 400, the bar's share of full width.
		Assert.Equal(("340", "40", 0.85f, true), (Txt("healthText"), Txt("armorText"), GameObject.Find("healthBar").transform.localScale.x, Shown("bloodStain")));
		AIPlayer bot = TestGame.Find<AIPlayer>();
		// A punch counts where it lands, not at the victim's feet as a leg hit.
		bot.enabled = false;
		// The bot is disabled so it stays put while the player stands two units in front of it,
		// facing +z toward it.
		me.transform.position = bot.transform.position - Vector3.forward * 2;
		me.transform.rotation = Quaternion.identity;
		Host.Frames(2);
		TestGame.Press(GameMaster.meleeKey);
		Host.Frames(40);
		Assert.True(bot.GetHealth() <= 50f);   // 50 at the chest, 25 at the head; a leg hit leaves 75
		Hit(bot, 1000, 4.5f, me);
		Assert.Equal((100, 1, 0), (Prop("score"), Prop("kills"), Prop("deaths")));
		// The player's own killing hit is expected to bring score and kills back to 0 and count
		// one death.
		Hit(me, 1000, 4.5f, me);
		Assert.Equal((0, 0, 1), (Prop("score"), Prop("kills"), Prop("deaths")));
	}

	[Fact]
	public void PickupPromptPickupSwapDropAndSwitching() {
		Gun first = Armed("DE601");
		GameObject.Find("SG251Pickup").layer = 0;   // a pickup on the default layer is found as well
		Me.transform.position = new Vector3(-4, 0, 1.8f);   // at the SG251 pickup, facing it
		Host.Frames(2);
		Assert.Equal((true, "Press [E] to pick up SG251"), (Shown("actionText"), Txt("actionText")));
		Hold(GameMaster.actionKey, 1);
		Host.Frames(3);
		Assert.Equal(("SG251", 6, false), (Me.GetCurrentGun().GetGunName(), Me.GetCurrentGun().GetBulletsLeft(), Shown("actionText")));
		Me.transform.rotation = Quaternion.Euler(0, 180, 0);
		Me.transform.position = new Vector3(4, 0, 1.8f);   // at the AR447 pickup, facing away and then turning to it: both slots taken, the SG251 drops
		Host.Frames(2);
		Me.transform.rotation = Quaternion.identity;
		Host.Frames(2);
		// Both slots are taken, so this pickup replaces the held SG251, which is left as a tagged
		// drop keeping its 6 rounds.
		Hold(GameMaster.actionKey, 1);
		Host.Frames(3);
		Assert.Equal(new[] { "DE601", "AR447" }, Me.GetInventory().gunInventory.Select(g => g.GetGunName()));
		Pickup drop = GameObject.FindGameObjectsWithTag("DropPickup").Single().GetComponent<Pickup>();
		Assert.Equal(("SG251", 6), (drop.gunType, drop.bulletsLeft));
		Hold(GameMaster.inv1Key, 1);
		Host.Frames(3);
		// The first slot still holds the same pistol object as at the start.
		Assert.Same(first, Me.GetCurrentGun());
		Hold(GameMaster.quickSwapKey, 1);
		Host.Frames(3);
		Assert.Equal("AR447", Me.GetCurrentGun().GetGunName());
		// A shot followed by reload starts a reload, during which the slot key does not switch
		// away from the AR447.
		Hold(GameMaster.shootKey, 1);
		Hold(GameMaster.reloadKey, 1);
		Hold(GameMaster.inv1Key, 1);
		Host.Frames(3);
		Assert.Equal("AR447", Me.GetCurrentGun().GetGunName());
		Transform cam = Me.GetFPSCam().transform, aim = Me.GetCurrentGun().aimTransform;   // the held gun aims where the view does
		// A dot above 0.9999 means the gun's forward is within about 0.8 degrees of the line to a
		// point 10 units along the view.
		Assert.True(Vector3.Dot(aim.forward, (cam.position + cam.forward * 10 - aim.position).normalized) > 0.9999f);
		// Swapping away from a scoped sniper while aiming brings the gun camera back.
		Me.GetInventory().PickupGun("SR501");
		Host.Frames(5);
		Input.SetKey(GameMaster.aimKey, true);
		Host.Frames(20);
		Hold(GameMaster.quickSwapKey, 1);
		Host.Frames(5);
		Input.SetKey(GameMaster.aimKey, false);
		Host.Frames(15);
		Assert.Equal(("DE601", true), (Me.GetCurrentGun().GetGunName(), Me.GetGunCam().enabled));
	}

	[Fact]
	public void BotNameShowsNearInSightAndHidesAway() {
		TestGame.StartSolo();
		AIPlayer bot = TestGame.Find<AIPlayer>();
		NameTrigger tag = bot.GetComponentInChildren<NameTrigger>();
		Assert.False(tag.GetComponent<MeshRenderer>().enabled);
		// At 6 units the tag shows the bot's username; at 40 units it hides again within one
		// frame.
		Me.transform.position = bot.transform.position + new Vector3(6, 0, 0);
		Host.Frames(2);
		Assert.True(tag.GetComponent<MeshRenderer>().enabled);
		Assert.Equal(bot.username, tag.GetComponent<TextMesh>().text);
		Me.transform.position = bot.transform.position + new Vector3(40, 0, 0);
		Host.Frame();
		Assert.False(tag.GetComponent<MeshRenderer>().enabled);
	}

	[Fact]
	public void AlteredHealthInMemoryShowsErrorAndLeaves() {
		TestGame.StartOffline();
		FieldInfo health = typeof(Player).GetField("health", Any);
		object boxed = health.GetValue(Me);
		boxed.GetType().GetField("fakeValue", Any).SetValue(boxed, 9999f);
		// The change is made on the object GetValue returned and then written back, which matters
		// when the field is a value type, since GetValue then hands out a copy.
		health.SetValue(Me, boxed);
		Host.Frame();
		// One frame is enough for the altered value to bring up the error text; 255 more are
		// expected to return to the menu scene.
		Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == "ERROR: ID #4024");
		Host.Frames(255);
		Assert.Equal("menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void PlayerGunHolderAndClockWriteAndACopyReadsThem() {
		TestGame.StartSolo();
		Hold(GameMaster.crouchKey, 1);
		Host.Frame();
		NetworkPlayer mine = Me.GetComponent<NetworkPlayer>(), copy = TestGame.Find<AIPlayer>().GetComponent<NetworkPlayer>();
		object[] data = Write(mine);
		Assert.Equal(9, data.Length);
		// The player sends 9 values, and after the crouch above, index 6 is expected to be true,
		// followed by position and rotation.
		Assert.Equal((true, Me.transform.position, Me.transform.rotation), (data[6], data[7], data[8]));
		Read(copy, data);
		// Position and rotation are left out of the comparison, so only the first 7 values must
		// match.
		Assert.Equal(data.Take(7), Write(copy).Take(7));
		NetworkGunHolder holder = Me.GetComponentInChildren<NetworkGunHolder>(), other = copy.GetComponentInChildren<NetworkGunHolder>();
		data = Write(holder);
		Read(other, data);
		Assert.Equal(data.Take(3), Write(other).Take(3));
		NetworkGameMode clock = TestGame.Find<NetworkGameMode>();
		data = Write(clock);
		// Zeroing the clock first shows that Read, not the earlier state, restores minutes and
		// seconds.
		GameMaster.gameMode.SetMinutesLeft(0);
		Read(clock, data);
		Assert.Equal(data, new object[] { GameMaster.gameMode.GetMinutesLeft(), GameMaster.gameMode.GetSecondsLeft() });
	}

	[Fact]
	public void Rules_NoJumpInTheAirNoArmourHitsHealthEmptyTriggerReloads() {
		Gun gun = Armed("DE601");
		Assert.False(Me.IsGrounded());   // still dropping onto the floor from the spawn
		Hold(GameMaster.jumpKey, 1);
		Assert.True(!Me.HasJumped() && Me.GetComponent<Rigidbody>().velocity.y < 0f);
		// The offline criminal has no armour, so all 40 damage reaches health, leaving 60.
		Hit(Me, 40, 3, Me);
		Assert.Equal((60f, 0f), (Me.GetHealth(), Me.GetArmor()));
		// Seven single presses 20 frames apart empty the pistol without starting a reload; the
		// eighth press on the empty gun starts one.
		for (int i = 0; i < 7; i++) { Hold(GameMaster.shootKey, 1); Host.Frames(20); }
		Assert.Equal((0, false), (gun.GetBulletsLeft(), gun.IsReloading()));
		Hold(GameMaster.shootKey, 1);
		Assert.True(gun.IsReloading());
	}
}
