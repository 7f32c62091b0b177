/*
 * Plays abilities, the vault, money bags and bots through key presses and frame steps, as a player
 * would. Private HUD and vault state is read by reflection; a wrong field name makes GetField
 * return null and the read throw. RemoveBots and Hold each end with one extra frame, so the next
 * lookup sees what they changed. Tests place the player by setting its position and then step
 * frames before acting, so the game notices the new spot.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Abilities, the vault, money bags and bots, played through the game's own code.</summary>
public class ObjectiveTests {
	static T Get<T>(object x, string field) { return (T)x.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(x); }
	static float Health(DestructableObject v) { return Get<float>(v, "health"); }
	static Text HudText(string field) { return Get<Text>(GameMaster.hud, field); }

	/// <summary>
	/// Removes every bot through NetworkManager, then steps a frame so that later lookups no longer
	/// find them.
	/// </summary>
	static void RemoveBots() {
		foreach (AIPlayer b in Object.FindObjectsOfType<AIPlayer>()) NetworkManager.DestroyObject(b.gameObject);
		Host.Frame();
	}

	/// <summary>
	/// The key stays down for the given number of frames, and one frame after release lets the game
	/// see it let go.
	/// </summary>
	static void Hold(KeyCode key, int frames) {
		Input.SetKey(key, true);
		Host.Frames(frames);
		Input.SetKey(key, false);
		Host.Frame();
	}

	[Fact]
	public void CriminalSwingsTheBatAndThrowsFromTheCamera() {
		TestGame.StartOffline();
		Player p = GameMaster.myPlayer;
		Image[] icons = Get<Image[]>(GameMaster.hud, "abilityImages"), bars = Get<Image[]>(GameMaster.hud, "abilityBars");
		Assert.Equal(new[] { "BaseballBat Icon", "Molotov Icon" }, icons.Select(i => i.sprite.name));
		DestructableObject vault = TestGame.Find<DestructableObject>();
		// Places the criminal next to the vault, with two frames to settle before any ability is
		// used.
		p.transform.position = new Vector3(0, 1, 9);
		Host.Frames(2);
		Animator anim = p.GetGunHolder().GetComponent<Animator>();
		// Z starts the bat swing and empties its cooldown bar, and melee on V is refused during
		// the swing. After 60 frames the vault reads 850 and the bar is full again.
		TestGame.Press(KeyCode.Z);
		Assert.True(anim.GetBool("baseball"));
		Assert.True(bars[0].fillAmount < 0.1f);
		TestGame.Press(KeyCode.V);
		Assert.False(anim.GetBool("melee"));
		Host.Frames(60);
		Assert.Equal(850f, Health(vault));
		Assert.Equal(1f, bars[0].fillAmount);

		Vector3 cam = p.GetFPSCam().transform.position;
		// X throws the molotov from near the camera. It is gone within 200 more frames and leaves
		// the vault below 850.
		TestGame.Press(KeyCode.X);
		Host.Frames(22);
		Projectile thrown = TestGame.Find<Projectile>();
		Assert.Equal("molotov(Clone)", thrown.name);
		Assert.True(Vector3.Distance(cam, thrown.transform.position) < 2f);
		Assert.True(bars[1].fillAmount < 0.2f);
		Host.Frames(200);
		Assert.True(thrown == null);
		Assert.True(Health(vault) < 850f);

		// The next spawn keeps the grenade type carried before.
		GameMaster.gameMode.prevGrenade = "smokegrenade";
		NetworkManager.DestroyObject(p.gameObject);
		Host.Frame();
		// After the old player is destroyed, asking for a character spawns a new one, and its
		// second icon follows prevGrenade.
		GameMaster.gameMode.SendMessage("AskForCharacter");
		Host.Frames(3);
		Assert.Equal(new[] { "BaseballBat Icon", "Smoke Icon" }, icons.Select(i => i.sprite.name));
	}

	[Fact]
	public void PoliceBreakTheVaultAndALateJoinerFindsItBroken() {
		TestGame.StartSolo();
		RemoveBots();
		Player p = GameMaster.myPlayer;
		Image[] icons = Get<Image[]>(GameMaster.hud, "abilityImages");
		Assert.Equal(new[] { "Boost Icon", "Frag Icon" }, icons.Select(i => i.sprite.name));
		DestructableObject vault = TestGame.Find<DestructableObject>();
		// Stands in front of the vault facing it; one melee hit takes 50 health within 40 frames.
		p.transform.position = new Vector3(0, 1, 18.5f);
		p.transform.rotation = Quaternion.Euler(0, 180, 0);
		Host.Frames(2);
		float full = Health(vault);
		TestGame.Press(KeyCode.V);
		Host.Frames(40);
		Assert.Equal(full - 50f, Health(vault));
		p.GetEquipment().SetGrenadeType("blowtorch");
		// Holding the blowtorch for 300 frames breaks the vault, turns off its collider and marks
		// it broken in a room property under its unique key.
		Hold(KeyCode.X, 300);
		Assert.True(vault.destroyed && GameMaster.heistGameMode.IsVaultOpen());
		Assert.False(vault.GetComponent<Collider>().enabled);
		Assert.Equal(true, NetworkManager.GetRoomProperty(vault.uniqueKey));

		// A player joining now loads a whole vault; the master client's join handling breaks it for them.
		vault.SendMessage("Restore");
		NetworkManager.instance.SendMessage("OnPhotonPlayerConnected", PhotonNetwork.player);
		Host.Frames(2);
		Assert.True(vault.destroyed);
		Assert.False(vault.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void CriminalTakesDropsAndDeliversEveryBag() {
		TestGame.StartSolo();
		Text instructions = Get<GameObject>(GameMaster.hud, "criminalInstructionText").GetComponent<Text>();
		// A bot's pickup is the bot's alone: the police host is shown no robbers' prompt.
		AIPlayer bot = TestGame.Find<AIPlayer>();
		GameObject.FindGameObjectsWithTag("MoneyBag")[0].GetComponent<InteractableObject>().Take(bot);
		Host.Frames(2);
		Assert.True(bot.GetEquipment().IsHoldingMoneyBag() && instructions.text != "Drop off the moneybags");
		bot.GetEquipment().DropMoneyBag();
		Host.Frames(2);
		// The bot's bag is counted at the extraction point and gone by the frame's end: the bot in reach can't take it again to count it twice.
		HeistGameMode mode = GameMaster.heistGameMode;
		GameObject dropped = GameObject.FindGameObjectsWithTag("MoneyBag").Single(b => b.GetComponent<InteractableObject>().collisionPlayer == bot);
		// Putting the bot and its dropped bag on the extraction point, then one physics step, lets
		// the bag register its contact there before the bot tries to take it again.
		bot.transform.position = dropped.transform.position = mode.GetExtractionPoint().position;
		Physics.Simulate(Time.fixedDeltaTime);
		dropped.GetComponent<InteractableObject>().Take(bot);
		Host.Frames(3);
		// One of the four bags has been delivered, and only once.
		Assert.Equal(3, mode.GetMoneyBagsLeft());
		RemoveBots();
		NetworkManager.DestroyObject(GameMaster.myPlayer.gameObject);
		Host.Frame();
		mode.ChooseTeam("Criminals");
		// After 300 frames the intro is over and the player has respawned as a criminal.
		Host.Frames(300);
		Player p = GameMaster.myPlayer;
		EquipmentControl e = p.GetEquipment();
		Assert.Equal(Player.PlayerType.Criminal, p.GetPlayerType());
		// One bag is delivered per pass, counting down from 2 left to 0. The first pass takes its
		// bag twice, with the drop in between.
		for (int left = 2; left >= 0; left--) {
			GameObject bag = GameObject.FindGameObjectsWithTag("MoneyBag")[0];
			for (int take = 0; take < (left == 2 ? 2 : 1); take++) {
				p.transform.position = bag.transform.position;
				Host.Frames(2);
				TestGame.Press(KeyCode.E);
				Assert.True(e.IsHoldingMoneyBag() && bag == null);
				Assert.Equal("Drop off the moneybags", instructions.text);
				if (take == 1 || left < 2) break;
				// The first bag is dropped on the way: it falls from above the player and knows who dropped it.
				p.transform.position = new Vector3(0, 1, 5);
				Host.Frames(2);
				TestGame.Press(KeyCode.E);
				Assert.False(e.IsHoldingMoneyBag());
				bag = GameObject.FindGameObjectsWithTag("MoneyBag").Single(b => b.GetComponent<InteractableObject>().ownerPlayer == PhotonNetwork.player);
				float y = bag.transform.position.y;
				Assert.True(y > p.transform.position.y + 4f);
				p.transform.position += new Vector3(3, 0, 0);   // out from under it
				Host.Frames(100);
				Assert.True(bag.transform.position.y < y - 3f);
			}
			// The extraction point is at z = -40, where the prompt changes and E delivers the bag.
			p.transform.position = new Vector3(0, 1, -40);
			Host.Frames(2);
			Assert.Equal("Press [E] to dropoff moneybag", instructions.text);
			TestGame.Press(KeyCode.E);
			Host.Frames(2);
			Assert.Equal(left, mode.GetMoneyBagsLeft());
			// Each delivery is worth 200: 200 with two bags left, up to 600 after the last one.
			Assert.Equal(200 * (3 - left), (int)NetworkManager.GetPlayerProperty("score"));
			if (left > 0) Assert.Equal(("MONEYBAG RETRIEVED!\n", left + " MONEYBAGS LEFT!\n"), (HudText("announcementText").text, HudText("bottomAnnouncementText").text));
		}
		Assert.Equal(1, mode.GetCriminalScore());
		Assert.True(HudText("criminalWinText").gameObject.activeInHierarchy);
	}

	[Fact]
	public void BotsWinARoundThenPoliceShootThemAll() {
		TestGame.StartSolo();
		HeistGameMode mode = GameMaster.heistGameMode;
		bool carried = false;
		// Runs up to 5000 frames until the bots win a round, noting whether a bot was ever seen
		// holding a bag.
		for (int i = 0; i < 5000 && mode.GetCriminalScore() == 0; i++) {
			Host.Frame();
			carried |= Object.FindObjectsOfType<AIPlayer>().Any(b => b.GetEquipment().IsHoldingMoneyBag());
		}
		Assert.True(carried && mode.IsVaultOpen());
		Assert.Equal((0, 1), (mode.GetMoneyBagsLeft(), mode.GetCriminalScore()));
		Assert.True(HudText("criminalWinText").gameObject.activeInHierarchy);
		// A bot with both slots taken that picks up a gun gets a scene object, as bot guns are.
		InventoryControl inv = TestGame.Find<AIPlayer>().GetInventory();
		inv.PickupGun("SG251");
		Host.Frames(3);
		inv.PickupGun("AR447");
		// Owner id 0 marks the new gun as a scene object rather than one owned by a player.
		Assert.Equal(0, inv.gunInventory[inv.GetCurrentGunIndex()].GetComponent<PhotonView>().ownerId);

		// 300 frames into round 2 the vault is whole again and its broken flag in the room
		// properties is false.
		Host.Frames(300);
		DestructableObject vault = TestGame.Find<DestructableObject>();
		Assert.Equal((2, false, false), (mode.GetRound(), vault.destroyed, NetworkManager.GetRoomProperty(vault.uniqueKey)));
		Player p = GameMaster.myPlayer;
		p.GetInventory().PickupGun("AR447");
		AIPlayer[] bots = Object.FindObjectsOfType<AIPlayer>();
		for (int n = 0; n < bots.Length; n++) {
			// Keeps the player 8 units behind each bot, facing along +z with the fire button held,
			// for up to 200 frames or until the bot dies. Each kill lowers the criminals-left
			// count by one.
			for (int i = 0; i < 200 && bots[n] != null; i++) {
				p.transform.position = bots[n].transform.position - new Vector3(0, 0, 8);
				p.transform.rotation = Quaternion.identity;
				Input.SetKey(KeyCode.Mouse0, true);
				Host.Frame();
			}
			Input.SetKey(KeyCode.Mouse0, false);
			Host.Frame();
			Assert.True(bots[n] == null);
			Assert.Equal(bots.Length - n - 1, mode.GetCriminalsLeft());
		}
		// With every bot dead, the round goes to the police.
		Host.Frames(300);
		Assert.Equal(1, mode.GetCopScore());
		Assert.True(HudText("copWinText").gameObject.activeInHierarchy);
	}

	[Fact]
	public void ShieldAndCarriedBagBlockTheOtherActions() {
		TestGame.StartOffline();
		Player p = GameMaster.myPlayer;
		EquipmentControl e = p.GetEquipment();
		DestructableObject vault = TestGame.Find<DestructableObject>();
		p.transform.position = new Vector3(0, 1, 9);
		// X raises the riot shield. While it is up, Z is refused and a V melee leaves the vault at
		// 850.
		e.SetGrenadeType("riotshield");
		Host.Frames(2);
		TestGame.Press(KeyCode.X);
		Assert.True(e.IsHoldingRiotShield());
		TestGame.Press(KeyCode.Z);
		Assert.False(e.usedAbility[0]);
		TestGame.Press(KeyCode.V);
		Host.Frames(40);
		Assert.Equal(850f, Health(vault));

		Host.Frames(40);
		// X lowers the shield again. Carrying a bag then blocks both abilities and the shield, and
		// the vault still reads 850.
		TestGame.Press(KeyCode.X);
		Assert.False(e.IsHoldingRiotShield());
		Host.Frames(80);
		e.ToggleMoneyBag(true);
		TestGame.Press(KeyCode.Z);
		TestGame.Press(KeyCode.X);
		Assert.Equal(new[] { false, false }, e.usedAbility);
		Assert.False(e.IsHoldingRiotShield());
		Assert.Equal(850f, Health(vault));
	}
}
