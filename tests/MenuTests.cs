/*
 * Each fact starts the game afresh with GameScene.Build on a prefs file of its own, lets frames
 * run on StubEngine, then presses the game's ui* handlers and asserts on the game state, on which
 * UI objects are active, on PlayerPrefs and on what the service classes (GooglePlayManager,
 * Everyplay, HZVideoAd, AndroidMessage and others) have recorded. The helpers build on one
 * another: AtMainMenu comes first, ToMap leads to the area 0 map, PlayRoom1 plays a room through
 * to its summary, and Redeem works the code form of the spell lotto. The static feed URLs are the
 * only state shared between facts; AtMainMenu sets them for an online start and Dispose puts them
 * back.
 */
using System.IO;
using System.Linq;
using Heyzap;
using UnityEngine;
using Xunit;

// The menus and services, from the handler a button calls to what is saved or shown, through the
// game scene on the service stand-ins. Online scenes check the network against, and fetch their
// reward feed (stubs/Services/RewardFeed.xml) from, a RewardFeedServer on this machine.
public class MenuTests : System.IDisposable
{
	/// <summary>
	/// Static, so it is built once, the first time the class is used, and every online fact talks
	/// to the same server and Url.
	/// </summary>
	static readonly RewardFeedServer Feed = new RewardFeedServer(File.ReadAllText(Path.Combine(GameScene.FindRoot(), "stubs", "Services", "RewardFeed.xml")));

	// Later scenes (other tests') are offline again.
	public void Dispose()
	{
		// xUnit makes a new instance for each fact and disposes it afterwards, so these statics
		// are put back even when a fact fails.
		CWebCom.FeedUrl = Offline.FeedUrl;
		InternetReachabilityVerifier.CheckUrl = null;
	}

	/// <summary>
	/// A new random folder for each call keeps facts from sharing progress; giving the same path to
	/// a second AtMainMenu call is how a fact restarts the game on what it saved.
	/// </summary>
	static string NewPrefs() => Path.Combine(Path.GetTempPath(), "menutests-" + Path.GetRandomFileName(), "prefs.txt");

	// A new start of the game (on the given progress) at the main menu.
	static CGame AtMainMenu(string prefs = null, bool online = false)
	{
		// The reachability check and the reward feed both go to the one local server.
		if (online)
			CWebCom.FeedUrl = InternetReachabilityVerifier.CheckUrl = Feed.Url;
		CGame game = GameScene.Build(GameScene.FindRoot(), prefs ?? NewPrefs());
		// 2.5 s is 150 frames of 1/60 s, which is how long the game is given to reach the main
		// menu.
		StubEngine.Run(2.5f);
		Assert.Equal(CGame.eGameState.MAIN, game.GameState);
		// The feed comes over real HTTP while frames go by: wait for it in real time.
		CWebCom web = game.GetComponent<CWebCom>();
		// Up to 500 passes of 10 ms, about 5 s of real time, stopping at the first reward; offline
		// the loop never runs. Each pass also runs one frame so the game keeps going while it
		// waits, and nothing is asserted if the feed never arrives.
		for (int i = 0; online && web.WebRewards.Count == 0 && i < 500; i++)
		{
			System.Threading.Thread.Sleep(10);
			StubEngine.Frame();
		}
		return game;
	}

	static void ToMap(CGame game)
	{
		game.uiButtonOverworld();
		game.uiButtonSelectArea(0);
		Assert.Equal(CGame.eGameState.MAP, game.GameState);
	}

	// Room 1 of area 0 (World0/level001) loaded from the map or its summary: the player walks up the
	// middle column, takes the gem (and the coins given, as if on the way) and leaves by the top door.
	static void PlayRoom1(CGame game, int coins = 0)
	{
		// From a summary the state is not MAP, so Load replays the room that is already selected.
		if (game.GameState == CGame.eGameState.MAP)
			game.uiButtonMapRoom(1);
		game.uiButtonLoad();
		// Two seconds let the load finish before the coins are added to the player, and they count
		// towards the gold that the summary pays out.
		StubEngine.Run(2);
		game.player.coins += coins;
		// At most 40 half-second runs, which gives the walk 20 s of game time to reach the
		// summary.
		for (int i = 0; i < 40 && game.GameState != CGame.eGameState.ROOMSUMMARY; i++)
			StubEngine.Run(0.5f);
		Assert.Equal(CGame.eGameState.ROOMSUMMARY, game.GameState);
	}

	// Opens the spell lotto's code form (the feed reloads), types the code on its keys and redeems
	// it; a code that is taken shows its prize for 2 s before the lotto is back.
	static void Redeem(CGame game, string code)
	{
		CRogueSpellGet lotto = game.RogueMode.SpellGet;
		lotto.uiButtonOpenRedeemCode();
		// 0.3 s lets the form open before the keys are typed.
		StubEngine.Run(0.3f);
		foreach (char c in code)
			lotto.uiButtonRedeemCodeCharacter(c.ToString());
		lotto.uiButtonDoRedeemCode();
		// 2.5 s outlasts the 2 s that a prize is shown for, so the next Redeem starts on the lotto
		// again.
		StubEngine.Run(2.5f);
	}

	[Fact]
	public void SettingsTogglesShowAndPersist()
	{
		string prefs = NewPrefs();
		CGame game = AtMainMenu(prefs);
		game.uiButtonSettings();
		// On a fresh save, music and sound are not blocked and the sensitivity arrows show the
		// medium setting.
		Assert.False(game.uiSettingsMusicBlockedObj.activeSelf || game.uiSettingsSfxBlockedObj.activeSelf);
		Assert.True(game.uiSettingsArrowLeftMedObj.activeSelf);
		game.uiButtonToggleMusic();
		game.uiButtonToggleSfx();
		// One press of each turns music and sound off and moves the sensitivity up to high.
		game.uiButtonToggleSensitivity();
		Assert.True(game.uiSettingsMusicBlockedObj.activeSelf && game.uiSettingsSfxBlockedObj.activeSelf);
		Assert.True(game.uiSettingsArrowLeftHighObj.activeSelf && game.uiSettingsArrowRightHighObj.activeSelf && !game.uiSettingsArrowLeftMedObj.activeSelf);
		game.uiButtonMain();

		// Same prefs path, so this is a restart that reads back the toggles saved above.
		game = AtMainMenu(prefs);
		Assert.Equal((0, 0, 2), (game.gameSave.MusicOn, game.gameSave.SfxOn, game.gameSave.Sensitivity));
		game.uiButtonSettings();
		Assert.True(game.uiSettingsMusicBlockedObj.activeSelf && game.uiSettingsSfxBlockedObj.activeSelf && game.uiSettingsArrowLeftHighObj.activeSelf);
	}

	[Fact]
	public void TheShopSellsGemsAndRoomWinsForGoldAndReturnsWhereItWasOpened()
	{
		CGame game = AtMainMenu();
		// 2500 gold pays for one gem and one room win: each costs 1000 by the numbers below (2500,
		// 1500, 500).
		game.gameSave.Gold = 2500;
		ToMap(game);
		game.uiButtonShop();
		Assert.True(game.uiShopBuyGem.interactable && game.uiShopBeatLevel.interactable && !game.uiShopMsgBuyGemObj.activeSelf);
		game.gameSave.BuyGem();
		Assert.Equal((1, 1500), (game.gameSave.Gems, game.gameSave.Gold));
		game.gameSave.BuyBeatRoom();
		Assert.Equal("500", game.uiShopPlayerGold.text);
		Assert.False(game.uiShopBeatLevel.interactable);
		Assert.True(game.gameSave.RoomStats[0, 0].Beaten && game.gameSave.RoomStats[0, 1].Unlocked);
		// The purchases are in PlayerPrefs straight away, before the shop is left.
		Assert.Equal((500, 1, 1, 1), (PlayerPrefs.GetInt("gold"), PlayerPrefs.GetInt("gems"), PlayerPrefs.GetInt("world0room0beaten"), PlayerPrefs.GetInt("world0room1unlocked")));
		game.uiButtonLeaveShop();
		Assert.Equal(CGame.eGameState.MAP, game.GameState);
		Assert.True(game.uiMapObj.activeSelf && !game.uiShopObj.activeSelf);

		// Short of gold, both buttons are disabled and say why.
		game.uiButtonShop();
		Assert.False(game.uiShopBuyGem.interactable || game.uiShopBeatLevel.interactable);
		Assert.True(game.uiShopMsgBuyGemObj.activeSelf && game.uiShopMsgBuyLevelObj.activeSelf);
		Assert.Equal("Already Beat", game.uiShopMsgBuyLevelText1.text);
		game.uiButtonLeaveShop();
		// Selecting room 2 on the map changes the room message to lack of gold, and the shop then
		// returns to MAPROOM because that is where it was opened.
		game.uiButtonMapRoom(2);
		game.uiButtonShop();
		Assert.Equal("Not Enough", game.uiShopMsgBuyLevelText1.text);
		game.uiButtonLeaveShop();
		Assert.Equal(CGame.eGameState.MAPROOM, game.GameState);
	}

	[Fact]
	public void ALockedAreaOpensItsUnlockScreenAndUnlockingSpendsGemsSavesAndOpensItsMap()
	{
		CGame game = AtMainMenu();
		game.uiButtonOverworld();
		Assert.True(game.uiOverworldIceLockedObj.activeSelf);
		game.uiButtonSelectArea(1);
		Assert.Equal(CGame.eGameState.UNLOCKAREA, game.GameState);
		// The frozen area costs 250 gems, so 300 is enough and leaves 50 afterwards.
		Assert.Equal("250:", game.uiUnlockAreaCostText[0].text);
		Assert.True(game.uiUnlockAreaLockedObj.activeSelf && !game.uiUnlockAreaUnlockObj.activeSelf);
		// The overworld button takes the unlock screen back to the overworld without spending
		// anything.
		game.uiButtonOverworld();

		game.gameSave.Gems = 300;
		game.uiButtonSelectArea(1);
		Assert.True(game.uiUnlockAreaUnlockObj.activeSelf);
		game.uiButtonUnlockArea();
		Assert.Equal(CGame.eGameState.OVERWORLD, game.GameState);
		Assert.Equal((50, 50, 1), (game.gameSave.Gems, PlayerPrefs.GetInt("gems"), PlayerPrefs.GetInt("world1unlocked")));
		Assert.True(game.uiOverworldIceStatsObj.activeSelf && !game.uiOverworldIceLockedObj.activeSelf);
		Assert.Contains("achievement_unlock_frozen_area", SA_Singleton<GooglePlayManager>.instance.Unlocked);
		game.uiButtonSelectArea(1);
		Assert.Equal(CGame.eGameState.MAP, game.GameState);
		Assert.Equal("Frozen", game.uiMapTitleText01.text);
	}

	[Fact]
	public void SelectingAMapRoomAndSteppingShowTheRoomsStats()
	{
		CGame game = AtMainMenu();
		game.gameSave.DoBeatRoom(0, 0);
		game.gameSave.RoomStats[0, 0].Score = 11550;
		ToMap(game);
		// Beating room 0 unlocks only room 2, so selecting room 3 leaves the game on the map.
		game.uiButtonMapRoom(3);
		Assert.Equal(CGame.eGameState.MAP, game.GameState);
		game.uiButtonMapRoom(1);
		Assert.Equal(CGame.eGameState.MAPROOM, game.GameState);
		CMenuRoomStats stats = game.uiStatsObj.GetComponent<CMenuRoomStats>();
		Assert.True(game.uiStatsObj.activeSelf && game.mapRooms[0].bgObject.activeSelf);
		Assert.Equal(("Room 1", "11,550"), (stats.title1Text.text, stats.scoreText[0].text));
		// Room 1 has no room before it, so its previous button is dimmed to an alpha of 0.3.
		Assert.Equal(0.3f, stats.buttonsRoom.FindChild("previous").GetComponent<UnityEngine.UI.Image>().color.a);
		game.uiButtonNext();
		Assert.Equal(("Room 2", "0", "Speedrun\n09.00"), (stats.title1Text.text, stats.scoreText[0].text, stats.challengeTimeText[0].text));
		Assert.True(game.mapRooms[1].bgObject.activeSelf && !game.mapRooms[0].bgObject.activeSelf);
		// Room 3 is still locked, so this Next leaves the selection on room 2 and Previous goes
		// back to Room 1.
		game.uiButtonNext();
		Assert.Equal(2, game.CurrentRoom);
		game.uiButtonPrevious();
		Assert.Equal("Room 1", stats.title1Text.text);
	}

	[Fact]
	public void DraggingScrollsTheMap()
	{
		CGame game = AtMainMenu();
		ToMap(game);
		float top = game.uiMapPathRectXform.anchoredPosition3D.y;
		for (int i = 0; i <= 4; i++)
		{
			// Five touches move from y 1200 down to 800, one Began and then four Moved, each held
			// for 0.05 s (3 frames), 400 pixels in all.
			Input.SetTouches(new Touch { position = new Vector2(540, 1200 - 100 * i), phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved });
			StubEngine.Run(0.05f);
		}
		// 400 of the screen's 1920 pixels down are 8.33 of the 40 units it shows; let go, the map slides on.
		float dragged = game.uiMapPathRectXform.anchoredPosition3D.y;
		Assert.InRange(top - dragged, 8.3f, 8.4f);
		// No touches means the finger has been lifted.
		Input.SetTouches();
		StubEngine.Run(0.5f);
		Assert.True(game.uiMapPathRectXform.anchoredPosition3D.y < dragged);
	}

	[Fact]
	public void LeavingARoomTalliesItsSummarySavesItAndSubmitsAndRecordsIt()
	{
		// Online, so the ad check lets the room load (see the ad check fact below).
		CGame game = AtMainMenu(online: true);
		ToMap(game);
		PlayRoom1(game, 120);

		CGameSave.CRoomStats room = game.gameSave.RoomStats[0, 0];
		float time = game.RoomMilliseconds;
		Assert.Equal(time, room.TimeFloat);
		// Worked example: a run of 12000 ms scores (60000 - 12000) / 10 + 30 * 200 = 4800 + 6000 =
		// 10800.
		Assert.Equal((int)((60000 - time) / 10) + 30 * 200, room.Score);
		Assert.True(room.Beaten && room.GotStar1 && !room.GotStar2 && room.GotStar3 && game.gameSave.RoomStats[0, 1].Unlocked);
		// The gem taken on the way and one per star.
		Assert.Equal((120, 3), (game.gameSave.Gold, game.gameSave.Gems));
		Assert.Equal((room.Score, 1, 1), (PlayerPrefs.GetInt("world0room0score"), PlayerPrefs.GetInt("world0room0sGotStar3"), PlayerPrefs.GetInt("world0room1unlocked")));
		CMenuRoomStats stats = game.uiStatsObj.GetComponent<CMenuRoomStats>();
		Assert.Equal(room.Score.ToString("#,#"), stats.scoreText[0].text);

		GooglePlayManager play = SA_Singleton<GooglePlayManager>.instance;
		// The room's score goes both to the area's challenge board and to the total board, and the
		// area's total time goes to the time board as a long.
		Assert.Equal(room.Score, play.Scores["leaderboard_molten_challenge_score"]);
		Assert.Equal(room.Score, play.Scores["leaderboard_challenge_total_score"]);
		Assert.Equal((long)game.gameSave.AreaStats[0].TotalTime, play.Scores["leaderboard_molten_challenge_time"]);
		Assert.Equal((1, 1), (play.Steps["achievement_escape_from_50_molten_rooms"], play.Steps["achievement_beat_speedrun_in_50_molten_rooms"]));

		// The replay, recorded from loading, stops once the summary takes input.
		StubEngine.Run(1.6f);
		Assert.Equal((1, room.Score), (Everyplay.Metadata["room"], Everyplay.Metadata["score"]));
		Assert.True(stats.buttonMovie.activeSelf);
		game.uiButtonPlayMovie();
		game.uiButtonWatchReplays();
		Assert.Equal((1, 1), (Everyplay.Plays, Everyplay.Shows));

		// A replay under the best score: the score is tallied and the best shown and kept.
		room.Score = 99999;
		PlayRoom1(game);
		// Six seconds let the summary finish its tally.
		StubEngine.Run(6);
		CMenuRoomSummary summary = game.uiRoomSummaryObj.GetComponent<CMenuRoomSummary>();
		Assert.Equal("Best: 99,999", summary.highScoreText[0].text);
		Assert.Equal(99999, room.Score);
	}

	[Fact]
	public void EveryThirdRoomSummaryShowsAnAdWhileAdsAreOn()
	{
		CGame game = AtMainMenu(online: true);
		// Music is switched off before the runs so that the fact can check the ad does not switch
		// it back on.
		game.uiButtonToggleMusic();
		ToMap(game);
		for (int run = 1; run <= 3; run++)
		{
			PlayRoom1(game);
			StubEngine.Run(1.6f);
			// The ad shows only on the third summary, never on the first two.
			Assert.Equal(run == 3 ? 1 : 0, HZVideoAd.Shown.Count);
		}
		Assert.Equal("default", HZVideoAd.Shown[0]);
		// The music switched off stays off after the ad.
		Assert.All(new[] { "Menu Music", "Interlude Music" }, name => Assert.Equal(0f, StubEngine.Find(name).GetComponent<AudioSource>().volume));
	}

	[Fact]
	public void AnUnpaidRemoveAdsPurchaseFailsAndKeepsTheAds()
	{
		CGame game = AtMainMenu();
		game.uiButtonIAP();
		// Purchases are not approved here, so this one fails.
		game.ServMan.RemoveAds(2);
		Assert.True(game.uiIapContactingObj.activeSelf);
		// The purchase answer is an action queued with StubEngine.Later, and it only runs at the
		// start of the next frame.
		StubEngine.Frame();
		Assert.Equal("Product Purchase Failed", AndroidMessage.Last.title);
		Assert.Equal(CGame.eGameState.MAIN, game.GameState);
		Assert.True(game.gameSave.AdsOn && game.uiMainRemoveAdsObj.activeSelf);
	}

	[Fact]
	public void AnApprovedRemoveAdsPurchaseRemovesTheAdsForGood()
	{
		string prefs = NewPrefs();
		CGame game = AtMainMenu(prefs);
		// Purchases from here on are approved.
		AndroidInAppPurchaseManager.TestApprovePurchases = true;
		game.uiButtonIAP();
		game.ServMan.RemoveAds(1);
		StubEngine.Frame();
		Assert.Equal(CGame.eGameState.MAIN, game.GameState);
		Assert.False(game.gameSave.AdsOn || game.uiMainRemoveAdsObj.activeSelf);
		// Restarting on the same prefs shows that the purchase was saved.
		game = AtMainMenu(prefs);
		Assert.False(game.gameSave.AdsOn || game.uiMainRemoveAdsObj.activeSelf);
	}

	[Fact]
	public void TheAdCheckOffersToRemoveAdsOfflineAndLetsTheRoomLoadOnline()
	{
		// Offline, with ads on, Load stops at the ad check and the state stays at MAPROOM.
		CGame game = AtMainMenu();
		ToMap(game);
		game.uiButtonMapRoom(1);
		game.uiButtonLoad();
		Assert.Equal(CGame.eGameState.MAPROOM, game.GameState);
		Assert.True(game.uiAdCheckObj.activeSelf);
		game.AdCheckBuyRemove();
		Assert.Equal(CGame.eGameState.IAP, game.GameState);
		Assert.False(game.uiAdCheckObj.activeSelf);

		game = AtMainMenu(online: true);
		ToMap(game);
		game.uiButtonMapRoom(1);
		game.uiButtonLoad();
		Assert.Equal(CGame.eGameState.LOADING, game.GameState);
		Assert.False(game.uiAdCheckObj.activeSelf);
	}

	[Fact]
	public void TheRatePromptsAnswerIsKept()
	{
		string prefs = NewPrefs();
		CGame game = AtMainMenu(prefs);
		Assert.True(game.ServMan.ShowRateUs());
		// Remind later keeps the prompt coming back; rated turns it off for good, which the
		// restart below confirms.
		AndroidRateUsPopUp.Last.Answer(AndroidDialogResult.REMIND);
		Assert.True(game.ServMan.ShowRateUs());
		AndroidRateUsPopUp.Last.Answer(AndroidDialogResult.RATED);
		game = AtMainMenu(prefs);
		Assert.False(game.ServMan.ShowRateUs());
	}

	[Fact]
	public void ShareAndLeaderboardButtonsReachTheServices()
	{
		CGame game = AtMainMenu();
		game.ServMan.ShowShare();
		// The share is finished in the next frame; its screenshot is 1080 by 1920, the size of the
		// screen.
		StubEngine.Frame();
		Assert.Equal("Share your accomplishment!", AndroidSocialGate.LastCaption);
		Assert.EndsWith(game.gameSave.androidStoreLink, AndroidSocialGate.LastMessage);
		Assert.Equal((1080, 1920), (AndroidSocialGate.LastImage.width, AndroidSocialGate.LastImage.height));
		game.ServMan.ShowLeaderboards();
		game.ServMan.ShowChallengeSagaAreaLeaderboard();
		game.ServMan.ShowSpecialLeaderboard();
		game.ServMan.ShowDefaultRogueLeaderboard();
		// The general leaderboard button passes an empty id, and each of the other buttons passes
		// its own board.
		Assert.Equal(new[] { "", "leaderboard_molten_challenge_score", "leaderboard_molten_special_room_score", "leaderboard_molten_freerun_score" },
			SA_Singleton<GooglePlayManager>.instance.ShownLeaderBoards);
	}

	[Fact]
	public void RedeemedCodesGiveEachRewardAndKeepIt()
	{
		string prefs = NewPrefs();
		CGame game = AtMainMenu(prefs, online: true);
		game.uiButtonSpellsGet();
		int spells = game.RogueMode.SpellSelect.spells.Count;
		Redeem(game, "SPELLS");
		Redeem(game, "GEMS");
		Redeem(game, "GOLD");
		Redeem(game, "NOADS");
		Redeem(game, "ROOMS");
		Assert.Equal("+2!", game.RogueMode.SpellGet.summaryPrizeSpellsText[0].text);

		// This restart is offline, so all of these values come from prefs saved by the redeems and
		// not from the feed.
		game = AtMainMenu(prefs);
		Assert.Equal((spells + 2, 10, 5000, false), (game.RogueMode.SpellSelect.spells.Count, game.gameSave.Gems, game.gameSave.Gold, game.gameSave.AdsOn));
		// The ROOMS code beats and unlocks rooms 1 to 4 of area 0, but not room 0, and it does not
		// unlock room 5.
		Assert.True(Enumerable.Range(1, 4).All(r => game.gameSave.RoomStats[0, r].Beaten && game.gameSave.RoomStats[0, r].Unlocked));
		Assert.False(game.gameSave.RoomStats[0, 0].Beaten || game.gameSave.RoomStats[0, 5].Unlocked);
	}

	[Fact]
	public void ExpiredUnknownUsedAndLockedAreaCodesAreRefused()
	{
		CGame game = AtMainMenu(online: true);
		game.uiButtonSpellsGet();
		CRogueSpellGet lotto = game.RogueMode.SpellGet;
		Redeem(game, "OLDCODE");
		Assert.True(lotto.redeemCodeExpiredObj.activeSelf);
		Redeem(game, "NOSUCHCODE");
		Assert.True(lotto.redeemCodeInvalidObj.activeSelf);
		Redeem(game, "FROZEN");
		Assert.True(lotto.redeemCodeAreaLockedObj.activeSelf);
		// A code refused because its area is locked is not marked as used, so it can still be
		// redeemed once the area is open.
		Assert.DoesNotContain("FROZEN", game.gameSave.UsedCodes);
		Redeem(game, "GEMS");
		// A code that works closes the form after its prize; a second try of the same code shows
		// it has been used, and the gems stay at 10.
		Assert.False(lotto.redeemCodeObj.activeSelf);
		Redeem(game, "GEMS");
		Assert.True(lotto.redeemCodeUsedObj.activeSelf);
		Assert.Equal(10, game.gameSave.Gems);
	}
}
