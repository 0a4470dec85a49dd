/*
 * Runs the whole game from one MonoBehaviour through a single state machine. setState records the
 * outgoing state, then hides that screen's panels and starts the sounds, music, recording and UI
 * for the new one. FixedUpdate runs the per-step work of whichever state is current, including
 * timers that move to the next state. Puzzle rooms are read from XML level assets into a fixed 5
 * by 9 grid of world positions, and each spawned object is kept in shared lists so Unload can
 * destroy a room in one pass. Rogue mode reuses the same grid, HUD and in-room states but hands
 * loading, pausing and summaries to the rogue-mode component, which Start fetches from this
 * GameObject along with the save, sound, music and service components.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class CGame : MonoBehaviour
{
	/// <summary>
	/// The menu and loading states come first, then the in-room states from ENTERING to
	/// ROOMSUMMARY, which both modes share, with setState branching on isRogue inside them.
	/// UNLOCKINGAREA has no entry work and no per-step work in this class.
	/// </summary>
	public enum eGameState
	{
		SPLASH, MAIN, SETTINGS, SHOP, IAP, OVERWORLD, UNLOCKAREA, UNLOCKINGAREA, MAP, MAPROOM, LOADING, ROGUE_SPELLGET, ROGUE_OVERWORLD, ROGUE_SPELLSELECT, ROGUE_LOADING,
		ENTERING, RUNNING, PAUSED, FIGHTING, OPENING, PICKINGUP, SLIDING, DYING, DEAD, EXITING, ROOMSUMMARY
	};
	
	// - Game variables ------------------------------------------------------------------------

	public Camera gameCamera;
	/// <summary>
	/// Turned on in Start just before the splash state is entered.
	/// </summary>
	public GameObject cameraMask;
	public Canvas canvas;

	// - UI variables --------------------------------------------------------------------------

	// Splash
	public GameObject uiSplashObj;

	// Main
	public GameObject uiMainObj;
	
	/// <summary>
	/// Shown on MAIN only while gameSave.AdsOn is true; the shop has its own remove-ads object with
	/// the same rule.
	/// </summary>
	public GameObject uiMainRemoveAdsObj;
	
	/// <summary>
	/// Score and time labels each come as three Text components, and setState copies the first
	/// one's string into the other two.
	/// </summary>
	public Text uiMainAdventureScoreText;
	public Text uiMainAdventureScoreText2;
	public Text uiMainAdventureScoreText3;

	public Text uiMainAdventureTimeText;
	public Text uiMainAdventureTimeText2;
	public Text uiMainAdventureTimeText3;
	
	/// <summary>
	/// Filled through setUiText, which writes one string into every element of the array.
	/// </summary>
	public Text[] uiMainGemsText;
	public Text[] uiMainGoldText;

	// Ad check
	public GameObject uiAdCheckObj;

	// Settings
	public GameObject uiSettingsObj;
	
	/// <summary>
	/// Overlay that marks music as off; updateSettingsMusicText shows it whenever gameSave.MusicOn
	/// is not 1.
	/// </summary>
	public GameObject uiSettingsMusicBlockedObj;
	public GameObject uiSettingsSfxBlockedObj;
	
	/// <summary>
	/// One left and right arrow pair per sensitivity level; updateSettingsSensitivityText hides all
	/// six and then shows the pair for gameSave.Sensitivity, where 0 is low, 1 is medium and any
	/// other value is high.
	/// </summary>
	public GameObject uiSettingsArrowLeftHighObj;
	public GameObject uiSettingsArrowLeftMedObj;
	public GameObject uiSettingsArrowLeftLowObj;
	public GameObject uiSettingsArrowRightHighObj;
	public GameObject uiSettingsArrowRightMedObj;
	public GameObject uiSettingsArrowRightLowObj;
	
	// Shop
	public GameObject uiShopObj;

	public GameObject uiShopRemoveAdsObj;

	/// <summary>
	/// Made non-interactive and greyed out on SHOP entry whenever gameSave.Gold is below
	/// gameSave.gemCost.
	/// </summary>
	public Button uiShopBuyGem;
	
	public Image uiShopBuyGemGemImage;
	public Image uiShopBuyGemGemImage2;
	public Text uiShopBuyGemText;
	public Text uiShopBuyGemText2;
	public Text uiShopBuyGemText3;
	public Image uiShopBuyGemGoldImage;
	public Image uiShopBuyGemGoldImage2;
	public Text uiShopBuyGemCost;
	public Text uiShopBuyGemCost2;
	public Text uiShopBuyGemCost3;

	/// <summary>
	/// Message shown on SHOP entry in place of a usable gem purchase when gold is short.
	/// </summary>
	public GameObject uiShopMsgBuyGemObj;

	/// <summary>
	/// Beat-level purchase; hidden in rogue mode and otherwise shown only when the shop was entered
	/// from MAP, MAPROOM, PAUSED or DEAD, the states where a single room is in context.
	/// </summary>
	public Button uiShopBeatLevel;

	public Text uiShopBeatLevelText;
	public Text uiShopBeatLevelText2;
	public Text uiShopBeatLevelText3;
	public Image uiShopBeatLevelGoldImage;
	public Image uiShopBeatLevelGoldImage2;
	public Text uiShopBeatLevelCost;
	public Text uiShopBeatLevelCost2;
	public Text uiShopBeatLevelCost3;

	/// <summary>
	/// Panel explaining a disabled beat-level button; its three texts receive either "Already Beat"
	/// or "Not Enough".
	/// </summary>
	public GameObject uiShopMsgBuyLevelObj;

	public Text uiShopMsgBuyLevelText1;
	public Text uiShopMsgBuyLevelText2;
	public Text uiShopMsgBuyLevelText3;

	public Text uiShopPlayerGems;
	public Text uiShopPlayerGems2;
	public Text uiShopPlayerGems3;

	public Text uiShopPlayerGold;
	public Text uiShopPlayerGold2;
	public Text uiShopPlayerGold3;

	// IAP
	public GameObject uiIapObj;
	
	/// <summary>
	/// Filled on IAP entry with the store's currency code and price; a product whose details are
	/// not available yet leaves its labels as they were.
	/// </summary>
	public Text uiIapPrice01Text;
	public Text uiIapPrice01Text2;
	public Text uiIapPrice01Text3;
	
	public Text uiIapPrice02Text;
	public Text uiIapPrice02Text2;
	public Text uiIapPrice02Text3;
	
	public Text uiIapPrice03Text;
	public Text uiIapPrice03Text2;
	public Text uiIapPrice03Text3;
	
	public Text uiIapPrice04Text;
	public Text uiIapPrice04Text2;
	public Text uiIapPrice04Text3;
	
	public Text uiIapPrice05Text;
	public Text uiIapPrice05Text2;
	public Text uiIapPrice05Text3;
	
	public GameObject uiIapRestoreButtonObj;
	/// <summary>
	/// Hidden on every IAP entry.
	/// </summary>
	public GameObject uiIapContactingObj;
	/// <summary>
	/// Rotated by -225 degrees per second of fixed time on every FixedUpdate step while the state
	/// is IAP.
	/// </summary>
	public RectTransform uiIapClockRectXform;
	
	// Rogue overworld
	public GameObject uiRogueOverworldObj;

	// Overworld
	public GameObject uiOverworldObj;

	/// <summary>
	/// Hidden while the unlock screen is up and shown again when OVERWORLD is re-entered from
	/// UNLOCKAREA.
	/// </summary>
	public GameObject uiOverworldBackObj;
	
	public Text uiOverworldGemsText;
	public Text uiOverworldGemsText2;
	public Text uiOverworldGemsText3;

	public Text uiOverworldGoldText;
	public Text uiOverworldGoldText2;
	public Text uiOverworldGoldText3;

	// Lava

	public Text[] uiOverworldLavaRoomsText;
	/// <summary>
	/// Area 0 has no locked panel, so its stat arrays are filled on every OVERWORLD entry; areas 1
	/// to 3 are filled only once unlocked.
	/// </summary>
	public Text[] uiOverworldLavaChallengesText;
	public Text[] uiOverworldLavaScoreText;
	public Text[] uiOverworldLavaTimeText;

	// Ice

	public GameObject uiOverworldIceLockedObj;
	/// <summary>
	/// Cost label, written with a trailing colon, shown while area 1 is locked; once unlocked the
	/// stats object is shown and the locked object hidden.
	/// </summary>
	public Text[] uiOverworldIceCostText;
	public GameObject uiOverworldIceStatsObj;

	public Text[] uiOverworldIceRoomsText;
	public Text[] uiOverworldIceChallengesText;
	public Text[] uiOverworldIceScoreText;
	public Text[] uiOverworldIceTimeText;

	// Metal

	public GameObject uiOverworldMetalLockedObj;
	/// <summary>
	/// Same locked and stats pairing as the ice fields, for area 2.
	/// </summary>
	public Text[] uiOverworldMetalCostText;
	public GameObject uiOverworldMetalStatsObj;

	public Text[] uiOverworldMetalRoomsText;
	public Text[] uiOverworldMetalChallengesText;
	public Text[] uiOverworldMetalScoreText;
	public Text[] uiOverworldMetalTimeText;

	// Magic

	public GameObject uiOverworldMagicLockedObj;
	/// <summary>
	/// Same locked and stats pairing again, for area 3.
	/// </summary>
	public Text[] uiOverworldMagicCostText;
	public GameObject uiOverworldMagicStatsObj;

	public Text[] uiOverworldMagicRoomsText;
	public Text[] uiOverworldMagicChallengesText;
	public Text[] uiOverworldMagicScoreText;
	public Text[] uiOverworldMagicTimeText;

	// Unlocking area
	public GameObject uiUnlockAreaObj;

	public Text uiUnlockAreaTitleText01;
	public Text uiUnlockAreaTitleText02;
	public Text uiUnlockAreaTitleText03;
	/// <summary>
	/// UNLOCKAREA writes the selected area's UnlockCost followed by a colon into each element.
	/// </summary>
	public Text[] uiUnlockAreaCostText;

	/// <summary>
	/// Exactly one of these two is active: the unlock object when gameSave.Gems covers the selected
	/// area's cost, the locked object otherwise.
	/// </summary>
	public GameObject uiUnlockAreaUnlockObj;
	public GameObject uiUnlockAreaLockedObj;
	
	// Map
	public GameObject uiMapObj;

	public GameObject uiMapBackButtonObj;

	/// <summary>
	/// Its anchored y is the map scroll offset; ScrollMap keeps it between -274.6273 and -3.203325,
	/// and MAP entry sets it from roomScrollPositions.
	/// </summary>
	public RectTransform uiMapPathRectXform;
	/// <summary>
	/// Must hold children named room001 to room050; initializeMap parents one map-room instance
	/// under each.
	/// </summary>
	public Transform uiMapRoomsParentXform;
	public GameObject pfbUiMapRoom;
	
	/// <summary>
	/// These image arrays are tinted with the current area's colours only when MAP is entered from
	/// OVERWORLD.
	/// </summary>
	public Image[] uiMapBoundaries;
	public Image[] uiMapSubImages;
	public Image[] uiMapBaseImages;
	public Image[] uiMapMiddleImages;
	public Image[] uiMapTopImages;

	/// <summary>
	/// Both overlays and the boundaries take the area's top colour.
	/// </summary>
	public Image uiMapOverlayTop;
	public Image uiMapOverlayBottom;

	public Text uiMapTitleText01;
	public Text uiMapTitleText02;
	public Text uiMapTitleText03;
	/// <summary>
	/// Stats of CurrentWorld, rewritten on every MAP entry.
	/// </summary>
	public Text[] uiMapRoomsText;
	public Text[] uiMapChallengesText;
	public Text[] uiMapScoreText;
	public Text[] uiMapTimeText;
	
	public Text[] uiMapGemsText;
	public Text[] uiMapGoldText;

	/// <summary>
	/// Room stats panel driven by CMenuRoomStats; shown in MAPROOM and, in puzzle mode, on pause,
	/// on death and after a room summary.
	/// </summary>
	public GameObject uiStatsObj;
	
	// Rogue pause
	public GameObject uiRoguePauseObj;

	// Rogue spell select
	public GameObject uiRogueSpellSelectObj;
	
	// Rogue spell get
	public GameObject uiRogueSpellGetObj;

	// Loading
	public GameObject uiLoadingObj;
	/// <summary>
	/// Spun at -200 degrees per second while LOADING runs its one-second screen.
	/// </summary>
	public RectTransform uiLoadingSpiralRectXform;
	/// <summary>
	/// Tinted with per-world colours on LOADING entry.
	/// </summary>
	public Image uiLoadingBgImage;
	public Image uiLoadingSpiralImage;
	public Text uiLoadingText;
	
	// Rogue loading
	public GameObject uiRogueLoadingObj;
	/// <summary>
	/// FixedUpdate raises and lowers only this image's alpha during ROGUE_LOADING.
	/// </summary>
	public Image uiRogueLoadingBgImage;
	
	// HUD
	public GameObject uiHudObj;
	/// <summary>
	/// ENTERING turns on exactly one of the puzzle and rogue HUD variants, chosen by isRogue.
	/// </summary>
	public GameObject uiHudPuzzleObj;
	public GameObject uiHudRogueObj;
	public Transform uiHudPlayerXform;
	public Transform uiHudEntitiesXform;
	/// <summary>
	/// Parent for floating messages made by createUiHudMsg.
	/// </summary>
	public Transform uiHudMsgsXform;
	/// <summary>
	/// Parent for popups made by createUiHudPopup, such as the ten-second warning.
	/// </summary>
	public Transform uiHudPopupsXform;
	/// <summary>
	/// Room timer text; updateUiHudTime rewrites it on each in-room step in puzzle mode, and
	/// ENTERING resets it to "00.00".
	/// </summary>
	public Text uiHudTime;
	/// <summary>
	/// Backgrounds sized for one, two and three digit room numbers; ENTERING shows one of them.
	/// </summary>
	public GameObject uiHudRoomBg1;
	public GameObject uiHudRoomBg2;
	public GameObject uiHudRoomBg3;
	public Text uiHudRoom;
	public GameObject pfbUiHudMsg;
	public GameObject pfbUiHudPopup;

	// Summary
	public GameObject uiRoomSummaryObj;
	
	// Rogue summary
	public GameObject uiRogueSummaryObj;

	// - Level variables -----------------------------------------------------------------------

	public GameObject[] pfbLevelDataObjects;
	
	public CPlayer player;

	/// <summary>
	/// Wall segments per side; Load picks the entrance and exit by side name and index from the
	/// level file, and Start gives each segment's enter and exit triggers a reference to this game.
	/// </summary>
	public CWall[] wallTop;
	public CWall[] wallBottom;
	public CWall[] wallLeft;
	public CWall[] wallRight;
	
	/// <summary>
	/// Indexed by prop flag number minus one, so detailProp01 uses element 0 and detailProp16 uses
	/// element 15.
	/// </summary>
	public GameObject[] pfbProps;

	/// <summary>
	/// For each wall-prop flag on a tile, one prefab is chosen at random from the matching side's
	/// array.
	/// </summary>
	public GameObject[] pfbPropsTop;
	public GameObject[] pfbPropsBottom;
	public GameObject[] pfbPropsLeft;
	public GameObject[] pfbPropsRight;

	/// <summary>
	/// Reset on room entry and when leaving rooms; toggleSnow only lets them run in world 1.
	/// </summary>
	public CSnow[] snowObjs;

	// -----------------------------------------------------------------------------------

	public GameObject pfbTileGround;
	public GameObject pfbTileBlock;
	
	public GameObject pfbTileHazard;
	public GameObject pfbTilePit;
	public GameObject pfbTileIceHole;
	public GameObject pfbTileIceCracked;
	public GameObject pfbTileIceSlick;
	public GameObject pfbTileIceDrop;
	public GameObject pfbTileGadgetSpikes;
	public GameObject pfbTileGadgetSwitch;

	public GameObject pfbPickupAxe;
	public GameObject pfbPickupRockets;

	public GameObject pfbPickupWarp1;
	public GameObject pfbPickupWarp2;
	public GameObject pfbPickupWarp3;

	public GameObject pfbPickupPulse;

	public GameObject pfbTurretTop;
	public GameObject pfbTurretBottom;
	public GameObject pfbTurretLeft;
	public GameObject pfbTurretRight;

	/// <summary>
	/// Chests come from editorBreakable tiles; crate, case and gift are the random spawns for
	/// worlds 0, 2 and 3.
	/// </summary>
	public GameObject pfbBreakableChest;
	public GameObject pfbBreakableCrate;
	public GameObject pfbBreakableCase;
	public GameObject pfbBreakableGift;

	public GameObject pfbPickupHealth;
	public GameObject pfbPickupsCoins;
	public GameObject pfbPickupCrystals;
	public GameObject pfbPickupRubies;

	public GameObject pfbPickupGem;

	/// <summary>
	/// Spawned for the editorEnemy tile types; the same types ending in Warp only record a position
	/// in enemyWarps.
	/// </summary>
	public GameObject pfbEnemyEasy;
	public GameObject pfbEnemyMedium;
	public GameObject pfbEnemyHard;
	public GameObject pfbEnemyBoss;
	
	/// <summary>
	/// Returned by GetPrefab for the editorWall tile types.
	/// </summary>
	public GameObject pfbWallCornerNE;
	public GameObject pfbWallCornerSE;
	public GameObject pfbWallCornerSW;
	public GameObject pfbWallCornerNW;
	public GameObject pfbWallHoriz;
	public GameObject pfbWallHorizLeft;
	public GameObject pfbWallHorizRight;
	public GameObject pfbWallVert;
	public GameObject pfbWallVertTop;
	public GameObject pfbWallVertBottom;

	// - Game Variables ---------------------------------------------------------------------------------

	private CGame.eGameState gameState = CGame.eGameState.MAIN;
	
	/// <summary>
	/// The state that was active before the latest setState call. Entry code branches on it to
	/// decide which panel to hide, and uiButtonBack returns to it.
	/// </summary>
	private CGame.eGameState previousState;

	/// <summary>
	/// Where uiButtonContinue resumes. It is written only when PAUSED is entered from a state other
	/// than SETTINGS or SHOP, so visiting those screens from the pause menu does not overwrite it.
	/// </summary>
	private CGame.eGameState prePauseState = CGame.eGameState.MAIN;

	/// <summary>
	/// Where uiButtonLeaveShop returns. Entering the shop from IAP leaves it unchanged, so going
	/// shop, IAP, shop still returns to the screen that first opened the shop.
	/// </summary>
	private CGame.eGameState preShopState = CGame.eGameState.OVERWORLD;

	/// <summary>
	/// Written when ROGUE_SPELLGET is entered from MAIN or ROGUE_SPELLSELECT; entering from SHOP
	/// keeps the earlier value.
	/// </summary>
	private CGame.eGameState preSpellGetState = CGame.eGameState.MAIN;

	/// <summary>
	/// Area index from 0 to 3. It selects level data, colours, music and world-specific rules, such
	/// as snow and the player's cold handling in world 1.
	/// </summary>
	[HideInInspector]
	public int CurrentWorld;
	
	/// <summary>
	/// One-based room number from 1 to 50; every per-room array in this class is indexed with
	/// CurrentRoom - 1.
	/// </summary>
	[HideInInspector]
	public int CurrentRoom;

	/// <summary>
	/// Set to CurrentRoom each time the stats panel is first filled for a room on pause, death or
	/// summary.
	/// </summary>
	[HideInInspector]
	public int RoomOnInitialRoomStatsDisplay;

	[HideInInspector]
	public CSoundManager SoundManager;
	
	[HideInInspector]
	public CSimpleMusicManager MusicManager;

	[HideInInspector]
	public CRoomAssetManager RoomAssetManager;
	
	[HideInInspector]
	public CRogueMode RogueMode;

	[HideInInspector]
	public CGameSave gameSave;
	
	/// <summary>
	/// One inactive instance per level-data prefab, indexed by world; Load looks up a child named
	/// level plus three digits in the current world's instance.
	/// </summary>
	private Transform[] levelDataObjects;

	/// <summary>
	/// Everything spawned for the current room, including HUD messages and popups; Unload destroys
	/// each entry and clears the list.
	/// </summary>
	[HideInInspector]
	public List<GameObject> objects = new List<GameObject>();

	/// <summary>
	/// Live projectiles; Unload destroys their GameObjects and clears the list.
	/// </summary>
	[HideInInspector]
	public List<CProjectile> projectiles = new List<CProjectile>();

	/// <summary>
	/// Objects a switch can toggle, added by Load and the Create methods when a tile is flagged
	/// switchable. Each is also in objects, so Unload only clears this list.
	/// </summary>
	[HideInInspector]
	public List<GameObject> switchables = new List<GameObject>();

	/// <summary>
	/// Filled by CreateEnemy and cleared by Unload.
	/// </summary>
	[HideInInspector]
	public List<CEnemy> enemies = new List<CEnemy>();

	/// <summary>
	/// Fifty map-room components, indexed by room number minus one.
	/// </summary>
	[HideInInspector]
	public CMapRoom[] mapRooms;

	/// <summary>
	/// Set by Load from the level file. entrance stays null until the first puzzle room loads,
	/// which LOADING checks before calling Unload.
	/// </summary>
	private CWall entrance;
	private CWall exit;

	/// <summary>
	/// World positions for the room grid, read as tiles[column, row]: 5 columns by 9 rows, 4 units
	/// apart.
	/// </summary>
	[HideInInspector]
	public Vector3[,] tiles;
	
	/// <summary>
	/// Positions recorded from warp tiles, indexed by CEnemy.eEnemyType; Unload leaves them as they
	/// are.
	/// </summary>
	[HideInInspector]
	public Vector3[] enemyWarps;

	/// <summary>
	/// The float fields here hold Time.time deadlines that setState sets on entering a state and
	/// FixedUpdate compares against.
	/// </summary>
	private float splashEndTime;
	private float loadEndTime;
	/// <summary>
	/// Whether the current ROGUE_LOADING pass has loaded its room yet; reset on each entry.
	/// </summary>
	private bool loadedRogue;
	/// <summary>
	/// Before loadHangTime the rogue loading screen fades in, and after loadUnHangTime it fades
	/// out.
	/// </summary>
	private float loadHangTime;
	private float loadUnHangTime;
	private float dyingEndTime;
	private float exitEndTime;
	/// <summary>
	/// After this time DEAD ducks the music in puzzle mode, and ROOMSUMMARY requests the interlude.
	/// </summary>
	private float musicDelay;
	/// <summary>
	/// The room summary buttons stay hidden until this time.
	/// </summary>
	private float roomSummaryInputDelay;
	private bool roomSummaryInputEnabled;
	/// <summary>
	/// Used to remove the HUD half a second after a pause that began during a rogue rank-up.
	/// </summary>
	private bool removedHudForRoguePauseRankup;
	private float removeHudForRoguePauseRankupDelay;

	/// <summary>
	/// Elapsed room time in milliseconds; updateUiHudTime caps it at 60000.
	/// </summary>
	private float roomMilliseconds;
	/// <summary>
	/// Counted by CreateEnemy during Load; the kill count is reset per room only in puzzle mode.
	/// </summary>
	private int numRoomEnemies;
	private int numRoomEnemiesKilled;
	
	/// <summary>
	/// True while a touch is dragging the map.
	/// </summary>
	private bool scrolling;
	/// <summary>
	/// Last raycast hit on the map, used to measure drag distance along world z.
	/// </summary>
	private Vector3 scrollPos;
	/// <summary>
	/// Map scroll per fixed step: set from the drag while touching, then decayed by 2.5 percent per
	/// step after release.
	/// </summary>
	private float scrollVelocity;

	/// <summary>
	/// Map offset for each room, so MAP entry can show the path at CurrentRoom.
	/// </summary>
	private float[] roomScrollPositions;
	/// <summary>
	/// Last room viewed per area, starting at room 1; uiButtonSelectArea restores it when the area
	/// is reopened.
	/// </summary>
	private int[] currentScrollAreaRoom;

	/// <summary>
	/// Area whose unlock screen is open.
	/// </summary>
	private int selectedLockedArea;

	/// <summary>
	/// Keeps the ten-second warning popup to one per room.
	/// </summary>
	private bool showed10SecondWarning;
	
	// -----------------------------------------------------------------------------------------
	
	private CMenuRoomStats menuRoomStats;
	private CMenuRoomSummary menuRoomSummary;

	[HideInInspector]
	public CServMan ServMan;

	/// <summary>
	/// Set once Everyplay reports that recording is available; every recording call in this class
	/// is skipped otherwise.
	/// </summary>
	private bool recordingReady;
	/// <summary>
	/// True from the recording-started event until setState clears it or the stop event runs.
	/// </summary>
	private bool recordingStarted;
	/// <summary>
	/// Set when a recording that had started has stopped; uiButtonPlayMovie plays only then.
	/// </summary>
	public bool lastRecordingCreated;

	/// <summary>
	/// Chooses rogue or puzzle behaviour in most states; uiButtonRogue sets it and
	/// uiButtonOverworld clears it before changing state.
	/// </summary>
	[HideInInspector]
	public bool isRogue;

	/// <summary>
	/// True until the first velocity sample of a drag fills the ring buffer.
	/// </summary>
	private bool scrollIsNew;
	private int scrollVelocityIndex;
	/// <summary>
	/// Ring buffer of the last ten drag velocities, averaged on release.
	/// </summary>
	private float[] scrollVelocities;

	/// <summary>
	/// Counts finished room summaries starting at 1; FixedUpdate uses it to pace the ad and rate
	/// prompts.
	/// </summary>
	private int adventureRunCounter;

	// -----------------------------------------------------------------------------------------

	[HideInInspector]
	public CGame.eGameState GameState
	{
		get
		{
			return gameState;
		}
	}

	[HideInInspector]
	public CGame.eGameState PreviousState
	{
		get
		{
			return previousState;
		}
	}

	[HideInInspector]
	public CGame.eGameState PrePauseState
	{
		get
		{
			return prePauseState;
		}
	}

	public CGame.eGameState PreSpellGetState
	{
		get
		{
			return preSpellGetState;
		}
	}

	public float RoomMilliseconds
	{
		get
		{
			return roomMilliseconds;
		}
	}
	
	public int NumRoomEnemies
	{
		get
		{
			return numRoomEnemies;
		}
	}
	
	public int NumRoomEnemiesKilled
	{
		get
		{
			return numRoomEnemiesKilled;
		}
	}
	
	public void KilledEnemy()
	{
		// Called once per enemy kill; NumRoomEnemiesKilled reads the count back.
		numRoomEnemiesKilled++;
	}

	// - Functions --------------------------------------------------------------------------------------

	void Awake()
	{
		// The grid is built column by column: x runs from -8 to 8 and z from 16 down to -16 as the
		// row goes from 0 to 8, so tiles[2, 4] is the origin and tiles[4, 8] is (8, 0, -16).
		float x = -8;
		float z = 16;

		tiles = new Vector3[5, 9];
		for (int i = 0; i < 5; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				tiles[i, j] = new Vector3(x, 0, z);
				z = z - 4;
			}
			x = x + 4;
			z = 16;
		}
		
		// The map offsets must exist before any MAP entry reads them.
		setRoomScrollPositions();

		enemyWarps = new Vector3[4];

		// Each of the four areas starts its map on room 1.
		currentScrollAreaRoom = new int[4];
		currentScrollAreaRoom[0] = 1;
		currentScrollAreaRoom[1] = 1;
		currentScrollAreaRoom[2] = 1;
		currentScrollAreaRoom[3] = 1;

		recordingReady = false;

		// These events update the recording flags below; ReadyForRecording decides whether any
		// recording is attempted at all.
		Everyplay.ReadyForRecording 	+= OnReadyForRecording;
		Everyplay.RecordingStarted 		+= OnRecordingStarted;
		Everyplay.RecordingStopped 		+= OnRecordingStopped;

		// Starts at 1, so the first summary is neither a third nor a fifteenth run.
		adventureRunCounter = 1;
	}

	void Start()
	{
		// Orthographic sort mode orders transparent objects by depth along the camera's view
		// direction.
		gameCamera.transparencySortMode = TransparencySortMode.Orthographic;
		cameraMask.SetActive(true);
		// SPLASH only touches the splash UI, so it can be entered before the managers below are
		// fetched.
		setState(CGame.eGameState.SPLASH);

		// Each level-data prefab is instantiated once and kept inactive; Load only reads the XML
		// assets held by its children.
		levelDataObjects = new Transform[pfbLevelDataObjects.Length];
		for (int i = 0; i < pfbLevelDataObjects.Length; i++)
		{
			GameObject levelDataObj = Instantiate(pfbLevelDataObjects[i]) as GameObject;
			levelDataObj.SetActive(false);
			levelDataObjects[i] = levelDataObj.transform;
		}

		// Wall triggers call back into this game, so each gets the reference before play starts.
		for (int i = 0; i < wallTop.Length; i++)
		{
			wallTop[i].triggerEnter.GetComponent<triggerEnter>().game = this;
			wallTop[i].triggerExit.GetComponent<triggerExit>().game = this;
		}
		for (int i = 0; i < wallBottom.Length; i++)
		{
			wallBottom[i].triggerEnter.GetComponent<triggerEnter>().game = this;
			wallBottom[i].triggerExit.GetComponent<triggerExit>().game = this;
		}
		for (int i = 0; i < wallLeft.Length; i++)
		{
			wallLeft[i].triggerEnter.GetComponent<triggerEnter>().game = this;
			wallLeft[i].triggerExit.GetComponent<triggerExit>().game = this;
		}
		for (int i = 0; i < wallRight.Length; i++)
		{
			wallRight[i].triggerEnter.GetComponent<triggerEnter>().game = this;
			wallRight[i].triggerExit.GetComponent<triggerExit>().game = this;
		}

		CurrentWorld = 0;
		
		// The managers are components on this same GameObject; MusicManager and RogueMode are
		// initialised before any later state uses them.
		gameSave = gameObject.GetComponent<CGameSave>();
		SoundManager = gameObject.GetComponent<CSoundManager>();
		MusicManager = gameObject.GetComponent<CSimpleMusicManager>();
		MusicManager.Initialize();
		RoomAssetManager = gameObject.GetComponent<CRoomAssetManager>();
		RogueMode = gameObject.GetComponent<CRogueMode>();
		RogueMode.Initialize();

		// Both menus receive a back-reference to this game.
		menuRoomStats = uiStatsObj.GetComponent<CMenuRoomStats>();
		menuRoomStats.InitializeMenuRoomStats(this);

		menuRoomSummary = uiRoomSummaryObj.GetComponent<CMenuRoomSummary>();
		menuRoomSummary.InitializeMenuRoomSummary(this);

		ServMan = gameObject.GetComponent<CServMan>();

		for (int i = 0; i < snowObjs.Length; i++)
		{
			snowObjs[i].Initialize(this);
		}
		
		// Builds the fifty map rooms that MAP, MAPROOM and ROOMSUMMARY index into.
		initializeMap();
		
		CurrentRoom = 1;
	}

	public void OnReadyForRecording(bool enabled)
	{
		// Recording is flagged ready only when the event reports it enabled and both the platform
		// and recording are supported.
		if (enabled && Everyplay.IsSupported() && Everyplay.IsRecordingSupported() == true)
		{
			recordingReady = true;
		}
	}

	public void OnRecordingStarted()
	{
		recordingStarted = true;
		lastRecordingCreated = false;
	}

	public void OnRecordingStopped()
	{
		// Only a stop that follows a recorded start counts. In puzzle mode the clip gets the
		// current room's area name, room number, score and time, and the stats panel's movie
		// button is shown.
		if (recordingStarted == true)
		{
			recordingStarted = false;
			lastRecordingCreated = true;

			if (isRogue == false)
			{
				Everyplay.SetMetadata("area", gameSave.AreaStats[CurrentWorld].Name);
				Everyplay.SetMetadata("areaWord", "Area");
				Everyplay.SetMetadata("room", CurrentRoom);
				Everyplay.SetMetadata("score", gameSave.RoomStats[CurrentWorld, CurrentRoom-1].Score);
				Everyplay.SetMetadata("time", gameSave.RoomStats[CurrentWorld, CurrentRoom-1].TimeString);
	
				menuRoomStats.buttonMovie.SetActive(true);
			}
		}
	}

	// - Button OnClicks ------------------
	
	public void uiButtonPlayMovie()
	{
		// Plays only after a recording has finished since the last start.
		if (lastRecordingCreated == true)
		{
			Everyplay.PlayLastRecording();
		}
	}

	public void uiButtonWatchReplays()
	{
		Everyplay.Show();
	}

	public void uiButtonMain()
	{
		setState(CGame.eGameState.MAIN);
	}

	public void uiButtonBack()
	{
		// previousState holds a single step, and this call overwrites it with the current state.
		setState(previousState);
	}

	public void uiButtonSettings()
	{
		setState(CGame.eGameState.SETTINGS);
	}

	public void uiButtonShop()
	{
		setState(CGame.eGameState.SHOP);
	}

	public void uiButtonIAP()
	{
		setState(CGame.eGameState.IAP);
	}

	public void uiButtonToggleMusic()
	{
		// The click plays before toggling, and the blocked overlay is then refreshed from
		// gameSave.MusicOn.
		SoundManager.PlaySound(SoundManager.soundEventButton, false);
		
		MusicManager.ToggleMusic();
		
		updateSettingsMusicText();
	}

	private void updateSettingsMusicText()
	{
		if (gameSave.MusicOn == 1)
		{
			uiSettingsMusicBlockedObj.SetActive(false);
		}
		else
		{
			uiSettingsMusicBlockedObj.SetActive(true);
		}
	}
	
	public void uiButtonToggleSfx()
	{
		// The click plays only when effects are being turned on, after SfxOn has been set to 1.
		if (gameSave.SfxOn == 1)
		{
			gameSave.SfxOn = 0;
		}
		else
		{
			gameSave.SfxOn = 1;
			
			SoundManager.PlaySound(SoundManager.soundEventButton, false);
		}
		
		updateSettingsSfxText();
	}

	private void updateSettingsSfxText()
	{
		if (gameSave.SfxOn == 1)
		{
			uiSettingsSfxBlockedObj.SetActive(false);
		}
		else
		{
			uiSettingsSfxBlockedObj.SetActive(true);
		}
	}

	public void uiButtonToggleSensitivity()
	{
		// Cycles 0, 1, 2 and wraps back to 0; for example, 2 becomes 0.
		int newValue = gameSave.Sensitivity;
		newValue++;
		if (newValue > 2)
		{
			newValue = 0;
		}
		gameSave.Sensitivity = newValue;
		
		SoundManager.PlaySound(SoundManager.soundEventButton, false);

		updateSettingsSensitivityText();
	}

	private void updateSettingsSensitivityText()
	{
		uiSettingsArrowLeftLowObj.SetActive(false);
		uiSettingsArrowRightLowObj.SetActive(false);
		uiSettingsArrowLeftMedObj.SetActive(false);
		uiSettingsArrowRightMedObj.SetActive(false);
		uiSettingsArrowLeftHighObj.SetActive(false);
		uiSettingsArrowRightHighObj.SetActive(false);
		
		if (gameSave.Sensitivity == 0)
		{
			uiSettingsArrowLeftLowObj.SetActive(true);
			uiSettingsArrowRightLowObj.SetActive(true);
		}
		else if (gameSave.Sensitivity == 1)
		{
			uiSettingsArrowLeftMedObj.SetActive(true);
			uiSettingsArrowRightMedObj.SetActive(true);
		}
		else
		{
			uiSettingsArrowLeftHighObj.SetActive(true);
			uiSettingsArrowRightHighObj.SetActive(true);
		}
	}

	public void AdCheckShow()
	{
		SoundManager.PlaySound(SoundManager.soundEffectWhooshQuick, false);
		
		uiAdCheckObj.SetActive(true);
	}
	
	public void AdCheckHide()
	{
		uiAdCheckObj.SetActive(false);
	}

	public void AdCheckBuyRemove()
	{
		// Passing through MAIN first tears down the current screen, including a loaded room when
		// coming from PAUSED, so IAP is then entered from MAIN and hides the main panel.
		AdCheckHide();
		
		setState(CGame.eGameState.MAIN);
		
		setState(CGame.eGameState.IAP);
	}

	public void uiButtonRogue()
	{
		// isRogue is set before the state change because the entry code branches on it.
		isRogue = true;
		
		setState(CGame.eGameState.ROGUE_OVERWORLD);
	}

	public void uiButtonOverworld()
	{
		isRogue = false;
		
		setState(CGame.eGameState.OVERWORLD);
	}

	public void uiButtonSelectArea(int area)
	{
		// Unlocked areas reopen their map on the room last viewed there; locked areas open the
		// unlock screen for that area.
		if (gameSave.AreaStats[area].Unlocked == true)
		{
			CurrentRoom = currentScrollAreaRoom[area];
			CurrentWorld = area;
			MusicManager.SetArea(area);
			
			setState(CGame.eGameState.MAP);
		}
		else
		{
			selectedLockedArea = area;
			
			setState(CGame.eGameState.UNLOCKAREA);
		}
	}

	public void uiButtonUnlockArea()
	{
		// There is no gem check here: UNLOCKAREA entry activates uiUnlockAreaUnlockObj only when
		// gameSave.Gems is at least the UnlockCost.
		gameSave.Gems -= gameSave.AreaStats[selectedLockedArea].UnlockCost;
		
		DoUnlockArea(selectedLockedArea);
		
		SoundManager.PlaySound(SoundManager.sfxApplauseAllStars, false);
		SoundManager.PlaySound(SoundManager.soundEventAchievementAllStars, false);
		
		setState(CGame.eGameState.OVERWORLD);
	}

	public void DoUnlockArea(int area)
	{
		// Saves straight away and reports the area-unlock achievement at 100 percent.
		gameSave.AreaStats[area].Unlocked = true;
		
		gameSave.Save();
		
		ServMan.UpdateAchievement(100, ServMan.AreaUnlockEnum(area));
	}

	public void uiButtonMap()
	{
		setState(eGameState.MAP);
	}

	public void uiButtonMapRoom(int roomNumber)
	{
		// Ignored outside MAP and for locked rooms; roomNumber is one-based.
		if ((gameState == CGame.eGameState.MAP) && (gameSave.RoomStats[CurrentWorld, roomNumber-1].Unlocked == true))
		{
			CurrentRoom = roomNumber;
			
			// Only the selected room's background is left active.
			for (int i = 0; i < 50; i++)
			{
				mapRooms[i].bgObject.SetActive(false);
			}
			mapRooms[CurrentRoom-1].bgObject.SetActive(true);
	
			setState(CGame.eGameState.MAPROOM);
		}
	}

	public void uiButtonPrevious()
	{
		// Room 1 is the lower bound.
		if (CurrentRoom == 1)
			return;

		SoundManager.PlaySound(SoundManager.soundEventButton, false);
		
		CurrentRoom--;

		for (int i = 0; i < 50; i++)
		{
			mapRooms[i].bgObject.SetActive(false);
		}
		mapRooms[CurrentRoom-1].bgObject.SetActive(true);

		menuRoomStats.UpdateMenuRoomStatsUI(CurrentRoom);
	}

	public void uiButtonNext()
	{
		int currentWorldMax = 50;
		
		// Stops at room 50 or when the next room is locked. RoomStats is zero-based, so index
		// CurrentRoom is the next room, and because the CurrentRoom == 50 test comes first, index
		// 50 is never read.
		if ((CurrentRoom == currentWorldMax) || (gameSave.RoomStats[CurrentWorld, CurrentRoom].Unlocked == false))
			return;

		SoundManager.PlaySound(SoundManager.soundEventButton, false);
		
		CurrentRoom++;

		for (int i = 0; i < 50; i++)
		{
			mapRooms[i].bgObject.SetActive(false);
		}
		mapRooms[CurrentRoom-1].bgObject.SetActive(true);

		menuRoomStats.UpdateMenuRoomStatsUI(CurrentRoom);
	}

	public void uiButtonLoad()
	{
		// AdCheck gates loading; when it fails, the ad-check dialog is shown and the state stays
		// as it is.
		if (ServMan.AdCheck())
		{
			setState(CGame.eGameState.LOADING);
		}
		else
		{
			AdCheckShow();
		}
	}
	
	public void uiButtonPause()
	{
		// Pause requests are ignored while the state is OPENING or ENTERING.
		if ((gameState != CGame.eGameState.OPENING) && (gameState != CGame.eGameState.ENTERING))
		{
			setState(CGame.eGameState.PAUSED);
		}
	}
	
	public void uiButtonContinue()
	{
		if (ServMan.AdCheck())
		{
			// Resumes the state that was active when the pause began, after the same ad check as
			// loading.
			setState(prePauseState);
		}
		else
		{
			AdCheckShow();
		}
	}

	public void uiButtonLeaveShop()
	{
		setState(preShopState);
	}

	public void uiButtonSpellsGet()
	{
		setState(eGameState.ROGUE_SPELLGET);
	}

	public void uiButtonLeaveSpellsGet()
	{
		setState(preSpellGetState);
	}

	// - State Machine --------------------
	
	public void setState(CGame.eGameState state)
	{
		// A second PAUSED would set prePauseState to PAUSED and lose the state to resume, so it is
		// dropped before anything changes.
		if ((state == CGame.eGameState.PAUSED) && (gameState == CGame.eGameState.PAUSED))
		{
			return;
		}
		
		// The entry code below reads previousState to know which panel to hide and which sounds or
		// music to stop.
		previousState = gameState;
		gameState = state;

		switch (gameState)
		{
			case CGame.eGameState.SPLASH:
				// FixedUpdate moves to MAIN two seconds after this.
				splashEndTime = Time.time + 2;
						
				uiSplashObj.SetActive(true);
				break;
			
			case CGame.eGameState.MAIN:
				// The first MAIN after the splash also starts leaderboards, achievements and ad
				// preloading.
				if (previousState == CGame.eGameState.SPLASH)
				{
					uiSplashObj.SetActive(false);

					ServMan.InitLeaderboardsAndAchievements();
					ServMan.PrepareAd();
					ServMan.PrepareRewardAd();
				}
				else if (previousState == CGame.eGameState.SETTINGS)
				{
					uiSettingsObj.SetActive(false);
					
					SoundManager.PlaySound(SoundManager.soundEventButton, false);
				}
				else if (previousState == CGame.eGameState.IAP)
				{
					uiIapObj.SetActive(false);
					
					SoundManager.PlaySound(SoundManager.soundEventButton, false);
				}
				else if (previousState == CGame.eGameState.OVERWORLD)
				{
					uiOverworldObj.SetActive(false);
					
					SoundManager.PlaySound(SoundManager.soundEventButton, false);
				}
				else if (previousState == CGame.eGameState.ROGUE_OVERWORLD)
				{
					uiRogueOverworldObj.SetActive(false);
					
					SoundManager.PlaySound(SoundManager.soundEventButton, false);
				}
				else if (previousState == CGame.eGameState.ROGUE_SPELLGET)
				{
					uiRogueSpellGetObj.SetActive(false);
					
					SoundManager.PlaySound(SoundManager.soundEventButton, false);
				}
				else if (previousState == CGame.eGameState.MAPROOM)
				{
					uiStatsObj.SetActive(false);
					uiMapObj.SetActive(false);
					// Remembers the room viewed so the area's map reopens there.
					currentScrollAreaRoom[CurrentWorld] = CurrentRoom;
					
					SoundManager.PlaySound(SoundManager.soundEventButton, false);
				}
				else if ((previousState == CGame.eGameState.PAUSED) || (previousState == CGame.eGameState.DEAD) || (previousState == CGame.eGameState.ROOMSUMMARY))
				{
					// Leaving a room for the main menu. The room is cleared here only when coming
					// from PAUSED, because puzzle DEAD and ROOMSUMMARY clear it on their own
					// entry.
					MusicManager.DropGameMusic();
					
					MusicManager.StopInterludeMusic();
					
					toggleSnow(false);
					
					uiStatsObj.SetActive(false);

					if (previousState == CGame.eGameState.PAUSED)
					{
						clearRoomAndResetPlayer();
					}

					SoundManager.PlaySound(SoundManager.soundEventButton, false);
				}
				
				if (gameSave.AdsOn)
				{
					uiMainRemoveAdsObj.SetActive(true);
				}
				else
				{
					uiMainRemoveAdsObj.SetActive(false);
				}
				
				// Format "#,#" prints nothing for zero, hence the explicit "0"; larger values are
				// digit-grouped, for example 1,234,567 in a culture that groups with commas.
				uiMainAdventureScoreText.text = ((gameSave.TotalScore == 0) ? "0" : gameSave.TotalScore.ToString("#,#"));
				uiMainAdventureScoreText2.text = uiMainAdventureScoreText.text;
				uiMainAdventureScoreText3.text = uiMainAdventureScoreText.text;

				// Total time is brought to a multiple of 10 ms and shown as
				// hours:minutes:seconds.hundredths; for example, 3723460 ms gives 01:02:03.46.
				System.TimeSpan ts = System.TimeSpan.FromMilliseconds(System.Math.Round(gameSave.TotalTime / 10) * 10);
				string timeString = ts.Hours.ToString("00") +  ":" + ts.Minutes.ToString("00") +  ":" + ts.Seconds.ToString("00") + "." + (ts.Milliseconds / 10f).ToString("00");
				
				uiMainAdventureTimeText.text = timeString;
				uiMainAdventureTimeText2.text = uiMainAdventureTimeText.text;
				uiMainAdventureTimeText3.text = uiMainAdventureTimeText.text;
				
				setUiText(uiMainGemsText, gameSave.Gems.ToString());
				setUiText(uiMainGoldText, ((gameSave.Gold == 0) ? "0" : gameSave.Gold.ToString("#,#")));
				
				MusicManager.PlayMenuMusic();
				
				uiMainObj.SetActive(true);
				break;
				
			case CGame.eGameState.SETTINGS:
				// Settings can be opened from MAIN, MAPROOM, PAUSED, DEAD and ROOMSUMMARY, and
				// each branch hides that screen's panels; rogue pause and death also hide the
				// rogue stat and perk panels.
				if (previousState == CGame.eGameState.MAIN)
				{
					uiMainObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.MAPROOM)
				{
					uiMapObj.SetActive(false);
					uiStatsObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.PAUSED)
				{
					if (isRogue)
					{
						RogueMode.playerStatsObj.SetActive(false);
						RogueMode.RankUp.playerPerksObj.SetActive(false);
						uiRoguePauseObj.SetActive(false);
					}
					else
					{
						uiStatsObj.SetActive(false);
					}
				}
				else if (previousState == CGame.eGameState.DEAD)
				{
					if (isRogue)
					{
						RogueMode.playerStatsObj.SetActive(false);
						RogueMode.RankUp.playerPerksObj.SetActive(false);
						uiRogueSummaryObj.SetActive(false);
					}
					else
					{
						// A puzzle death ducks the game music straight away when settings open,
						// instead of waiting for musicDelay.
						MusicManager.DuckGameMusic();
						uiStatsObj.SetActive(false);
					}
				}
				else if (previousState == CGame.eGameState.ROOMSUMMARY)
				{
					// Starts the interlude immediately instead of waiting for musicDelay.
					MusicManager.PlayInterlude();
					uiStatsObj.SetActive(false);
				}

				SoundManager.PlaySound(SoundManager.soundEventButton, false);
				
				// All three settings controls are refreshed from the save on every entry.
				updateSettingsMusicText();
				updateSettingsSfxText();
				updateSettingsSensitivityText();
				
				uiSettingsObj.SetActive(true);
				break;

			case CGame.eGameState.SHOP:
				// Coming back from IAP keeps preShopState; every other listed source records
				// itself as the place to return to.
				if (previousState == CGame.eGameState.IAP)
				{
					uiIapObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.PAUSED)
				{
					preShopState = previousState;

					if (isRogue)
					{
						RogueMode.playerStatsObj.SetActive(false);
						RogueMode.RankUp.playerPerksObj.SetActive(false);
						uiRoguePauseObj.SetActive(false);
					}
					else
					{
						uiStatsObj.SetActive(false);
					}
				}
				else if (previousState == CGame.eGameState.DEAD)
				{
					preShopState = previousState;

					if (isRogue)
					{
						RogueMode.playerStatsObj.SetActive(false);
						RogueMode.RankUp.playerPerksObj.SetActive(false);
						uiRogueSummaryObj.SetActive(false);
					}
					else
					{
						uiStatsObj.SetActive(false);
					}
				}
				else if (previousState == CGame.eGameState.ROOMSUMMARY)
				{
					preShopState = previousState;

					uiStatsObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.OVERWORLD)
				{
					preShopState = previousState;

					uiOverworldObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.ROGUE_OVERWORLD)
				{
					preShopState = previousState;

					uiRogueOverworldObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.ROGUE_SPELLSELECT)
				{
					preShopState = previousState;

					uiRogueSpellSelectObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.ROGUE_SPELLGET)
				{
					preShopState = previousState;

					uiRogueSpellGetObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.MAP)
				{
					preShopState = previousState;
					
					uiMapObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.MAPROOM)
				{
					preShopState = previousState;
					
					uiMapObj.SetActive(false);
					uiStatsObj.SetActive(false);
				}
				
				SoundManager.PlaySound(SoundManager.soundEventButton, false);
				
				if (gameSave.AdsOn)
				{
					uiShopRemoveAdsObj.SetActive(true);
				}
				else
				{
					uiShopRemoveAdsObj.SetActive(false);
				}
				
				// The gem purchase is greyed, with half-alpha text and images and a
				// non-interactive button, when gold is below gemCost, and fully restored
				// otherwise.
				Image buyGemImage = uiShopBuyGem.gameObject.GetComponent<Image>();
				
				if (gameSave.Gold < gameSave.gemCost)
				{
					uiShopMsgBuyGemObj.SetActive(true);

					uiShopBuyGem.interactable = false;
					buyGemImage.color = new Color(0.5f, 0.5f, 0.5f, 1f);
					
					uiShopBuyGemText.color = new Color(uiShopBuyGemText.color.r, uiShopBuyGemText.color.g, uiShopBuyGemText.color.b, 0.5f);
					uiShopBuyGemText2.color = new Color(uiShopBuyGemText2.color.r, uiShopBuyGemText2.color.g, uiShopBuyGemText2.color.b, 0.5f);
					uiShopBuyGemText3.color = new Color(uiShopBuyGemText3.color.r, uiShopBuyGemText3.color.g, uiShopBuyGemText3.color.b, 0.5f);
	
					uiShopBuyGemGemImage.color = new Color(0.5f, 0.5f, 0.5f, 1f);
					uiShopBuyGemGemImage2.color = new Color(0, 0, 0, 0.5f);
	
					uiShopBuyGemCost.color = new Color(uiShopBuyGemCost.color.r, uiShopBuyGemCost.color.g, uiShopBuyGemCost.color.b, 0.5f);
					uiShopBuyGemCost2.color = new Color(uiShopBuyGemCost2.color.r, uiShopBuyGemCost2.color.g, uiShopBuyGemCost2.color.b, 0.5f);
					uiShopBuyGemCost3.color = new Color(uiShopBuyGemCost3.color.r, uiShopBuyGemCost3.color.g, uiShopBuyGemCost3.color.b, 0.5f);
					
					uiShopBuyGemGoldImage.color = new Color(0.5f, 0.5f, 0.5f, 1f);
					uiShopBuyGemGoldImage2.color = new Color(0, 0, 0, 0.5f);
				}
				else
				{
					uiShopMsgBuyGemObj.SetActive(false);

					uiShopBuyGem.interactable = true;
					buyGemImage.color = Color.white;
					
					uiShopBuyGemText.color = new Color(uiShopBuyGemText.color.r, uiShopBuyGemText.color.g, uiShopBuyGemText.color.b, 1f);
					uiShopBuyGemText2.color = new Color(uiShopBuyGemText2.color.r, uiShopBuyGemText2.color.g, uiShopBuyGemText2.color.b, 1f);
					uiShopBuyGemText3.color = new Color(uiShopBuyGemText3.color.r, uiShopBuyGemText3.color.g, uiShopBuyGemText3.color.b, 1f);

					uiShopBuyGemGemImage.color = Color.white;
					uiShopBuyGemGemImage2.color = Color.black;

					uiShopBuyGemCost.color = new Color(uiShopBuyGemCost.color.r, uiShopBuyGemCost.color.g, uiShopBuyGemCost.color.b, 1f);
					uiShopBuyGemCost2.color = new Color(uiShopBuyGemCost2.color.r, uiShopBuyGemCost2.color.g, uiShopBuyGemCost2.color.b, 1f);
					uiShopBuyGemCost3.color = new Color(uiShopBuyGemCost3.color.r, uiShopBuyGemCost3.color.g, uiShopBuyGemCost3.color.b, 1f);
					
					uiShopBuyGemGoldImage.color = Color.white;
					uiShopBuyGemGoldImage2.color = Color.black;
				}
				// The cost is shown as a colon and space before the number, for example ": 500".
				uiShopBuyGemCost.text = ": " + gameSave.gemCost;
				uiShopBuyGemCost2.text = uiShopBuyGemCost.text;
				uiShopBuyGemCost3.text = uiShopBuyGemCost.text;
				
				if (isRogue)
				{
					uiShopBeatLevel.gameObject.SetActive(false);
					uiShopMsgBuyLevelObj.SetActive(false);
				}
				else
				{
					uiShopMsgBuyLevelObj.SetActive(false);
	
					Image beatLevelImage = uiShopBeatLevel.gameObject.GetComponent<Image>();
					
					// A room win can only be bought when a single room is in context: its map
					// card, its pause menu or its death screen.
					if ((previousState == CGame.eGameState.MAP) || (previousState == CGame.eGameState.MAPROOM) || (previousState == CGame.eGameState.PAUSED) || (previousState == CGame.eGameState.DEAD))
					{
						bool canInteract = true;
						
						// Already beaten takes priority over not enough gold. Either one disables
						// the button and copies the message into all three message texts.
						if (gameSave.RoomStats[CurrentWorld, CurrentRoom - 1].Beaten)
						{
							canInteract = false;
							uiShopMsgBuyLevelText1.text = "Already Beat";
						}
						else if (gameSave.Gold < gameSave.AreaStats[CurrentWorld].beatRoomCost)
						{
							canInteract = false;
							uiShopMsgBuyLevelText1.text = "Not Enough";
						}
		
						if (canInteract)
						{
							uiShopBeatLevel.interactable = true;
							beatLevelImage.color = Color.white;
							
							uiShopBeatLevelText.color = new Color(uiShopBeatLevelText.color.r, uiShopBeatLevelText.color.g, uiShopBeatLevelText.color.b, 1f);
							uiShopBeatLevelText2.color = new Color(uiShopBeatLevelText2.color.r, uiShopBeatLevelText2.color.g, uiShopBeatLevelText2.color.b, 1f);
							uiShopBeatLevelText3.color = new Color(uiShopBeatLevelText3.color.r, uiShopBeatLevelText3.color.g, uiShopBeatLevelText3.color.b, 1f);
		
							uiShopBeatLevelGoldImage.color = Color.white;
							uiShopBeatLevelGoldImage2.color = Color.black;
		
							uiShopBeatLevelCost.color = new Color(uiShopBeatLevelCost.color.r, uiShopBeatLevelCost.color.g, uiShopBeatLevelCost.color.b, 1f);
							uiShopBeatLevelCost2.color = new Color(uiShopBeatLevelCost2.color.r, uiShopBeatLevelCost2.color.g, uiShopBeatLevelCost2.color.b, 1f);
							uiShopBeatLevelCost3.color = new Color(uiShopBeatLevelCost3.color.r, uiShopBeatLevelCost3.color.g, uiShopBeatLevelCost3.color.b, 1f);
						}
						else
						{
							uiShopMsgBuyLevelText2.text = uiShopMsgBuyLevelText1.text;
							uiShopMsgBuyLevelText3.text = uiShopMsgBuyLevelText1.text;
							uiShopMsgBuyLevelObj.SetActive(true);
		
							uiShopBeatLevel.interactable = false;
							beatLevelImage.color = new Color(0.5f, 0.5f, 0.5f, 1f);
							
							uiShopBeatLevelText.color = new Color(uiShopBeatLevelText.color.r, uiShopBeatLevelText.color.g, uiShopBeatLevelText.color.b, 0.5f);
							uiShopBeatLevelText2.color = new Color(uiShopBeatLevelText2.color.r, uiShopBeatLevelText2.color.g, uiShopBeatLevelText2.color.b, 0.5f);
							uiShopBeatLevelText3.color = new Color(uiShopBeatLevelText3.color.r, uiShopBeatLevelText3.color.g, uiShopBeatLevelText3.color.b, 0.5f);
		
							uiShopBeatLevelGoldImage.color = new Color(0.5f, 0.5f, 0.5f, 1f);
							uiShopBeatLevelGoldImage2.color = new Color(0, 0, 0, 0.5f);
		
							uiShopBeatLevelCost.color = new Color(uiShopBeatLevelCost.color.r, uiShopBeatLevelCost.color.g, uiShopBeatLevelCost.color.b, 0.5f);
							uiShopBeatLevelCost2.color = new Color(uiShopBeatLevelCost2.color.r, uiShopBeatLevelCost2.color.g, uiShopBeatLevelCost2.color.b, 0.5f);
							uiShopBeatLevelCost3.color = new Color(uiShopBeatLevelCost3.color.r, uiShopBeatLevelCost3.color.g, uiShopBeatLevelCost3.color.b, 0.5f);
						}
						
						uiShopBeatLevelCost.text = ": " + gameSave.AreaStats[CurrentWorld].beatRoomCost;
						uiShopBeatLevelCost2.text = uiShopBeatLevelCost.text;
						uiShopBeatLevelCost3.text = uiShopBeatLevelCost.text;
		
						uiShopBeatLevel.gameObject.SetActive(true);
					}
					else
					{
						uiShopBeatLevel.gameObject.SetActive(false);
					}
				}
				
				uiShopPlayerGems.text = gameSave.Gems.ToString();
				uiShopPlayerGems2.text = uiShopPlayerGems.text;
				uiShopPlayerGems3.text = uiShopPlayerGems.text;
				
				uiShopPlayerGold.text = ((gameSave.Gold == 0) ? "0" : gameSave.Gold.ToString("#,#"));
				uiShopPlayerGold2.text = uiShopPlayerGold.text;
				uiShopPlayerGold3.text = uiShopPlayerGold.text;
				
				uiShopObj.SetActive(true);
				break;
				
			case CGame.eGameState.IAP:
				if (previousState == CGame.eGameState.MAIN)
				{
					uiMainObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.SHOP)
				{
					uiShopObj.SetActive(false);
				}
				
				// Each of the five products is looked up in the store inventory. A null result
				// means its details are not loaded yet, so that product's price labels keep their
				// previous text.
				GoogleProductTemplate skuDetails = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("com.branelia.swipeyrogue.removeads01");
				if (skuDetails != null)
				{
					// if we are here, it means product data is ready
					uiIapPrice01Text.text =  skuDetails.priceCurrencyCode + " " + skuDetails.price;
					uiIapPrice01Text2.text =  uiIapPrice01Text.text;
					uiIapPrice01Text3.text =  uiIapPrice01Text.text;
				}
				
				skuDetails = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("com.branelia.swipeyrogue.removeads02");
				if (skuDetails != null)
				{
					// if we are here, it means product data is ready
					uiIapPrice02Text.text =  skuDetails.priceCurrencyCode + " " + skuDetails.price;
					uiIapPrice02Text2.text =  uiIapPrice02Text.text;
					uiIapPrice02Text3.text =  uiIapPrice02Text.text;
				}
				
				skuDetails = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("com.branelia.swipeyrogue.removeads03");
				if (skuDetails != null)
				{
					// if we are here, it means product data is ready
					uiIapPrice03Text.text =  skuDetails.priceCurrencyCode + " " + skuDetails.price;
					uiIapPrice03Text2.text =  uiIapPrice03Text.text;
					uiIapPrice03Text3.text =  uiIapPrice03Text.text;
				}
				
				skuDetails = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("com.branelia.swipeyrogue.removeads04");
				if (skuDetails != null)
				{
					// if we are here, it means product data is ready
					uiIapPrice04Text.text =  skuDetails.priceCurrencyCode + " " + skuDetails.price;
					uiIapPrice04Text2.text =  uiIapPrice04Text.text;
					uiIapPrice04Text3.text =  uiIapPrice04Text.text;
				}
				
				skuDetails = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("com.branelia.swipeyrogue.removeads05");
				if(skuDetails != null) 
				{
					// if we are here, it means product data is ready
					uiIapPrice05Text.text =  skuDetails.priceCurrencyCode + " " + skuDetails.price;
					uiIapPrice05Text2.text =  uiIapPrice05Text.text;
					uiIapPrice05Text3.text =  uiIapPrice05Text.text;
				}
				
				// The restore button is hidden and the contacting overlay reset on every entry.
				uiIapRestoreButtonObj.SetActive(false);
				
				SoundManager.PlaySound(SoundManager.soundEventButton, false);
				
				uiIapContactingObj.SetActive(false);
				
				uiIapObj.SetActive(true);
				break;
				
			case CGame.eGameState.OVERWORLD:
				// UNLOCKAREA hid the back button, so returning from it shows the button again.
				if (previousState == CGame.eGameState.UNLOCKAREA)
				{
					uiUnlockAreaObj.SetActive(false);

					SoundManager.PlaySound(SoundManager.soundEffectWhooshQuick, false);
					
					uiOverworldBackObj.SetActive(true);
				}
				else if (previousState == CGame.eGameState.MAIN)
				{
					uiMainObj.SetActive(false);
					
					SoundManager.PlaySound(SoundManager.soundEventButton, false);
				}
				else if (previousState == CGame.eGameState.SHOP)
				{
					uiShopObj.SetActive(false);
					
					SoundManager.PlaySound(SoundManager.soundEventButton, false);
				}
				else if (previousState == CGame.eGameState.MAP)
				{
					uiMapObj.SetActive(false);
					// Remembers the map room for this area before leaving the map.
					currentScrollAreaRoom[CurrentWorld] = CurrentRoom;

					SoundManager.PlaySound(SoundManager.soundEventButton, false);
				}
					
				// Lava
				setUiText(uiOverworldLavaRoomsText, gameSave.AreaStats[0].RoomsBeaten + "/50");
				setUiText(uiOverworldLavaChallengesText, gameSave.AreaStats[0].ChallengesCompleted + "/150");
				setUiText(uiOverworldLavaScoreText, ((gameSave.AreaStats[0].TotalScore == 0) ? "0" : gameSave.AreaStats[0].TotalScore.ToString("#,#")));
				// Time is brought to a multiple of 10 ms and shown as minutes:seconds.hundredths
				// without hours, unlike MAIN; for example, 83460 ms shows 01:23.46.
				System.TimeSpan areaTs = System.TimeSpan.FromMilliseconds(System.Math.Round(gameSave.AreaStats[0].TotalTime / 10) * 10);
				string areaTimeString = areaTs.Minutes.ToString("00") +  ":" + areaTs.Seconds.ToString("00") + "." + (areaTs.Milliseconds / 10f).ToString("00");
				setUiText(uiOverworldLavaTimeText, areaTimeString);
				
				// Areas 1 to 3 show either their stats or, while locked, their unlock cost, with
				// the other object hidden.
				if (gameSave.AreaStats[1].Unlocked)
				{
					// Ice
					setUiText(uiOverworldIceRoomsText, gameSave.AreaStats[1].RoomsBeaten + "/50");
					setUiText(uiOverworldIceChallengesText, gameSave.AreaStats[1].ChallengesCompleted + "/150");
					setUiText(uiOverworldIceScoreText, ((gameSave.AreaStats[1].TotalScore == 0) ? "0" : gameSave.AreaStats[1].TotalScore.ToString("#,#")));
					areaTs = System.TimeSpan.FromMilliseconds(System.Math.Round(gameSave.AreaStats[1].TotalTime / 10) * 10);
					areaTimeString = areaTs.Minutes.ToString("00") +  ":" + areaTs.Seconds.ToString("00") + "." + (areaTs.Milliseconds / 10f).ToString("00");
					setUiText(uiOverworldIceTimeText, areaTimeString);

					uiOverworldIceLockedObj.SetActive(false);
					uiOverworldIceStatsObj.SetActive(true);
				}
				else
				{
					uiOverworldIceStatsObj.SetActive(false);
					
					setUiText(uiOverworldIceCostText, gameSave.AreaStats[1].UnlockCost + ":");
					uiOverworldIceLockedObj.SetActive(true);
				}

				if (gameSave.AreaStats[2].Unlocked)
				{
					// Metal
					setUiText(uiOverworldMetalRoomsText, gameSave.AreaStats[2].RoomsBeaten + "/50");
					setUiText(uiOverworldMetalChallengesText, gameSave.AreaStats[2].ChallengesCompleted + "/150");
					setUiText(uiOverworldMetalScoreText, ((gameSave.AreaStats[2].TotalScore == 0) ? "0" : gameSave.AreaStats[2].TotalScore.ToString("#,#")));
					areaTs = System.TimeSpan.FromMilliseconds(System.Math.Round(gameSave.AreaStats[2].TotalTime / 10) * 10);
					areaTimeString = areaTs.Minutes.ToString("00") +  ":" + areaTs.Seconds.ToString("00") + "." + (areaTs.Milliseconds / 10f).ToString("00");
					setUiText(uiOverworldMetalTimeText, areaTimeString);

					uiOverworldMetalLockedObj.SetActive(false);
					uiOverworldMetalStatsObj.SetActive(true);
				}
				else
				{
					uiOverworldMetalStatsObj.SetActive(false);
					
					setUiText(uiOverworldMetalCostText, gameSave.AreaStats[2].UnlockCost + ":");
					uiOverworldMetalLockedObj.SetActive(true);
				}

				if (gameSave.AreaStats[3].Unlocked)
				{
					// Magic
					setUiText(uiOverworldMagicRoomsText, gameSave.AreaStats[3].RoomsBeaten + "/50");
					setUiText(uiOverworldMagicChallengesText, gameSave.AreaStats[3].ChallengesCompleted + "/150");
					setUiText(uiOverworldMagicScoreText, ((gameSave.AreaStats[3].TotalScore == 0) ? "0" : gameSave.AreaStats[3].TotalScore.ToString("#,#")));
					areaTs = System.TimeSpan.FromMilliseconds(System.Math.Round(gameSave.AreaStats[3].TotalTime / 10) * 10);
					areaTimeString = areaTs.Minutes.ToString("00") +  ":" + areaTs.Seconds.ToString("00") + "." + (areaTs.Milliseconds / 10f).ToString("00");
					setUiText(uiOverworldMagicTimeText, areaTimeString);

					uiOverworldMagicLockedObj.SetActive(false);
					uiOverworldMagicStatsObj.SetActive(true);
				}
				else
				{
					uiOverworldMagicStatsObj.SetActive(false);
					
					setUiText(uiOverworldMagicCostText, gameSave.AreaStats[3].UnlockCost + ":");
					uiOverworldMagicLockedObj.SetActive(true);
				}
				
				uiOverworldGemsText.text = gameSave.Gems.ToString();
				uiOverworldGemsText2.text = uiOverworldGemsText.text;
				uiOverworldGemsText3.text = uiOverworldGemsText.text;
				uiOverworldGoldText.text = ((gameSave.Gold == 0) ? "0" : gameSave.Gold.ToString("#,#"));
				uiOverworldGoldText2.text = uiOverworldGoldText.text;
				uiOverworldGoldText3.text = uiOverworldGoldText.text;
				
				uiOverworldObj.SetActive(true);
				break;

			case CGame.eGameState.UNLOCKAREA:
				// The overworld panel stays visible underneath; only its back button is hidden.
				uiOverworldBackObj.SetActive(false);
				
				SoundManager.PlaySound(SoundManager.soundEffectWhooshQuick, false);
				
				uiUnlockAreaTitleText01.text = gameSave.AreaStats[selectedLockedArea].Name + "\nArea";
				uiUnlockAreaTitleText02.text = gameSave.AreaStats[selectedLockedArea].Name + "\nArea";
				uiUnlockAreaTitleText03.text = gameSave.AreaStats[selectedLockedArea].Name + "\nArea";
				// Only the third title layer takes the area colour.
				uiUnlockAreaTitleText03.color = RoomAssetManager.areaTitleColors[selectedLockedArea];
				
				setUiText(uiUnlockAreaCostText, gameSave.AreaStats[selectedLockedArea].UnlockCost + ":");

				// Unlocking is offered only when the gems cover the cost.
				if (gameSave.Gems >= gameSave.AreaStats[selectedLockedArea].UnlockCost)
				{
					uiUnlockAreaUnlockObj.SetActive(true);
					uiUnlockAreaLockedObj.SetActive(false);
				}
				else
				{
					uiUnlockAreaUnlockObj.SetActive(false);
					uiUnlockAreaLockedObj.SetActive(true);
				}
				
				uiUnlockAreaObj.SetActive(true);
				break;
			
			case CGame.eGameState.UNLOCKINGAREA:
				break;

			case CGame.eGameState.MAP:
				// Entering from MAIN keeps the previous colours; only entry from OVERWORLD
				// refreshes the room cards and recolours everything for CurrentWorld.
				if (previousState == CGame.eGameState.MAIN)
				{
					uiMainObj.SetActive(false);
					
					SoundManager.PlaySound(SoundManager.soundEventButton, false);
				}
				else if (previousState == CGame.eGameState.OVERWORLD)
				{
					uiOverworldObj.SetActive(false);
					
					SoundManager.PlaySound(SoundManager.soundEventButton, false);

					// Every room card is refreshed for the newly chosen area before recolouring.
					syncMapRoomsToWorld();
					
					for (int i = 0; i < uiMapSubImages.Length; i++)
					{
						uiMapSubImages[i].color = RoomAssetManager.mapSubColors[CurrentWorld];
					}
					
					for (int i = 0; i < uiMapBaseImages.Length; i++)
					{
						uiMapBaseImages[i].color = RoomAssetManager.mapBaseColors[CurrentWorld];
					}
					
					for (int i = 0; i < uiMapMiddleImages.Length; i++)
					{
						uiMapMiddleImages[i].color = RoomAssetManager.mapMiddleColors[CurrentWorld];
					}
					
					for (int i = 0; i < uiMapTopImages.Length; i++)
					{
						uiMapTopImages[i].color = RoomAssetManager.mapTopColors[CurrentWorld];
					}
					
					for (int i = 0; i < uiMapBoundaries.Length; i++)
					{
						uiMapBoundaries[i].color = RoomAssetManager.mapTopColors[CurrentWorld];
					}
					
					uiMapOverlayTop.color = RoomAssetManager.mapTopColors[CurrentWorld];
					uiMapOverlayBottom.color = RoomAssetManager.mapTopColors[CurrentWorld];
					
					// The HUD time and room labels also take the area colour here, ahead of play.
					uiHudTime.color = RoomAssetManager.areaTitleColors[CurrentWorld];
					uiHudRoom.color = RoomAssetManager.areaTitleColors[CurrentWorld];
				}
				else if (previousState == CGame.eGameState.MAPROOM)
				{
					uiStatsObj.SetActive(false);
					
					SoundManager.PlaySound(SoundManager.soundEffectWhooshQuick, false);
				}
				else if (previousState == CGame.eGameState.SHOP)
				{
					uiShopObj.SetActive(false);
					
					SoundManager.PlaySound(SoundManager.soundEventButton, false);
				}
				else if ((previousState == CGame.eGameState.PAUSED) || (previousState == CGame.eGameState.DEAD) || (previousState == CGame.eGameState.ROOMSUMMARY))
				{
					// Returning to the map from a room swaps game and interlude music for menu
					// music, and clears the room when coming from a pause.
					MusicManager.DropGameMusic();
					MusicManager.StopInterludeMusic();
					MusicManager.PlayMenuMusic();

					toggleSnow(false);

					uiStatsObj.SetActive(false);

					SoundManager.PlaySound(SoundManager.soundEventButton, false);
					
					if (previousState == CGame.eGameState.PAUSED)
					{
						clearRoomAndResetPlayer();
					}
				}

				// Stops any coasting and jumps the path to the current room's offset; for example,
				// room 10 sets y to -47.5.
				scrolling = false;
				scrollVelocity = 0;
				uiMapPathRectXform.anchoredPosition3D = new Vector3(0, roomScrollPositions[CurrentRoom-1], 0);
				
				for (int i = 0; i < 50; i++)
				{
					mapRooms[i].bgObject.SetActive(false);
				}
				mapRooms[CurrentRoom-1].bgObject.SetActive(true);

				uiMapRoomsParentXform.gameObject.SetActive(true);
				
				uiMapTitleText01.text = gameSave.AreaStats[CurrentWorld].Name;
				uiMapTitleText02.text = uiMapTitleText01.text;
				uiMapTitleText03.text = uiMapTitleText01.text;
				uiMapTitleText03.color = RoomAssetManager.areaTitleColors[CurrentWorld];
				
				setUiText(uiMapRoomsText, gameSave.AreaStats[CurrentWorld].RoomsBeaten + "/50");
				setUiText(uiMapChallengesText, gameSave.AreaStats[CurrentWorld].ChallengesCompleted + "/150");
				string scoreString = ((gameSave.AreaStats[CurrentWorld].TotalScore == 0) ? "0" : gameSave.AreaStats[CurrentWorld].TotalScore.ToString("#,#"));
				setUiText(uiMapScoreText, scoreString);
				System.TimeSpan mapTs = System.TimeSpan.FromMilliseconds(System.Math.Round(gameSave.AreaStats[CurrentWorld].TotalTime / 10) * 10);
				string mapTimeString = mapTs.Minutes.ToString("00") +  ":" + mapTs.Seconds.ToString("00") + "." + (mapTs.Milliseconds / 10f).ToString("00");
				setUiText(uiMapTimeText, mapTimeString);
				
				setUiText(uiMapGemsText, gameSave.Gems.ToString());
				setUiText(uiMapGoldText, ((gameSave.Gold == 0) ? "0" : gameSave.Gold.ToString("#,#")));

				uiMapBackButtonObj.SetActive(true);
				uiMapObj.SetActive(true);
				break;
			
			case CGame.eGameState.MAPROOM:
				// Entered from MAP, or back from SETTINGS or SHOP, which had hidden the map.
				if (previousState == CGame.eGameState.MAP)
				{
					uiMapBackButtonObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.SETTINGS)
				{
					uiSettingsObj.SetActive(false);
					uiMapObj.SetActive(true);
				}
				else if (previousState == CGame.eGameState.SHOP)
				{
					uiShopObj.SetActive(false);
					uiMapObj.SetActive(true);
				}

				SoundManager.PlaySound(SoundManager.soundEffectWhooshQuick, false);
				
				// The stats panel is rebuilt for CurrentRoom on every entry.
				menuRoomStats.UpdateMenuRoomStatsUI(CurrentRoom);

				uiStatsObj.SetActive(true);
				break;

			case CGame.eGameState.ROGUE_SPELLGET:
				// preSpellGetState records where uiButtonLeaveSpellsGet returns to.
				if (previousState == CGame.eGameState.MAIN)
				{
					preSpellGetState = CGame.eGameState.MAIN;
					uiMainObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.ROGUE_SPELLSELECT)
				{
					preSpellGetState = CGame.eGameState.ROGUE_SPELLSELECT;
					uiRogueSpellSelectObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.SHOP)
				{
					uiShopObj.SetActive(false);
				}

				SoundManager.PlaySound(SoundManager.soundEventButton, false);

				RogueMode.SpellGet.OnEnterSpellGet();
				
				uiRogueSpellGetObj.SetActive(true);
				break;
			
			case CGame.eGameState.ROGUE_OVERWORLD:
				if (previousState == CGame.eGameState.MAIN)
				{
					uiMainObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.SHOP)
				{
					uiShopObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.ROGUE_SPELLSELECT)
				{
					uiRogueSpellSelectObj.SetActive(false);
				}
				else if ((previousState == CGame.eGameState.PAUSED) || (previousState == CGame.eGameState.DEAD))
				{
					// Leaving a rogue run from pause or death hides its panels, swaps to menu
					// music and clears the room.
					toggleSnow(false);
					
					RogueMode.playerStatsObj.SetActive(false);
					RogueMode.RankUp.playerPerksObj.SetActive(false);

					if (previousState == CGame.eGameState.DEAD)
					{
						uiRogueSummaryObj.SetActive(false);
					}
					else
					{
						uiRoguePauseObj.SetActive(false);
					}

					MusicManager.DropGameMusic();
					MusicManager.StopInterludeMusic();
					MusicManager.PlayMenuMusic();
					
					clearRoomAndResetPlayer();
				}

				SoundManager.PlaySound(SoundManager.soundEventButton, false);

				RogueMode.OnOverworld();
				
				uiRogueOverworldObj.SetActive(true);
				break;
			
			case CGame.eGameState.ROGUE_SPELLSELECT:
				if (previousState == CGame.eGameState.ROGUE_OVERWORLD)
				{
					uiRogueOverworldObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.ROGUE_SPELLGET)
				{
					uiRogueSpellGetObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.SHOP)
				{
					uiShopObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.DEAD)
				{
					// Coming from death abandons the run: the summary is hidden, the room cleared
					// and menu music resumed.
					toggleSnow(false);
				
					RogueMode.playerStatsObj.SetActive(false);
					RogueMode.RankUp.playerPerksObj.SetActive(false);
					uiRogueSummaryObj.SetActive(false);

					MusicManager.StopInterludeMusic();
					MusicManager.PlayMenuMusic();
					
					clearRoomAndResetPlayer();
				}
				
				SoundManager.PlaySound(SoundManager.soundEventButton, false);
				
				RogueMode.SpellSelect.OnEnterSpellSelect();

				uiRogueSpellSelectObj.SetActive(true);
				break;
			
			case CGame.eGameState.ROGUE_LOADING:
				// Any slicing sound is cut before loading.
				SoundManager.StopSound(SoundManager.soundEventSlicing);
				
				if (previousState == CGame.eGameState.ROGUE_SPELLSELECT)
				{
					MusicManager.StopMenuMusic();

					// Starting from spell select resets the kill count; later rogue rooms in the
					// run keep adding to it.
					numRoomEnemiesKilled = 0;
				}
				else if (previousState == CGame.eGameState.PICKINGUP)
				{
					uiHudObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.DEAD)
				{
					toggleSnow(false);
				
					RogueMode.playerStatsObj.SetActive(false);
					RogueMode.RankUp.playerPerksObj.SetActive(false);
					uiRogueSummaryObj.SetActive(false);
				
					MusicManager.StopInterludeMusic();
					
					clearRoomAndResetPlayer();
				}
				
				SoundManager.PlaySound(SoundManager.soundEventLoadingAdventure, false);
				
				player.OnRogueLoading();
				
				RogueMode.OnRogueLoading();
				
				// The fade starts fully transparent; FixedUpdate raises the alpha until
				// loadHangTime.
				uiRogueLoadingBgImage.color = new Color(uiRogueLoadingBgImage.color.r, uiRogueLoadingBgImage.color.g, uiRogueLoadingBgImage.color.b, 0);
				uiRogueLoadingObj.SetActive(true);

				// Leaving a maze uses a two-second transition with a one-second hold between the
				// fades; moving between rooms uses 1.1 seconds with a 0.1-second hold.
				loadedRogue = false;
				if (RogueMode.ExitedMaze)
				{
					loadEndTime = Time.time + 2;
					
					loadHangTime = Time.time + 0.5f;
					loadUnHangTime = Time.time + 1.5f;
				}
				else
				{
					loadEndTime = Time.time + 1.1f;
					
					loadHangTime = Time.time + 0.5f;
					loadUnHangTime = Time.time + 0.6f;
				}
				break;

			case CGame.eGameState.LOADING:
				SoundManager.StopSound(SoundManager.soundEventSlicing);
				
				// From MAPROOM the menu music stops; from any other state the interlude and game
				// music stop instead.
				if (previousState == CGame.eGameState.MAPROOM)
				{
					uiMapObj.SetActive(false);

					MusicManager.StopMenuMusic();
				}
				else
				{
					MusicManager.StopInterludeMusic();
					MusicManager.DropGameMusic();
				}

				// A new recording starts for every room load when recording is available.
				if (recordingReady)
				{
					recordingStarted = false;
					
					Everyplay.StartRecording();
				}

				// Ambient light is set for the world before the room loads.
				RenderSettings.ambientLight = RoomAssetManager.ambientLightColors[CurrentWorld];
				
				SoundManager.PlaySound(SoundManager.soundEventButton, false);
				SoundManager.PlaySound(SoundManager.soundEventLoadingAdventure, false);
				
				menuRoomStats.UpdateMenuRoomStatsUI(CurrentRoom);
				
				uiLoadingBgImage.color = RoomAssetManager.loadingBgColors[CurrentWorld];
				uiLoadingSpiralImage.color = RoomAssetManager.loadingSpiralColors[CurrentWorld];
				uiLoadingText.color = RoomAssetManager.areaTitleColors[CurrentWorld];
				uiLoadingObj.SetActive(true);
				// FixedUpdate switches to ENTERING one second later.
				loadEndTime = Time.time + 1;

				// The previous room is unloaded first; entrance is null only before the first
				// puzzle load.
				if (entrance != null)
				{
					Unload();
				}

				// The enemy count restarts here because CreateEnemy increments it during Load.
				numRoomEnemies = 0;
				if (isRogue == false)
				{
					numRoomEnemiesKilled = 0;
				}

				// Load reads the whole room in this same call, before the loading screen's timer
				// runs out.
				Load();
				break;
			
			case CGame.eGameState.ENTERING:
				// toggleSnow masks the flag by world, so snow starts only in world 1.
				toggleSnow(true);

				MusicManager.PlayGameMusic();
				
				SoundManager.StopSound(SoundManager.soundEventSlicing);
				
				if (isRogue)
				{
					uiRogueLoadingObj.SetActive(false);
					
					uiHudPuzzleObj.SetActive(false);
					uiHudRogueObj.SetActive(true);
				}
				else
				{
					uiStatsObj.SetActive(false);
					uiLoadingObj.SetActive(false);
					
					// The warning flag and timer text are reset for the new room.
					showed10SecondWarning = false;

					uiHudTime.text = "00.00";
					
					uiHudRoomBg1.SetActive(false);
					uiHudRoomBg2.SetActive(false);
					uiHudRoomBg3.SetActive(false);
					// The badge is chosen by digit count: room 7 uses the first background and
					// room 23 the second.
					if (CurrentRoom < 10)
					{
						uiHudRoomBg1.SetActive(true);
					}
					else if (CurrentRoom < 100)
					{
						uiHudRoomBg2.SetActive(true);
					}
					else
					{
						uiHudRoomBg3.SetActive(true);
					}
					uiHudRoom.text = "Room " + CurrentRoom.ToString();
					
					uiHudRogueObj.SetActive(false);
					uiHudPuzzleObj.SetActive(true);
				}
				
				uiHudObj.SetActive(true);

				// player.OnEntering starts the entry, which FixedUpdate then steps with
				// updateMovement each tick.
				player.OnEntering();

				if (isRogue)
				{
					RogueMode.OnEnterBegin();
				}
				break;
			
			case CGame.eGameState.RUNNING:
				// On the first move after entering, the timer starts at zero. In puzzle mode the
				// entrance's wall geometry returns and its ground and trigger turn off, while the
				// exit hides its geometry and shows its ground, UI and exit trigger.
				if (previousState == CGame.eGameState.ENTERING)
				{
					roomMilliseconds = 0;
					if (isRogue == false)
					{
						entrance.geo.SetActive(true);
						entrance.ground.SetActive(false);
						entrance.triggerEnter.SetActive(false);
					
						exit.geo.SetActive(false);
						exit.ground.SetActive(true);
						exit.exitUI.SetActive(true);
						exit.triggerExit.SetActive(true);
					}
					
					player.statusXform.gameObject.SetActive(true);
				}
				else if (previousState == CGame.eGameState.PAUSED)
				{
					// Resuming from pause hides the pause panels, refreshes rogue loot on the HUD,
					// and brings back the HUD and game music.
					if (isRogue)
					{
						RogueMode.playerStatsObj.SetActive(false);
						RogueMode.RankUp.playerPerksObj.SetActive(false);
						uiRoguePauseObj.SetActive(false);
						
						RogueMode.UpdateHudLoot();
					}
					else
					{
						uiStatsObj.SetActive(false);
					}
	
					SoundManager.PlaySound(SoundManager.soundEventButton, false);
					
					MusicManager.PlayGameMusic();
					
					uiHudObj.SetActive(true);
				}
				else if (previousState == CGame.eGameState.FIGHTING)
				{
					// Leaving a fight stops the combat sounds; leaving a slide stops the slide
					// loop.
					SoundManager.StopCombat();
				}
				else if (previousState == CGame.eGameState.SLIDING)
				{
					SoundManager.StopSound(SoundManager.soundEventSlide);
				}
				
				// In world 1 the cold restarts after entering, fighting, opening or picking up; a
				// SLIDING to RUNNING change does not call it.
				if (CurrentWorld == 1)
				{
					if ((previousState == CGame.eGameState.ENTERING) || (previousState == CGame.eGameState.FIGHTING) || (previousState == CGame.eGameState.OPENING) ||
						(previousState == CGame.eGameState.PICKINGUP))
					{
						player.enterCold();
					}
				}

				SoundManager.PlayRun();

				if (isRogue)
				{
					// Rogue room setup finishes on the first move after entering.
					if (previousState == CGame.eGameState.ENTERING)
					{
						RogueMode.OnEnterEnd();
					}
				}
				break;
			
			case CGame.eGameState.PAUSED:
				// Returning from SETTINGS or SHOP keeps prePauseState; any other source is
				// remembered as the state to resume.
				if (previousState == CGame.eGameState.SETTINGS)
				{
					uiSettingsObj.SetActive(false);
				}
				else if (previousState == CGame.eGameState.SHOP)
				{
					uiShopObj.SetActive(false);
				}
				else
				{
					prePauseState = previousState;

					if (isRogue)
					{
						if (RogueMode.RankingUp)
						{
							removedHudForRoguePauseRankup = false;
							removeHudForRoguePauseRankupDelay = Time.time + 0.5f;
							SoundManager.PlaySound(SoundManager.soundEffectCashRegister, false);
						}
					}
				}
				
				if (previousState == CGame.eGameState.FIGHTING)
				{
					SoundManager.StopCombat();
				}

				// Looping gameplay sounds stop and the music is ducked for the pause.
				SoundManager.StopSound(SoundManager.soundEventRun);
				SoundManager.StopSound(SoundManager.soundEventSlide);
				SoundManager.StopSound(SoundManager.soundEventSlicing);
				
				MusicManager.DuckGameMusic();

				// While a rogue rank-up is showing, the HUD stays up and is removed half a second
				// later from FixedUpdate, which then opens the rank-up through OnPause.
				if (isRogue == false || RogueMode.RankingUp == false)
				{
					SoundManager.PlaySound(SoundManager.soundEffectWhooshQuick, false);
					
					uiHudObj.SetActive(false);
				}

				// The player's input sticks are disabled while paused.
				player.stickPos.enabled = false;
				player.stickTarget.enabled = false;
				
				// Pausing ends the current recording; clearing recordingStarted first means
				// OnRecordingStopped ignores this stop.
				if (recordingReady)
				{
					recordingStarted = false;
					
					Everyplay.StopRecording();
				}

				if (isRogue)
				{
					if (RogueMode.RankingUp == false)
					{
						RogueMode.OnPause();
						
						uiRoguePauseObj.SetActive(true);
					}
				}
				else
				{
					// Puzzle mode shows the room stats panel for the current room.
					RoomOnInitialRoomStatsDisplay = CurrentRoom;
					menuRoomStats.UpdateMenuRoomStatsUI(CurrentRoom);
					uiStatsObj.SetActive(true);
				}
				break;
			
			case CGame.eGameState.FIGHTING:
				// Resuming straight into a fight restores the HUD the same way RUNNING does; the
				// run and slide loops stop and the combat sounds start.
				if (previousState == CGame.eGameState.PAUSED)
				{
					if (isRogue)
					{
						RogueMode.playerStatsObj.SetActive(false);
						RogueMode.RankUp.playerPerksObj.SetActive(false);
						uiRoguePauseObj.SetActive(false);
						
						RogueMode.UpdateHudLoot();
					}
					else
					{
						uiStatsObj.SetActive(false);
					}
	
					SoundManager.PlaySound(SoundManager.soundEventButton, false);
					
					MusicManager.PlayGameMusic();
					
					uiHudObj.SetActive(true);
				}
				
				SoundManager.StopSound(SoundManager.soundEventRun);
				SoundManager.StopSound(SoundManager.soundEventSlide);
				
				SoundManager.PlayCombat();
				break;
			
			case CGame.eGameState.OPENING:
				// Same resume handling as FIGHTING, without combat sounds.
				if (previousState == CGame.eGameState.PAUSED)
				{
					if (isRogue)
					{
						RogueMode.playerStatsObj.SetActive(false);
						RogueMode.RankUp.playerPerksObj.SetActive(false);
						uiRoguePauseObj.SetActive(false);
						
						RogueMode.UpdateHudLoot();
					}
					else
					{
						uiStatsObj.SetActive(false);
					}
	
					SoundManager.PlaySound(SoundManager.soundEventButton, false);
					
					MusicManager.PlayGameMusic();
					
					uiHudObj.SetActive(true);
				}
				
				SoundManager.StopSound(SoundManager.soundEventRun);
				SoundManager.StopSound(SoundManager.soundEventSlide);
				break;
			
			case CGame.eGameState.PICKINGUP:
				// Same resume handling as FIGHTING, without combat sounds.
				if (previousState == CGame.eGameState.PAUSED)
				{
					if (isRogue)
					{
						RogueMode.playerStatsObj.SetActive(false);
						RogueMode.RankUp.playerPerksObj.SetActive(false);
						uiRoguePauseObj.SetActive(false);
						
						RogueMode.UpdateHudLoot();
					}
					else
					{
						uiStatsObj.SetActive(false);
					}
	
					SoundManager.PlaySound(SoundManager.soundEventButton, false);
					
					MusicManager.PlayGameMusic();
					
					uiHudObj.SetActive(true);
				}
				
				SoundManager.StopSound(SoundManager.soundEventRun);
				SoundManager.StopSound(SoundManager.soundEventSlide);
				break;
			
			case CGame.eGameState.SLIDING:
				// A slide can be the first move after entering, so it opens the room the same way
				// RUNNING does.
				if (previousState == CGame.eGameState.ENTERING)
				{
					roomMilliseconds = 0;
					if (isRogue == false)
					{
						entrance.geo.SetActive(true);
						entrance.ground.SetActive(false);
						entrance.triggerEnter.SetActive(false);
					
						exit.geo.SetActive(false);
						exit.ground.SetActive(true);
						exit.exitUI.SetActive(true);
						exit.triggerExit.SetActive(true);
					}
					
					player.statusXform.gameObject.SetActive(true);
				}
				else if (previousState == CGame.eGameState.PAUSED)
				{
					if (isRogue)
					{
						RogueMode.playerStatsObj.SetActive(false);
						RogueMode.RankUp.playerPerksObj.SetActive(false);
						uiRoguePauseObj.SetActive(false);
						
						RogueMode.UpdateHudLoot();
					}
					else
					{
						uiStatsObj.SetActive(false);
					}
	
					SoundManager.PlaySound(SoundManager.soundEventButton, false);
					
					MusicManager.PlayGameMusic();
					
					uiHudObj.SetActive(true);
				}
				else if (previousState == CGame.eGameState.RUNNING)
				{
					SoundManager.StopSound(SoundManager.soundEventRun);
				}
				
				if (CurrentWorld == 1)
				{
					if ((previousState == CGame.eGameState.ENTERING) || (previousState == CGame.eGameState.FIGHTING) || (previousState == CGame.eGameState.OPENING) ||
						(previousState == CGame.eGameState.PICKINGUP))
					{
						player.enterCold();
					}
				}
				
				// The slide sound loops until a later state stops it.
				SoundManager.PlaySound(SoundManager.soundEventSlide, true);
				break;
			
			case CGame.eGameState.DYING:
				if (previousState == CGame.eGameState.FIGHTING)
				{
					SoundManager.StopCombat();
				}
				else if (previousState == CGame.eGameState.OPENING)
				{
					SoundManager.StopWhack();
				}

				SoundManager.StopSound(SoundManager.soundEventRun);
				SoundManager.StopSound(SoundManager.soundEventSlide);
				
				// The death count feeds the achievement as a percentage of 1000; for example, 250
				// deaths reports 25.
				gameSave.AdventureDeaths++;
				ServMan.UpdateAchievement((gameSave.AdventureDeaths / 1000.00f) * 100, CServMan.eAI.A_AM_DIE1000);

				player.OnDying();
				uiHudObj.SetActive(false);
				
				// FixedUpdate moves to DEAD after 0.8 seconds.
				dyingEndTime = Time.time + 0.8f;

				MusicManager.DropGameMusic();

				SoundManager.PlaySound(SoundManager.soundEventDying, false);
				SoundManager.PlayPlayerFail();
				break;
				
			case CGame.eGameState.DEAD:
				if (previousState == CGame.eGameState.DYING)
				{
					SoundManager.StopSound(SoundManager.soundEventSlicing);
					SoundManager.PlaySound(SoundManager.soundEventDead, false);
					
					// In puzzle mode, FixedUpdate ducks the music once these 1.5 seconds have
					// passed.
					musicDelay = Time.time + 1.5f;
					
					if (isRogue == false)
					{
						RoomOnInitialRoomStatsDisplay = CurrentRoom;
						menuRoomStats.UpdateMenuRoomStatsUI(CurrentRoom);
					}
					
					if (recordingReady)
					{
						// Clearing recordingStarted before stopping makes OnRecordingStopped
						// ignore this stop, so a puzzle death leaves no playable clip; rogue
						// deaths keep the flag.
						if (isRogue == false)
						{
							recordingStarted = false;
						}
						
						Everyplay.StopRecording();
					}
				}
				else if (previousState == CGame.eGameState.SETTINGS)
				{
					uiSettingsObj.SetActive(false);

					SoundManager.PlaySound(SoundManager.soundEffectWhooshQuick, false);
				}
				else if (previousState == CGame.eGameState.SHOP)
				{
					uiShopObj.SetActive(false);

					SoundManager.PlaySound(SoundManager.soundEffectWhooshQuick, false);
				}
				
				// Rogue mode shows its run summary, while puzzle mode shows the room stats and
				// clears the room at once.
				if (isRogue)
				{
					RogueMode.OnSummary();

					uiRogueSummaryObj.SetActive(true);
				}
				else
				{
					uiStatsObj.SetActive(true);

					clearRoomAndResetPlayer();
				}
				break;
			
			case CGame.eGameState.EXITING:
				// Input is disabled and the HUD hidden as the player leaves.
				player.stickPos.enabled = false;
				player.stickTarget.enabled = false;
				
				uiHudObj.SetActive(false);
				
				if (isRogue == false)
				{
					SoundManager.StopSound(SoundManager.soundEventRun);
				}
				SoundManager.StopSound(SoundManager.soundEventSlide);
				SoundManager.StopSound(SoundManager.soundEventSlicing);
				
				if (isRogue)
				{
					// Rogue mode moves on to ROGUE_LOADING after 0.2 seconds.
					exitEndTime = Time.time + 0.2f;
					
					RogueMode.OnExit();
				}
				else
				{
					MusicManager.DropGameMusic();

					SoundManager.PlaySound(SoundManager.soundEventLoadingGauntlet, false);
					SoundManager.PlaySound(SoundManager.sfxApplauseExiting, false);
					
					// The player is steered toward the exit spawn while the summary plays;
					// FixedUpdate keeps calling updateMovement meanwhile.
					player.SetVecToExit(exit.spawn.position);
					
					exit.exitUI.SetActive(false);
					
					menuRoomSummary.SetState(CMenuRoomSummary.eRoomSummaryState.TIME_CURRENT);
					uiRoomSummaryObj.SetActive(true);
				}
				break;
			
			case CGame.eGameState.ROOMSUMMARY:
				if (previousState == CGame.eGameState.EXITING)
				{
					// Runs once per finished room: decrements ServMan.RewardAdCount, saves the
					// room, unlocks the next one, submits scores and updates achievements.
					ServMan.RewardAdCount--;
					
					SoundManager.StopSound(SoundManager.soundEventSlicing);
					uiRoomSummaryObj.SetActive(false);
					
					mapRooms[CurrentRoom-1].UpdateMapRoomUI();
					gameSave.SaveRoom(CurrentWorld, CurrentRoom-1);
					
					// Room 50 has no next room. Otherwise index CurrentRoom is the next room; for
					// example, finishing room 7 unlocks RoomStats[world, 7], which is room 8.
					if (CurrentRoom < 50)
					{
						gameSave.RoomStats[CurrentWorld, CurrentRoom].Unlocked = true;
						mapRooms[CurrentRoom].UpdateMapRoomUI();
						gameSave.SaveRoom(CurrentWorld, CurrentRoom);
					}
					
					gameSave.Save();
	
					ServMan.SubmitAreaSpecialScore(gameSave.RoomStats[CurrentWorld, CurrentRoom-1].Score);
					ServMan.SubmitAreaScore(gameSave.AreaStats[CurrentWorld].TotalScore);
					ServMan.SubmitAreaTime(gameSave.AreaStats[CurrentWorld].TotalTime);
					
					// Each star type's achievement progress is that type's completed count in the
					// area out of 50; for example, 20 reports 40 percent.
					if (menuRoomSummary.GotStar1)
					{
						ServMan.UpdateAchievement(((gameSave.CompletedChallengesOfTypeInArea(CurrentWorld, 1) / 50.00f) * 100), ServMan.AreaEscapeEnum(CurrentWorld));
					}
					
					if (menuRoomSummary.GotStar2)
					{
						ServMan.UpdateAchievement(((gameSave.CompletedChallengesOfTypeInArea(CurrentWorld, 2) / 50.00f) * 100), ServMan.AreaDefeatEnum(CurrentWorld));
					}
					
					if (menuRoomSummary.GotStar3)
					{
						ServMan.UpdateAchievement(((gameSave.CompletedChallengesOfTypeInArea(CurrentWorld, 3) / 50.00f) * 100), ServMan.AreaSpeedrunEnum(CurrentWorld));
					}
					
					// A full set of stars holds the interlude back for two seconds and shows the
					// delay message with the gem animation.
					if (menuRoomSummary.GotAllStars)
					{
						musicDelay = Time.time + 2;
						
						ServMan.UpdateSpecialAchievement(ServMan.AreaSpecialEnum(CurrentWorld));
					}
					else
					{
						musicDelay = Time.time;
					}
					
					RoomOnInitialRoomStatsDisplay = CurrentRoom;
					menuRoomStats.UpdateMenuRoomStatsUI(CurrentRoom);
					
					if (menuRoomSummary.GotAllStars)
					{
						menuRoomStats.SetDelayMessage(true);
						
						menuRoomStats.StartScaleGems();
					}
					else
					{
						menuRoomStats.SetDelayMessage(false);
					}
					
					// The summary buttons stay hidden for 1.5 seconds until FixedUpdate shows them
					// again.
					roomSummaryInputEnabled = false;
					menuRoomStats.buttonsRoomSummary.gameObject.SetActive(false);
					menuRoomStats.buttonsGlobal.gameObject.SetActive(false);
					roomSummaryInputDelay = Time.time + 1.5f;
				}
				else if (previousState == CGame.eGameState.SETTINGS)
				{
					uiSettingsObj.SetActive(false);

					SoundManager.PlaySound(SoundManager.soundEffectWhooshQuick, false);
				}
				else if (previousState == CGame.eGameState.SHOP)
				{
					uiShopObj.SetActive(false);

					SoundManager.PlaySound(SoundManager.soundEffectWhooshQuick, false);
					
					menuRoomStats.UpdateMenuRoomStatsUI(CurrentRoom);
				}

				uiStatsObj.SetActive(true);

				// The room is cleared on every entry, including returns from settings or shop.
				clearRoomAndResetPlayer();
				break;
		}
	}

	void FixedUpdate()
	{
		// Each case compares Time.time with deadlines set in setState, or steps the player or a
		// rogue-mode screen.
		switch (gameState)
		{
			case CGame.eGameState.SPLASH:
				if (Time.time > splashEndTime)
				{
					setState(CGame.eGameState.MAIN);
				}
				break;

			case CGame.eGameState.MAIN:
				break;

			case CGame.eGameState.SETTINGS:
				break;

			case CGame.eGameState.SHOP:
				break;

			case CGame.eGameState.IAP:
				// Spins the IAP clock at 225 degrees per second.
				uiIapClockRectXform.Rotate(new Vector3(0, 0, (-225f * Time.fixedDeltaTime)));
				break;

			case CGame.eGameState.OVERWORLD:
				break;

			case CGame.eGameState.UNLOCKAREA:
				break;

			case CGame.eGameState.UNLOCKINGAREA:
				break;
			
			case CGame.eGameState.MAP:
				ScrollMap();
				break;
			
			case CGame.eGameState.MAPROOM:
				break;
			
			case CGame.eGameState.ROGUE_SPELLGET:
				RogueMode.SpellGet.UpdateSpellGet();
				break;
			
			case CGame.eGameState.ROGUE_SPELLSELECT:
				RogueMode.SpellSelect.UpdateSpellSelect();
				break;
			
			case CGame.eGameState.ROGUE_LOADING:
				// The order of these checks matters: after loadEndTime the room is entered, before
				// loadHangTime the screen fades in, the first step after that loads once, and
				// after loadUnHangTime it fades out.
				if (Time.time > loadEndTime)
				{
					RogueMode.SnapCamera();
					
					setState(CGame.eGameState.ENTERING);
				}
				else if (Time.time < loadHangTime)
				{
					RogueMode.MoveCamera();
					
					uiRogueLoadingBgImage.color = new Color(uiRogueLoadingBgImage.color.r, uiRogueLoadingBgImage.color.g, uiRogueLoadingBgImage.color.b, uiRogueLoadingBgImage.color.a + 1.75f * Time.fixedDeltaTime);
				}
				else if (loadedRogue == false)
				{
					// previousState here is still the state that led into ROGUE_LOADING, since
					// nothing changes state during loading.
					loadedRogue = true;

					// Starting from spell select, or dying without continuing, begins a fresh run;
					// leaving a maze loads the next maze; any other path loads currentRogueRoom.
					if ((previousState == CGame.eGameState.ROGUE_SPELLSELECT) || ((previousState == CGame.eGameState.DEAD) && (RogueMode.DidContinue == false)))
					{
						uiRogueSpellSelectObj.SetActive(false);
						
						RogueMode.LoadFirstMaze();
					}
					else if (RogueMode.ExitedMaze)
					{
						clearRoomAndResetPlayer();
	
						RogueMode.LoadMaze();
					}
					else
					{
						// Reloading the same room: the camera is snapped and rewound, the room
						// cleared, and health restored when continuing after death.
						RogueMode.SnapCamera();
						RogueMode.RewindCamera();
	
						clearRoomAndResetPlayer();
						
						if (RogueMode.DidContinue)
						{
							player.resetHealth();
						}
						
						RogueMode.LoadRoom();
					}
					
					MusicManager.SetArea(CurrentWorld);
					RenderSettings.ambientLight = RoomAssetManager.ambientLightColors[CurrentWorld];

					// The alpha jumps to fully opaque once the room is loaded, and the fade-out
					// starts from there.
					uiRogueLoadingBgImage.color = new Color(uiRogueLoadingBgImage.color.r, uiRogueLoadingBgImage.color.g, uiRogueLoadingBgImage.color.b, 1);
				}
				else if (Time.time > loadUnHangTime)
				{
					RogueMode.MoveCamera();
					
					uiRogueLoadingBgImage.color = new Color(uiRogueLoadingBgImage.color.r, uiRogueLoadingBgImage.color.g, uiRogueLoadingBgImage.color.b, uiRogueLoadingBgImage.color.a - 1.75f * Time.fixedDeltaTime);
				}
				break;

			case CGame.eGameState.LOADING:
				if (Time.time > loadEndTime)
				{
					setState(CGame.eGameState.ENTERING);
				}
				else
				{
					// The spiral turns while the one-second load screen is up.
					uiLoadingSpiralRectXform.Rotate(new Vector3(0, 0, (-200f * Time.deltaTime)));
				}
				break;

			case CGame.eGameState.ENTERING:
				player.updateMovement();
				break;

			case CGame.eGameState.RUNNING:
				// Running updates the timer, rotation and movement; world 1 also updates the cold.
				updateUiHudTime();

				player.updateRotation();
				player.updateMovement();
				
				if (CurrentWorld == 1)
				{
					player.updateCold();
				}
				break;

			case CGame.eGameState.PAUSED:
				if (isRogue)
				{
					// Once the delayed HUD removal has run, pause updates go to RogueMode on each
					// step.
					if (RogueMode.RankingUp)
					{
						if (removedHudForRoguePauseRankup)
						{
							RogueMode.UpdatePause();
						}
						else if (Time.time > removeHudForRoguePauseRankupDelay)
						{
							removedHudForRoguePauseRankup = true;
							uiHudObj.SetActive(false);
							RogueMode.OnPause();
						}
					}
					else
					{
						RogueMode.UpdatePause();
					}
				}
				break;

			case CGame.eGameState.FIGHTING:
				updateUiHudTime();
				
				// The && short-circuits, so fleeFlight is only asked after updateRotation returns
				// true; otherwise the fight keeps updating.
				if (player.updateRotation() && player.fleeFlight())
				{
					player.updateMovement();
					setState(CGame.eGameState.RUNNING);
				}
				else
				{
					player.updateFight();
				}
				break;
			
			case CGame.eGameState.OPENING:
				updateUiHudTime();
				
				// Same pattern as FIGHTING, for containers.
				if (player.updateRotation() && player.fleeContainer())
				{
					player.updateMovement();
					setState(CGame.eGameState.RUNNING);
				}
				else
				{
					player.updateContainer();
				}
				break;
				
			case CGame.eGameState.PICKINGUP:
				updateUiHudTime();
				
				player.updatePickup();
				break;
			
			case CGame.eGameState.SLIDING:
				updateUiHudTime();
				
				// Sliding updates the cold in every world, unlike RUNNING.
				player.updateMovement();
				player.updateCold();
				break;

			case CGame.eGameState.DYING:
				if (Time.time > dyingEndTime)
				{
					setState(CGame.eGameState.DEAD);
				}
				break;

			case CGame.eGameState.DEAD:
				if (isRogue)
				{
					RogueMode.UpdateSummary();
				}
				else
				{
					// Once musicDelay has passed, ducking is requested on every step.
					if (Time.time > musicDelay)
					{
						MusicManager.DuckGameMusic();
					}
				}
				break;
			
			case CGame.eGameState.EXITING:
				if (isRogue)
				{
					// The return skips the movement update once ROGUE_LOADING has begun.
					if (Time.time > exitEndTime)
					{
						setState(CGame.eGameState.ROGUE_LOADING);
						return;
					}
				}
				else
				{
					menuRoomSummary.UpdateMenuRoomSummary();
				}
	
				player.updateMovement();
				break;

			case CGame.eGameState.ROOMSUMMARY:
				// The interlude is requested on every step after musicDelay.
				if (Time.time > musicDelay)
				{
					MusicManager.PlayInterlude();
				}

				menuRoomStats.UpdateMenuRoomStats();
				
				if (roomSummaryInputEnabled == false && Time.time > roomSummaryInputDelay)
				{
					roomSummaryInputEnabled = true;
					menuRoomStats.statsDelayMsgObj.SetActive(false);
					menuRoomStats.buttonsRoomSummary.gameObject.SetActive(true);
					menuRoomStats.buttonsGlobal.gameObject.SetActive(true);

					if (recordingReady)
					{
						Everyplay.StopRecording();
					}
					
					// Every third summary shows an ad while ads are on; otherwise every fifteenth
					// shows the rate prompt. With ads on, a count of 15 shows an ad and not the
					// prompt; with ads off, counts 15 and 30 show the prompt.
					if (gameSave.AdsOn && adventureRunCounter % 3 == 0)
					{
						ServMan.ShowAd();
					}
					else if (adventureRunCounter % 15 == 0)
					{
						ServMan.ShowRateUs();
					}
					
					adventureRunCounter++;
				}
				break;
		}
	}

	// -----------------------------------
	
	private void initializeMap()
	{
		// Room n gets a map-room instance parented under the child named room plus three digits,
		// for example room007 or room023, and reset to that child's origin.
		mapRooms = new CMapRoom[50];
		
		for (int i = 1; i <= 50; i++)
		{
			GameObject uiMapRoomObj = Instantiate(pfbUiMapRoom) as GameObject;
			RectTransform uiMapRoomRectXform = uiMapRoomObj.GetComponent<RectTransform>();
			
			string roomName = "room";
			if (i < 10)
			{
				roomName += "00";
			}
			else if (i < 100)
			{
				roomName += "0";
			}
			roomName += i;
			Transform parentTransform = uiMapRoomsParentXform.FindChild(roomName);
			
			uiMapRoomRectXform.SetParent(parentTransform);
			uiMapRoomRectXform.anchoredPosition3D = Vector3.zero;
			uiMapRoomRectXform.localRotation = Quaternion.identity;
			
			CMapRoom mapRoom = uiMapRoomObj.GetComponent<CMapRoom>();
			mapRoom.InitializeMapRoom(this, i);
			mapRooms[i-1] = mapRoom;
		}
	}
	
	private void syncMapRoomsToWorld()
	{
		// Refreshes all fifty cards, which MAP entry does after CurrentWorld changes.
		for (int i = 0; i < 50; i++)
		{
			mapRooms[i].UpdateMapRoomUI();
		}
	}

	private void updateUiHudTime()
	{
		// Rogue rooms are not timed here.
		if (isRogue)
		{
			return;
		}

		// Adds this step's time, capped at 60000 ms.
		roomMilliseconds = Mathf.Min(60000, roomMilliseconds + (Time.deltaTime * 1000));

		string roomTimeString = getFormatedRoomTime(roomMilliseconds);

		uiHudTime.text = roomTimeString;
		
		// The warning fires once, after 49750 ms, about ten seconds before the cap.
		if ((showed10SecondWarning == false) && (roomMilliseconds > 49750))
		{
			showed10SecondWarning = true;
			
			createUiHudPopup(CHudPopup.eUiHudPopupType.WARNING, "10 Seconds\nLeft!");
		}

		// At the cap, every tile flashes and the player dies.
		if (roomMilliseconds >= 60000)
		{
			hitTimeLimit();
		}
	}

	/// <summary>
	/// Formats below a minute as seconds.hundredths and returns "60.00" at or past it; for example,
	/// 12340 ms gives 12.34.
	/// </summary>
	public string getFormatedRoomTime(float timeMilliseconds)
	{
		if (timeMilliseconds >= 60000)
		{
			return "60.00";
		}

		System.TimeSpan ts = System.TimeSpan.FromMilliseconds(timeMilliseconds);

		return ts.Seconds.ToString("00") +  "." + (ts.Milliseconds / 10f).ToString("00");
	}

	public void setUiText(Text[] uiElements, string text)
	{
		for (int i = 0; i < uiElements.Length; i++)
		{
			uiElements[i].text = text;	
		}
	}
	
	public void toggleUiText(Text[] uiElements, bool active)
	{
		for (int i = 0; i < uiElements.Length; i++)
		{
			uiElements[i].gameObject.SetActive(active);	
		}
	}

	/// <summary>
	/// Maps a world position to HUD coordinates: world x stays x and world z becomes y, each
	/// clamped, with narrower x limits and a lower top in rogue mode. For example, (10, 0, -20)
	/// gives (7.5, -15.2, 0) in puzzle mode.
	/// </summary>
	public Vector3 GetHudClampedPos(Vector3 pos)
	{
		float minX = -7.35f;
		float maxX = 7.5f;
		if (isRogue)
		{
			minX = -5.85f;
			maxX = 6.0f;
		}
		float tempX = Mathf.Max(minX, pos.x);
		tempX = Mathf.Min(maxX, tempX);

		float maxY = 14.0f;
		float minY = -15.2f;
		if (isRogue)
		{
			maxY = 13.0f;
		}
		float tempY = Mathf.Max(minY, pos.z);
		tempY = Mathf.Min(maxY, tempY);

		return new Vector3(tempX, tempY, 0);
	}

	public void createUiHudPopup(CHudPopup.eUiHudPopupType popupType, string text)
	{
		// Popups are added to objects so that Unload destroys them along with the room.
		GameObject uiHudPopupObj = Instantiate(pfbUiHudPopup) as GameObject;
		RectTransform uiHudPopupRectXform = uiHudPopupObj.GetComponent<RectTransform>();
		uiHudPopupRectXform.SetParent(uiHudPopupsXform);
		uiHudPopupRectXform.anchoredPosition3D = new Vector3(0, 2, -5);
		uiHudPopupRectXform.localRotation = Quaternion.identity;
		
		CHudPopup uiHudPopup = uiHudPopupObj.GetComponent<CHudPopup>();
		uiHudPopup.InitializeHudPopup(popupType, text);

		objects.Add(uiHudPopupObj);
	}

	public void createUiHudMsg(CHudMsg.eUiHudMsgType msgType, string text, Vector3 pos, int value)
	{
		// Messages start at the world x and z of pos. In rogue mode, score, gold, XP and gem
		// messages get the matching HUD target; every other case gets a zero target and a null
		// rogue reference.
		GameObject uiHudMsgObj = Instantiate(pfbUiHudMsg) as GameObject;
		RectTransform uiHudMsgRectXform = uiHudMsgObj.GetComponent<RectTransform>();
		uiHudMsgRectXform.SetParent(uiHudMsgsXform);
		uiHudMsgRectXform.anchoredPosition3D = new Vector3(pos.x, pos.z, -2.5f);
		uiHudMsgRectXform.localRotation = Quaternion.identity;
		CHudMsg uiHudMsg = uiHudMsgObj.GetComponent<CHudMsg>();
		Vector3 parentPos = Vector3.zero;
		CRogueMode rogueMode = null;
		if (isRogue)
		{
			rogueMode = RogueMode;
			if (msgType == CHudMsg.eUiHudMsgType.SCORE)
			{
				parentPos = RogueMode.hudScorePos;
			}
			else if (msgType == CHudMsg.eUiHudMsgType.GOLD)
			{
				parentPos = RogueMode.hudGoldPos;
			}
			else if (msgType == CHudMsg.eUiHudMsgType.GET_XP)
			{
				parentPos = RogueMode.hudXpBarPos;
			}
			else if (msgType == CHudMsg.eUiHudMsgType.GEM)
			{
				parentPos = RogueMode.hudGemsPos;
			}
		}
		uiHudMsg.InitializeHudMsg(msgType, text, parentPos, rogueMode, value);

		objects.Add(uiHudMsgObj);
	}

	private void clearRoomAndResetPlayer()
	{
		// Rogue doors are cleared before the room's objects are destroyed.
		if (isRogue)
		{
			RogueMode.ClearAllDoors();
		}

		Unload();
		
		// The player is parked at z -40, below the grid's lowest row at -16, with its sticks and
		// status hidden.
		player.stickPos.enabled = false;
		player.stickTarget.enabled = false;
		player.statusXform.gameObject.SetActive(false);

		player.gameObject.transform.position = new Vector3(0, 0, -40);
	}
	
	private void hitTimeLimit()
	{
		// Spawns a flash 3 units above each of the 45 tiles, using the world's flash sprite, then
		// enters DYING.
		for (int i = 0; i < 5; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				 GameObject flashObj = (GameObject) Instantiate(player.pfbFlash, tiles[i, j] + (Vector3.up * 3), Quaternion.identity);
				 flashObj.GetComponent<CFlash>().Initialize(RoomAssetManager.flashSprites[CurrentWorld]);
			}
		}

		setState(CGame.eGameState.DYING);
	}

	private void toggleSnow(bool on)
	{
		// Snow can only turn on in world 1, whatever is passed in.
		for (int i = 0; i < snowObjs.Length; i++)
		{
			snowObjs[i].Reset(on && CurrentWorld == 1);
		}
	}

	public bool ShouldSpawnPickup(bool fromEnemy)
	{
		// Puzzle rooms spawn a pickup half the time. Rogue mode uses the enemy or box base chance
		// plus the chance perk as a percentage; for example, a base of 0.2 with a perk value of 15
		// gives 0.35.
		if (isRogue == false)
		{
			return (Random.value < 0.5f);
		}
		else
		{
			float chanceOfSpawn;
			if (fromEnemy)
			{
				chanceOfSpawn = RogueMode.ChanceOfPickupFromEnemy;
			}
			else
			{
				chanceOfSpawn = RogueMode.ChanceOfPickupFromBox;
			}
			chanceOfSpawn += RogueMode.RankUp.perks[(int)CRogueRankUp.ePerkType.PICKUPS_CHANCE].val / 100.0f;
			
			return (Random.value < chanceOfSpawn);
		}
	}

	public bool ShouldSpawnSpecialPickup()
	{
		// Puzzle mode never spawns special pickups.
		if (isRogue == false)
		{
			return false;
		}
		else
		{
			float chanceOfSpawn = RogueMode.ChanceOfSpecialPickup;
			// Pickups-amount perk points count half; for example a value of 10 adds 0.05.
			chanceOfSpawn += RogueMode.RankUp.perks[(int)CRogueRankUp.ePerkType.PICKUPS_AMOUNT].val / 200.0f;
			
			return (Random.value < chanceOfSpawn);
		}
	}

	private bool canSpawnPickupLeft(int column, int row)
	{
		// A neighbour qualifies only when it lies inside the 5 by 9 grid and is a blank tile with
		// no pickup or breakable in the rogue room data.
		if ((column > 0) &&
			(RogueMode.currentRogueRoom.tiles[column-1, row].type == "editorBlank") &&
			(RogueMode.currentRogueRoom.tiles[column-1, row].pickupType == CPickup.ePickupType.NONE) &&
			(RogueMode.currentRogueRoom.tiles[column-1, row].breakableType == CBreakable.eBreakableType.NONE))
		{
			// The check looks at the tile being spawned from, not the neighbour: a drop on the centre
			// teleport of an exit room stays there, and none moves within 1.5 units of the player.
			if (tileIsTeleport(column, row) || (Vector3.Distance(tiles[column-1, row], player.gameObject.transform.position) < 1.5f))
			{
				return false;
			}
			
			return true;
		}
		
		return false;
	}

	private bool canSpawnPickupRight(int column, int row)
	{
		// Same checks as canSpawnPickupLeft, for the column to the right; column 4 is the last.
		if ((column < 4) &&
			(RogueMode.currentRogueRoom.tiles[column+1, row].type == "editorBlank") &&
			(RogueMode.currentRogueRoom.tiles[column+1, row].pickupType == CPickup.ePickupType.NONE) &&
			(RogueMode.currentRogueRoom.tiles[column+1, row].breakableType == CBreakable.eBreakableType.NONE))
		{
			if (tileIsTeleport(column, row) || (Vector3.Distance(tiles[column+1, row], player.gameObject.transform.position) < 1.5f))
			{
				return false;
			}
			
			return true;
		}
		
		return false;
	}

	private bool canSpawnPickupUp(int column, int row)
	{
		// Same checks for the row above; row 0 is the top.
		if ((row > 0) &&
			(RogueMode.currentRogueRoom.tiles[column, row-1].type == "editorBlank") &&
			(RogueMode.currentRogueRoom.tiles[column, row-1].pickupType == CPickup.ePickupType.NONE) &&
			(RogueMode.currentRogueRoom.tiles[column, row-1].breakableType == CBreakable.eBreakableType.NONE))
		{
			if (tileIsTeleport(column, row) || (Vector3.Distance(tiles[column, row-1], player.gameObject.transform.position) < 1.5f))
			{
				return false;
			}
			
			return true;
		}
		
		return false;
	}

	private bool canSpawnPickupDown(int column, int row)
	{
		// Same checks for the row below; row 8 is the last.
		if ((row < 8) &&
			(RogueMode.currentRogueRoom.tiles[column, row+1].type == "editorBlank") &&
			(RogueMode.currentRogueRoom.tiles[column, row+1].pickupType == CPickup.ePickupType.NONE) &&
			(RogueMode.currentRogueRoom.tiles[column, row+1].breakableType == CBreakable.eBreakableType.NONE))
		{
			if (tileIsTeleport(column, row) || (Vector3.Distance(tiles[column, row+1], player.gameObject.transform.position) < 1.5f))
			{
				return false;
			}
			
			return true;
		}
		
		return false;
	}

	private bool tileIsTeleport(int column, int row)
	{
		// Only the centre tile (2, 4), which sits at the world origin, counts, and only in exit
		// rooms.
		if (RogueMode.currentRogueRoom.isExit)
		{
			if (column == 2 && row == 4)
			{
				return true;
			}
		}
		
		return false;
	}

	public Vector2 GetPickupSpawnLoc(int column, int row)
	{
		// A coin flip picks one of two fixed orders, left-right-up-down or its reverse; when no
		// neighbour qualifies, the original tile is returned.
		if (Random.value > 0.5f)
		{
			if (canSpawnPickupLeft(column, row))
			{
				column--;
			}
			else if (canSpawnPickupRight(column, row))
			{
				column++;
			}
			else if (canSpawnPickupUp(column, row))
			{
				row--;
			}
			else if (canSpawnPickupDown(column, row))
			{
				row++;
			}
		}
		else
		{
			if (canSpawnPickupDown(column, row))
			{
				row++;
			}
			else if (canSpawnPickupUp(column, row))
			{
				row--;
			}
			else if (canSpawnPickupRight(column, row))
			{
				column++;
			}
			else if (canSpawnPickupLeft(column, row))
			{
				column--;
			}
		}
		
		return new Vector2(column, row);
	}

	public void Load()
	{
		Debug.Log("Load() - begin");

		// column starts at -1 because each column element increments it before its tiles; row
		// restarts at 0 per column and increases by one per tile.
		int column = -1;
		int row = 0;

		// Room 7 reads the child level007 and room 23 reads level023.
		string levelName = "level";
		if (CurrentRoom < 10)
		{
			levelName += "00";
		}
		else if (CurrentRoom < 100)
		{
			levelName += "0";
		}
		levelName += CurrentRoom;

		// The level is found in the current world's level data, and its XML is read from the bytes
		// of the text asset.
		CLevel level = levelDataObjects[CurrentWorld].FindChild(levelName).gameObject.GetComponent<CLevel>();

		MemoryStream stream = new MemoryStream(level.levelFile.bytes);
		using (XmlReader reader = XmlReader.Create(stream))
		{
			while (reader.Read())
			{
				if (reader.IsStartElement())
				{
					switch (reader.Name)
					{
						case "entrance":
							// The wall side and index choose the entrance segment. Opening it
							// hides the wall geometry, shows its ground and enter trigger, and
							// places the player at its spawn point.
							string entranceWall = reader["wall"];
							int entrancePos = System.Convert.ToInt32(reader["index"]);
							
							if (entranceWall == "top")
							{
								entrance = wallTop[entrancePos];
							}
							else if (entranceWall == "bottom")
							{
								entrance = wallBottom[entrancePos];
							}
							else if (entranceWall == "left")
							{
								entrance = wallLeft[entrancePos];
							}
							else if (entranceWall == "right")
							{
								entrance = wallRight[entrancePos];
							}
						
							entrance.geo.SetActive(false);
							entrance.ground.SetActive(true);
							entrance.triggerEnter.SetActive(true);
							
							player.setPosition(entrance.spawn.position);
							player.gameObject.transform.rotation = entrance.spawn.rotation;
							break;
						
						case "exit":
							// The exit is only recorded here; RUNNING or SLIDING open it on the
							// first move.
							string exitWall = reader["wall"];
							int exitPos = System.Convert.ToInt32(reader["index"]);
							
							if (exitWall == "top")
							{
								exit = wallTop[exitPos];
							}
							else if (exitWall == "bottom")
							{
								exit = wallBottom[exitPos];
							}
							else if (exitWall == "left")
							{
								exit = wallLeft[exitPos];
							}
							else if (exitWall == "right")
							{
								exit = wallRight[exitPos];
							}
							break;
						
						case "column":
							// Each column element must come before that column's tiles.
							column = column + 1;
							row = 0;
							break;
						
						case "tile":
							string type = reader["type"];

							// A detail flag counts only when it is present and exactly "true".
							string isSwitchableString = reader["detailIsSwitchable"];
							bool isSwitchable = (isSwitchableString != null) && (isSwitchableString == "true");

							string allowRandomSpawnString = reader["detailAllowRandomSpawn"];
							bool allowRandomSpawn = (allowRandomSpawnString != null) && (allowRandomSpawnString == "true");
							// Floor-type tiles that allow a random spawn get one about 35 percent
							// of the time; blocks and spikes pass the flag on for use when they
							// are switched.
							bool allowRandomSpawnOnFloor = (allowRandomSpawn) && (Random.value > 0.65f);

							// Hazard and ice tiles hand their corner objects to AddProps, so
							// corner props turn those on instead of spawning new objects.
							GameObject[] corners = null;

							if (type == "editorBlank")
							{
								CreateFloor(tiles[column, row], allowRandomSpawnOnFloor);
							}
							else if (type == "editorBlock")
							{
								CreateBlock(tiles[column, row], isSwitchable, allowRandomSpawn);
							}
							else if (type == "editorLava")
							{
								GameObject hazardObj = CreateLava(tiles[column, row], false);
								CHazard hazard = hazardObj.GetComponent<CHazard>();
								corners = hazard.corners;
							}
							else if (type == "editorPit")
							{
								CreatePit(tiles[column, row]);
							}
							else if (type == "editorIceHole")
							{
								GameObject icePitObj = CreateIceHole(tiles[column, row], false);
								CIcePit icePit = icePitObj.GetComponent<CIcePit>();
								corners = icePit.corners;
							}
							else if (type == "editorIceCracked")
							{
								GameObject iceCrackedObj = CreateIceCracked(tiles[column, row], false, allowRandomSpawnOnFloor);
								CIceCracked iceCracked = iceCrackedObj.GetComponent<CIceCracked>();
								corners = iceCracked.corners;
							}
							else if (type == "editorIceSlick")
							{
								GameObject iceSlickObj = CreateIceSlick(tiles[column, row], false, allowRandomSpawnOnFloor);
								CIceSlick iceSlick = iceSlickObj.GetComponent<CIceSlick>();
								corners = iceSlick.corners;
							}
							else if (type == "editorIceDrop")
							{
								CreateIceDrop(tiles[column, row]);
							}
							else if (type == "editorGadgetSpikes")
							{
								CreateGadgetSpikes(tiles[column, row], isSwitchable, allowRandomSpawn);
							}
							else 
							{
								// Every remaining type sits on a plain floor tile without a random
								// spawn, and its object is placed on top.
								CreateFloor(tiles[column, row], false);

								if (type == "editorBreakable")
								{
									CreateHealthChest(tiles[column, row]);
								}
								else if (type == "editorGem")
								{
									GameObject gemObj = (GameObject) Instantiate(pfbPickupGem, tiles[column, row], Quaternion.identity);
									
									objects.Add(gemObj);
								}
								else if (type == "editorGadgetSwitch")
								{
									CreateSwitch(tiles[column, row]);
								}
								else if (type == "editorTurretBottom")
								{
									CreateTurret(pfbTurretBottom, tiles[column, row], isSwitchable);
								}
								else if (type == "editorTurretLeft")
								{
									CreateTurret(pfbTurretLeft, tiles[column, row], isSwitchable);
								}
								else if (type == "editorTurretRight")
								{
									CreateTurret(pfbTurretRight, tiles[column, row], isSwitchable);
								}
								else if (type == "editorTurretTop")
								{
									CreateTurret(pfbTurretTop, tiles[column, row], isSwitchable);
								}
								else if (type == "editorEnemyEasy")
								{
									string enemyTeleportsString = reader["detailEnemyTeleports"];
									bool enemyTeleports = (enemyTeleportsString != null) && (enemyTeleportsString == "true");
									CreateEnemy(pfbEnemyEasy, tiles[column, row], enemyTeleports);
								}
								else if (type == "editorEnemyMedium")
								{
									string enemyTeleportsString = reader["detailEnemyTeleports"];
									bool enemyTeleports = (enemyTeleportsString != null) && (enemyTeleportsString == "true");
									CreateEnemy(pfbEnemyMedium, tiles[column, row], enemyTeleports);
								}
								else if (type == "editorEnemyHard")
								{
									string enemyTeleportsString = reader["detailEnemyTeleports"];
									bool enemyTeleports = (enemyTeleportsString != null) && (enemyTeleportsString == "true");
									CreateEnemy(pfbEnemyHard, tiles[column, row], enemyTeleports);
								}
								else if (type == "editorEnemyBoss")
								{
									string enemyTeleportsString = reader["detailEnemyTeleports"];
									bool enemyTeleports = (enemyTeleportsString != null) && (enemyTeleportsString == "true");
									CreateEnemy(pfbEnemyBoss, tiles[column, row], enemyTeleports);
								}
								else if (type == "editorEnemyEasyWarp")
								{
									// Warp tiles only record a position for their enemy type;
									// nothing is spawned.
									enemyWarps[(int)CEnemy.eEnemyType.EASY] = tiles[column, row];
								}
								else if (type == "editorEnemyMediumWarp")
								{
									enemyWarps[(int)CEnemy.eEnemyType.MEDIUM] = tiles[column, row];
								}
								else if (type == "editorEnemyHardWarp")
								{
									enemyWarps[(int)CEnemy.eEnemyType.HARD] = tiles[column, row];
								}
								else if (type == "editorEnemyBossWarp")
								{
									enemyWarps[(int)CEnemy.eEnemyType.BOSS] = tiles[column, row];
								}
								else if (type == "editorPlayerWarp1")
								{
									CreatePlayerWarp(pfbPickupWarp1, tiles[column, row], reader);
								}
								else if (type == "editorPlayerWarp2")
								{
									CreatePlayerWarp(pfbPickupWarp2, tiles[column, row], reader);
								}
								else if (type == "editorPlayerWarp3")
								{
									CreatePlayerWarp(pfbPickupWarp3, tiles[column, row], reader);
								}
								else
								{
									// Pickups and wall pieces come from GetPrefab; an unknown type
									// leaves just the floor.
									GameObject tempPfb = GetPrefab(type);
									if (tempPfb != null)
									{
										GameObject thingObj = (GameObject) Instantiate(tempPfb, tiles[column, row], Quaternion.identity);

										if (isSwitchable)
										{
											switchables.Add(thingObj);
											
											CWall wall = thingObj.GetComponent<CWall>();
											if (wall != null)
											{
												wall.allowRandomSpawnOnSwitch = allowRandomSpawn;
											}
			
											Transform switchTransform = thingObj.transform.FindChild("switch");
											if (switchTransform != null)
											{
												switchTransform.gameObject.SetActive(true);
											}
										}

										objects.Add(thingObj);
									}
								}
							}
							
							// Props are added after the tile itself, then the row moves on.
							AddProps(reader, column, row, corners);
							row++;
							break;
					}
				}
			}
		}

		// Both doors' ground tiles are initialised as floors, so each level file must name an
		// entrance and an exit.
		SetDoorFloorTiles();
		
		Debug.Log("Load() - end");
	}

	public void Unload()
	{
		Debug.Log("Unload() - Begin");

		// The player's warps are cleared before their objects are destroyed.
		player.clearWarps();

		// Puzzle rooms close both doors again.
		if (isRogue == false)
		{
			entrance.geo.SetActive(true);
			entrance.ground.SetActive(false);
			entrance.triggerEnter.SetActive(false);
		
			exit.geo.SetActive(true);
			exit.ground.SetActive(false);
			exit.exitUI.SetActive(false);
			exit.triggerExit.SetActive(false);
		}

		// Remove objects
		for (int i = 0; i < objects.Count; i++)
		{
			if (objects[i] != null)
			{
				// Enemies and breakables are uninitialised before destruction; entries already
				// destroyed are skipped.
				CEnemy tempEnemy = objects[i].GetComponent<CEnemy>();
				if (tempEnemy != null)
				{
					tempEnemy.Uninitialize();
				}
				else
				{
					CBreakable tempBreakable = objects[i].GetComponent<CBreakable>();
					if (tempBreakable != null)
					{
						tempBreakable.Uninitialize();
					}
				}

				Destroy(objects[i]);
			}
		}
		objects.Clear();
		
		// Remove projectiles
		for (int i = 0; i < projectiles.Count; i++)
		{
			if (projectiles[i] != null)
			{
				Destroy(projectiles[i].gameObject);
			}
		}
		projectiles.Clear();
		
		// These lists only referenced objects handled above.
		switchables.Clear();
		enemies.Clear();
		
		Debug.Log("Unload() - End");
	}

	// -----------------------------------------------------------------------------------------

	private GameObject CreateRandomSpawn(int column, int row)
	{
		// Converts a grid cell to its world position.
		return CreateRandomSpawnInner(tiles[column, row]);
	}

	public GameObject CreateRandomSpawnInner(Vector3 pos)
	{
		GameObject spawnObj = null;

		// The spawn depends on the world: a crate, crystals, a case or a gift for worlds 0 to 3.
		// Any other world spawns nothing and returns null; spawns get a random yaw and join
		// objects.
		if (CurrentWorld == 0)
		{
			spawnObj = (GameObject) Instantiate(pfbBreakableCrate, pos, Quaternion.identity);
			CBreakable breakable = spawnObj.GetComponent<CBreakable>();
			breakable.Initialize(this);
		}
		else if (CurrentWorld == 1)
		{
			spawnObj = (GameObject) Instantiate(pfbPickupCrystals, pos, Quaternion.identity);
		}
		else if (CurrentWorld == 2)
		{
			spawnObj = (GameObject) Instantiate(pfbBreakableCase, pos, Quaternion.identity);
			CBreakable breakable = spawnObj.GetComponent<CBreakable>();
			breakable.Initialize(this);
		}
		else if (CurrentWorld == 3)
		{
			spawnObj = (GameObject) Instantiate(pfbBreakableGift, pos, Quaternion.identity);
			CBreakable breakable = spawnObj.GetComponent<CBreakable>();
			breakable.Initialize(this);
		}
		
		if (spawnObj != null)
		{
			spawnObj.transform.Rotate(0, (Random.value * 360), 0);
			objects.Add(spawnObj);
		}
		
		return spawnObj;
	}

	public GameObject CreateFloor(Vector3 pos, bool spawnRandom)
	{
		GameObject groundObj = (GameObject) Instantiate(pfbTileGround, pos, Quaternion.identity);
		// The ground prefab is laid flat by a 90-degree turn about x.
		groundObj.transform.Rotate(90, 0, 0);
		CFloor floor = groundObj.GetComponent<CFloor>();
		floor.Initialize(this);
		
		objects.Add(groundObj);

		if (spawnRandom)
		{
			floor.randomSpawn = CreateRandomSpawnInner(pos);
		}

		return groundObj;
	}

	public GameObject CreateBlock(Vector3 pos, bool isSwitchable, bool allowRandomSpawnOnSwitch)
	{
		GameObject blockObj = (GameObject) Instantiate(pfbTileBlock, pos, Quaternion.identity);

		if (isSwitchable)
		{
			switchables.Add(blockObj);
			
			blockObj.GetComponent<CWall>().allowRandomSpawnOnSwitch = allowRandomSpawnOnSwitch;

			Transform switchTransform = blockObj.transform.FindChild("switch");
			if (switchTransform != null)
			{
				switchTransform.gameObject.SetActive(true);
			}
		}
		else
		{
			// Non-switchable blocks show one random child prop, props01 to props06, since
			// Random.Range with integers excludes its upper bound of 7.
			string propName = "props0" + Random.Range(1, 7);
			Transform randomProp = blockObj.transform.FindChild(propName);
			if (randomProp != null)
			{
				randomProp.Rotate(0, (Random.value * 360), 0);
				randomProp.gameObject.SetActive(true);
			}
		}
		
		objects.Add(blockObj);
		return blockObj;
	}

	public GameObject CreateLava(Vector3 pos, bool setCorners)
	{
		GameObject hazardObj = (GameObject) Instantiate(pfbTileHazard, pos, Quaternion.identity);
		CHazard hazard = hazardObj.GetComponent<CHazard>();
		hazard.Initialize(this);
		// Load passes false, so only the corners flagged in the level appear.
		if (setCorners)
		{
			initAllCorners(hazard.corners);
		}

		objects.Add(hazardObj);
		return hazardObj;
	}

	public GameObject CreatePit(Vector3 pos)
	{
		GameObject pitObj = (GameObject) Instantiate(pfbTilePit, pos, Quaternion.identity);
		CPit pit = pitObj.GetComponent<CPit>();
		pit.Initialize(this);
		
		objects.Add(pitObj);
		return pitObj;
	}

	public GameObject CreateIceHole(Vector3 pos, bool setCorners)
	{
		GameObject icePitObj = (GameObject) Instantiate(pfbTileIceHole, pos, Quaternion.identity);
		CIcePit icePit = icePitObj.GetComponent<CIcePit>();
		icePit.Initialize(this);
		if (setCorners)
		{
			initAllCorners(icePit.corners);
		}

		objects.Add(icePitObj);
		return icePitObj;
	}

	public GameObject CreateIceCracked(Vector3 pos, bool setCorners, bool spawnRandom)
	{
		GameObject iceCrackedObj = (GameObject) Instantiate(pfbTileIceCracked, pos, Quaternion.identity);
		CIceCracked iceCracked = iceCrackedObj.GetComponent<CIceCracked>();
		iceCracked.Initialize(this);
		if (setCorners)
		{
			initAllCorners(iceCracked.corners);
		}

		if (spawnRandom)
		{
			iceCracked.randomSpawn = CreateRandomSpawnInner(pos);
		}

		objects.Add(iceCrackedObj);
		return iceCrackedObj;
	}

	public GameObject CreateIceSlick(Vector3 pos, bool setCorners, bool spawnRandom)
	{
		GameObject iceSlickObj = (GameObject) Instantiate(pfbTileIceSlick, pos, Quaternion.identity);
		CIceSlick iceSlick = iceSlickObj.GetComponent<CIceSlick>();
		if (setCorners)
		{
			initAllCorners(iceSlick.corners);
		}

		if (spawnRandom)
		{
			iceSlick.randomSpawn = CreateRandomSpawnInner(pos);
		}
		
		objects.Add(iceSlickObj);
		return iceSlickObj;
	}

	public GameObject CreateIceDrop(Vector3 pos)
	{
		GameObject iceDropObj = (GameObject) Instantiate(pfbTileIceDrop, pos, Quaternion.identity);
		CIceDrop iceDrop = iceDropObj.GetComponent<CIceDrop>();
		iceDrop.Initialize(this);
		
		objects.Add(iceDropObj);
		return iceDropObj;
	}

	public GameObject CreateGadgetSpikes(Vector3 pos, bool isSwitchable, bool allowRandomSpawnOnSwitch)
	{
		GameObject spikesObj = (GameObject) Instantiate(pfbTileGadgetSpikes, pos, Quaternion.identity);
		CGadgetSpikes spikes = spikesObj.GetComponent<CGadgetSpikes>();
		spikes.Initialize(this);

		if (isSwitchable)
		{
			switchables.Add(spikesObj);
			
			spikes.allowRandomSpawnOnSwitch = allowRandomSpawnOnSwitch;

			Transform switchTransform = spikesObj.transform.FindChild("switch");
			if (switchTransform != null)
			{
				switchTransform.gameObject.SetActive(true);
			}
		}
		
		objects.Add(spikesObj);
		return spikesObj;
	}

	public GameObject CreateHealthChest(Vector3 pos)
	{
		GameObject chestObj = (GameObject) Instantiate(pfbBreakableChest, pos, Quaternion.identity);
		CBreakable breakable = chestObj.GetComponent<CBreakable>();
		breakable.Initialize(this);
		// Chests in rows 5 to 8, at z -4 and below, are turned 180 degrees.
		if (pos.z < -1)
		{
			chestObj.transform.Rotate(0, 180, 0);
		}
		
		objects.Add(chestObj);
		return chestObj;
	}

	public GameObject CreateEnemy(GameObject pfbEnemy, Vector3 pos, bool teleports)
	{
		GameObject enemyObj = (GameObject) Instantiate(pfbEnemy, pos, Quaternion.identity);
		CEnemy enemy = enemyObj.GetComponent<CEnemy>();
		enemy.Initialize(this, teleports);

		// Counts toward the room's enemy total.
		numRoomEnemies++;
		
		enemies.Add(enemy);
		objects.Add(enemyObj);
		return enemyObj;
	}

	public GameObject CreateTurret(GameObject pfbTurret, Vector3 pos, bool isSwitchable)
	{
		GameObject turretObj = (GameObject) Instantiate(pfbTurret, pos, Quaternion.identity);
		// The turret component sits on the child named turret, while switchables holds the root
		// object.
		Transform turretObj2Transform = turretObj.transform.FindChild("turret");
		CTurret turret = turretObj2Transform.gameObject.GetComponent<CTurret>();
		turret.Initialize(this);

		if (isSwitchable)
		{
			switchables.Add(turretObj);
			
			Transform switchTransform = turretObj.transform.FindChild("switch");
			if (switchTransform != null)
			{
				switchTransform.gameObject.SetActive(true);
			}
		}
		
		objects.Add(turretObj);
		return turretObj;
	}

	public GameObject CreateSwitch(Vector3 pos)
	{
		GameObject switchObj = (GameObject) Instantiate(pfbTileGadgetSwitch, pos, Quaternion.identity);
		CGadgetSwitch gadgetSwitch = switchObj.GetComponent<CGadgetSwitch>();
		gadgetSwitch.Initialize(this);

		objects.Add(switchObj);
		return switchObj;
	}

	public GameObject CreatePlayerWarp(GameObject pfbPlayerWarp, Vector3 pos, XmlReader reader)
	{
		GameObject playerWarpObj = (GameObject) Instantiate(pfbPlayerWarp, pos, Quaternion.identity);
		CPickup playerWarp = playerWarpObj.GetComponent<CPickup>();
		if (reader != null)
		{
			// Defaults to forward, which is +z and points toward row 0; the first of the Up, Down,
			// Left and Right flags set to true wins.
			playerWarp.warpDir = Vector3.forward;
			string warpDirString = reader["detailPlayerWarpDirUp"];
			if (warpDirString != null && warpDirString == "true")
			{
				playerWarp.warpDir = Vector3.forward;
			}
			else
			{
				warpDirString = reader["detailPlayerWarpDirDown"];
				if (warpDirString != null && warpDirString == "true")
				{
					playerWarp.warpDir = Vector3.back;
				}
				else
				{
					warpDirString = reader["detailPlayerWarpDirLeft"];
					if (warpDirString != null && warpDirString == "true")
					{
						playerWarp.warpDir = Vector3.left;
					}
					else
					{
						warpDirString = reader["detailPlayerWarpDirRight"];
						if (warpDirString != null && warpDirString == "true")
						{
							playerWarp.warpDir = Vector3.right;
						}
					}
				}
			}
		}

		// The player keeps a reference to each warp until Unload clears them.
		player.addWarp(playerWarp);

		objects.Add(playerWarpObj);
		return playerWarpObj;
	}

	// -----------------------------------------------------------------------------------------

	private void SetDoorFloorTiles()
	{
		// Both entrance and exit must have been set by Load.
		entrance.ground.GetComponent<CFloor>().Initialize(this);
		exit.ground.GetComponent<CFloor>().Initialize(this);
	}

	public void AddProps(XmlReader reader, int column, int row, GameObject[] corners)
	{
		// Props 01, 04, 13 and 16 turn on corners 0 to 3 when the tile has corners. Otherwise
		// they, like every other prop, spawn pfbProps[n - 1] on the tile, and in rogue mode the
		// prop is also recorded on the rogue room's tile.
		if (reader["detailProp01"] == "true")
		{
			if (corners != null)
			{
				corners[0].SetActive(true);
			}
			else
			{
				GameObject thingObj = (GameObject) Instantiate(pfbProps[0], tiles[column, row], Quaternion.identity);
				objects.Add(thingObj);
	
				if (isRogue)
				{
					RogueMode.currentRogueRoom.tiles[column, row].props[0] = true;
				}
			}
		}

		if (reader["detailProp02"] == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbProps[1], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].props[1] = true;
			}
		}

		if (reader["detailProp03"] == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbProps[2], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].props[2] = true;
			}
		}

		if (reader["detailProp04"] == "true")
		{
			if (corners != null)
			{
				corners[1].SetActive(true);
			}
			else
			{
				GameObject thingObj = (GameObject) Instantiate(pfbProps[3], tiles[column, row], Quaternion.identity);
				objects.Add(thingObj);
	
				if (isRogue)
				{
					RogueMode.currentRogueRoom.tiles[column, row].props[3] = true;
				}
			}
		}

		if (reader["detailProp05"] == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbProps[4], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].props[4] = true;
			}
		}

		if (reader["detailProp06"] == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbProps[5], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].props[5] = true;
			}
		}

		if (reader["detailProp07"] == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbProps[6], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].props[6] = true;
			}
		}

		if (reader["detailProp08"] == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbProps[7], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].props[7] = true;
			}
		}

		if (reader["detailProp09"] == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbProps[8], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].props[8] = true;
			}
		}

		if (reader["detailProp10"] == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbProps[9], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].props[9] = true;
			}
		}

		if (reader["detailProp11"] == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbProps[10], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].props[10] = true;
			}
		}

		if (reader["detailProp12"] == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbProps[11], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].props[11] = true;
			}
		}

		if (reader["detailProp13"] == "true")
		{
			if (corners != null)
			{
				corners[2].SetActive(true);
			}
			else
			{
				GameObject thingObj = (GameObject) Instantiate(pfbProps[12], tiles[column, row], Quaternion.identity);
				objects.Add(thingObj);
				
				if (isRogue)
				{
					RogueMode.currentRogueRoom.tiles[column, row].props[12] = true;
				}
			}
		}

		if (reader["detailProp14"] == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbProps[13], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].props[13] = true;
			}
		}

		if (reader["detailProp15"] == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbProps[14], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].props[14] = true;
			}
		}

		if (reader["detailProp16"] == "true")
		{
			if (corners != null)
			{
				corners[3].SetActive(true);
			}
			else
			{
				GameObject thingObj = (GameObject) Instantiate(pfbProps[15], tiles[column, row], Quaternion.identity);
				objects.Add(thingObj);

				if (isRogue)
				{
					RogueMode.currentRogueRoom.tiles[column, row].props[15] = true;
				}
			}
		}
		
		// Corner colours are set once all four corner flags have been read.
		if (corners != null)
		{
			SetCornerColors(corners);
		}

		// Each wall prop takes a random prefab for its side; rogue mode records them as 0 top, 1
		// right, 2 bottom and 3 left.
		string wallPropString = reader["detailPropTop"];
		if (wallPropString != null && wallPropString == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbPropsTop[Random.Range(0, pfbPropsTop.Length)], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].wallProps[0] = true;
			}
		}
		
		wallPropString = reader["detailPropRight"];
		if (wallPropString != null && wallPropString == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbPropsRight[Random.Range(0, pfbPropsRight.Length)], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].wallProps[1] = true;
			}
		}
		
		wallPropString = reader["detailPropBottom"];
		if (wallPropString != null && wallPropString == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbPropsBottom[Random.Range(0, pfbPropsBottom.Length)], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].wallProps[2] = true;
			}
		}
		
		wallPropString = reader["detailPropLeft"];
		if (wallPropString != null && wallPropString == "true")
		{
			GameObject thingObj = (GameObject) Instantiate(pfbPropsLeft[Random.Range(0, pfbPropsLeft.Length)], tiles[column, row], Quaternion.identity);
			objects.Add(thingObj);

			if (isRogue)
			{
				RogueMode.currentRogueRoom.tiles[column, row].wallProps[3] = true;
			}
		}
	}
	
	private void initAllCorners(GameObject[] corners)
	{
		// Turns all four corners on, for hazards created with setCorners true.
		corners[0].SetActive(true);
		corners[1].SetActive(true);
		corners[2].SetActive(true);
		corners[3].SetActive(true);
		
		SetCornerColors(corners);
	}
	
	public void SetCornerColors(GameObject[] corners)
	{
		// Only active corners that have a SpriteRenderer are tinted, with the world's floor colour
		// for the current room. Rooms past the end of the list wrap; for example, with 20 colours
		// room 23 takes index 2. Worlds outside 0 to 3 get white.
		for (int i = 0; i < corners.Length; i++)
		{
			if (corners[i].activeSelf)
			{
				SpriteRenderer sprite = corners[i].GetComponent<SpriteRenderer>();
				if (sprite != null)
				{
					Color cornerColor = Color.white;
					if (CurrentWorld == 0)
					{
						if (CurrentRoom <= RoomAssetManager.lavaAreaFloorColors.Length)
						{
							cornerColor = RoomAssetManager.lavaAreaFloorColors[CurrentRoom-1];
						}
						else
						{
							cornerColor = RoomAssetManager.lavaAreaFloorColors[(CurrentRoom-1) % RoomAssetManager.lavaAreaFloorColors.Length];
						}
					}
					else if (CurrentWorld == 1)
					{
						if (CurrentRoom <= RoomAssetManager.iceAreaFloorColors.Length)
						{
							cornerColor = RoomAssetManager.iceAreaFloorColors[CurrentRoom-1];
						}
						else
						{
							cornerColor = RoomAssetManager.iceAreaFloorColors[(CurrentRoom-1) % RoomAssetManager.iceAreaFloorColors.Length];
						}
					}
					else if (CurrentWorld == 2)
					{
						if (CurrentRoom <= RoomAssetManager.metalAreaFloorColors.Length)
						{
							cornerColor = RoomAssetManager.metalAreaFloorColors[CurrentRoom-1];
						}
						else
						{
							cornerColor = RoomAssetManager.metalAreaFloorColors[(CurrentRoom-1) % RoomAssetManager.metalAreaFloorColors.Length];
						}
					}
					else if (CurrentWorld == 3)
					{
						if (CurrentRoom <= RoomAssetManager.magicAreaFloorColors.Length)
						{
							cornerColor = RoomAssetManager.magicAreaFloorColors[CurrentRoom-1];
						}
						else
						{
							cornerColor = RoomAssetManager.magicAreaFloorColors[(CurrentRoom-1) % RoomAssetManager.magicAreaFloorColors.Length];
						}
					}
					
					sprite.color = cornerColor;
				}
			}
		}	
	}

	public GameObject GetPrefab(string type)
	{
		// Returns null for any type not listed, which Load treats as floor only.
		if (type == "editorGadgetAxe")
		{
			return pfbPickupAxe;
		}
		else if (type == "editorGadgetRockets")
		{
			return pfbPickupRockets;
		}
		else if (type == "editorMagicPulse")
		{
			return pfbPickupPulse;
		}
		else if (type == "editorWallCornerNE")
		{
			return pfbWallCornerNE;
		}
		else if (type == "editorWallCornerNW")
		{
			return pfbWallCornerNW;
		}
		else if (type == "editorWallCornerSE")
		{
			return pfbWallCornerSE;
		}
		else if (type == "editorWallCornerSW")
		{
			return pfbWallCornerSW;
		}
		else if (type == "editorWallHoriz")
		{
			return pfbWallHoriz;
		}
		else if (type == "editorWallHorizLeft")
		{
			return pfbWallHorizLeft;
		}
		else if (type == "editorWallHorizRight")
		{
			return pfbWallHorizRight;
		}
		else if (type == "editorWallVert")
		{
			return pfbWallVert;
		}
		else if (type == "editorWallVertTop")
		{
			return pfbWallVertTop;
		}
		else if (type == "editorWallVertBottom")
		{
			return pfbWallVertBottom;
		}
		
		return null;
	}
	
	private void ResetScrollVelocities()
	{
		// Called when a drag begins; the buffer is then refilled from the first sample.
		scrollIsNew = true;
	
		scrollVelocityIndex = 0;
		scrollVelocities = new float[10];
		for (int i = 0; i < 10; i++)
		{
			scrollVelocities[i] = 0;
		}
	}
	
	private void UpdateScrollVelocities(float currentVelocity)
	{
		// Stores 1.5 times the scrollVelocity field, which the only caller has just set. The first
		// sample of a drag fills all ten slots with twice its value, so a release after a single
		// sample coasts at twice that speed.
		scrollVelocities[scrollVelocityIndex] = scrollVelocity * 1.5f;
		
		if (scrollVelocityIndex == 0 && scrollIsNew)
		{
			scrollIsNew = false;
			for (int i = 0; i < 10; i++)
			{
				scrollVelocities[i] = scrollVelocity * 2.0f;
			}
		}
		
		// The index wraps after 9.
		scrollVelocityIndex++;
		if (scrollVelocityIndex > 9)
		{
			scrollVelocityIndex = 0;
		}
	}

	private void AverageScrollVelocities()
	{
		float averageVelocity = 0;
		for (int i = 0; i < 10; i++)
		{
			averageVelocity += scrollVelocities[i];
		}
		// Mean of the ten slots, clamped to plus or minus 1.55 per step; for example, all slots at
		// 1.2 give 1.2, and a mean of 2 gives 1.55.
		averageVelocity = averageVelocity / 10;
		
		if (averageVelocity > 1.55f)
		{
			averageVelocity = 1.55f;
		}
		else if (averageVelocity < -1.55f)
		{
			averageVelocity = -1.55f;
		}
		
		scrollVelocity = averageVelocity;
	}

	private void ScrollMap()
	{
		// Only the first touch drives the map.
		if (Input.touchCount > 0)
		{
			// Use swipe to scroll
			TouchPhase touchPhase = Input.GetTouch(0).phase;
			if (touchPhase.Equals(TouchPhase.Began) || touchPhase.Equals(TouchPhase.Moved))
			{
				// Code to process a Touch
				Vector3 mousePos = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 15);
				
				// The touch is cast onto the scene, and the drag is measured along world z between
				// successive hits.
				Ray ray = Camera.main.ScreenPointToRay(mousePos);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit))
				{
					if (!scrolling)
					{
						// The first hit only anchors the drag.
						scrolling = true;
						scrollVelocity = 0;
						scrollPos = hit.point;
						
						ResetScrollVelocities();
					}
					else
					{
						scrollVelocity = hit.point.z - scrollPos.z;
						scrollPos = hit.point;
						
						// The path's y moves by the drag distance and stays within -274.6273 to
						// -3.203325.
						float overallY = uiMapPathRectXform.anchoredPosition3D.y + scrollVelocity;
						if (overallY > -3.203325f)
						{
							overallY = -3.203325f;
						}
						else if (overallY < -274.6273f)
						{
							overallY = -274.6273f;
						}
						
						uiMapPathRectXform.anchoredPosition3D = new Vector3(0, overallY, 0);
						
						UpdateScrollVelocities(scrollVelocity);
					}
				}
			}
		}
		else
		{
			// Add a velocity scroll effect to imitate inertia.
			if (scrolling)
			{
				// On release, the buffered velocities become the coasting speed.
				scrolling = false;
				
				AverageScrollVelocities();
			}
			
			float overallY = uiMapPathRectXform.anchoredPosition3D.y + scrollVelocity;
			if (overallY > -3.203325f)
			{
				overallY = -3.203325f;
			}
			else if (overallY < -274.6273f)
			{
				overallY = -274.6273f;
			}
			
			uiMapPathRectXform.anchoredPosition3D = new Vector3(0, overallY, 0);
			
			// Speed decays 2.5 percent per fixed step; for example, 1.2 becomes 1.17 and then
			// about 1.141.
			scrollVelocity *= 0.975f;
		}
	}

	private void setRoomScrollPositions()
	{
		roomScrollPositions = new float[50];
		// Map offsets, one per room; room n uses index n-1. Room 1's sits just above ScrollMap's top
		// limit, which clamps it on the next step.
		roomScrollPositions[0]  =  -3.2f;
		roomScrollPositions[1]  =  -6.0f;
		roomScrollPositions[2]  =  -9.0f;
		roomScrollPositions[3]  = -14.0f;
		roomScrollPositions[4]  = -19.0f;
		roomScrollPositions[5]  = -25.0f;
		roomScrollPositions[6]  = -32.0f;
		roomScrollPositions[7]  = -37.5f;
		roomScrollPositions[8]  = -42.0f;
		roomScrollPositions[9]  = -47.5f;
		roomScrollPositions[10] = -53.5f;
		roomScrollPositions[11] = -58.0f;
		roomScrollPositions[12] = -65.5f;
		roomScrollPositions[13] = -72.0f;
		roomScrollPositions[14] = -76.5f;
		roomScrollPositions[15] = -82.0f;
		roomScrollPositions[16] = -87.5f;
		roomScrollPositions[17] = -92.0f;
		roomScrollPositions[18] = -101.0f;
		roomScrollPositions[19] = -107.0f;
		roomScrollPositions[20] = -111.0f;
		roomScrollPositions[21] = -116.0f;
		roomScrollPositions[22] = -122.5f;
		roomScrollPositions[23] = -127.5f;
		roomScrollPositions[24] = -135.0f;
		roomScrollPositions[25] = -141.5f;
		roomScrollPositions[26] = -146.0f;
		roomScrollPositions[27] = -150.0f;
		roomScrollPositions[28] = -157.0f;
		roomScrollPositions[29] = -162.0f;
		roomScrollPositions[30] = -170.0f;
		roomScrollPositions[31] = -176.0f;
		roomScrollPositions[32] = -181.0f;
		roomScrollPositions[33] = -185.0f;
		roomScrollPositions[34] = -191.5f;
		roomScrollPositions[35] = -197.0f;
		roomScrollPositions[36] = -205.5f;
		roomScrollPositions[37] = -211.0f;
		roomScrollPositions[38] = -215.0f;
		roomScrollPositions[39] = -220.5f;
		roomScrollPositions[40] = -227.0f;
		roomScrollPositions[41] = -232.0f;
		roomScrollPositions[42] = -239.0f;
		roomScrollPositions[43] = -246.0f;
		roomScrollPositions[44] = -251.0f;
		roomScrollPositions[45] = -255.5f;
		roomScrollPositions[46] = -262.0f;
		roomScrollPositions[47] = -267.5f;
		roomScrollPositions[48] = -271.0f;
		// Room 50's offset sits just inside the bottom scroll limit.
		roomScrollPositions[49] = -274.5f;
	}
}
