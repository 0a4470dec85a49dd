using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Heyzap;
using UnityEngine;
using Xunit;

// Rogue mode through the game scene and the shipped rogue data (Rogue/Mazes, Rogue/World0): each
// maze is an entrance dead end, a vertical hall and an exit dead end in column 2, so a run that
// nobody steers walks from the entrance room through the hall into the exit room and takes the
// maze exit at its centre. Rooms are rolled at random, so the tests check what every roll gives.
public class RogueTests
{
	static string NewPrefs() => Path.Combine(Path.GetTempPath(), "roguetests-" + Path.GetRandomFileName(), "prefs.txt");

	// The game at the rogue overworld, online.
	static CGame Rogue(string prefs = null)
	{
		CGame game = GameScene.Build(GameScene.FindRoot(), prefs ?? NewPrefs());
		StubEngine.Run(2.5f);
		InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
		game.uiButtonRogue();
		return game;
	}

	// Steps frames until done() holds, for at most the given seconds.
	static void Until(Func<bool> done, float seconds, string what)
	{
		for (int i = 0; i < seconds * 60 && !done(); i++)
			StubEngine.Frame();
		Assert.True(done(), what);
	}

	// From the overworld through spell select into the run's first room.
	static CRogueRoom Play(CGame game)
	{
		game.RogueMode.uiButtonSpellSelection();
		game.RogueMode.uiButtonPlay();
		Until(() => game.GameState == CGame.eGameState.RUNNING, 3, "first room running");
		return game.RogueMode.currentRogueRoom;
	}

	// Runs on until the player walks through a door into another room and runs there.
	static CRogueRoom NextRoom(CGame game, CRogueRoom from = null)
	{
		from ??= game.RogueMode.currentRogueRoom;
		Until(() => game.RogueMode.currentRogueRoom != from && game.GameState == CGame.eGameState.RUNNING, 15, "next room running");
		return game.RogueMode.currentRogueRoom;
	}

	// A finger moved up (dy > 0) or down across the screen.
	static void Swipe(float dy)
	{
		foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended })
		{
			Input.SetTouches(new Touch { position = new Vector2(540, 960 + (phase == TouchPhase.Began ? 0 : dy)), phase = phase });
			StubEngine.Run(0.05f);
		}
		Input.SetTouches();
	}

	// Live enemies and crates of the room on show, by place.
	static string Contents(CGame game) => string.Join(" ", game.enemies.Where(e => e != null && e.health > 0).Select(e => "enemy" + e.column + "," + e.row + ":" + e.health)
		.Concat(game.objects.Where(o => o != null && o.GetComponent<CBreakable>() != null).Select(o => "crate" + o.GetComponent<CBreakable>().column + "," + o.GetComponent<CBreakable>().row))
		.OrderBy(s => s));

	// The score of the gold taken so far, 10 a coin: rooms hold coins, and crates that may drop
	// some, at random. It is the gold saved, which starts at 0 with a test's own prefs.
	static int GoldScore(CGame game) => game.gameSave.Gold * game.RogueMode.scoreGoldMultiplier;

	// The summary's score rows (level, enemies, rooms, mazes, gold) added up.
	static int Rows(CRogueMode rogue) => new[] { rogue.summaryLevelScoreText, rogue.summaryEnemiesScoreText, rogue.summaryRoomsScoreText,
		rogue.summaryMazesScoreText, rogue.summaryGoldScoreText }.Sum(t => int.Parse(t[0].text, System.Globalization.NumberStyles.AllowThousands));

	// Dies in a pit two tiles ahead in the middle column (a block behind it stops the player on it),
	// after taking coins on the tile between when asked.
	static void DieAhead(CGame game, bool coins = false)
	{
		int way = game.RogueMode.EnteringDoorIndex == 0 || game.RogueMode.currentRogueRoom.roomType == "deadEndDown" ? 1 : -1;
		int row = (int)Math.Round((16 - game.player.transform.position.z) / 4) + 2 * way;
		if (coins)
		{
			CPickup gold = ((GameObject)UnityEngine.Object.Instantiate(game.pfbPickupsCoins, game.tiles[2, row - way], Quaternion.identity)).GetComponent<CPickup>();
			(gold.column, gold.row) = (2, row - way);
			game.objects.Add(gold.gameObject);
		}
		game.CreatePit(game.tiles[2, row]);
		game.CreateBlock(game.tiles[2, row + way], false, false);
		Until(() => game.GameState == CGame.eGameState.DEAD, 6, "dead");
		Until(() => game.RogueMode.summaryButtonsObj.activeSelf, 12, "summary buttons");
	}

	[Fact]
	public void OverworldTogglesUnlockedAreasAndShowsBestScoreGoldAndGems()
	{
		CGame game = GameScene.Build(GameScene.FindRoot(), NewPrefs());
		StubEngine.Run(2.5f);
		game.gameSave.Gold = 1500;
		game.gameSave.Gems = 12;
		game.gameSave.FreeRunScore = 4200;
		game.uiButtonRogue();
		CRogueMode rogue = game.RogueMode;
		Assert.True(game.uiRogueOverworldObj.activeSelf);
		Assert.Equal("4,200", rogue.freeRunScoreText1.text);
		Assert.Equal("1,500", rogue.overworldGoldText1.text);
		Assert.Equal("12", rogue.overworldGemsText1.text);
		Assert.False(rogue.frozenButton.interactable);

		// A locked area stays out; the only selected area deselected disables Play.
		rogue.SelectArea(1);
		Assert.False(rogue.includedAreas[1] || rogue.frozenCheck.activeSelf);
		rogue.SelectArea(0);
		Assert.False(rogue.includedAreas[0] || rogue.moltenCheck.activeSelf || rogue.playButton.interactable);
		Assert.Equal("---", rogue.freeRunScoreText1.text);
		rogue.SelectArea(0);
		Assert.True(rogue.includedAreas[0] && rogue.moltenCheck.activeSelf && rogue.playButton.interactable);
		Assert.Equal("4,200", rogue.freeRunScoreText1.text);

		game.gameSave.AreaStats[1].Unlocked = true;
		rogue.SelectArea(1);
		Assert.True(rogue.includedAreas[1] && rogue.frozenCheck.activeSelf);
	}

	[Fact]
	public void PlayUsesTheChosenSavedSpellAndLoadsTheFirstMazeAtItsEntrance()
	{
		string prefs = NewPrefs();
		CGame game = Rogue(prefs);
		game.RogueMode.SpellSelect.GenerateSpell();
		game.RogueMode.SpellSelect.GenerateSpell();

		// Started again: the saved spells are listed, the first one chosen.
		game = Rogue(prefs);
		CRogueSpellSelect select = game.RogueMode.SpellSelect;
		game.RogueMode.uiButtonSpellSelection();
		Assert.Equal(2, select.spells.Count);
		Assert.Equal("Select Start Spell", select.descText[0].text);
		Assert.True(select.spells[0].selectedObj.activeSelf);
		CRogueSpell spell = select.spells[1];
		Assert.Equal(spell.perks[2].GetDesc(), spell.tripleText3[0].text);
		spell.uiButtonSelectSpell();
		Assert.True(spell.selectedObj.activeSelf && !select.spells[0].selectedObj.activeSelf);

		game.RogueMode.uiButtonPlay();
		Until(() => game.GameState == CGame.eGameState.RUNNING, 3, "first room running");
		CRogueRankUp rankUp = game.RogueMode.RankUp;
		foreach (CRogueSpellPerk perk in spell.perks)
		{
			CPerk raised = rankUp.perks[(int)perk.type];
			Assert.Equal(raised.valDefault + perk.val, raised.val);
			Assert.Contains(game.RogueMode.hudPerks, h => h.gameObject.activeSelf && h.sprite == perk.perkSprite);
		}
		Assert.Single(select.spells);

		// The maze: its three rooms from the maze file, the run in its entrance room with the
		// one door open towards the hall.
		CRogueRoom room = game.RogueMode.currentRogueRoom;
		Assert.Equal(3, game.RogueMode.maze.Cast<CRogueRoom>().Count(r => r != null));
		Assert.True(room.isEntrance && room.visited);
		Assert.Equal(0, game.CurrentWorld);
		CWall door = room.roomType == "deadEndDown" ? game.wallBottom[2] : game.wallTop[2];
		Assert.True(door.ground.activeSelf && door.triggerExit.activeSelf);
		Assert.Equal("1", game.RogueMode.hudPlayerLevelText.text);

		Assert.Single(Rogue(prefs).RogueMode.SpellSelect.spells);
	}

	[Fact]
	public void LottoSpinsForGemsAndShieldsGiveSpellsGemsAndGold()
	{
		string prefs = NewPrefs();
		CGame game = Rogue(prefs);
		game.gameSave.Gems = 200;
		// The ad network has no rewarded ad: the lotto takes gems.
		HZIncentivizedAd.Ads.available.Clear();
		game.RogueMode.uiButtonSpellSelection();
		game.uiButtonSpellsGet();
		CRogueSpellGet get = game.RogueMode.SpellGet;
		Assert.True(get.payGemsButton.enabled);
		Assert.False(get.watchAdButton.enabled);
		Assert.Equal("No Access", get.watchAdLockedText[0].text);
		HashSet<string> seen = new HashSet<string>();
		for (int spin = 0; spin < 40 && seen.Count < 3; spin++)
		{
			int spells = game.RogueMode.SpellSelect.spells.Count, gold = game.gameSave.Gold;
			get.uiButtonPayGems();
			int gems = game.gameSave.Gems;
			Assert.Equal("Randomizing...", get.descText[0].text);
			Until(() => get.descText[0].text == "Pick a Shield", 6, "shields stop");
			get.uiButtonSelectShield(spin % 3);
			Until(() => get.descText[0].text == "Try For Chance of Prize", 6, "lotto back to idle");
			bool spell = game.RogueMode.SpellSelect.spells.Count == spells + 1, gotGems = game.gameSave.Gems > gems, gotGold = game.gameSave.Gold > gold;
			Assert.Equal(1, (spell ? 1 : 0) + (gotGems ? 1 : 0) + (gotGold ? 1 : 0));
			seen.Add(spell ? "spell" : gotGems ? "gems" : "gold");
		}
		Assert.Equal(3, seen.Count);
		int won = game.RogueMode.SpellSelect.spells.Count;
		Assert.Equal(won, Rogue(prefs).RogueMode.SpellSelect.spells.Count);
	}

	[Fact]
	public void ACompletedRewardedAdSpinsTheLotto()
	{
		CGame game = Rogue();
		game.RogueMode.uiButtonSpellSelection();
		game.uiButtonSpellsGet();
		CRogueSpellGet get = game.RogueMode.SpellGet;
		Assert.True(get.watchAdButton.enabled);
		Assert.False(get.payGemsButton.enabled);
		get.uiButtonWatchAd();
		Assert.Equal("Randomizing...", get.descText[0].text);
		Assert.Equal(1, game.ServMan.RewardAdCount);
		Until(() => get.descText[0].text == "Pick a Shield", 6, "shields stop");
		get.uiButtonSelectShield(1);
		Until(() => get.descText[0].text == "Try For Chance of Prize", 6, "lotto back to idle");
		Assert.True(game.RogueMode.SpellSelect.spells.Count == 1 || game.gameSave.Gems > 0 || game.gameSave.Gold > 0);
		// The ad was used up and the game fetched the next one.
		Assert.True(get.watchAdButton.enabled);
	}

	[Fact]
	public void DoorsLoadNewRoomsForXpAndScoreAndRevisitedRoomsAsTheyWereLeft()
	{
		CGame game = Rogue();
		CRogueRoom first = Play(game);
		Assert.Equal("0/200", game.RogueMode.hudXpBarText.text);
		Until(() => game.GameState == CGame.eGameState.EXITING, 6, "leaves the first room");
		// The door trigger names the dead end's one door.
		Assert.Equal(Array.IndexOf(new[] { "deadEndUp", "deadEndRight", "deadEndDown", "deadEndLeft" }, first.roomType), game.RogueMode.ExitingDoorIndex);
		string left = Contents(game);

		CRogueRoom hall = NextRoom(game, first);
		Assert.Equal("hallVert", hall.roomType);
		Assert.True(hall.visited && !first.isExit);
		Assert.Equal("100/200", game.RogueMode.hudXpBarText.text);
		Assert.Equal(200 + GoldScore(game), game.RogueMode.Score);

		// Back up or down the way it came: the first room as it was left, and no new xp.
		Swipe(game.RogueMode.EnteringDoorIndex == 0 ? 300 : -300);
		Until(() => game.RogueMode.currentRogueRoom == first && game.GameState == CGame.eGameState.ENTERING, 8, "back in the first room");
		Assert.Equal(left, Contents(game));
		Until(() => game.GameState == CGame.eGameState.RUNNING, 3, "running again");
		Assert.Equal(200 + GoldScore(game), game.RogueMode.Score);
		Assert.Equal("100/200", game.RogueMode.hudXpBarText.text);
	}

	[Fact]
	public void EnoughXpRanksUpThePickedPerkAndTheMazeExitLoadsTheNextMaze()
	{
		CGame game = Rogue();
		Play(game);
		// Three perks on offer, the critical chance already raised by a loot pickup.
		CRogueRankUp rankUp = game.RogueMode.RankUp;
		rankUp.availablePerks.RemoveAll(p => p > (int)CRogueRankUp.ePerkType.COUNTER_CHANCE);
		rankUp.GotSpecialPickup(CPickup.ePickupType.LOOT_SWORDHIGH);
		NextRoom(game);
		// The third room's 100 xp makes 200: the run pauses for a rank-up.
		Until(() => game.RogueMode.RankingUp, 15, "rank-up");
		Assert.Equal(CGame.eGameState.PAUSED, game.GameState);
		Assert.Equal("2", game.RogueMode.hudPlayerLevelText.text);
		Until(() => !rankUp.newPerk3Button.interactable, 3, "slots spinning");
		Until(() => rankUp.newPerk3Button.interactable, 6, "slots locked");
		int[] before = rankUp.perks.Select(p => p.val).ToArray();
		UnityEngine.UI.Image[] slots = { rankUp.newPerk1Image, rankUp.newPerk2Image, rankUp.newPerk3Image };
		int slot = Array.FindIndex(slots, i => i.sprite == rankUp.perks[(int)CRogueRankUp.ePerkType.CRITICAL_CHANCE].perkSprite);
		rankUp.uiButtonSelectPerk(slot);
		CPerk raised = Assert.Single(rankUp.perks, p => p.val != before[(int)p.type]);
		Assert.Equal(CRogueRankUp.ePerkType.CRITICAL_CHANCE, raised.type);
		Assert.Equal(before[(int)raised.type] + raised.valIncrement, raised.val);
		Assert.Equal(new[] { rankUp.newPerk1Text, rankUp.newPerk2Text, rankUp.newPerk3Text }[slot][0].text, raised.baseText + "\n+" + raised.val + (raised.isFraction ? "%" : ""));
		Assert.Contains(game.RogueMode.hudPerks, h => h.gameObject.activeSelf && h.sprite == raised.perkSprite);
		// Its first pick brings the critical damage perk into the pool.
		Assert.Contains((int)CRogueRankUp.ePerkType.CRITICAL_AMOUNT, rankUp.availablePerks);
		Until(() => game.GameState == CGame.eGameState.RUNNING, 3, "back to running");
		Assert.True(game.RogueMode.currentRogueRoom.isExit);

		// The maze exit at the centre: the next maze, at its entrance, with the maze bonus.
		Until(() => game.RogueMode.GetMazesVistedText() == "Second" && game.GameState == CGame.eGameState.RUNNING, 10, "second maze");
		Assert.Equal("Level 2", game.RogueMode.loadingMazeLevelText[0].text);
		Assert.True(game.RogueMode.currentRogueRoom.isEntrance && !game.RogueMode.currentRogueRoom.isExit);
		Assert.Equal(200 + 200 + 1000 + 500 + GoldScore(game), game.RogueMode.Score);
	}

	[Fact]
	public void PerksLeaveOutEnemiesAndHazardsAndFillTheRoomWithPickups()
	{
		CGame game = Rogue();
		game.RogueMode.SpellSelect.GenerateSpellFromReward(new CWebRewardSpell
		{
			perk1 = (int)CRogueRankUp.ePerkType.LESS_ENEMIES, val1 = 100,
			perk2 = (int)CRogueRankUp.ePerkType.LESS_HAZARDS, val2 = 100,
			perk3 = (int)CRogueRankUp.ePerkType.PICKUPS_CHANCE, val3 = 100,
		});
		Play(game);
		CRogueRoom room = game.RogueMode.currentRogueRoom;
		Assert.Empty(game.enemies);
		Assert.DoesNotContain(room.tiles.Cast<CRogueTile>(), t => t.type == "editorLava");
		// Every free floor tile (not the door's or the centre) gets a crate, 15% without the perk.
		Assert.True(room.tiles.Cast<CRogueTile>().Count(t => t.breakableType == CBreakable.eBreakableType.CRATE) > 30);
	}

	[Fact]
	public void ThePickupsValuePerkTurnsARoomIntoATreasureRoomOfGems()
	{
		CGame game = Rogue();
		game.RogueMode.SpellSelect.GenerateSpellFromReward(new CWebRewardSpell
		{
			perk1 = (int)CRogueRankUp.ePerkType.PICKUPS_AMOUNT, val1 = 300,
			perk2 = (int)CRogueRankUp.ePerkType.LESS_ENEMIES, val2 = 100,
			perk3 = (int)CRogueRankUp.ePerkType.LESS_HAZARDS, val3 = 100,
		});
		Play(game);
		// The hall, neither entrance nor exit: its inner 3 x 7 tiles all hold gems.
		CRogueRoom hall = NextRoom(game);
		for (int col = 1; col < 4; col++)
			for (int row = 1; row < 8; row++)
				Assert.Equal(CPickup.ePickupType.GEM, hall.tiles[col, row].pickupType);
	}

	[Fact]
	public void DeathSummaryShowsTheRunSavesTheBestScoreAndPlayStartsANewRun()
	{
		SA_Singleton<GooglePlayManager>.instance = new GooglePlayManager();
		CGame game = Rogue();
		Play(game);
		NextRoom(game);
		DieAhead(game, true);
		CRogueMode rogue = game.RogueMode;
		Assert.NotEmpty(rogue.summaryDeathReason);
		Assert.Equal(rogue.summaryDeathReason, rogue.summaryReasonText[0].text);
		Assert.Equal("1", rogue.summaryLevelNumText[0].text);
		Assert.Equal("2", rogue.summaryRoomsNumText[0].text);
		// The rows add up to the total, the gold row (those coins and any met on the way, 10 points a
		// coin) in it.
		int gold = game.gameSave.Gold, score = 200 + gold * 10;
		Assert.True(gold >= 8);
		Assert.Equal(gold.ToString(), rogue.summaryGoldNumText[0].text);
		Assert.Equal((gold * 10).ToString("#,#"), rogue.summaryGoldScoreText[0].text);
		Assert.Equal(score, Rows(rogue));
		Assert.Equal(score, rogue.Score);
		Assert.Equal(score.ToString("#,#"), rogue.summaryTotalScoreText[0].text);
		Assert.True(rogue.RankUp.playerPerksObj.activeSelf);
		Assert.All(rogue.RankUp.perks, p => Assert.Equal(p.GetCurrentDesc(), p.currentPerkUiText[0].text));
		Assert.Equal(score, game.gameSave.FreeRunScore);
		Assert.Equal(score, PlayerPrefs.GetInt("freeRunScore0"));
		Assert.Equal(score, SA_Singleton<GooglePlayManager>.instance.Scores.Values.Single());

		// Play: a new run from the first maze; a lower score keeps the best one.
		rogue.uiButtonPlay();
		Until(() => game.GameState == CGame.eGameState.RUNNING, 3, "new run");
		Assert.Equal("Entering\nCavern", rogue.loadingMazeDescText[0].text);
		Assert.True(rogue.currentRogueRoom.isEntrance);
		Assert.Equal(0, rogue.Score);
		DieAhead(game);
		int again = GoldScore(game) - gold * 10;
		Assert.Equal(again == 0 ? "0" : again.ToString("#,#"), rogue.summaryTotalScoreText[0].text);
		Assert.Equal(Math.Max(score, again), game.gameSave.FreeRunScore);
	}

	[Fact]
	public void ContinueSpendsGemsToReplayTheRoomAtFullHealthUntilGemsRunOutAndQuitLeaves()
	{
		CGame game = Rogue();
		Play(game);
		CRogueRoom hall = NextRoom(game);
		game.gameSave.Gems = 12;
		DieAhead(game);
		CRogueMode rogue = game.RogueMode;
		Assert.True(rogue.summaryContinueObj.GetComponent<UnityEngine.UI.Button>().interactable);
		Assert.Equal("5", rogue.summaryContinueCostText[0].text);

		// Offline, the ad check stops each press before any gem is spent.
		InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.Offline;
		rogue.uiButtonContinue();
		game.AdCheckHide();
		rogue.uiButtonContinue();
		Assert.True(game.uiAdCheckObj.activeSelf);
		Assert.Equal(12, game.gameSave.Gems);
		game.AdCheckHide();
		InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
		rogue.uiButtonContinue();
		Assert.Equal(7, game.gameSave.Gems);
		Until(() => game.GameState == CGame.eGameState.RUNNING, 3, "room replayed");
		Assert.Same(hall, rogue.currentRogueRoom);
		Assert.Equal(game.player.maxHealth, game.player.health);
		Assert.Equal(200 + GoldScore(game), rogue.Score);

		// The next continue costs 10: refused with 7 gems.
		DieAhead(game);
		Assert.Equal("10", rogue.summaryContinueCostText[0].text);
		Assert.False(rogue.summaryContinueObj.GetComponent<UnityEngine.UI.Button>().interactable);
		Assert.True(rogue.summaryContinueLockObj.activeSelf);

		rogue.uiButtonQuit();
		Assert.Equal(CGame.eGameState.ROGUE_OVERWORLD, game.GameState);
		Assert.True(game.uiRogueOverworldObj.activeSelf && !game.uiRogueSummaryObj.activeSelf);
		Assert.Empty(game.enemies);
	}
}
