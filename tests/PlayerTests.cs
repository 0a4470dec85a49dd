using System.IO;
using UnityEngine;
using Xunit;

// The player and the door triggers, played through the game scene in area 0, room 1
// (World0/level001): the entrance is the bottom middle door (x 0, z -20), the exit the top middle
// door (z 20), and the middle column holds a gem at z -8. The player walks in facing up.
public class PlayerTests
{
	// The room entered: the player is walking in from the entrance.
	static CGame Enter()
	{
		string prefs = Path.Combine(Path.GetTempPath(), "playertests-" + Path.GetRandomFileName(), "prefs.txt");
		CGame game = GameScene.Build(GameScene.FindRoot(), prefs);
		StubEngine.Run(2.5f);
		InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
		game.uiButtonOverworld();
		game.uiButtonSelectArea(0);
		game.uiButtonMapRoom(1);
		game.uiButtonLoad();
		StubEngine.Run(1.1f);
		Assert.Equal(CGame.eGameState.ENTERING, game.GameState);
		return game;
	}

	// A finger put down mid-screen, moved by (dx, dy) pixels and lifted, each for a few physics steps.
	static void Swipe(CGame game, float dx, float dy)
	{
		Input.SetTouches(new Touch { position = new Vector2(540, 960), phase = TouchPhase.Began });
		StubEngine.Run(0.05f);
		Assert.True(game.player.stickPos.enabled && game.player.stickTarget.enabled);
		Input.SetTouches(new Touch { position = new Vector2(540 + dx, 960 + dy), phase = TouchPhase.Moved });
		StubEngine.Run(0.05f);
		Input.SetTouches(new Touch { position = new Vector2(540 + dx, 960 + dy), phase = TouchPhase.Ended });
		StubEngine.Run(0.05f);
		Input.SetTouches();
		Assert.False(game.player.stickPos.enabled || game.player.stickTarget.enabled);
	}

	static void At(CGame game, float x, float z)
	{
		Vector3 pos = game.player.transform.position;
		Assert.True(System.Math.Abs(pos.x - x) < 0.01f && System.Math.Abs(pos.z - z) < 0.01f, "player at " + pos.x + ", " + pos.z);
	}

	[Fact]
	public void EntersTheRoomAtFullHealthThroughTheEntranceTrigger()
	{
		CGame game = Enter();
		Assert.Equal(30, game.player.health);
		Assert.Equal(0, game.player.coins);
		StubEngine.Run(0.5f);
		Assert.Equal(CGame.eGameState.RUNNING, game.GameState);
		Assert.True(game.player.statusXform.gameObject.activeSelf);
		Assert.Equal("30", game.player.statusXform.GetComponent<CStatus>().num.text);
		Assert.True(game.player.transform.position.z > -18);
	}

	[Fact]
	public void TurnsOnASwipeAtTheNextTileAndStopsAtAWall()
	{
		CGame game = Enter();
		StubEngine.Run(0.5f);
		Swipe(game, 200, 0);
		StubEngine.Run(2.5f);
		// Turned right on the row at z -12 and bumped into the right wall, stopping on the last tile.
		At(game, 8, -12);
		Assert.Equal(CGame.eGameState.RUNNING, game.GameState);
		StubEngine.Run(0.5f);
		At(game, 8, -12);
	}

	[Fact]
	public void FightsAnEnemyUntilItDies()
	{
		CGame game = Enter();
		CEnemy enemy = game.CreateEnemy(game.pfbEnemyEasy, game.tiles[2, 4], false).GetComponent<CEnemy>();
		StubEngine.Run(2.3f);
		// Stopped where it touched the enemy (z 0), half a tile short of it, to trade blows.
		Assert.Equal(CGame.eGameState.FIGHTING, game.GameState);
		Assert.InRange(game.player.transform.position.z, -2, -1.8f);
		// A pause holds the fight, and continuing returns to it.
		game.uiButtonPause();
		StubEngine.Run(1);
		Assert.Equal(4, enemy.health);
		game.uiButtonContinue();
		Assert.Equal(CGame.eGameState.FIGHTING, game.GameState);
		StubEngine.Run(1);
		// An easy enemy has 15% of 30 health: two blows of 3 kill it, after one blow of 1 back.
		Assert.Equal(0, enemy.health);
		Assert.Equal(1, game.NumRoomEnemiesKilled);
		Assert.Equal(29, game.player.health);
		Assert.Equal(CGame.eGameState.RUNNING, game.GameState);
		Assert.True(game.player.transform.position.z > -4);
	}

	[Fact]
	public void WhacksACrateUntilItBreaks()
	{
		CGame game = Enter();
		game.pfbBreakableCrate.GetComponent<CBreakable>().maxHealth = 3;
		GameObject crate = (GameObject)Object.Instantiate(game.pfbBreakableCrate, game.tiles[2, 4], Quaternion.identity);
		CBreakable breakable = crate.GetComponent<CBreakable>();
		breakable.Initialize(game);
		game.objects.Add(crate);
		StubEngine.Run(2.3f);
		Assert.Equal(CGame.eGameState.OPENING, game.GameState);
		StubEngine.Run(0.5f);
		Assert.Equal(CGame.eGameState.OPENING, game.GameState);
		Assert.True(breakable.health > 0 && breakable.health < 3);
		StubEngine.Run(0.5f);
		Assert.True(breakable == null);
		Assert.Equal(CGame.eGameState.RUNNING, game.GameState);
	}

	[Fact]
	public void TakesCoinsAndAGem()
	{
		CGame game = Enter();
		int gems = game.gameSave.Gems;
		GameObject coinsObj = (GameObject)Object.Instantiate(game.pfbPickupsCoins, game.tiles[2, 4], Quaternion.identity);
		game.objects.Add(coinsObj);
		StubEngine.Run(3);
		Assert.Equal(gems + 1, game.gameSave.Gems);
		// 80 to 140 coins, or now and then 250.
		Assert.True(game.player.coins >= 80 && game.player.coins <= 250);
		Assert.True(coinsObj == null);
	}

	[Fact]
	public void EachHazardInARowHurtsOnItsFirstContact()
	{
		CGame game = Enter();
		// Spikes on z -4, up from a second on (and hurting on every step while the player is on
		// them), then lava on z 0.
		game.CreateGadgetSpikes(game.tiles[2, 5], false, false);
		game.CreateLava(game.tiles[2, 4], false);
		StubEngine.Run(2);
		Assert.Equal(20, game.player.health);
		StubEngine.Run(1);
		Assert.True(game.player.transform.position.z > 2);
		Assert.Equal(10, game.player.health);
		Assert.Equal(CGame.eGameState.RUNNING, game.GameState);
	}

	[Fact]
	public void StopsOffTheLavaOrCrackedIceItHasLeft()
	{
		CGame game = Enter();
		// Lava then a health chest, cracked ice then an enemy.
		game.CreateLava(game.tiles[2, 5], false);
		game.CreateHealthChest(game.tiles[2, 4]);
		game.CreateIceCracked(game.tiles[2, 3], false, false);
		CEnemy enemy = game.CreateEnemy(game.pfbEnemyEasy, game.tiles[2, 2], false).GetComponent<CEnemy>();
		StubEngine.Run(2.3f);
		// Opening the chest off the lava, hurt by it once.
		Assert.Equal(20, game.player.health);
		Assert.Equal(CGame.eGameState.OPENING, game.GameState);
		Assert.InRange(game.player.transform.position.z, -2, -1.8f);
		// The chest's health pickup, then a fight off the ice that broke behind the player.
		StubEngine.Run(1.3f);
		Assert.Equal(CGame.eGameState.FIGHTING, game.GameState);
		Assert.Equal(30, game.player.health);
		Assert.InRange(game.player.transform.position.z, 6, 6.2f);
		Assert.Contains(game.objects, o => o != null && o.GetComponent<CIcePit>() != null);
		StubEngine.Run(1);
		Assert.Equal(0, enemy.health);
		Assert.Equal(29, game.player.health);
		Assert.Equal(CGame.eGameState.RUNNING, game.GameState);
	}

	[Fact]
	public void DiesInAPitThatOpensUnderIt()
	{
		CGame game = Enter();
		game.CreatePit(game.tiles[2, 4]);
		game.CreateBlock(game.tiles[2, 3], false, false);
		StubEngine.Run(2.5f);
		// Stopped by the block on the pit's tile; the pit opens and takes the player.
		Assert.Equal(CGame.eGameState.DYING, game.GameState);
		Assert.Equal(0, game.player.health);
		StubEngine.Run(1);
		Assert.Equal(CGame.eGameState.DEAD, game.GameState);
	}

	[Fact]
	public void LeavesThroughTheExitDoor()
	{
		CGame game = Enter();
		for (int i = 0; i < 600 && game.GameState != CGame.eGameState.EXITING; i++)
		{
			StubEngine.Frame();
		}
		Assert.Equal(CGame.eGameState.EXITING, game.GameState);
		StubEngine.Run(0.5f);
		At(game, 0, 20);
		Assert.Equal(30, game.player.health);
	}
}
