/*
 * Runs the free-run roguelike mode. It builds a 5x9 grid of rooms from maze XML data. The first
 * time a room is entered, it is filled from a randomly chosen level XML, with each authored wall,
 * hazard, enemy or pickup rolled against chance tables that rise with the rooms visited in the
 * run. The outcome is written into the room's CRogueTile records, so a later visit rebuilds the
 * same room. OnExit picks the neighbouring room and its matching entry door, the camera slides
 * along a door offset, and OnEnterBegin and OnEnterEnd place the player and mark the room visited.
 * GetXp, GetScore, GetGold and GetGem update the run totals and HUD text, and a level-up pushes
 * the game into PAUSED. After death, OnSummary primes a panel and UpdateSummary steps a timed
 * reveal, then saves the score; Initialize must run first because every other method uses the
 * CGame and CGameSave references and the door walls it sets up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class CRogueMode : MonoBehaviour
{
    /// <summary>
    /// Steps of the end-of-run summary reveal. UpdateSummary moves through them in declaration
    /// order from TITLE1 to BUFFS, and NONE means no reveal is running, so the switch does nothing.
    /// </summary>
    enum eRogueSummaryState
    {
        NONE = 0,
        TITLE1,
        TITLE2,
        TITLE3,
        LEVEL,
        ENEMIES,
        ROOMS,
        MAZES,
        GOLD,
        SCORE,
        BUFFS
    }

    /// <summary>
    /// Marks "no world". MAZE_NONE, ROOM_NONE and ROOM_VARIATION_NONE below are never assigned
    /// here, so they hold the int default of 0.
    /// </summary>
    private static int WORLD_NONE                                   = -1;
    private static int MAZE_NONE;
    private static int ROOM_NONE;
    private static int ROOM_VARIATION_NONE;

    /// <summary>
    /// Camera moved between rooms by MoveCamera. Its position when Initialize runs becomes
    /// camOrigin, the fixed view of every room.
    /// </summary>
    public Transform camXform;
    public GameObject pfbMazeExit;
    /// <summary>
    /// Prefab whose children are named maze### and carry CLevel XML. Initialize makes one inactive
    /// copy, and LoadMaze looks up a child by that name.
    /// </summary>
    public GameObject pfbRogueMazeDataObject;
    /// <summary>
    /// One prefab per world index. loadNewRoom indexes the copies with game.CurrentWorld, so the
    /// array order must follow world values 0 to 3. Inside each copy, children are grouped by room
    /// type and then by level### variant.
    /// </summary>
    public GameObject[] pfbRogueLevelDataObjects;
    public GameObject pfbLitterBones;
    public GameObject pfbLitterCase;
    public GameObject pfbLitterChest;
    public GameObject pfbLitterCrate;
    public GameObject pfbLitterGift;
    public GameObject pfbLootHelm;
    public GameObject pfbLootStaff;
    public GameObject pfbLootShieldLow;
    public GameObject pfbLootShieldMedium;
    public GameObject pfbLootShieldHigh;
    public GameObject pfbLootSwordLow;
    public GameObject pfbLootSwordMedium;
    public GameObject pfbLootSwordHigh;
    public GameObject pfbLootBook;



    //MENUS STUFF -----------------------------------------
    public Text freeRunScoreText1;
    /// <summary>
    /// The three text layers always carry the same string, copied from the first layer, in
    /// OnOverworld and SelectArea.
    /// </summary>
    public Text freeRunScoreText2;
    public Text freeRunScoreText3;

    /// <summary>
    /// Toggle visuals for area 0 (molten). OnOverworld shows this toggle without checking an unlock
    /// flag, but SelectArea still checks AreaStats[0] before flipping it.
    /// </summary>
    public GameObject moltenCheck;
    public GameObject moltenCheckBgOn;
    public GameObject moltenCheckBgOff;

    /// <summary>
    /// Frozen area (index 1) controls. OnOverworld disables the button, greys its background and
    /// shows the lock message when AreaStats[1] is not unlocked.
    /// </summary>
    public Button frozenButton;
    public GameObject frozenMsg;
    public GameObject frozenCheck;
    public GameObject frozenCheckBgOn;
    public GameObject frozenCheckBgOff;

    /// <summary>
    /// The colours these texts have at Initialize are stored as overworldText1Color to
    /// overworldText3Color. They become the unlocked colours for the frozen, gadget and magic
    /// labels.
    /// </summary>
    public Text frozenText1;
    public Text frozenText2;
    public Text frozenText3;

    /// <summary>
    /// Gadget area (index 2) controls. They get the same lock handling as frozen.
    /// </summary>
    public Button gadgetButton;
    public GameObject gadgetMsg;
    public GameObject gadgetCheck;
    public GameObject gadgetCheckBgOn;
    public GameObject gadgetCheckBgOff;

    public Text gadgetText1;
    public Text gadgetText2;
    public Text gadgetText3;

    /// <summary>
    /// Magic area (index 3) controls. They get the same lock handling as frozen.
    /// </summary>
    public Button magicButton;
    public GameObject magicMsg;
    public GameObject magicCheck;
    public GameObject magicCheckBgOn;
    public GameObject magicCheckBgOff;

    public Text magicText1;
    public Text magicText2;
    public Text magicText3;

    /// <summary>
    /// SelectArea disables this button and greys it whenever no area is included.
    /// </summary>
    public Button playButton;

    /// <summary>
    /// Banked gold and gems on the area screen. Each value has three layered texts that share one
    /// string.
    /// </summary>
    public Text overworldGoldText1;
    public Text overworldGoldText2;
    public Text overworldGoldText3;
    public Text overworldGemsText1;
    public Text overworldGemsText2;
    public Text overworldGemsText3;



    /// <summary>
    /// Initialize overwrites both panel references with the components found on CGame's spell UI
    /// objects, so inspector values are replaced.
    /// </summary>
    public CRogueSpellSelect SpellSelect;
    public CRogueSpellGet SpellGet;
    //-----------------------------------------------------------






    //LOADING STUFF -----------------------------------------
    public GameObject loadingObj;
    /// <summary>
    /// Loading overlay parts. OnRogueLoading shows either the maze plaque (a new cavern and its
    /// level) or the room plaque (maze number and rooms visited out of total).
    /// </summary>
    public GameObject loadingPanelObj;
    public GameObject loadingPlaqueObj;
    public GameObject loadingMazeObj;
    /// <summary>
    /// Text arrays are layered copies of one label. game.setUiText writes the same string to every
    /// element.
    /// </summary>
    public Text[] loadingMazeDescText;
    public Text[] loadingMazeLevelText;
    public GameObject loadingRoomObj;
    public Text[] loadingRoomMazeText;
    public Text[] loadingRoomRoomText;
    //-----------------------------------------------------------






    //HUD STUFF -----------------------------------------
    public RectTransform hudPlayerXpBar;                                    
    /// <summary>
    /// The level number is written both on a level-up in GetXp and in updateXpUi.
    /// </summary>
    public Text hudPlayerLevelText;                                          
    public Text hudXpBarText;                                               
    /// <summary>
    /// Copy of the XP text that FlashXpUi shows and FixedUpdate grows and fades. Its transform's
    /// start scale is stored in Initialize so each flash restarts from it.
    /// </summary>
    public Text hudXpBarScaleText;                                         
    public RectTransform hudXpBarScaleXform;
    /// <summary>
    /// Score, gold and gems each have two text layers holding the same string, plus a scale text
    /// and its transform for the flash effect.
    /// </summary>
    public Text hudScoreText1;                                              
    public Text hudScoreText2;                                             
    public Text hudScoreScaleText;                                          
    public RectTransform hudScoreScaleTextXform;
    public RectTransform hudGoldIcon1;
    public Text hudGoldText1;                                              
    public Text hudGoldText2;                                              
    public Text hudGoldScaleText;                                          
    public RectTransform hudGoldScaleTextXform;
    public Text hudGemsText1;                                               
    public Text hudGemsText2;                                               
    public Text hudGemsScaleText;                                          
    public RectTransform hudGemsScaleTextXform;

    /// <summary>
    /// HUD perk icon slots. ClearHudPerks hides the first 18, so the array needs at least that
    /// many, and AddHudPerk fills the first inactive slot.
    /// </summary>
    public Image[] hudPerks;

    /// <summary>
    /// Loot labels on the pause screen, filled by OnPause from the save.
    /// </summary>
    public Text[] pauseGoldText;
    public Text[] pauseGemsText;

    /// <summary>
    /// Rank-up panel. It also owns the perk values that scale many spawn chances here, read through
    /// RankUp.perks[(int)ePerkType].val.
    /// </summary>
    public CRogueRankUp RankUp;
    
    //-----------------------------------------------------------





    //SUMMARY STUFF -----------------------------------------
    public GameObject summaryPanelObj;
    /// <summary>
    /// The summary title and plaque stay hidden until the TITLE3 step ends.
    /// </summary>
    public GameObject summaryTitleObj;
    public GameObject summaryReasonObj;
    public GameObject summaryReason1Obj;
    public GameObject summaryReason2Obj;
    /// <summary>
    /// Layered copies of the death reason. OnSummary copies element 0's text and element 2's colour
    /// into the scale text, so the array needs at least three entries.
    /// </summary>
    public Text[] summaryReasonText;
    /// <summary>
    /// Pop-up copy of the reason that grows and fades over the real text once it is revealed.
    /// </summary>
    public Text summaryReasonScaleText;

    public GameObject playerStatsObj;
    public GameObject summaryPlaqueObj;

    /// <summary>
    /// Each stat row (level, enemies, rooms, mazes, gold) has the same parts: a row object, number
    /// texts, a scale text that pops over the number, an equals object, score texts, and the
    /// score's scale text.
    /// </summary>
    public GameObject summaryLevelObj;
    public Text[] summaryLevelNumText;
    public Text summaryLevelScaleText;
    public GameObject summaryLevelEqObj;
    public Text[] summaryLevelScoreText;
    public Text summaryLevelScoreScaleText;

    public GameObject summaryEnemiesObj;
    public Text[] summaryEnemiesNumText;
    public Text summaryEnemiesScaleText;
    public GameObject summaryEnemiesEqObj;
    public Text[] summaryEnemiesScoreText;
    public Text summaryEnemiesScoreScaleText;

    public GameObject summaryRoomsObj;
    public Text[] summaryRoomsNumText;
    public Text summaryRoomsScaleText;
    public GameObject summaryRoomsEqObj;
    public Text[] summaryRoomsScoreText;
    public Text summaryRoomsScoreScaleText;

    public GameObject summaryMazesObj;
    public Text[] summaryMazesNumText;
    public Text summaryMazesScaleText;
    public GameObject summaryMazesEqObj;
    public Text[] summaryMazesScoreText;
    public Text summaryMazesScoreScaleText;

    public GameObject summaryGoldObj;
    public Text[] summaryGoldNumText;
    public Text summaryGoldScaleText;
    public GameObject summaryGoldEqObj;
    public Text[] summaryGoldScoreText;
    public Text summaryGoldScoreScaleText;

    /// <summary>
    /// The total row has no equals object. Its score texts show Score directly.
    /// </summary>
    public GameObject summaryTotalObj;
    public Text[] summaryTotalScoreText;
    public Text summaryTotalScoreScaleText;


    /// <summary>
    /// Banked gems and gold on the summary, refreshed again after a paid continue spends gems.
    /// </summary>
    public Text[] summaryLootGold;
    public Text[] summaryLootGems;


    /// <summary>
    /// Holds the continue and quit buttons. It becomes visible only when the BUFFS step finishes.
    /// </summary>
    public GameObject summaryButtonsObj;
    public GameObject summaryContinueObj;
    /// <summary>
    /// Both are fetched from summaryContinueObj in Initialize so updateSummaryContinueUi can enable
    /// and grey the button.
    /// </summary>
    Button summaryContinueButton;
    Image summaryContinueImage;
    public Text[] summaryContinueText;
    public Text[] summaryContinueCostText;
    public Image summaryContinueIcon01;
    public Image summaryContinueIcon02;
    /// <summary>
    /// Lock overlay shown while banked gems are below continueCost.
    /// </summary>
    public GameObject summaryContinueLockObj;
    /// <summary>
    /// Filled by other code before the summary starts. OnSummary copies it into summaryReasonText.
    /// </summary>
    [HideInInspector] public string summaryDeathReason;
    //-----------------------------------------------------------






    //ROOMS ---------------------------------------------------------
    [HideInInspector] public CRogueRoom[,] maze;
    /// <summary>
    /// Inactive runtime copies of the maze and level data prefabs, made in Initialize and searched
    /// by child name.
    /// </summary>
    private Transform rogueMazeDataObject;
    private Transform[] rogueLevelDataObjects;
    /// <summary>
    /// Reset for each new room. It becomes true when a gadget switch is placed, and addSwitchables
    /// builds switchable blocks, spikes, gadgets and turrets only when it is true.
    /// </summary>
    bool switchCreated  = false;
    //---------------------------------------------------------------






    //MAZE ---------------------------------------------------------
    [HideInInspector] public int Score                              = 0;
    /// <summary>
    /// Sum of the per-kill points from KilledEnemy, shown as the enemies score in the summary.
    /// </summary>
    int enemiesKilledScore                                          = 0;
    /// <summary>
    /// LoadMaze increments this before it parses the maze, so the value is already 1 while the
    /// player is in the first maze. It also selects the difficulty band of the next maze.
    /// </summary>
    int numMazesVisited                                             = 0;

    /// <summary>
    /// Read by OnRogueLoading to show the next-cavern plaque. UnloadMaze clears it.
    /// </summary>
    [HideInInspector] public bool ExitedMaze                        = false;
    /// <summary>
    /// Counts newly entered rooms across the whole run, not per maze. getChanceIndex reads it, so
    /// difficulty keeps rising from maze to maze.
    /// </summary>
    [HideInInspector] public int numRoomsVisited                    = 0;
    /// <summary>
    /// Number of non-blank tiles in the current maze layout. It is the total on the room loading
    /// plaque.
    /// </summary>
    int numRooms                                                    = 0;
    int numRoomsVisitedThisMaze                                     = 0;

    /// <summary>
    /// Set when the run resumes after death, by a paid continue or a revive. OnRogueLoading reads
    /// it, and LoadRoom and OnSummary clear it.
    /// </summary>
    [HideInInspector] public bool DidContinue                       = false;
    /// <summary>
    /// Continues paid in this run. It picks the price tier in updateSummaryContinueUi and is reset
    /// in LoadFirstMaze.
    /// </summary>
    int numContinues                                                = 0;
    /// <summary>
    /// Gem price of the next continue, set by updateSummaryContinueUi and charged by
    /// uiButtonContinue.
    /// </summary>
    int continueCost                                                = 0;

    /// <summary>
    /// Points per level gained. GetXp awards this amount on each level-up, and the summary shows
    /// (playerLevel - 1) times it.
    /// </summary>
    [HideInInspector] public int scoreLevelMultiplier               = 1000;
    /// <summary>
    /// Kill points indexed by the enemy type cast to int. With four entries, the type values must
    /// stay within 0 to 3, which xp_killEnemy also requires.
    /// </summary>
    int[] scoreEnemyMultiplier                                      = new int[] { 75, 150, 200, 300 };
    /// <summary>
    /// Points for each newly reached room and for each later maze's start room, in OnEnterEnd. The
    /// summary multiplies them by the counts.
    /// </summary>
    [HideInInspector] public int scoreRoomMultiplier                = 200;
    [HideInInspector] public int scoreMazeMultiplier                = 500;
    /// <summary>
    /// Summary points per gold collected. With 25 gold the gold row shows 250.
    /// </summary>
    [HideInInspector] public int scoreGoldMultiplier                = 10;


    int DEBUG_MAZE_NUMBER                                           = MAZE_NONE;
    int DEBUG_WORLD_INDEX                                           = WORLD_NONE;
    int DEBUG_ROOM_NUMBER                                           = ROOM_NONE;
    int DEBUG_ROOM_VARIATION_NUMBER                                 = ROOM_VARIATION_NONE;


    /// <summary>
    /// Door the player enters through: 0 top, 1 right, 2 bottom, 3 left. It is -1 in a maze's first
    /// room, where the camera methods do nothing and the player spawns at the centre.
    /// </summary>
    [HideInInspector] public int EnteringDoorIndex                  = -1;
    /// <summary>
    /// Door being left, set by other code before OnExit runs. It also indexes camTargets, so it
    /// must be 0 to 3.
    /// </summary>
    [HideInInspector] public int ExitingDoorIndex                   = -1;
    /// <summary>
    /// Room the player is in. setMazeEntranceExit sets it to the start room, OnExit moves it, and
    /// the loaders read and write its tiles.
    /// </summary>
    [HideInInspector] public CRogueRoom currentRogueRoom            = null;

    /// <summary>
    /// The four door walls, filled in Initialize in the same top, right, bottom, left order as the
    /// door indices.
    /// </summary>
    private CWall[] doors;
    /// <summary>
    /// Base chance that a free floor tile gets the world's random breakable or crystals, before the
    /// PICKUPS_CHANCE perk is added.
    /// </summary>
    float chanceOfFloorSpawn                                        = 0.15f;
    /// <summary>
    /// Pickup odds exposed through read-only properties below. They are not used by the spawning
    /// code here.
    /// </summary>
    float chanceOfPickupFromBox                                     = 0.5f;
    float chanceOfPickupFromEnemy                                   = 0.7f;
    float chanceOfSpecialPickup                                     = 0.2f;
    /// <summary>
    /// Chance that an authored gadget switch appears. Without a switch, the room's switchables are
    /// dropped.
    /// </summary>
    float chanceOfSwitch                                            = 0.85f;
    /// <summary>
    /// Rolled once per warp number (1 to 3) for each new world 3 room. All tiles of that warp
    /// number share the roll.
    /// </summary>
    float chanceOfPlayerWarp                                        = 0.5f;
    /// <summary>
    /// Used only when a room has both axe and rocket spots. The rocket is chosen when a roll is at
    /// or below 0.75.
    /// </summary>
    float chanceOfRocketOverAxe                                     = 0.75f; 
    
    /// <summary>
    /// Row is CurrentWorld (0 to 3) and column is getChanceIndex (0 to 4). Example: world 1 with 7
    /// rooms visited gives index 2 and a 0.55 chance before HEALTH_CHANCE.
    /// </summary>
    float[,] chanceOfHealth                                         = new float[,] /* [GameSet(numWorlds), numTiers] */
    {                                                              
        { 0.2f, 0.3f, 0.4f, 0.45f, 0.5f },                         
        { 0.35f, 0.45f, 0.55f, 0.65f, 0.75f },                     
        { 0.1f, 0.2f, 0.3f, 0.35f, 0.4f },                         
        { 0.15f, 0.25f, 0.35f, 0.4f, 0.45f }                       
    };                                                             
    /// <summary>
    /// Every five-entry table here is indexed by getChanceIndex. Example: 7 rooms visited gives
    /// index 2, so a wall or hazard appears with chance 0.65 before perks.
    /// </summary>
    float[] chanceOfWall                                            = new float[] {    0.2f,  0.45f, 0.65f, 0.8f, 0.95f }; //INCREASES WITH ROOM COUNT
    float[] chanceOfHazard                                          = new float[] {    0.2f,  0.45f, 0.65f, 0.8f, 0.95f }; //INCREASES WITH ROOM COUNT
    float[] chanceOfTurret                                          = new float[] {    0.2f,  0.45f, 0.65f, 0.8f, 0.95f }; //INCREASES WITH ROOM COUNT
    float[] chanceOfTimedHazard                                     = new float[] {    0.2f,  0.45f, 0.65f, 0.8f, 0.95f }; //INCREASES WITH ROOM COUNT
    /// <summary>
    /// addEnemies stacks the boss, hard and medium values into rising thresholds, then compares the
    /// easy value on its own.
    /// </summary>
    float[] chanceOfEnemyEasy                                       = new float[] {   0.75f,  0.8f,  0.85f, 0.9f, 0.95f }; //INCREASES WITH ROOM COUNT
    float[] chanceOfEnemyMedium                                     = new float[] {    0.3f,  0.5f,  0.6f, 0.7f,  0.85f }; //INCREASES WITH ROOM COUNT
    float[] chanceOfEnemyHard                                       = new float[] {   0.15f, 0.25f, 0.35f, 0.55f, 0.75f }; //INCREASES WITH ROOM COUNT
    float[] chanceOfEnemyBoss                                       = new float[] {   0.05f,  0.1f,  0.25f, 0.45f, 0.65f }; //INCREASES WITH ROOM COUNT
    float[] chanceOfAxe                                             = new float[] {    0.1f,  0.2f, 0.3f,  0.35f, 0.4f  }; //INCREASES WITH ROOM COUNT
    float[] chanceOfRocket                                          = new float[] {    0.2f,  0.3f, 0.4f,  0.5f,  0.6f  }; //INCREASES WITH ROOM COUNT
    float[] chanceOfEnemyWarp                                       = new float[] {    0.3f,  0.4f, 0.5f, 0.65f,  0.85f }; //INCREASES WITH ROOM COUNT
    float[] chanceOfPulse                                           = new float[] {    0.3f,  0.4f, 0.5f, 0.65f,  0.85f }; //INCREASES WITH ROOM COUNT
    /// <summary>
    /// Bounds of the enemy-count roll in addEnemies. The upper bound is exclusive and is also
    /// capped by the number of enemy spawn cells.
    /// </summary>
    int[] rangeNumEnemiesLow                                        = new int[] { 1, 2, 4,  5,  6 }; //INCREASES WITH ROOM COUNT
    int[] rangeNumEnemiesHigh                                       = new int[] { 4, 5, 7,  8,  9 }; //INCREASES WITH ROOM COUNT

    /// <summary>
    /// XP for a later maze's start room, for each newly visited room, and per kill by enemy type
    /// index. World 1 rooms multiply these by 1.5 in GetXp.
    /// </summary>
    int xp_newMaze                                                  = 200;
    int xp_newRoom                                                  = 100;
    int[] xp_killEnemy                                              = new int[] { 20, 40, 60, 100 };

    //---------------------------------------------------------------






    //MAZE LAYOUT --------------------------------------------------
    int mazeDifficultyDepth                                         = 5;
    /// <summary>
    /// Width of each band of maze numbers. LoadMaze adds it to the band's lowest number to get the
    /// exclusive upper bound.
    /// </summary>
    int mazeVarietyDepth                                            = 5;
    /// <summary>
    /// Rooms flagged detailRogueEntrance or detailRogueExit in the maze XML. setMazeEntranceExit
    /// picks one from each list and may swap their roles; both are cleared in UnloadMaze.
    /// </summary>
    List<CRogueRoom> entrances                                      = new List<CRogueRoom>();
    List<CRogueRoom> exits                                          = new List<CRogueRoom>();
    //---------------------------------------------------------------






    //LEVEL LAYOUT -------------------------------------------------
    int levelVarietyDepth                                           = 10;    
    //---------------------------------------------------------------






    //LEVEL OBJECT CONTENT -------------------------------------------
    [HideInInspector] public bool[] includedAreas                   = new bool[] { true, false, false, false };
    //---------------------------------------------------------------






    //RANDOM ROOM OBJECT CONTENT -------------------------------------
    List<CSwitchableObj> switchables                                = new List<CSwitchableObj>();
    /// <summary>
    /// Candidate cells collected while a new room's XML is parsed, stored as (column, row) in
    /// Vector2. After parsing, addHealthBreakables, addEnemies, addAxeOrRocket and addPulse use
    /// them, and switchables go to addSwitchables. UnloadRoom clears all of them.
    /// </summary>
    List<Vector2> healthSpawns                                      = new List<Vector2>();
    List<Vector2> enemySpawns                                       = new List<Vector2>();
    /// <summary>
    /// World positions of enemy warp targets. addEnemy removes each one it hands to a teleporting
    /// enemy, so two enemies never get the same target.
    /// </summary>
    List<Vector3> enemyWarps                                        = new List<Vector3>();
    List<Vector2> axeSpawns                                         = new List<Vector2>();
    List<Vector2> rocketSpawns                                      = new List<Vector2>();
    List<Vector2> pulseSpawns                                       = new List<Vector2>();
    //---------------------------------------------------------------




    bool[] spawnPlayerWarps                                         = new bool[3];







    //HUD/XP ------------------------------------------------------
    int playerXp                                                    = 0;
    /// <summary>
    /// Current level, set to 1 in LoadFirstMaze. The summary scores it as level minus one.
    /// </summary>
    [HideInInspector] public int playerLevel                        = 0;
    /// <summary>
    /// XP needed for the next level. It starts at 200 and grows by xpToNextLevelMultiplier with
    /// truncation at each level: 200, 260, 338, 439.
    /// </summary>
    int xpToNextLevel                                               = 0;
    float xpToNextLevelMultiplier                                   = 1.3f;
    /// <summary>
    /// Gold picked up in this run, separate from the banked save total. The summary shows it and
    /// scores 10 points each.
    /// </summary>
    int goldCollected                                               = 0;

    /// <summary>
    /// Flash flags run by FixedUpdate. Each clears itself once its text's alpha drops below zero.
    /// </summary>
    bool flashXpUi                                                  = false;
    /// <summary>
    /// Full-width scale of the XP bar. updateXpUi sets x to this times playerXp / xpToNextLevel.
    /// </summary>
    Vector3 xpBarDefaultScale;
    Vector3 hudXpBarScaleTextDefaultScale;
    /// <summary>
    /// Anchored positions of the HUD scale texts, recorded in Initialize.
    /// </summary>
    [HideInInspector] public Vector3 hudXpBarPos;


    [HideInInspector] public Vector3 hudScorePos;


    [HideInInspector] public Vector3 hudGoldPos;

    [HideInInspector] public Vector3 hudGemsPos;


    bool flashScoreUi                                               = false;
    /// <summary>
    /// Start scale and colour for each flash, so every flash restarts from the same look even after
    /// one has faded.
    /// </summary>
    Vector3 hudScoreScaleTextScaleDefault;
    Color hudScoreScaleTextDefaultColor;

    bool flashGoldUi                                                = false;
    Vector3 hudGoldScaleTextScaleDefault;
    Color hudGoldScaleTextDefaultColor;

    bool flashGemsUi                                                = false;
    Vector3 hudGemsScaleTextScaleDefault;
    Color hudGemsScaleTextDefaultColor;
    //-------------------------------------------------------------




    //LEVEL UP --------------------------------------------------------
    [HideInInspector] public bool RankingUp                         = false;
    //-----------------------------------------------------------









    //OVERWORLD --------------------------------------------------------
    Color overworldText1Color;
    Color overworldText2Color;
    Color overworldText3Color;

    /// <summary>
    /// Set at the end of the summary title when RankUp.ShouldRevive returns true. OnEnterBegin
    /// shows the "Revived!" popup once and clears it.
    /// </summary>
    bool showRevivePopup                                            = false;
    //-----------------------------------------------------------







    //SUMMARY ------------------------------------------------------
    eRogueSummaryState rogueSummaryState                            = eRogueSummaryState.NONE;
    /// <summary>
    /// Whether the current summary step has already revealed its numbers, so the reveal branch
    /// fires only once per step.
    /// </summary>
    bool summaryDidReveal                                           = false;
    /// <summary>
    /// Absolute Time.time deadlines. A step reveals its numbers after summaryRevealTime and hands
    /// on to the next step after summaryTransitionTime.
    /// </summary>
    float summaryRevealTime                                         = 0.0f;
    float summaryTransitionTime                                     = 0.0f;
    /// <summary>
    /// For the stat rows: a row appears, its numbers pop 0.2 s later, and the next row appears 0.4
    /// s after this one.
    /// </summary>
    float summaryRevealDelay                                        = 0.2f;
    float summaryTransitionDelay                                    = 0.4f;


    Vector3 summaryReasonScaleTextScaleDefault;
    RectTransform summaryReasonScaleTextRectXform;

    /// <summary>
    /// Taken from the mazes scale text and used as the start scale for every stat scale text, so
    /// all of them must share it.
    /// </summary>
    Vector3 summaryStatsScaleTextScaleDefault;

    RectTransform summaryMazesScaleTextRectXform;
    RectTransform summaryMazesScoreScaleTextRectXform;
    RectTransform summaryRoomsScaleTextRectXform;
    RectTransform summaryRoomsScoreScaleTextRectXform;
    RectTransform summaryEnemiesScaleTextRectXform;
    RectTransform summaryEnemiesScoreScaleTextRectXform;
    RectTransform summaryLevelScaleTextRectXform;
    RectTransform summaryLevelScoreScaleTextRectXform;
    RectTransform summaryGoldScaleTextRectXform;
    RectTransform summaryGoldScoreScaleTextRectXform;
    RectTransform summaryTotalScoreScaleTextRectXform;



    /// <summary>
    /// True while MoveCamera slides the camera toward camTarget. OnExit and RewindCamera set it.
    /// </summary>
    [HideInInspector] public bool CamMoving                         = false;
    /// <summary>
    /// Camera position at Initialize. Every room is viewed from here, and a slide returns here.
    /// </summary>
    Vector3 camOrigin;
    /// <summary>
    /// Unit direction of the current slide, set by OnExit to point from the origin toward the exit
    /// side.
    /// </summary>
    Vector3 camDir;
    Vector3 camTarget;
    /// <summary>
    /// Exit door index of the last OnExit. RewindCamera uses it to start from the opposite offset.
    /// </summary>
    int camTargetIndex;
    /// <summary>
    /// One offset from camOrigin per door index: 40 forward, 30 right, 40 back, 30 left. These
    /// match a room that is longer front to back than side to side.
    /// </summary>
    Vector3[] camTargets;

    /// <summary>
    /// Both are found on this GameObject in Initialize. Nearly every method depends on them.
    /// </summary>
    CGameSave gameSave;
    CGame game;
    //-----------------------------------------------------------




    public float ChanceOfPickupFromBox
    {
        // Read-only access to the pickup odds, so other classes can read them without changing
        // them.
        get { return chanceOfPickupFromBox; }
    }

    public float ChanceOfPickupFromEnemy
    {
        get { return chanceOfPickupFromEnemy; }
    }

    public float ChanceOfSpecialPickup
    {
        get { return chanceOfSpecialPickup; }
    }



    /// <summary>
    /// Places the camera at the offset opposite the last exit and slides it back to camOrigin.
    /// After leaving by the top (index 0), it starts at camTargets[2], 40 units back, and camDir,
    /// still forward from OnExit, carries it to the origin.
    /// </summary>
    public void RewindCamera()
    {
        if(this.EnteringDoorIndex == -1)
            return;

        // Opposite pairs are 0 and 2, and 1 and 3.
        if(camTargetIndex == 0)
            camXform.position = camTargets[2];
        else if(camTargetIndex == 1)
            camXform.position = camTargets[3];
        else if(camTargetIndex == 2)
            camXform.position = camTargets[0];
        else
            camXform.position = camTargets[1];

        // The slide target is the origin, so MoveCamera stops there.
        camTarget = camOrigin;
        CamMoving = true;
    }

    /// <summary>
    /// Ends a slide at once by jumping to camTarget. It does nothing when no slide is running or
    /// the room is a maze's first.
    /// </summary>
    public void SnapCamera()
    {
        if(CamMoving == false || this.EnteringDoorIndex == -1)
            return;

        camXform.position = camTarget;
        CamMoving = false;
    }

    /// <summary>
    /// Advances the camera along camDir at 85 units per second of fixed steps. With a 0.02 s step,
    /// each call moves 1.7 units.
    /// </summary>
    public void MoveCamera()
    {
        if(CamMoving == false || this.EnteringDoorIndex == -1)
            return;

        // The step is scaled by Time.fixedDeltaTime, so the speed is correct when this is called
        // once per fixed update.
        Vector3 nextPos = camXform.position + camDir * 85.0f * Time.fixedDeltaTime;

        // If the next step would pass the target, the camera lands exactly on it and the slide
        // ends. Comparing distances works because camDir points straight at the target.
        if(Vector3.Distance(camXform.position, nextPos) > Vector3.Distance(camXform.position, camTarget)) //passed target
        {
            camXform.position = camTarget;
            CamMoving = false;
        }
        else
        {
            camXform.position = nextPos;
        }
    }

    /// <summary>
    /// Allocates the room grid and the door array before Initialize fills the doors.
    /// </summary>
    void Awake()
    {
        maze                                                        = new CRogueRoom[5, 9];
        doors                                                       = new CWall[4];
    }

    /// <summary>
    /// Must run after Awake and before any room, HUD or summary call. It resolves CGame and
    /// CGameSave from this GameObject, initialises the rank-up and spell panels, makes hidden data
    /// copies, binds the door walls, and records default HUD and camera values.
    /// </summary>
    public void Initialize()
    {
        game                                                        = gameObject.GetComponent<CGame>();
        gameSave                                                    = gameObject.GetComponent<CGameSave>();


        // SpellGet and SpellSelect are looked up from CGame's UI objects and initialised here,
        // after game is set.
        RankUp.Initialize(game);
        SpellGet = game.uiRogueSpellGetObj.GetComponent<CRogueSpellGet>();
        SpellGet.Initialize(game);
        SpellSelect = game.uiRogueSpellSelectObj.GetComponent<CRogueSpellSelect>();
        SpellSelect.Initialize(game);


        // The copy is kept inactive, so its CLevel children can be found by name without showing
        // in the scene.
        GameObject mazeObj                                          = (GameObject)Instantiate(pfbRogueMazeDataObject);
        mazeObj.SetActive(false);
        rogueMazeDataObject                                         = mazeObj.transform;

        // One inactive copy per world prefab, in the same order, so rogueLevelDataObjects[world]
        // matches pfbRogueLevelDataObjects[world].
        rogueLevelDataObjects                                       = new Transform[pfbRogueLevelDataObjects.Length];
        for (int i = 0; i < pfbRogueLevelDataObjects.Length; i++)
        {
            GameObject levelObj                                     = (GameObject)Instantiate(pfbRogueLevelDataObjects[i]);
            levelObj.SetActive(false);
            rogueLevelDataObjects[i]                                = levelObj.transform;
        }


        // Door slots 0 to 3 are top, right, bottom, left. Index 2 of the top and bottom walls and
        // index 4 of the side walls are the middle cells of a room 5 wide and 9 tall.
        doors[0]                                                    = game.wallTop[2];
        doors[1]                                                    = game.wallRight[4];
        doors[2]                                                    = game.wallBottom[2];
        doors[3]                                                    = game.wallLeft[4];





        // Positions, scales and colours of the HUD flash texts are recorded before any flash
        // changes them.
        hudXpBarPos                                                 = hudXpBarScaleXform.anchoredPosition3D;
        hudScorePos                                                 = hudScoreScaleTextXform.anchoredPosition3D;
        hudGoldPos                                                  = hudGoldScaleTextXform.anchoredPosition3D;
        hudGemsPos                                                  = hudGemsScaleTextXform.anchoredPosition3D;
        xpBarDefaultScale                                           = hudPlayerXpBar.localScale;
        hudXpBarScaleTextDefaultScale                               = hudXpBarScaleXform.localScale;
        hudScoreScaleTextScaleDefault                               = hudScoreScaleTextXform.localScale;
        hudScoreScaleTextDefaultColor                               = hudScoreScaleText.color;
        hudGoldScaleTextScaleDefault                                = hudGoldScaleTextXform.localScale;
        hudGoldScaleTextDefaultColor                                = hudGoldScaleText.color;
        hudGemsScaleTextScaleDefault                                = hudGemsScaleTextXform.localScale;
        hudGemsScaleTextDefaultColor                                = hudGemsScaleText.color;

        // Unlocked colours of the area labels. OnOverworld reuses them at alpha 0.4 for locked
        // areas.
        overworldText1Color                                         = frozenText1.color;
        overworldText2Color                                         = frozenText2.color;
        overworldText3Color                                         = frozenText3.color;

        summaryReasonScaleTextRectXform                             = summaryReasonScaleText.gameObject.GetComponent<RectTransform>();
        summaryReasonScaleTextScaleDefault                          = summaryReasonScaleTextRectXform.localScale;

        summaryMazesScaleTextRectXform                              = summaryMazesScaleText.gameObject.GetComponent<RectTransform>();
        summaryMazesScoreScaleTextRectXform                         = summaryMazesScoreScaleText.gameObject.GetComponent<RectTransform>();
        summaryRoomsScaleTextRectXform                              = summaryRoomsScaleText.gameObject.GetComponent<RectTransform>();
        summaryRoomsScoreScaleTextRectXform                         = summaryRoomsScoreScaleText.gameObject.GetComponent<RectTransform>();
        summaryEnemiesScaleTextRectXform                            = summaryEnemiesScaleText.gameObject.GetComponent<RectTransform>();
        summaryEnemiesScoreScaleTextRectXform                       = summaryEnemiesScoreScaleText.gameObject.GetComponent<RectTransform>();
        summaryLevelScaleTextRectXform                              = summaryLevelScaleText.gameObject.GetComponent<RectTransform>();
        summaryLevelScoreScaleTextRectXform                         = summaryLevelScoreScaleText.gameObject.GetComponent<RectTransform>();
        summaryGoldScaleTextRectXform                               = summaryGoldScaleText.gameObject.GetComponent<RectTransform>();
        summaryGoldScoreScaleTextRectXform                          = summaryGoldScoreScaleText.gameObject.GetComponent<RectTransform>();
        summaryTotalScoreScaleTextRectXform                         = summaryTotalScoreScaleText.gameObject.GetComponent<RectTransform>();
        // All stat scale texts restart from the mazes text's scale, so they are expected to share
        // one default.
        summaryStatsScaleTextScaleDefault                           = summaryMazesScaleTextRectXform.localScale;
        summaryContinueButton                                       = summaryContinueObj.GetComponent<Button>();
        summaryContinueImage                                        = summaryContinueObj.GetComponent<Image>();





        // This position becomes the fixed origin of every room view and camera slide, so the
        // camera must be at its room view when Initialize runs.
        camOrigin                                                   = camXform.position;
        camTargets                                                  = new Vector3[] {
                                                                        camOrigin + Vector3.forward * 40.0f,
                                                                        camOrigin + Vector3.right * 30.0f,
                                                                        camOrigin + Vector3.forward * -40.0f,
                                                                        camOrigin + Vector3.right * -30.0f
                                                                     };
    }



    /// <summary>
    /// Runs the four HUD flash animations. Each text grows by 0.12 and loses 1.4 alpha per second
    /// of fixed steps, so a flash that starts at alpha 1 lasts about 0.71 s.
    /// </summary>
    void FixedUpdate()
    {
        // The four blocks are independent, so several flashes can run at once.
        if(flashXpUi)
        {
            //Scale
            hudXpBarScaleXform.localScale += Vector3.one * 0.12f * Time.fixedDeltaTime;
            
            //Fade
            hudXpBarScaleText.color = new Color(hudXpBarScaleText.color.r, hudXpBarScaleText.color.g, hudXpBarScaleText.color.b, hudXpBarScaleText.color.a - 1.4f * Time.fixedDeltaTime);
            // Once alpha goes below zero the flash stops. The text stays active but fully
            // transparent until the next Flash call resets its colour and scale.
            if(hudXpBarScaleText.color.a < 0.0f)
                flashXpUi = false;
        }

        if(flashScoreUi)
        {
            //Scale
            hudScoreScaleTextXform.localScale += Vector3.one * 0.12f * Time.fixedDeltaTime;

            //Fade
            hudScoreScaleText.color = new Color(hudScoreScaleText.color.r, hudScoreScaleText.color.g, hudScoreScaleText.color.b, hudScoreScaleText.color.a - 1.4f * Time.fixedDeltaTime);
            if(hudScoreScaleText.color.a < 0.0f)
                flashScoreUi = false;
        }

        if(flashGoldUi)
        {
            //Scale
            hudGoldScaleTextXform.localScale += Vector3.one * 0.12f * Time.fixedDeltaTime;

            //Fade
            hudGoldScaleText.color = new Color(hudGoldScaleText.color.r, hudGoldScaleText.color.g, hudGoldScaleText.color.b, hudGoldScaleText.color.a - 1.4f * Time.fixedDeltaTime);
            if(hudGoldScaleText.color.a < 0.0f)
                flashGoldUi = false;
        }

        if(flashGemsUi)
        {
            //Scale
            hudGemsScaleTextXform.localScale += Vector3.one * 0.12f * Time.fixedDeltaTime;

            //Fade
            hudGemsScaleText.color = new Color(hudGemsScaleText.color.r, hudGemsScaleText.color.g, hudGemsScaleText.color.b, hudGemsScaleText.color.a - 1.4f * Time.fixedDeltaTime);
            if(hudGemsScaleText.color.a < 0.0f)
                flashGemsUi = false;
        }
    }



    /// <summary>
    /// Refreshes the area selection screen from the save: best free-run score, each area's unlock
    /// state, the included-area checks, and banked gold and gems.
    /// </summary>
    public void OnOverworld()
    {
        // The "#,#" format prints an empty string for 0, so zero is written as "0" explicitly.
        // 12345 becomes "12,345" under a comma-grouping culture.
        freeRunScoreText1.text = gameSave.FreeRunScore == 0 ? "0" : gameSave.FreeRunScore.ToString("#,#");
        freeRunScoreText2.text = freeRunScoreText1.text;
        freeRunScoreText3.text = freeRunScoreText1.text;




        //MOLTEN:
        moltenCheck.SetActive(includedAreas[0]);
        // The molten check and its on/off backgrounds follow includedAreas[0], with no lock
        // styling.
        moltenCheckBgOn.SetActive(includedAreas[0]);
        moltenCheckBgOff.SetActive(!includedAreas[0]);



        //FROZEN:
        Image bgImg = frozenButton.gameObject.GetComponent<Image>();
        // A locked area gets a non-interactable button, a grey background, the lock message, and
        // labels at alpha 0.4. An unlocked area gets a white background and the colours stored in
        // Initialize.
        if(gameSave.AreaStats[1].Unlocked == true)
        {
            frozenButton.interactable               = true;
            bgImg.color                             = Color.white;
            frozenMsg.SetActive(false);
            frozenText1.color                       = overworldText1Color;
            frozenText2.color                       = overworldText2Color;
            frozenText3.color                       = overworldText3Color;
        }
        else
        {
            frozenButton.interactable               = false;
            bgImg.color                             = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            frozenMsg.SetActive(true);
            frozenText1.color                       = new Color(overworldText1Color.r, overworldText1Color.g, overworldText1Color.b, 0.4f);
            frozenText2.color                       = new Color(overworldText2Color.r, overworldText2Color.g, overworldText2Color.b, 0.4f);
            frozenText3.color                       = new Color(overworldText3Color.r, overworldText3Color.g, overworldText3Color.b, 0.4f);
        }

        // The checks follow includedAreas even for a locked area, so a toggle set earlier still
        // shows.
        frozenCheck.SetActive(includedAreas[1]);
        frozenCheckBgOn.SetActive(includedAreas[1]);
        frozenCheckBgOff.SetActive(!includedAreas[1]);



        //GADGET:
        bgImg = gadgetButton.gameObject.GetComponent<Image>();
        // Same lock handling as frozen, for area 2.
        if(gameSave.AreaStats[2].Unlocked == true)
        {
            gadgetButton.interactable               = true;
            bgImg.color                             = Color.white;
            gadgetMsg.SetActive(false);
            gadgetText1.color                       = overworldText1Color;
            gadgetText2.color                       = overworldText2Color;
            gadgetText3.color                       = overworldText3Color;
        }
        else
        {
            gadgetButton.interactable               = false;
            bgImg.color                             = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            gadgetMsg.SetActive(true);
            gadgetText1.color                       = new Color(overworldText1Color.r, overworldText1Color.g, overworldText1Color.b, 0.4f);
            gadgetText2.color                       = new Color(overworldText2Color.r, overworldText2Color.g, overworldText2Color.b, 0.4f);
            gadgetText3.color                       = new Color(overworldText3Color.r, overworldText3Color.g, overworldText3Color.b, 0.4f);
        }

        gadgetCheck.SetActive(includedAreas[2]);
        gadgetCheckBgOn.SetActive(includedAreas[2]);
        gadgetCheckBgOff.SetActive(!includedAreas[2]);



        //MAGIC:
        bgImg = magicButton.gameObject.GetComponent<Image>();
        // Same lock handling as frozen, for area 3.
        if(gameSave.AreaStats[3].Unlocked == true)
        {
            magicButton.interactable                = true;
            bgImg.color                             = Color.white;
            magicMsg.SetActive(false);
            magicText1.color                        = overworldText1Color;
            magicText2.color                        = overworldText2Color;
            magicText3.color                        = overworldText3Color;
        }
        else
        {
            magicButton.interactable                = false;
            bgImg.color                             = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            magicMsg.SetActive(true);
            magicText1.color                        = new Color(overworldText1Color.r, overworldText1Color.g, overworldText1Color.b, 0.4f);
            magicText2.color                        = new Color(overworldText2Color.r, overworldText2Color.g, overworldText2Color.b, 0.4f);
            magicText3.color                        = new Color(overworldText3Color.r, overworldText3Color.g, overworldText3Color.b, 0.4f);
        }

        magicCheck.SetActive(includedAreas[3]);
        magicCheckBgOn.SetActive(includedAreas[3]);
        magicCheckBgOff.SetActive(!includedAreas[3]);




        //GEM/GOLD:
        overworldGemsText1.text                     = gameSave.Gems.ToString();
        // Gems are written as a plain number, while gold uses grouping with the zero case handled.
        overworldGemsText2.text                     = overworldGemsText1.text;
        overworldGemsText3.text                     = overworldGemsText1.text;
        // Same empty-zero guard as the free-run score.
        overworldGoldText1.text                     = gameSave.Gold == 0 ? "0" : gameSave.Gold.ToString("#,#");
        overworldGoldText2.text                     = overworldGoldText1.text;
        overworldGoldText3.text                     = overworldGoldText1.text;
    }

    /// <summary>
    /// Button handler. It flips an unlocked area's inclusion, plays the button sound, and updates
    /// that area's check visuals. The Play button is then refreshed in either case, even when the
    /// area was locked and nothing changed.
    /// </summary>
    public void SelectArea(int area)
    {
        // area indexes both AreaStats and includedAreas, so it must be 0 to 3.
        if(gameSave.AreaStats[area].Unlocked == true)
        {
            game.SoundManager.PlaySound(game.SoundManager.soundEventButton);
            includedAreas[area] = !includedAreas[area];

            if(area == 0)
            {
                moltenCheck.SetActive(includedAreas[0]);
                moltenCheckBgOn.SetActive(includedAreas[0]);
                moltenCheckBgOff.SetActive(!includedAreas[0]);
            }
            else if(area == 1)
            {
                frozenCheck.SetActive(includedAreas[1]);
                frozenCheckBgOn.SetActive(includedAreas[1]);
                frozenCheckBgOff.SetActive(!includedAreas[1]);
            }
            else if(area == 2)
            {
                gadgetCheck.SetActive(includedAreas[2]);
                gadgetCheckBgOn.SetActive(includedAreas[2]);
                gadgetCheckBgOff.SetActive(!includedAreas[2]);
            }
            else if(area == 3)
            {
                magicCheck.SetActive(includedAreas[3]);
                magicCheckBgOn.SetActive(includedAreas[3]);
                magicCheckBgOff.SetActive(!includedAreas[3]);
            }
        }




        Image bgImg = playButton.gameObject.GetComponent<Image>();
        // With no area included no run can start, so Play is disabled and the best-score label
        // reads "---" instead of a number.
        if(includedAreas[0] == false && includedAreas[1] == false && includedAreas[2] == false && includedAreas[3] == false)
        {
            playButton.interactable                 = false;
            bgImg.color                             = new Color(0.5f, 0.5f, 0.5f, 1.0f);

            freeRunScoreText1.text                  = "---";
            freeRunScoreText2.text                  = freeRunScoreText1.text;
            freeRunScoreText3.text                  = freeRunScoreText1.text;
        }
        else
        {
            playButton.interactable                 = true;
            bgImg.color                             = Color.white;

            freeRunScoreText1.text                  = gameSave.FreeRunScore == 0 ? "0" : gameSave.FreeRunScore.ToString("#,#");
            freeRunScoreText2.text                  = freeRunScoreText1.text;
            freeRunScoreText3.text                  = freeRunScoreText1.text;
        }
    }

    /// <summary>
    /// Moves the game to the spell selection state. CGame.setState handles the switch.
    /// </summary>
    public void uiButtonSpellSelection()
    {
        game.setState(CGame.eGameState.ROGUE_SPELLSELECT);
    }

    /// <summary>
    /// Starts loading only when the service manager's ad check passes. Otherwise it calls
    /// game.AdCheckShow and the state does not change.
    /// </summary>
    public void uiButtonPlay()
    {
        if(game.ServMan.AdCheck() == true)
            game.setState(CGame.eGameState.ROGUE_LOADING);
        else
            game.AdCheckShow();
    }




    
    //LOADING: ------------------
    public void OnRogueLoading()
    {
        // Chooses the loading plaque. A fresh run (from spell select, or from death without a
        // continue) shows "Entering Cavern" at level 1. After leaving a maze it shows the next
        // cavern. Any other load, including a continue, shows the room plaque.
        if(game.PreviousState == CGame.eGameState.ROGUE_SPELLSELECT || (game.PreviousState == CGame.eGameState.DEAD && DidContinue == false))
        {
            loadingRoomObj.SetActive(false);
            game.setUiText(loadingMazeDescText, "Entering\nCavern");
            game.setUiText(loadingMazeLevelText, "Level " + 1);
            loadingPanelObj.SetActive(true);
            loadingPlaqueObj.SetActive(true);
            loadingMazeObj.SetActive(true);
            loadingObj.SetActive(true);
        }
        else if(ExitedMaze == true)
        {
            loadingRoomObj.SetActive(false);
            game.setUiText(loadingMazeDescText, "Next\nCavern!");
            // The level shown is numMazesVisited + 1; with two mazes counted, the plaque reads
            // "Level 3".
            game.setUiText(loadingMazeLevelText, "Level " + (numMazesVisited + 1));
            loadingPanelObj.SetActive(true);
            loadingPlaqueObj.SetActive(true);
            loadingMazeObj.SetActive(true);
            loadingObj.SetActive(true);
        }
        else
        {
            loadingMazeObj.SetActive(false);
            loadingPanelObj.SetActive(false);

            // The visited count includes the room being entered if it has not been visited yet,
            // since OnEnterEnd marks it only later. With 3 rooms visited in a 12-room maze and a
            // new room ahead, the plaque reads "4/12".
            int visitedCount = numRoomsVisitedThisMaze;
            if(maze[currentRogueRoom.column, currentRogueRoom.row].visited == false)
                visitedCount++;
            
            game.setUiText(loadingRoomMazeText, "" + numMazesVisited);
            game.setUiText(loadingRoomRoomText, visitedCount + "/" + numRooms);
            loadingPlaqueObj.SetActive(true);
            loadingRoomObj.SetActive(true);
            loadingObj.SetActive(true);
        }
    }
    //--------------------------









    
    //MAZE/ROOM LOADING: ------------------
    public void LoadFirstMaze()
    {
        // Resets every run total before the first maze is built. numMazesVisited must be 0 here so
        // LoadMaze picks from the first difficulty band and the first start room pays no maze
        // bonus.
        Score                                                       = 0;
        enemiesKilledScore                                          = 0;
        hudScoreText1.text                                          = "0";
        hudScoreText2.text                                          = "0";
        numMazesVisited                                             = 0;
        numRoomsVisited                                             = 0;
        numContinues                                                = 0;


        // A new run starts at level 1 with 200 XP needed. RankingUp is cleared so a level-up in
        // this run can pause the game.
        RankingUp                                                   = false;
        playerLevel                                                 = 1;
        playerXp                                                    = 0;
        xpToNextLevel                                               = 200;
        goldCollected                                               = 0;
        game.player.resetHealth();


        // Perks are reset and their HUD icons hidden before SpellSelect.UseSpell runs, so anything
        // it grants appears on a clean list.
        RankUp.InitPerks();
        ClearHudPerks();
        SpellSelect.UseSpell();






        // LoadMaze clears the previous maze, builds the new one and loads its start room.
        LoadMaze();
    }








    /// <summary>
    /// Writes the banked gems and gold from the save into both HUD layers, with the usual zero
    /// guard for gold.
    /// </summary>
    public void UpdateHudLoot()
    {
        hudGemsText1.text                                           = gameSave.Gems.ToString();
        hudGemsText2.text                                           = hudGemsText1.text;
        hudGoldText1.text                                           = gameSave.Gold == 0 ? "0" : gameSave.Gold.ToString("#,#");
        hudGoldText2.text                                           = hudGoldText1.text;
    }

    /// <summary>
    /// Hides the first 18 perk slots. hudPerks must have at least 18 entries.
    /// </summary>
    public void ClearHudPerks()
    {
        for(int i = 0; i < 18; ++i)
            hudPerks[i].gameObject.SetActive(false);
    }

    /// <summary>
    /// Scans the slots in order and puts the sprite in the first inactive one. If an earlier active
    /// slot already shows the same sprite, nothing is added. When every slot is active, nothing
    /// happens.
    /// </summary>
    public void AddHudPerk(Sprite perkSprite)
    {
        for(int i = 0; i < hudPerks.Length; i++)
        {
            if(hudPerks[i].gameObject.activeSelf == true && hudPerks[i].sprite == perkSprite)
            {
                return;
            }

            if(hudPerks[i].gameObject.activeSelf == false)
            {
                hudPerks[i].sprite                                  = perkSprite;
                hudPerks[i].gameObject.SetActive(true);
                return;
            }
        }
    }














    /// <summary>
    /// Called as a room starts. It refreshes the XP and loot HUD and shows a pending revive popup,
    /// then places the player at the centre with a warp effect in a maze's first room, or at the
    /// spawn point of the entering door.
    /// </summary>
    public void OnEnterBegin()
    {
        updateXpUi();
        UpdateHudLoot();

        if(showRevivePopup == true)
            game.createUiHudPopup(CHudPopup.eUiHudPopupType.REVIVE, "Revived!");
        showRevivePopup = false;

        // -1 marks a maze's first room, set by UnloadMaze.
        if(EnteringDoorIndex == -1)
        {
            //This is the first room:
            game.player.setPosition(game.tiles[2, 4]);
            // Dead-end start rooms turn the player toward their one opening: the centre's
            // neighbour above, right, below or left. Other room types keep the player's current
            // rotation.
            if(currentRogueRoom.roomType == "deadEndUp")
                game.player.gameObject.transform.LookAt(game.tiles[2, 3]);
            else if(currentRogueRoom.roomType == "deadEndRight")
                game.player.gameObject.transform.LookAt(game.tiles[3, 4]);
            else if(currentRogueRoom.roomType == "deadEndDown")
                game.player.gameObject.transform.LookAt(game.tiles[2, 5]);
            else if(currentRogueRoom.roomType == "deadEndLeft")
                game.player.gameObject.transform.LookAt(game.tiles[1, 4]);


            // The warp effect appears at the same centre tile where the player is placed.
            Instantiate(game.player.pfbWarpFx, game.tiles[2, 4], Quaternion.identity);
            game.SoundManager.PlayWarp(false);
            // Only the first-room path switches to RUNNING here. The door path leaves the state
            // unchanged.
            game.setState(CGame.eGameState.RUNNING);
        }
        else
        {

            // Only the enter trigger of the door just used is switched on. OnEnterEnd later turns
            // off every enter trigger and arms the exit triggers.
            doors[EnteringDoorIndex].triggerEnter.SetActive(true);

            game.player.setPosition(doors[EnteringDoorIndex].spawn.position);
            game.player.gameObject.transform.rotation               = doors[EnteringDoorIndex].spawn.rotation;




            // The maze exit marker goes on the centre tile and into game.objects. The start room
            // cannot be the exit, because setMazeEntranceExit picks the two from separate lists.
            if(currentRogueRoom.isExit == true)
            {
                GameObject mazeExitObj                              = (GameObject)Instantiate(pfbMazeExit, game.tiles[2, 4], Quaternion.identity);
                game.objects.Add(mazeExitObj);
            }
        }
    }

    /// <summary>
    /// Finishes entering a room. It arms exit triggers on every open door and colours the door
    /// markers. On a first visit it marks the room visited, counts it, and awards XP and score.
    /// </summary>
    public void OnEnterEnd()
    {
        // A door counts as open when its ground is active, which the room loaders set from the XML
        // or the saved door flags.
        for(int i = 0; i < 4; ++i)
        {
            if(doors[i].ground.activeSelf == true)
            {
                doors[i].triggerExit.SetActive(true);
                doors[i].triggerEnter.SetActive(false);
            }
        }


        // Runs after the triggers are set, and uses the visited flags of the neighbouring rooms.
        setDoorUiColors();


        // A room pays only on its first visit. Setting visited here also makes LoadRoom rebuild it
        // from saved tiles next time.
        if(currentRogueRoom.visited == false)
        {
            currentRogueRoom.visited                                = true;
            numRoomsVisited++;
            numRoomsVisitedThisMaze++;

            if(EnteringDoorIndex == -1)
            {
                if(numMazesVisited > 1) //Don't award maze for entrance at beginning of game
                {
                    // numMazesVisited was already raised by LoadMaze, so the first maze's start
                    // (value 1) is skipped. Every later maze start pays 200 XP and 500 points.
                    GetXp(xp_newMaze, game.player.gameObject.transform.position);
                    GetScore(scoreMazeMultiplier, game.player.gameObject.transform.position);
                }
            }
            else
            {
                // Each newly reached room through a door pays 100 XP and 200 points, 150 XP in
                // world 1.
                GetXp(xp_newRoom, game.player.gameObject.transform.position);
                GetScore(scoreRoomMultiplier, game.player.gameObject.transform.position);
            }
        }




        
    }

    /// <summary>
    /// Either hands the pause screen to the rank-up panel or shows stats, perks and banked loot.
    /// The perks panel is shared with the summary, so it is moved to y -2.53 here and to -2.87 in
    /// OnSummary.
    /// </summary>
    public void OnPause()
    {
        if(RankingUp == true)
        {
            RankUp.OnRankUp();
        }
        else
        {
            //Not ranking up, show player stats:
            updateStatsUiText();
            playerStatsObj.SetActive(true);

            // Only the y position changes; x and z are kept.
            var temp = RankUp.playerPerksObj.GetComponent<RectTransform>();
            temp.anchoredPosition3D = new Vector3(temp.anchoredPosition3D.x, -2.53f, temp.anchoredPosition3D.z);
            RankUp.UpdatePerksUi(false);
            RankUp.playerPerksObj.SetActive(true);

            game.setUiText(pauseGemsText, gameSave.Gems.ToString());
            game.setUiText(pauseGoldText, gameSave.Gold == 0 ? "0" : gameSave.Gold.ToString("#,#"));
        }
    }

    /// <summary>
    /// While ranking up, polls RankUp on each call. Once it reports a choice, RankingUp is cleared
    /// and the game returns to the state before the pause.
    /// </summary>
    public void UpdatePause()
    {
        if(RankingUp == true)
        {
            if(RankUp.UpdateRankUp() == true) //Return true when player has made a decision about their level up rewware
            {
                RankingUp = false;
                game.setState(game.PrePauseState);
            }
        }
    }



    /// <summary>
    /// Moves the room pointer to the neighbour behind ExitingDoorIndex and sets the matching entry
    /// door on the far side. Leaving right (1) enters the next room through its left door (3). Rows
    /// grow downward, so top is row - 1.
    /// </summary>
    public void OnExit()
    {
        // The player is sent toward the spawn point of the door being left.
        game.player.SetVecToExit(doors[ExitingDoorIndex].spawn.position);
        doors[ExitingDoorIndex].exitUI.SetActive(false);


        // The maze layout has to give the room a neighbour on that side, because the grid cell is
        // read without a bounds check.
        if(ExitingDoorIndex == 0) //Top
        {
            currentRogueRoom                                        = maze[currentRogueRoom.column, currentRogueRoom.row - 1];
            camDir                                                  = Vector3.forward;
            EnteringDoorIndex                                       = 2;
        }
        else if(ExitingDoorIndex == 1) //Right
        {
            currentRogueRoom                                        = maze[currentRogueRoom.column + 1, currentRogueRoom.row];
            camDir                                                  = Vector3.right;
            EnteringDoorIndex                                       = 3;
        }
        else if(ExitingDoorIndex == 2) //Bottom
        {
            currentRogueRoom                                        = maze[currentRogueRoom.column, currentRogueRoom.row + 1];
            camDir                                                  = Vector3.back;
            EnteringDoorIndex                                       = 0;
        }
        else if(ExitingDoorIndex == 3) //Left
        {
            currentRogueRoom                                        = maze[currentRogueRoom.column - 1, currentRogueRoom.row];
            camDir                                                  = Vector3.left;
            EnteringDoorIndex                                       = 1;
        }

        // The camera slides from the origin toward the exit side. camTargetIndex is kept so
        // RewindCamera can come in from the opposite side.
        CamMoving                                                   = true;
        camTargetIndex                                              = ExitingDoorIndex;
        camTarget                                                   = camTargets[ExitingDoorIndex];

        // PlayRogueRoom is passed true when the next room is unvisited.
        game.SoundManager.PlayRogueRoom(!currentRogueRoom.visited);
        game.SoundManager.PlaySound(game.SoundManager.soundEffectWhooshQuick);
    }



    /// <summary>
    /// Coming back from SHOP or SETTINGS only refreshes loot, continue price and panels. Otherwise
    /// it hides every summary element, primes each scale text with its row's final text, colour and
    /// start scale, and starts the reveal at TITLE1 half a second later.
    /// </summary>
    public void OnSummary()
    {
        if(game.PreviousState == CGame.eGameState.SHOP || game.PreviousState == CGame.eGameState.SETTINGS)
        {
            updateSummaryLootUi();
            updateSummaryContinueUi();
            playerStatsObj.SetActive(true);
            RankUp.playerPerksObj.SetActive(true);
        }
        else //Start Summary:
        {
            // Cleared at the start of a summary. uiButtonContinue and revive set it again before
            // moving to ROGUE_LOADING.
            DidContinue = false;

            summaryPanelObj.SetActive(false);
            summaryTitleObj.SetActive(false);
            summaryReason1Obj.SetActive(false);
            summaryReason2Obj.SetActive(false);

            // The reason text is written now but kept hidden until TITLE3 reveals it.
            game.setUiText(summaryReasonText, summaryDeathReason);
            game.toggleUiText(summaryReasonText, false);
            summaryReasonScaleText.gameObject.SetActive(false);
            // The scale text is a separate copy that pops and fades over the real text when it is
            // revealed.
            summaryReasonScaleText.text                             = summaryReasonText[0].text;
            summaryReasonScaleText.color                            = summaryReasonText[2].color;
            summaryReasonScaleTextRectXform.localScale              = summaryReasonScaleTextScaleDefault;

            // Stat texts are filled before the rows below, because each scale text copies its
            // row's final value from them.
            updateStatsUiText();
            playerStatsObj.SetActive(true);
            summaryPlaqueObj.SetActive(false);



            //LEVEL:
            summaryLevelObj.SetActive(false);
            game.toggleUiText(summaryLevelNumText, false);
            summaryLevelScaleText.gameObject.SetActive(false);
            summaryLevelScaleText.text                              = summaryLevelNumText[0].text;
            summaryLevelScaleText.color                             = summaryLevelNumText[2].color;
            summaryLevelScaleTextRectXform.localScale               = summaryStatsScaleTextScaleDefault;

            summaryLevelEqObj.SetActive(false);
            game.toggleUiText(summaryLevelScoreText, false);
            summaryLevelScoreScaleText.gameObject.SetActive(false);
            summaryLevelScoreScaleText.text                         = summaryLevelScoreText[0].text;
            summaryLevelScoreScaleText.color                        = summaryLevelScoreText[2].color; 
            summaryLevelScoreScaleTextRectXform.localScale          = summaryStatsScaleTextScaleDefault;



            //ENEMIES:
            summaryEnemiesObj.SetActive(false);
            game.toggleUiText(summaryEnemiesNumText, false);
            summaryEnemiesScaleText.gameObject.SetActive(false);
            summaryEnemiesScaleText.text                            = summaryEnemiesNumText[0].text;
            summaryEnemiesScaleText.color                           = summaryEnemiesNumText[2].color;
            summaryEnemiesScaleTextRectXform.localScale             = summaryStatsScaleTextScaleDefault;

            summaryEnemiesEqObj.SetActive(false);
            game.toggleUiText(summaryEnemiesScoreText, false);
            summaryEnemiesScoreScaleText.gameObject.SetActive(false);
            summaryEnemiesScoreScaleText.text                       = summaryEnemiesScoreText[0].text;
            summaryEnemiesScoreScaleText.color                      = summaryEnemiesScoreText[2].color;
            summaryEnemiesScoreScaleTextRectXform.localScale        = summaryStatsScaleTextScaleDefault;



            //ROOMS:
            summaryRoomsObj.SetActive(false);
            game.toggleUiText(summaryRoomsNumText, false);
            summaryRoomsScaleText.gameObject.SetActive(false);
            summaryRoomsScaleText.text                              = summaryRoomsNumText[0].text;
            summaryRoomsScaleText.color                             = summaryRoomsNumText[2].color;
            summaryRoomsScaleTextRectXform.localScale               = summaryStatsScaleTextScaleDefault;

            summaryRoomsEqObj.SetActive(false);
            game.toggleUiText(summaryRoomsScoreText, false);
            summaryRoomsScoreScaleText.gameObject.SetActive(false);
            summaryRoomsScoreScaleText.text                         = summaryRoomsScoreText[0].text;
            summaryRoomsScoreScaleText.color                        = summaryRoomsScoreText[2].color;
            summaryRoomsScoreScaleTextRectXform.localScale          = summaryStatsScaleTextScaleDefault;



            //MAZES:
            summaryMazesObj.SetActive(false);
            game.toggleUiText(summaryMazesNumText, false);
            summaryMazesScaleText.gameObject.SetActive(false);
            summaryMazesScaleText.text                              = summaryMazesNumText[0].text;
            summaryMazesScaleText.color                             = summaryMazesNumText[2].color;
            summaryMazesScaleTextRectXform.localScale               = summaryStatsScaleTextScaleDefault;

            summaryMazesEqObj.SetActive(false);
            game.toggleUiText(summaryMazesScoreText, false);
            summaryMazesScoreScaleText.gameObject.SetActive(false);
            summaryMazesScoreScaleText.text                         = summaryMazesScoreText[0].text;
            summaryMazesScoreScaleText.color                        = summaryMazesScoreText[2].color;
            summaryMazesScoreScaleTextRectXform.localScale          = summaryStatsScaleTextScaleDefault;



            //GOLD:
            summaryGoldObj.SetActive(false);
            game.toggleUiText(summaryGoldNumText, false);
            summaryGoldScaleText.gameObject.SetActive(false);
            summaryGoldScaleText.text                               = summaryGoldNumText[0].text;
            summaryGoldScaleText.color                              = summaryGoldNumText[2].color;
            summaryGoldScaleTextRectXform.localScale                = summaryStatsScaleTextScaleDefault;

            summaryGoldEqObj.SetActive(false);
            game.toggleUiText(summaryGoldScoreText, false);
            summaryGoldScoreScaleText.gameObject.SetActive(false);
            summaryGoldScoreScaleText.text                          = summaryGoldScoreText[0].text;
            summaryGoldScoreScaleText.color                         = summaryGoldScoreText[2].color;
            summaryGoldScoreScaleTextRectXform.localScale           = summaryStatsScaleTextScaleDefault;



            //TOTAL
            summaryTotalObj.SetActive(false);
            game.toggleUiText(summaryTotalScoreText, false);
            summaryTotalScoreScaleText.gameObject.SetActive(false);
            summaryTotalScoreScaleText.text                         = summaryTotalScoreText[0].text;
            summaryTotalScoreScaleText.color                        = summaryTotalScoreText[2].color;
            summaryTotalScoreScaleTextRectXform.localScale          = summaryStatsScaleTextScaleDefault;

            // Perks are hidden and moved to the summary layout until the SCORE step shows them.
            RankUp.playerPerksObj.SetActive(false);
            var temp = RankUp.playerPerksObj.GetComponent<RectTransform>();
            temp.anchoredPosition3D = new Vector3(temp.anchoredPosition3D.x, -2.87f, temp.anchoredPosition3D.z);




            // Banked loot and the continue price are shown now, but the buttons stay hidden until
            // the BUFFS step finishes.
            updateSummaryLootUi();
            // Keeping the buttons hidden stops a continue or quit during the reveal.
            summaryButtonsObj.SetActive(false);
            updateSummaryContinueUi();

            summaryReasonObj.SetActive(true);
            // TITLE1 waits half a second before showing the first reason line.
            summaryTransitionTime                                   = Time.time + 0.5f;
            rogueSummaryState                                       = eRogueSummaryState.TITLE1;




            
            
            game.SoundManager.PlaySound(game.SoundManager.soundEffectWhooshQuick);



            
        }
    }

    /// <summary>
    /// Fills the summary numbers and derives each row's points from its count. Level 4 gives
    /// (4-1)*1000 = 3000, 7 rooms give (7-1)*200 = 1200, 3 mazes give (3-1)*500 = 1000, and 25 gold
    /// gives 250.
    /// </summary>
    public void updateStatsUiText()
    {
        game.setUiText(summaryLevelNumText, playerLevel.ToString());
        int score                   = (playerLevel - 1) * scoreLevelMultiplier;
        game.setUiText(summaryLevelScoreText, score == 0 ? "0" : score.ToString("#,#"));
        // The enemy count comes from CGame, while its points are the running enemiesKilledScore.
        game.setUiText(summaryEnemiesNumText, game.NumRoomEnemiesKilled.ToString());
        game.setUiText(summaryEnemiesScoreText, enemiesKilledScore == 0 ? "0" : enemiesKilledScore.ToString("#,#"));
        game.setUiText(summaryRoomsNumText, numRoomsVisited.ToString());
        // The minus one leaves out the run's first room. A count of 1 gives 0, shown as "0".
        score                       = (numRoomsVisited - 1) * scoreRoomMultiplier;
        game.setUiText(summaryRoomsScoreText, score == 0 ? "0" : score.ToString("#,#"));
        game.setUiText(summaryMazesNumText, "" + numMazesVisited);
        score                       = (numMazesVisited - 1) * scoreMazeMultiplier;
        game.setUiText(summaryMazesScoreText, score == 0 ? "0" : score.ToString("#,#"));
        game.setUiText(summaryGoldNumText, goldCollected.ToString());
        score                       = goldCollected * scoreGoldMultiplier;
        game.setUiText(summaryGoldScoreText, score == 0 ? "0" : score.ToString("#,#"));
        game.setUiText(summaryTotalScoreText, Score == 0 ? "0" : Score.ToString("#,#"));
    }







    /// <summary>
    /// Resumes the run for free. It marks a continue, plays the reward sounds and returns to
    /// loading. numContinues is not raised, so the next paid continue keeps its price.
    /// </summary>
    private void revive()
    {
        DidContinue                                                 = true;



        game.SoundManager.PlaySound(game.SoundManager.soundEventAchievementAllStars);
        game.SoundManager.PlaySound(game.SoundManager.sfxApplauseThirdStar);



        // Loading with DidContinue set leads OnRogueLoading to show the room plaque rather than a
        // fresh run.
        game.setState(CGame.eGameState.ROGUE_LOADING);
    }

    public void uiButtonContinue()
    {
        // Gems are spent once the ad check passes, before the state changes. The cost was set by
        // updateSummaryContinueUi when the summary was shown, and the button is only enabled when
        // the player can afford it.
        if(game.ServMan.AdCheck() == true)
        {
            gameSave.Gems -= continueCost;
            DidContinue                                             = true;
            // Raises the next continue's price tier. The loot texts are refreshed so the spent
            // gems show at once.
            numContinues++;
            updateSummaryLootUi();

            game.setState(CGame.eGameState.ROGUE_LOADING);
        }
        else
            game.AdCheckShow();
    }

    /// <summary>
    /// Leaves the run for the area selection screen.
    /// </summary>
    public void uiButtonQuit()
    {
        game.setState(CGame.eGameState.ROGUE_OVERWORLD);
    }

    /// <summary>
    /// Writes the banked gems and gold into the summary, with the zero guard for gold.
    /// </summary>
    private void updateSummaryLootUi()
    {
        game.setUiText(summaryLootGems, gameSave.Gems.ToString());
        game.setUiText(summaryLootGold, gameSave.Gold == 0 ? "0" : gameSave.Gold.ToString("#,#"));
    }

    /// <summary>
    /// Sets the price from continues already paid: 5, then 10, 25, 50, and 99 for every later one.
    /// The button works only when banked gems cover the price; otherwise it is greyed, its texts
    /// and icons drop to alpha 0.5, and the lock shows.
    /// </summary>
    private void updateSummaryContinueUi()
    {
        continueCost                                                = 5;
        if(numContinues == 1)
            continueCost = 10;
        else if(numContinues == 2)
            continueCost = 25;
        else if(numContinues == 3)
            continueCost = 50;
        else if(numContinues > 3)
            continueCost = 99;
        
        game.setUiText(summaryContinueCostText, continueCost.ToString());

        // Gems equal to the price are enough; 5 gems pay the first continue.
        if(gameSave.Gems >= continueCost)
        {
            summaryContinueButton.interactable                      = true;
            summaryContinueImage.color                              = Color.white;
            for(int i = 0; i < summaryContinueText.Length; ++i)
                summaryContinueText[i].color                        = new Color(summaryContinueText[i].color.r,
                                                                                summaryContinueText[i].color.g,
                                                                                summaryContinueText[i].color.b,
                                                                                1.0f);
            for(int i = 0; i < summaryContinueCostText.Length; ++i)
                summaryContinueCostText[i].color                    = new Color(summaryContinueCostText[i].color.r,
                                                                                summaryContinueCostText[i].color.g,
                                                                                summaryContinueCostText[i].color.b,
                                                                                1.0f);
            summaryContinueIcon01.color                             = Color.black;
            summaryContinueIcon02.color                             = Color.white;
            summaryContinueLockObj.SetActive(false);
        }
        else
        {
            summaryContinueButton.interactable                      = false;
            summaryContinueImage.color                              = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            for(int i = 0; i < summaryContinueText.Length; ++i)
                summaryContinueText[i].color                        = new Color(summaryContinueText[i].color.r,
                                                                                summaryContinueText[i].color.g,
                                                                                summaryContinueText[i].color.b,
                                                                                0.5f);
            for(int i = 0; i < summaryContinueCostText.Length; ++i)
                summaryContinueCostText[i].color                    = new Color(summaryContinueCostText[i].color.r,
                                                                                summaryContinueCostText[i].color.g,
                                                                                summaryContinueCostText[i].color.b,
                                                                                0.5f);
            summaryContinueIcon01.color                             = new Color(0.0f, 0.0f, 0.0f, 0.5f);
            summaryContinueIcon02.color                             = new Color(1.0f, 1.0f, 1.0f, 0.5f);
            summaryContinueLockObj.SetActive(true);
        }
    }











    /// <summary>
    /// Called repeatedly while the summary is shown. Each step waits until summaryTransitionTime,
    /// then shows the next row and sets new deadlines. In between, once summaryRevealTime passes,
    /// it reveals the current row's numbers and their pop-up scale texts. After the switch, every
    /// active scale text grows and fades.
    /// </summary>
    public void UpdateSummary()
    {
        switch(rogueSummaryState)
        {
            // TITLE1 shows the first reason line after 0.5 s and moves to TITLE2.
            case eRogueSummaryState.TITLE1:
            
                if(Time.time > summaryTransitionTime)
                {
                    summaryTransitionTime                           = Time.time + 0.5f;
                    rogueSummaryState                               = eRogueSummaryState.TITLE2;
                    summaryReason1Obj.SetActive(true);

                    game.SoundManager.PlaySound(game.SoundManager.soundEffectGongHard);
                }
            
                break;

            case eRogueSummaryState.TITLE2:

                // After another 0.5 s the second line appears. The reason text is revealed 0.5 s
                // later, and the title is held for 1.25 s in total.
                if(Time.time > summaryTransitionTime)
                {
                    summaryDidReveal                                = false;
                    summaryRevealTime                               = Time.time + 0.5f;
                    summaryTransitionTime                           = Time.time + 1.25f;
                    rogueSummaryState                               = eRogueSummaryState.TITLE3;
                    summaryReason2Obj.SetActive(true);

                    game.SoundManager.PlaySound(game.SoundManager.soundEffectGongHard);
                }

                break;

            case eRogueSummaryState.TITLE3:

                // At the end of the title, a revive can cancel the summary. revive changes state
                // and the return skips all stat rows.
                if(Time.time > summaryTransitionTime)
                {
                    // RankUp.ShouldRevive decides; the same flag later shows the "Revived!" popup
                    // in OnEnterBegin.
                    showRevivePopup                                 = RankUp.ShouldRevive();
                    if(showRevivePopup == true)
                    {
                        revive();
                        return;
                    }





                    // The title is swapped for the panel, and the level row appears first with the
                    // standard 0.2 s reveal and 0.4 s hand-off.
                    summaryDidReveal                                = false;
                    summaryRevealTime                               = Time.time + summaryRevealDelay;
                    summaryTransitionTime                           = Time.time + summaryTransitionDelay;
                    rogueSummaryState                               = eRogueSummaryState.LEVEL;
                    summaryReasonObj.SetActive(false);
                    summaryPanelObj.SetActive(true);
                    summaryTitleObj.SetActive(true);
                    summaryPlaqueObj.SetActive(true);
                    summaryLevelObj.SetActive(true);
                    summaryLevelEqObj.SetActive(true);
                    game.SoundManager.PlayRogueSummaryHeading();
                }
                else if(summaryDidReveal == false && Time.time > summaryRevealTime)
                {
                    summaryReasonScaleText.gameObject.SetActive(true);
                    game.toggleUiText(summaryReasonText, true);
                    summaryDidReveal                                = true;
                    game.SoundManager.PlaySound(game.SoundManager.soundEffectGongHard);
                }

                break;

            // The level, enemies, rooms, mazes and gold steps share one pattern: reveal this row,
            // then show the next row on transition.
            case eRogueSummaryState.LEVEL:

                // The transition check comes first, so if both deadlines have passed in one call,
                // the row moves on before its reveal branch runs; its pop text then does not show.
                if(Time.time > summaryTransitionTime)
                {
                    summaryDidReveal                                = false;
                    summaryRevealTime                               = Time.time + summaryRevealDelay;
                    summaryTransitionTime                           = Time.time + summaryTransitionDelay;
                    rogueSummaryState                               = eRogueSummaryState.ENEMIES;
                    summaryEnemiesObj.SetActive(true);
                    summaryEnemiesEqObj.SetActive(true);
                    game.SoundManager.PlayRogueSummaryHeading();
                }
                else if(summaryDidReveal == false && Time.time > summaryRevealTime)
                {
                    summaryLevelScaleText.gameObject.SetActive(true);
                    game.toggleUiText(summaryLevelNumText, true);
                    summaryLevelScoreScaleText.gameObject.SetActive(true);
                    game.toggleUiText(summaryLevelScoreText, true);
                    summaryDidReveal                                = true;
                    game.SoundManager.PlaySound(game.SoundManager.soundEventRogueSummaryReveal);
                }

                break;

            case eRogueSummaryState.ENEMIES:

                if(Time.time > summaryTransitionTime)
                {
                    summaryDidReveal                                = false;
                    summaryRevealTime                               = Time.time + summaryRevealDelay;
                    summaryTransitionTime                           = Time.time + summaryTransitionDelay;
                    rogueSummaryState                               = eRogueSummaryState.ROOMS;
                    summaryRoomsObj.SetActive(true);
                    summaryRoomsEqObj.SetActive(true);
                    game.SoundManager.PlayRogueSummaryHeading();
                }
                else if(summaryDidReveal == false && Time.time > summaryRevealTime)
                {
                    summaryEnemiesScaleText.gameObject.SetActive(true);
                    game.toggleUiText(summaryEnemiesNumText, true);
                    summaryEnemiesScoreScaleText.gameObject.SetActive(true);
                    game.toggleUiText(summaryEnemiesScoreText, true);
                    summaryDidReveal                                = true;
                    game.SoundManager.PlaySound(game.SoundManager.soundEventRogueSummaryReveal);
                }

                break;

            case eRogueSummaryState.ROOMS:

                if(Time.time > summaryTransitionTime)
                {
                    summaryDidReveal                                = false;
                    summaryRevealTime                               = Time.time + summaryRevealDelay;
                    summaryTransitionTime                           = Time.time + summaryTransitionDelay;
                    rogueSummaryState                               = eRogueSummaryState.MAZES;
                    summaryMazesObj.SetActive(true);
                    summaryMazesEqObj.SetActive(true);
                    game.SoundManager.PlayRogueSummaryHeading();
                }
                else if(summaryDidReveal == false && Time.time > summaryRevealTime)
                {
                    summaryRoomsScaleText.gameObject.SetActive(true);
                    game.toggleUiText(summaryRoomsNumText, true);
                    summaryRoomsScoreScaleText.gameObject.SetActive(true);
                    game.toggleUiText(summaryRoomsScoreText, true);
                    summaryDidReveal                                = true;
                    game.SoundManager.PlaySound(game.SoundManager.soundEventRogueSummaryReveal);
                }

                break;

            case eRogueSummaryState.MAZES:

                if(Time.time > summaryTransitionTime)
                {
                    summaryDidReveal                                = false;
                    summaryRevealTime                               = Time.time + summaryRevealDelay;
                    summaryTransitionTime                           = Time.time + summaryTransitionDelay;
                    rogueSummaryState                               = eRogueSummaryState.GOLD;
                    summaryGoldObj.SetActive(true);
                    summaryGoldEqObj.SetActive(true);
                    game.SoundManager.PlayRogueSummaryHeading();
                }
                else if(summaryDidReveal == false && Time.time > summaryRevealTime)
                {
                    summaryMazesScaleText.gameObject.SetActive(true);
                    game.toggleUiText(summaryMazesNumText, true);
                    summaryMazesScoreScaleText.gameObject.SetActive(true);
                    game.toggleUiText(summaryMazesScoreText, true);
                    summaryDidReveal                                = true;
                    game.SoundManager.PlaySound(game.SoundManager.soundEventRogueSummaryReveal);
                }

                break;

            case eRogueSummaryState.GOLD:

                if(Time.time > summaryTransitionTime)
                {
                    summaryDidReveal                                = false;
                    summaryRevealTime                               = Time.time + summaryRevealDelay;
                    summaryTransitionTime                           = Time.time + summaryTransitionDelay;
                    rogueSummaryState                               = eRogueSummaryState.SCORE;
                    // The total row has no equals object, so only its row object is shown.
                    summaryTotalObj.SetActive(true);
                    game.SoundManager.PlayRogueSummaryHeading();
                }
                else if(summaryDidReveal == false && Time.time > summaryRevealTime)
                {
                    summaryGoldScaleText.gameObject.SetActive(true);
                    game.toggleUiText(summaryGoldNumText, true);
                    summaryGoldScoreScaleText.gameObject.SetActive(true);
                    game.toggleUiText(summaryGoldScoreText, true);
                    summaryDidReveal                                = true;
                    game.SoundManager.PlaySound(game.SoundManager.soundEventRogueSummaryReveal);
                }

                break;

            case eRogueSummaryState.SCORE:

                if(Time.time > summaryTransitionTime)
                {
                    // With perks above default, the buffs step gets a 0.5 s reveal and a 1.25 s
                    // hold. Otherwise the reveal is marked done and the step ends after 0.5 s.
                    if(RankUp.AnyPerksAboveDefault())
                    {
                        summaryDidReveal                            = false;
                        summaryRevealTime                           = Time.time + 0.5f;
                        summaryTransitionTime                       = Time.time + 1.25f;
                    }
                    else
                    {
                        summaryDidReveal                            = true;
                        summaryTransitionTime                       = Time.time + 0.5f;
                    }
                    rogueSummaryState                               = eRogueSummaryState.BUFFS;
                    RankUp.UpdatePerksUi(true);
                    RankUp.playerPerksObj.SetActive(true);

                    game.SoundManager.PlaySound(game.SoundManager.soundEffectGongHard);
                }
                else if(summaryDidReveal == false && Time.time > summaryRevealTime)
                {
                    summaryTotalScoreScaleText.gameObject.SetActive(true);
                    game.toggleUiText(summaryTotalScoreText, true);
                    summaryDidReveal                                = true;
                    game.SoundManager.PlaySound(game.SoundManager.soundEventRogueSummaryReveal);
                }

                break;

            case eRogueSummaryState.BUFFS:

                if(Time.time > summaryTransitionTime)
                {
                    // The score is submitted and saved as the free-run score each time the summary
                    // finishes. The stored value keeps only a higher one.
                    game.ServMan.SubmitFreeRunScore(game.RogueMode.Score);
                    gameSave.FreeRunScore                           = Score;
                    gameSave.Save();

                    // NONE stops the steps. Later calls only run the scale-text animations below.
                    rogueSummaryState                               = eRogueSummaryState.NONE;
                    summaryButtonsObj.SetActive(true);

                    game.SoundManager.PlaySound(game.SoundManager.soundEventExiting);
                    game.MusicManager.PlayInterlude();
                }
                else if(summaryDidReveal == false && Time.time > summaryRevealTime)
                {
                    summaryDidReveal                                = true;
                    RankUp.UpdatePerksUi(false);

                    game.SoundManager.PlaySound(game.SoundManager.soundEffectGongHard);
                }

                break;
        }




        // The pop animations run on every call, whatever the step. They advance by
        // Time.fixedDeltaTime per call: the reason text grows 0.5 and fades 0.8 per second of
        // steps (about 1.25 s), stat texts grow 2.0 (gold 1.5) and fade 1.0 (about 1 s).
        if(summaryReasonScaleText.gameObject.activeSelf == true)
        {
            //Scale
            summaryReasonScaleTextRectXform.localScale += Vector3.one * 0.5f * Time.fixedDeltaTime;

            //Fade
            summaryReasonScaleText.color = new Color(summaryReasonScaleText.color.r, summaryReasonScaleText.color.g, summaryReasonScaleText.color.b, summaryReasonScaleText.color.a - 0.8f * Time.fixedDeltaTime);
            if(summaryReasonScaleText.color.a < 0.0f)
                summaryReasonScaleText.gameObject.SetActive(false);
        }

        if(summaryLevelScaleText.gameObject.activeSelf == true)
        {
            //Scale
            summaryLevelScaleTextRectXform.localScale += Vector3.one * 2.0f * Time.fixedDeltaTime;

            //Fade
            summaryLevelScaleText.color = new Color(summaryLevelScaleText.color.r, summaryLevelScaleText.color.g, summaryLevelScaleText.color.b, summaryLevelScaleText.color.a - 1.0f * Time.fixedDeltaTime);
            if(summaryLevelScaleText.color.a < 0.0f)
                summaryLevelScaleText.gameObject.SetActive(false);
        }

        if(summaryLevelScoreScaleText.gameObject.activeSelf == true)
        {
            //Scale
            summaryLevelScoreScaleTextRectXform.localScale += Vector3.one * 2.0f * Time.fixedDeltaTime;

            //Fade
            summaryLevelScoreScaleText.color = new Color(summaryLevelScoreScaleText.color.r, summaryLevelScoreScaleText.color.g, summaryLevelScoreScaleText.color.b, summaryLevelScoreScaleText.color.a - 1.0f * Time.fixedDeltaTime);
            if(summaryLevelScoreScaleText.color.a < 0.0f)
                summaryLevelScoreScaleText.gameObject.SetActive(false);
        }

        if(summaryEnemiesScaleText.gameObject.activeSelf == true)
        {
            //Scale
            summaryEnemiesScaleTextRectXform.localScale += Vector3.one * 2.0f * Time.fixedDeltaTime;

            //Fade
            summaryEnemiesScaleText.color = new Color(summaryEnemiesScaleText.color.r, summaryEnemiesScaleText.color.g, summaryEnemiesScaleText.color.b, summaryEnemiesScaleText.color.a - 1.0f * Time.fixedDeltaTime);
            if(summaryEnemiesScaleText.color.a < 0.0f)
                summaryEnemiesScaleText.gameObject.SetActive(false);
        }

        if(summaryEnemiesScoreScaleText.gameObject.activeSelf == true)
        {
            //Scale
            summaryEnemiesScoreScaleTextRectXform.localScale += Vector3.one * 2.0f * Time.fixedDeltaTime;

            //Fade
            summaryEnemiesScoreScaleText.color = new Color(summaryEnemiesScoreScaleText.color.r, summaryEnemiesScoreScaleText.color.g, summaryEnemiesScoreScaleText.color.b, summaryEnemiesScoreScaleText.color.a - 1.0f * Time.fixedDeltaTime);
            if(summaryEnemiesScoreScaleText.color.a < 0.0f)
                summaryEnemiesScoreScaleText.gameObject.SetActive(false);
        }

        if(summaryRoomsScaleText.gameObject.activeSelf == true)
        {
            //Scale
            summaryRoomsScaleTextRectXform.localScale += Vector3.one * 2.0f * Time.fixedDeltaTime;

            //Fade
            summaryRoomsScaleText.color = new Color(summaryRoomsScaleText.color.r, summaryRoomsScaleText.color.g, summaryRoomsScaleText.color.b, summaryRoomsScaleText.color.a - 1.0f * Time.fixedDeltaTime);
            if(summaryRoomsScaleText.color.a < 0.0f)
                summaryRoomsScaleText.gameObject.SetActive(false);
        }

        if(summaryRoomsScoreScaleText.gameObject.activeSelf == true)
        {
            //Scale
            summaryRoomsScoreScaleTextRectXform.localScale += Vector3.one * 2.0f * Time.fixedDeltaTime;

            //Fade
            summaryRoomsScoreScaleText.color = new Color(summaryRoomsScoreScaleText.color.r, summaryRoomsScoreScaleText.color.g, summaryRoomsScoreScaleText.color.b, summaryRoomsScoreScaleText.color.a - 1.0f * Time.fixedDeltaTime);
            if(summaryRoomsScoreScaleText.color.a < 0.0f)
                summaryRoomsScoreScaleText.gameObject.SetActive(false);
        }

        if(summaryMazesScaleText.gameObject.activeSelf == true)
        {
            //Scale
            summaryMazesScaleTextRectXform.localScale += Vector3.one * 2.0f * Time.fixedDeltaTime;

            //Fade
            summaryMazesScaleText.color = new Color(summaryMazesScaleText.color.r, summaryMazesScaleText.color.g, summaryMazesScaleText.color.b, summaryMazesScaleText.color.a - 1.0f * Time.fixedDeltaTime);
            if(summaryMazesScaleText.color.a < 0.0f)
                summaryMazesScaleText.gameObject.SetActive(false);
        }

        if(summaryMazesScoreScaleText.gameObject.activeSelf == true)
        {
            //Scale
            summaryMazesScoreScaleTextRectXform.localScale += Vector3.one * 2.0f * Time.fixedDeltaTime;

            //Fade
            summaryMazesScoreScaleText.color = new Color(summaryMazesScoreScaleText.color.r, summaryMazesScoreScaleText.color.g, summaryMazesScoreScaleText.color.b, summaryMazesScoreScaleText.color.a - 1.0f * Time.fixedDeltaTime);
            if(summaryMazesScoreScaleText.color.a < 0.0f)
                summaryMazesScoreScaleText.gameObject.SetActive(false);
        }

        if(summaryGoldScaleText.gameObject.activeSelf == true)
        {
            //Scale
            summaryGoldScaleTextRectXform.localScale += Vector3.one * 1.5f * Time.fixedDeltaTime;

            //Fade
            summaryGoldScaleText.color = new Color(summaryGoldScaleText.color.r, summaryGoldScaleText.color.g, summaryGoldScaleText.color.b, summaryGoldScaleText.color.a - 1.0f * Time.fixedDeltaTime);
            if(summaryGoldScaleText.color.a < 0.0f)
                summaryGoldScaleText.gameObject.SetActive(false);
        }

        if(summaryGoldScoreScaleText.gameObject.activeSelf == true)
        {
            //Scale
            summaryGoldScoreScaleTextRectXform.localScale += Vector3.one * 1.5f * Time.fixedDeltaTime;

            //Fade
            summaryGoldScoreScaleText.color = new Color(summaryGoldScoreScaleText.color.r, summaryGoldScoreScaleText.color.g, summaryGoldScoreScaleText.color.b, summaryGoldScoreScaleText.color.a - 1.0f * Time.fixedDeltaTime);
            if(summaryGoldScoreScaleText.color.a < 0.0f)
                summaryGoldScoreScaleText.gameObject.SetActive(false);
        }

        if(summaryTotalScoreScaleText.gameObject.activeSelf == true)
        {
            //Scale
            summaryTotalScoreScaleTextRectXform.localScale += Vector3.one * 2.0f * Time.fixedDeltaTime;

            //Fade
            summaryTotalScoreScaleText.color = new Color(summaryTotalScoreScaleText.color.r, summaryTotalScoreScaleText.color.g, summaryTotalScoreScaleText.color.b, summaryTotalScoreScaleText.color.a - 1.0f * Time.fixedDeltaTime);
            if(summaryTotalScoreScaleText.color.a < 0.0f)
                summaryTotalScoreScaleText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// One grow-and-fade step, the same as the blocks in UpdateSummary: scale up by scaleMult and
    /// lower alpha by alphaSub per second of fixed steps, hiding the text once alpha goes negative.
    /// </summary>
    private void scaleHudText(RectTransform textXform, Text textElem, float scaleMult, float alphaSub)
    {
        //Scale
        textXform.localScale += Vector3.one * scaleMult * Time.fixedDeltaTime;

        //Fade
        textElem.color = new Color(textElem.color.r, textElem.color.g, textElem.color.b, textElem.color.a - alphaSub * Time.fixedDeltaTime);
        if(textElem.color.a < 0.0f)
            textElem.gameObject.SetActive(false);
    }










    /// <summary>
    /// Awards XP and points by the enemy type cast to int; index 2 gives 60 XP and 200 points. The
    /// points also go into enemiesKilledScore for the summary.
    /// </summary>
    public void KilledEnemy(CEnemy enemy)
    {
        GetXp(xp_killEnemy[(int)enemy.enemyType], enemy.gameObject.transform.position);

        int enemyTypeIndex = (int)enemy.enemyType;
        int score = scoreEnemyMultiplier[enemyTypeIndex];
        enemiesKilledScore += score;
        GetScore(score, enemy.gameObject.transform.position);
    }


    /// <summary>
    /// Adds XP for the current room. World 1 pays 1.5 times, truncated, so 25 becomes 37. A
    /// level-up also awards scoreLevelMultiplier points, restores health and pauses the game for
    /// the rank-up choice.
    /// </summary>
    public void GetXp(int amount, Vector3 sourcePos)
    {
        if(currentRogueRoom.worldIndex == 1)
            amount = (int)(amount * 1.5f);

        // Only one level is gained per call, and any XP above the threshold carries into the new
        // level. With 150 of 200 held, +100 reaches level 2 with 50 held and 260 needed.
        playerXp += amount;
        bool levelingUp = false;
        // Reaching the threshold exactly also levels up and carries 0.
        if(playerXp >= xpToNextLevel)
        {
            levelingUp = true;
            
            playerLevel++;
            hudPlayerLevelText.text = playerLevel.ToString();
            playerXp = playerXp - xpToNextLevel;
            // Truncation keeps the threshold an integer: 260 * 1.3 = 338.
            xpToNextLevel = (int)(xpToNextLevel * xpToNextLevelMultiplier);
            GetScore(scoreLevelMultiplier, sourcePos);
            game.player.resetHealth();
        }

        //Create HUD anim/msg
        game.createUiHudMsg(CHudMsg.eUiHudMsgType.GET_XP, "+" + amount, sourcePos, amount);
        game.createUiHudPopup(CHudPopup.eUiHudPopupType.GET_XP, amount.ToString());

        updateXpUi();

        // PAUSED is entered only if no rank-up is already pending. OnPause then routes to
        // RankUp.OnRankUp.
        if(levelingUp && !RankingUp)
        {
            RankingUp = true;
            game.setState(CGame.eGameState.PAUSED);
        }
    }

    /// <summary>
    /// Redraws the level, the bar width as playerXp / xpToNextLevel of full width, and the
    /// "xp/needed" text. 130 of 260 draws a half-width bar.
    /// </summary>
    private void updateXpUi()
    {
        hudPlayerLevelText.text = playerLevel.ToString();
        hudPlayerXpBar.localScale = new Vector3((float)playerXp / (float)xpToNextLevel * xpBarDefaultScale.x, hudPlayerXpBar.localScale.y, hudPlayerXpBar.localScale.z);
        hudXpBarText.text = playerXp + "/" + xpToNextLevel;
    }

    /// <summary>
    /// Starts an XP flash from the current bar text and colour, reset to the start scale.
    /// </summary>
    public void FlashXpUi()
    {
        flashXpUi                                                   = true;
        hudXpBarScaleText.text                                      = hudXpBarText.text;
        hudXpBarScaleText.color                                     = hudXpBarText.color;
        hudXpBarScaleXform.localScale                               = hudXpBarScaleTextDefaultScale;
        hudXpBarScaleText.gameObject.SetActive(true);
    }






    /// <summary>
    /// Adds points, spawns a floating "+amount" message at sourcePos, and rewrites both score
    /// layers.
    /// </summary>
    public void GetScore(int amount, Vector3 sourcePos)
    {
        //Increment score
        Score += amount;



        //Create HUD anim/msg
        game.createUiHudMsg(CHudMsg.eUiHudMsgType.SCORE, "+" + amount, sourcePos, amount);



        //Update score UI
        hudScoreText1.text                                          = Score == 0 ? "0" : Score.ToString("#,#");
        hudScoreText2.text                                          = hudScoreText1.text;
    }

    /// <summary>
    /// Starts a score flash from the current score text, the stored colour and the start scale.
    /// </summary>
    public void FlashScoreUi()
    {
        flashScoreUi                                                = true;
        hudScoreScaleText.text                                      = hudScoreText2.text;
        hudScoreScaleText.color                                     = hudScoreScaleTextDefaultColor;
        hudScoreScaleTextXform.localScale                           = hudScoreScaleTextScaleDefault;
        hudScoreScaleText.gameObject.SetActive(true);
    }






    /// <summary>
    /// Called per gold pickup; amount is added as given.
    /// </summary>
    public void GetGold(int amount)
    {
        // Gold goes into the save total and into this run's count, which the summary shows at 10
        // points each; the pickup (CPlayer) adds those points to the score.
        gameSave.Gold                                               += amount;
        goldCollected                                               += amount;
        hudGoldText1.text                                           = gameSave.Gold == 0 ? "0" : gameSave.Gold.ToString("#,#");
        hudGoldText2.text                                           = hudGoldText1.text;
    }


    /// <summary>
    /// Starts a gold flash from the current gold text, the stored colour and the start scale.
    /// </summary>
    public void FlashGoldUi()
    {
        flashGoldUi                                                 = true;
        hudGoldScaleText.text                                       = hudGoldText2.text;
        hudGoldScaleText.color                                      = hudGoldScaleTextDefaultColor;
        hudGoldScaleTextXform.localScale                            = hudGoldScaleTextScaleDefault;
        hudGoldScaleText.gameObject.SetActive(true);
    }






    /// <summary>
    /// Gems go straight into the save total. The run keeps no separate gem count.
    /// </summary>
    public void GetGem(int amount)
    {
        gameSave.Gems                                               += amount;
        hudGemsText1.text                                           = gameSave.Gems.ToString();
        hudGemsText2.text                                           = hudGemsText1.text;
    }


    /// <summary>
    /// Starts a gems flash from the current gems text, the stored colour and the start scale.
    /// </summary>
    public void FlashGemsUi()
    {
        flashGemsUi                                                 = true;
        hudGemsScaleText.text                                       = hudGemsText2.text;
        hudGemsScaleText.color                                      = hudGemsScaleTextDefaultColor;
        hudGemsScaleTextXform.localScale                            = hudGemsScaleTextScaleDefault;
        hudGemsScaleText.gameObject.SetActive(true);
    }








    /// <summary>
    /// Closes every door: wall geometry on, floor and triggers off, and the exit marker back to the
    /// player colour and hidden. setDoorUiColors depends on that colour reset.
    /// </summary>
    public void ClearAllDoors()
    {
        for(int i = 0; i < 4; ++i)
        {
            doors[i].geo.SetActive(true);
            doors[i].ground.SetActive(false);
            doors[i].triggerEnter.SetActive(false);
            doors[i].triggerExit.SetActive(false);
            doors[i].exitUI.GetComponent<SpriteRenderer>().color    = game.RoomAssetManager.playerUiColor;
            doors[i].exitUI.SetActive(false);
        }
    }

    /// <summary>
    /// Resets door state and every per-room candidate list so the next room starts empty. Objects
    /// already in the scene are not touched here.
    /// </summary>
    public void UnloadRoom()
    {
        ClearAllDoors();
        switchables.Clear();
        healthSpawns.Clear();
        enemySpawns.Clear();
        enemyWarps.Clear();
        axeSpawns.Clear();
        rocketSpawns.Clear();
        pulseSpawns.Clear();
        // A fresh array leaves all three warp flags false until loadNewRoom rolls them for world
        // 3.
        spawnPlayerWarps                                            = new bool[3];
    }


    /// <summary>
    /// Builds the current room. It syncs CurrentWorld and CurrentRoom on CGame, then rebuilds a
    /// visited room from its saved tiles or generates an unvisited one.
    /// </summary>
    public void LoadRoom()
    {
        Debug.Log("LoadRoom() " + currentRogueRoom.column + ", " + currentRogueRoom.row);
        UnloadRoom();
        DidContinue                                                 = false;
        // Set before either loader runs, because both branch on game.CurrentWorld and loadNewRoom
        // indexes the level data with it.
        game.CurrentWorld                                           = currentRogueRoom.worldIndex;
        game.CurrentRoom                                            = currentRogueRoom.roomNumber;



        //if room has been visited, load saved contents
        if(maze[currentRogueRoom.column, currentRogueRoom.row].visited == true)
        {
            // A visited room was fully recorded on its first load, so it comes back without new
            // rolls.
            loadSavedRoom();
            return;
        }




        // Only rooms not yet marked visited by OnEnterEnd reach the generator.
        loadNewRoom();
    }







    /// <summary>
    /// Rebuilds a visited room from its CRogueTile records. It opens the saved doors, then
    /// recreates each cell's floor, hazard, turret, enemy or object, adding breakables, litter and
    /// pickups back through AddTileObjects. The only random choice left is the wall prop variant in
    /// addSavedProps.
    /// </summary>
    private void loadSavedRoom()
    {
        Debug.Log("loadSavedRoom()");

        
        //Open Doors / Add Door Lights
        for(int i = 0; i < 4; ++i)
        {
            // Doors come from the flags loadNewRoom set while parsing entrance and exit elements.
            if(currentRogueRoom.doors[i] == true)
            {
                doors[i].geo.SetActive(false);
                doors[i].ground.SetActive(true);
                doors[i].ground.GetComponent<CFloor>().Initialize(game);
            }
        }




        //Clear Blanks / Create Tiles
        for(int col = 0; col < 5; ++col)
        {
            for(int row = 0; row < 9; ++row)
            {
                //type
                CRogueTile tile = currentRogueRoom.tiles[col, row];
                // The type was written during generation, so it already reflects which rolls
                // passed.
                string type = tile.type;
                // Props are skipped for blocks and hazards, as in the new-room path.
                bool AddProps = true;



                //Floors
                if(type == "editorBlank")
                {
                    // Plain floor also restores any saved breakable, litter or pickup on it.
                    game.CreateFloor(game.tiles[col, row], false);
                    AddTileObjects(col, row);
                }

                //Floors menu
                else if(type == "editorBlock")
                {
                    AddProps = false;
                    GameObject wallObj = game.CreateBlock(game.tiles[col, row], tile.isSwitchable, true);
                    // Switchable blocks get their cell so switching can find them.
                    if(tile.isSwitchable == true)
                    {
                        CWall wall = wallObj.GetComponent<CWall>();
                        if(wall != null)
                        {
                            wall.column = col;
                            wall.row = row;
                        }
                    }
                }
                else if(type == "editorLava")
                {
                    AddProps = false;
                    game.CreateLava(game.tiles[col, row], true);
                }
                else if(type == "editorPit")
                {
                    AddProps = false;
                    game.CreatePit(game.tiles[col, row]);
                }
                else if(type == "editorIceHole")
                {
                    AddProps = false;
                    game.CreateIceHole(game.tiles[col, row], true);
                }
                else if(type == "editorIceCracked")
                {
                    AddProps = false;
                    // Cracked ice keeps a link to whatever AddTileObjects places on it, just as
                    // CreateFloorWithRandomTileObject does.
                    GameObject grObj = game.CreateIceCracked(game.tiles[col, row], true, false);
                    CIceCracked gr = grObj.GetComponent<CIceCracked>();
                    gr.column = col;
                    gr.row = row;
                    // The returned object is the pickup or null.
                    gr.randomSpawn = AddTileObjects(col, row);
                }
                else if(type == "editorIceSlick")
                {
                    AddProps = false;
                    game.CreateIceSlick(game.tiles[col, row], true, false);
                    AddTileObjects(col, row);
                }
                else if(type == "editorIceDrop")
                {
                    AddProps = false;
                    game.CreateIceDrop(game.tiles[col, row]);
                }
                else if(type == "editorGadgetSpikes")
                {
                    AddProps = false;
                    game.CreateGadgetSpikes(game.tiles[col, row], tile.isSwitchable, true);
                }



                //Objects
                else
                {
                    // Object cells get a floor first, then the object on top.
                    game.CreateFloor(game.tiles[col, row], false);
                    if(type == "editorTurretBottom")
                    {
                        game.CreateTurret(game.pfbTurretBottom, game.tiles[col, row], tile.isSwitchable);
                    }
                    else if(type == "editorTurretLeft")
                    {
                        game.CreateTurret(game.pfbTurretLeft, game.tiles[col, row], tile.isSwitchable);
                    }
                    else if(type == "editorTurretRight")
                    {
                        game.CreateTurret(game.pfbTurretRight, game.tiles[col, row], tile.isSwitchable);
                    }
                    else if(type == "editorTurretTop")
                    {
                        game.CreateTurret(game.pfbTurretTop, game.tiles[col, row], tile.isSwitchable);
                    }
                    else if(type == "editorEnemyEasy")
                    {
                        // Enemies return with their saved health. If they teleport, the saved warp
                        // target becomes their second destination.
                        GameObject enemyObj = game.CreateEnemy(game.pfbEnemyEasy, game.tiles[col, row], tile.teleports);
                        CEnemy enemy = enemyObj.GetComponent<CEnemy>();
                        enemy.health = tile.health;
                        enemy.updateHealthUI();
                        // The health bar is redrawn after health is changed from the prefab
                        // default.
                        if(tile.teleports == true)
                            enemy.destinations[1] = tile.teleportPos;
                        enemy.column = col;
                        enemy.row = row;
                    }
                    else if(type == "editorEnemyMedium")
                    {
                        GameObject enemyObj = game.CreateEnemy(game.pfbEnemyMedium, game.tiles[col, row], tile.teleports);
                        CEnemy enemy = enemyObj.GetComponent<CEnemy>();
                        enemy.health = tile.health;
                        enemy.updateHealthUI();
                        if(tile.teleports == true)
                            enemy.destinations[1] = tile.teleportPos;
                        enemy.column = col;
                        enemy.row = row;
                    }
                    else if(type == "editorEnemyHard")
                    {
                        GameObject enemyObj = game.CreateEnemy(game.pfbEnemyHard, game.tiles[col, row], tile.teleports);
                        CEnemy enemy = enemyObj.GetComponent<CEnemy>();
                        enemy.health = tile.health;
                        enemy.updateHealthUI();
                        if(tile.teleports == true)
                            enemy.destinations[1] = tile.teleportPos;
                        enemy.column = col;
                        enemy.row = row;
                    }
                    else if(type == "editorEnemyBoss")
                    {
                        GameObject enemyObj = game.CreateEnemy(game.pfbEnemyBoss, game.tiles[col, row], tile.teleports);
                        CEnemy enemy = enemyObj.GetComponent<CEnemy>();
                        enemy.health = tile.health;
                        enemy.updateHealthUI();
                        if(tile.teleports == true)
                            enemy.destinations[1] = tile.teleportPos;
                        enemy.column = col;
                        enemy.row = row;
                    }
                    else
                    {
                        // Any other type is treated as a prefab name for game.GetPrefab. An
                        // unknown type leaves only the floor.
                        GameObject prefab = game.GetPrefab(type);
                        if(prefab != null)
                        {
                            GameObject obj = (GameObject)Instantiate(prefab, game.tiles[col, row], Quaternion.identity);
                            // Switchable objects join game.switchables, show their "switch" child,
                            // and walls record their cell and may spawn loot when switched.
                            if(tile.isSwitchable == true)
                            {
                                game.switchables.Add(obj);
                                CWall wall = obj.GetComponent<CWall>();
                                if(wall != null)
                                {
                                    wall.allowRandomSpawnOnSwitch = true;
                                    wall.column = col;
                                    wall.row = row;
                                }
                                Transform switchMat = obj.transform.FindChild("switch");
                                if(switchMat != null)
                                    switchMat.gameObject.SetActive(true);
                            }
                            // The "rogueProps" child is switched on for objects in this mode, as
                            // in the new-room path.
                            Transform rogueProps = obj.transform.FindChild("rogueProps");
                            if(rogueProps != null)
                                rogueProps.gameObject.SetActive(true);
                            game.objects.Add(obj);
                        }
                    }
                }
                // Saved props are restored only on cells where AddProps could have placed them.
                if(AddProps == true)
                    addSavedProps(col, row, tile);
            }
        }
    }


    /// <summary>
    /// Recreates the props saved by AddProps: fixed props by index (only 0, 3, 12 and 15 are ever
    /// set) and one random variant per saved wall side. The variant can differ from the first visit
    /// because only the side was recorded.
    /// </summary>
    private void addSavedProps(int column, int row, CRogueTile tile)
    {
        //props
        for(int i = 0; i < 16; ++i)
        {
            if(tile.props[i] == true)
            {
                GameObject prop = (GameObject)Instantiate(game.pfbProps[i], game.tiles[column, row], Quaternion.identity);
                game.objects.Add(prop);
            }
        }

        //TOP
        if(tile.wallProps[0] == true)
        {
            // Random.Range with ints excludes its upper bound, so any element of the array can be
            // chosen.
            GameObject prop = (GameObject)Instantiate(game.pfbPropsTop[UnityEngine.Random.Range(0, game.pfbPropsTop.Length)], game.tiles[column, row], Quaternion.identity);
            game.objects.Add(prop);
        }

        //RIGHT
        if(tile.wallProps[1] == true)
        {
            GameObject prop = (GameObject)Instantiate(game.pfbPropsRight[UnityEngine.Random.Range(0, game.pfbPropsRight.Length)], game.tiles[column, row], Quaternion.identity);
            game.objects.Add(prop);
        }

        //BOTTOM
        if(tile.wallProps[2] == true)
        {
            GameObject prop = (GameObject)Instantiate(game.pfbPropsBottom[UnityEngine.Random.Range(0, game.pfbPropsBottom.Length)], game.tiles[column, row], Quaternion.identity);
            game.objects.Add(prop);
        }

        //LEFT
        if(tile.wallProps[3] == true)
        {
            GameObject prop = (GameObject)Instantiate(game.pfbPropsLeft[UnityEngine.Random.Range(0, game.pfbPropsLeft.Length)], game.tiles[column, row], Quaternion.identity);
            game.objects.Add(prop);
        }
    }








    /// <summary>
    /// Spawns whatever the tile record names: a breakable with the saved health and its cell, any
    /// litter, and a pickup. It returns the pickup object, or null when there is none, so callers
    /// can link cracked ice to it.
    /// </summary>
    public GameObject AddTileObjects(int column, int row)
    {
        // Reads the record, which the callers fill with pickup or breakable types beforehand.
        CRogueTile tile = currentRogueRoom.tiles[column, row];


        
        //Add Breakable
        if(tile.breakableType != CBreakable.eBreakableType.NONE)
        {
            // A type outside the four handled kinds creates nothing.
            GameObject obj = null;
            if(tile.breakableType == CBreakable.eBreakableType.CHEST)
            {
                obj = (GameObject)Instantiate(game.pfbBreakableChest, game.tiles[column, row], Quaternion.identity);

                // Chests on tiles whose z is below -1 are turned 180 degrees. Other breakables get
                // a random yaw.
                if(game.tiles[column, row].z < -1.0f)
                    obj.transform.Rotate(0.0f, 180.0f, 0.0f);
            }
            else if(tile.breakableType == CBreakable.eBreakableType.CRATE)
                obj = (GameObject)Instantiate(game.pfbBreakableCrate, game.tiles[column, row], Quaternion.identity);
            else if(tile.breakableType == CBreakable.eBreakableType.CASE)
                obj = (GameObject)Instantiate(game.pfbBreakableCase, game.tiles[column, row], Quaternion.identity);
            else if(tile.breakableType == CBreakable.eBreakableType.GIFT)
                obj = (GameObject)Instantiate(game.pfbBreakableGift, game.tiles[column, row], Quaternion.identity);
            if(obj != null)
            {
                // Chests keep a fixed facing; the other breakables are rotated randomly.
                if(tile.breakableType != CBreakable.eBreakableType.CHEST)
                    obj.transform.Rotate(0.0f, UnityEngine.Random.value * 360.0f, 0.0f);
                
                // Health comes from the record: 3 for generated loot, or whatever was saved.
                CBreakable breakable = obj.GetComponent<CBreakable>();
                breakable.Initialize(game);
                breakable.health = tile.health;
                breakable.column = column;
                breakable.row = row;
                game.objects.Add(obj);
            }
        }




        //Add Litter
        if(tile.litterType != CRogueTile.eLitterType.NONE)
        {
            // Litter objects go into game.objects with the rest of the room.
            GameObject obj = null;
            if(tile.litterType == CRogueTile.eLitterType.BONES)
                obj = (GameObject)Instantiate(pfbLitterBones, game.tiles[column, row], Quaternion.identity);
            else if(tile.litterType == CRogueTile.eLitterType.CASE)
                obj = (GameObject)Instantiate(pfbLitterCase, game.tiles[column, row], Quaternion.identity);
            else if(tile.litterType == CRogueTile.eLitterType.CHEST)
                obj = (GameObject)Instantiate(pfbLitterChest, game.tiles[column, row], Quaternion.identity);
            else if(tile.litterType == CRogueTile.eLitterType.CRATE)
                obj = (GameObject)Instantiate(pfbLitterCrate, game.tiles[column, row], Quaternion.identity);
            else if(tile.litterType == CRogueTile.eLitterType.GIFT)
                obj = (GameObject)Instantiate(pfbLitterGift, game.tiles[column, row], Quaternion.identity);
            if(obj != null)
                game.objects.Add(obj);
        }




        //Add Pickups
        GameObject pickup = null;
        // Loot pickups use this class's prefabs, and the rest use CGame's.
        if(tile.pickupType != CPickup.ePickupType.NONE)
        {
            if(tile.pickupType == CPickup.ePickupType.HEALTH)
                pickup = (GameObject)Instantiate(game.pfbPickupHealth, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.COINS)
                pickup = (GameObject)Instantiate(game.pfbPickupsCoins, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.CRYSTALS)
                pickup = (GameObject)Instantiate(game.pfbPickupCrystals, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.RUBIES)
                pickup = (GameObject)Instantiate(game.pfbPickupRubies, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.GEM)
                pickup = (GameObject)Instantiate(game.pfbPickupGem, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.SWITCH)
                pickup = game.CreateSwitch(game.tiles[column, row]);
            else if(tile.pickupType == CPickup.ePickupType.AXE)
                pickup = (GameObject)Instantiate(game.pfbPickupAxe, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.ROCKETS)
                pickup = (GameObject)Instantiate(game.pfbPickupRockets, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.PLAYERWARP1)
                pickup = game.CreatePlayerWarp(game.pfbPickupWarp1, game.tiles[column, row], null);
            else if(tile.pickupType == CPickup.ePickupType.PLAYERWARP2)
                pickup = game.CreatePlayerWarp(game.pfbPickupWarp2, game.tiles[column, row], null);
            else if(tile.pickupType == CPickup.ePickupType.PLAYERWARP3)
                pickup = game.CreatePlayerWarp(game.pfbPickupWarp3, game.tiles[column, row], null);
            else if(tile.pickupType == CPickup.ePickupType.PULSE)
                pickup = (GameObject)Instantiate(game.pfbPickupPulse, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.LOOT_HELM)
                pickup = (GameObject)Instantiate(pfbLootHelm, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.LOOT_STAFF)
                pickup = (GameObject)Instantiate(pfbLootStaff, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.LOOT_SHIELDLOW)
                pickup = (GameObject)Instantiate(pfbLootShieldLow, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.LOOT_SHIELDMEDIUM)
                pickup = (GameObject)Instantiate(pfbLootShieldMedium, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.LOOT_SHIELDHIGH)
                pickup = (GameObject)Instantiate(pfbLootShieldHigh, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.LOOT_SWORDLOW)
                pickup = (GameObject)Instantiate(pfbLootSwordLow, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.LOOT_SWORDMEDIUM)
                pickup = (GameObject)Instantiate(pfbLootSwordMedium, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.LOOT_SWORDHIGH)
                pickup = (GameObject)Instantiate(pfbLootSwordHigh, game.tiles[column, row], Quaternion.identity);
            else if(tile.pickupType == CPickup.ePickupType.LOOT_BOOK)
                pickup = (GameObject)Instantiate(pfbLootBook, game.tiles[column, row], Quaternion.identity);
            // Every pickup prefab is expected to carry CPickup, since its cell is set without a
            // null check.
            if(pickup != null)
            {
                CPickup pickupObj = pickup.GetComponent<CPickup>();
                pickupObj.column = column;
                pickupObj.row = row;
                //GROSS: special for player warp
                if(tile.pickupType == CPickup.ePickupType.PLAYERWARP1 || tile.pickupType == CPickup.ePickupType.PLAYERWARP2 || tile.pickupType == CPickup.ePickupType.PLAYERWARP3)
                    pickupObj.warpDir = tile.warpDir;
                else if(tile.pickupType != CPickup.ePickupType.SWITCH)
                    game.objects.Add(pickup);
            }
        }

        // Player warps and switches are left out of game.objects here, unlike other pickups.
        return pickup;
    }












    /// <summary>
    /// Generates an unvisited room. It picks a random level variant for the room type, parses its
    /// XML tile by tile, rolls each authored element against the difficulty tables, and writes the
    /// outcome into currentRogueRoom.tiles so loadSavedRoom can rebuild it. The collected
    /// candidates are placed afterwards.
    /// </summary>
    private void loadNewRoom()
    {
        Debug.Log("loadNewRoom()");






        
        // Reset per room, so a switch in an earlier room does not enable this room's switchables.
        switchCreated           = false;

        // The warp rolls happen once, before parsing, so every tile of one warp number shares the
        // outcome.
        if(currentRogueRoom.worldIndex == 3)
        {
            spawnPlayerWarps[0] = UnityEngine.Random.value < chanceOfPlayerWarp;
            spawnPlayerWarps[1] = UnityEngine.Random.value < chanceOfPlayerWarp;
            spawnPlayerWarps[2] = UnityEngine.Random.value < chanceOfPlayerWarp;
        }




        //Get Room:
        int levelVarietyIndex   = UnityEngine.Random.Range(1, levelVarietyDepth + 1);
        // Three-digit zero padding matches child names up to level999.
        string levelRoomNumberStr = "level";
        if(levelVarietyIndex < 10)
            levelRoomNumberStr += "00";
        else if(levelVarietyIndex < 100)
            levelRoomNumberStr += "0";
        levelRoomNumberStr += levelVarietyIndex;


        //Find Level Object
        Transform area          = rogueLevelDataObjects[game.CurrentWorld].FindChild(currentRogueRoom.roomType);
        CLevel levelRoom        = area.FindChild(levelRoomNumberStr).gameObject.GetComponent<CLevel>();

        //Load Level
        MemoryStream memStream = new MemoryStream(levelRoom.levelFile.bytes);
        // The level XML is read straight from the CLevel's bytes.
        using(XmlReader xmlReader = XmlReader.Create(memStream))
        {
            // column starts at -1, so the first column element moves it to 0. row resets per
            // column and advances per tile, so cells fill in XML order.
            int column = -1;
            int row = 0;
            // Only start elements are handled; their attributes are read from the current element.
            while(xmlReader.Read())
            {
                if(xmlReader.IsStartElement())
                {
                    switch(xmlReader.Name)
                    {
                        // Entrance and exit elements both open a door on the named wall and record
                        // it in the room's door flags.
                        case "entrance":
                        case "exit":

                            //get door to open
                            int doorIndex = 0;
                            // A wall name other than the four known ones leaves doorIndex at 0 and
                            // opens the top door.
                            string wall = xmlReader["wall"];
                            if(wall == "top")
                                doorIndex = 0;
                            else if(wall == "right")
                                doorIndex = 1;
                            else if(wall == "bottom")
                                doorIndex = 2;
                            else if(wall == "left")
                                doorIndex = 3;

                            doors[doorIndex].geo.SetActive(false);
                            doors[doorIndex].ground.SetActive(true);
                            doors[doorIndex].ground.GetComponent<CFloor>().Initialize(game);
                            // The recorded flag lets loadSavedRoom and setDoorUiColors know which
                            // doors are open.
                            currentRogueRoom.doors[doorIndex] = true;

                            break;

                        case "column":

                            //get random room
                            float randRoom = UnityEngine.Random.value;
                            // PICKUPS_AMOUNT lowers this roll, raising the special-room chance. With no
                            // perk the threshold is 3%. A perk value of 3 adds 1%, giving a 4%
                            // chance.
                            randRoom -= RankUp.perks[(int)CRogueRankUp.ePerkType.PICKUPS_AMOUNT].val / 300.0f;
                            // The roll happens only at the first column element, while column is
                            // still -1. It is skipped for the maze's entrance and exit rooms. When
                            // it passes, loadSpecialRoom builds the whole room and parsing stops.
                            if(column < 0 && maze[currentRogueRoom.column, currentRogueRoom.row].isEntrance == false && maze[currentRogueRoom.column, currentRogueRoom.row].isExit == false && randRoom < 0.03f)
                            {
                                loadSpecialRoom();
                                return;
                            }
                            // Each later column element advances the column and restarts rows at
                            // 0.
                            column++;
                            row = 0;

                            break;

                        case "tile":

                            // A missing attribute gives null, which matches none of the type
                            // strings and ends in the object branch.
                            string type = xmlReader["type"];
                            string detailIsSwitchable = xmlReader["detailIsSwitchable"];
                            // Switchable status counts only in world 2, whatever the attribute
                            // says in other worlds.
                            bool isSwitchable = game.CurrentWorld == 2 && detailIsSwitchable != null && detailIsSwitchable == "true";
                            bool addProps = true;







                            //Blanks
                            if(type == "editorBlank")
                                CreateFloorWithRandomTileObject("editorBlank", column, row);



                            //Floor Items
                            else if(type == "editorBlock")
                            {
                                addProps = false;
                                // Switchable blocks are set aside for addSwitchables. Other blocks
                                // roll the wall chance and otherwise become floor that may get
                                // random loot.
                                if(game.CurrentWorld == 2 && isSwitchable == true)
                                {
                                    saveSwitchable(type, column, row);
                                }
                                else if(shouldSpawnRandomWall())
                                {
                                    game.CreateBlock(game.tiles[column, row], false, false);
                                    // Each outcome writes the final type, so a return visit
                                    // rebuilds the same room.
                                    currentRogueRoom.tiles[column, row].type = "editorBlock";
                                }
                                else
                                    CreateFloorWithRandomTileObject("editorBlank", column, row);


                            }
                            else if(type == "editorLava")
                            {
                                addProps = false;
                                // Lava and ice holes use the hazard table. Pits, ice drops and
                                // spikes use the timed-hazard table.
                                if(shouldSpawnHazard())
                                {
                                    game.CreateLava(game.tiles[column, row], true);
                                    currentRogueRoom.tiles[column, row].type = "editorLava";
                                }
                                else
                                    CreateFloorWithRandomTileObject("editorBlank", column, row);
                            }
                            else if(type == "editorPit")
                            {
                                addProps = false;
                                if(shouldSpawnTimedHazard())
                                {
                                    game.CreatePit(game.tiles[column, row]);
                                    currentRogueRoom.tiles[column, row].type = "editorPit";
                                }
                                else
                                    CreateFloorWithRandomTileObject("editorBlank", column, row);
                            }
                            else if(type == "editorIceHole")
                            {
                                addProps = false;
                                if(shouldSpawnHazard())
                                {
                                    game.CreateIceHole(game.tiles[column, row], true);
                                    currentRogueRoom.tiles[column, row].type = "editorIceHole";
                                }
                                else
                                    CreateFloorWithRandomTileObject("editorBlank", column, row);
                            }
                            else if(type == "editorIceCracked")
                            {
                                addProps = false;
                                if(shouldSpawnHazard())
                                {
                                    // Cracked and slick ice are laid through the floor helper, so
                                    // they can also carry random loot.
                                    CreateFloorWithRandomTileObject("editorIceCracked", column, row);      
                                }
                                else
                                    CreateFloorWithRandomTileObject("editorBlank", column, row);
                            }
                            else if(type == "editorIceSlick")
                            {
                                addProps = false;
                                if(shouldSpawnHazard())
                                {
                                    CreateFloorWithRandomTileObject("editorIceSlick", column, row);
                                }
                                else
                                    CreateFloorWithRandomTileObject("editorBlank", column, row);
                            }
                            else if(type == "editorIceDrop")
                            {
                                addProps = false;
                                if(shouldSpawnTimedHazard())
                                {
                                    game.CreateIceDrop(game.tiles[column, row]);
                                    currentRogueRoom.tiles[column, row].type = "editorIceDrop";
                                }
                                else
                                    CreateFloorWithRandomTileObject("editorBlank", column, row);
                            }
                            else if(type == "editorGadgetSpikes")
                            {
                                addProps = false;
                                if(game.CurrentWorld == 2 && isSwitchable == true)
                                {
                                    saveSwitchable(type, column, row);
                                }
                                else if(shouldSpawnTimedHazard())
                                {
                                    game.CreateGadgetSpikes(game.tiles[column, row], false, false);
                                    currentRogueRoom.tiles[column, row].type = "editorGadgetSpikes";
                                }
                                else
                                    CreateFloorWithRandomTileObject("editorBlank", column, row);
                            }


                            //Objects
                            else
                            {
                                // Object cells get floor and are recorded as blank. The type is
                                // overwritten only if an object is actually placed, so a failed
                                // roll comes back as plain floor.
                                game.CreateFloor(game.tiles[column, row], false);
                                // An enemy placed later by addEnemy overwrites this blank type.
                                SetCurrentTileBlank(column, row);

                                if(type == "editorBreakable")
                                {
                                    // Authored breakables become health-chest candidates.
                                    // addHealthBreakables picks at most one of them.
                                    healthSpawns.Add(new Vector2(column, row));
                                }
                                else if(type == "editorGadgetSwitch")
                                {
                                    // A switch appears with chance 0.85. If none appears,
                                    // switchCreated stays false and every switchable in the room
                                    // is dropped.
                                    float randSwitch = UnityEngine.Random.value;
                                    if(randSwitch <= chanceOfSwitch)
                                    {
                                        currentRogueRoom.tiles[column, row].pickupType = CPickup.ePickupType.SWITCH;
                                        AddTileObjects(column, row);
                                        switchCreated = true;
                                    }
                                }
                                else if(type == "editorGadgetAxe")
                                {
                                    // A switchable axe waits for the switch check. Others become
                                    // candidates for addAxeOrRocket.
                                    if(isSwitchable == true)
                                        saveSwitchable(type, column, row);
                                    else
                                        axeSpawns.Add(new Vector2(column, row));
                                }
                                else if(type == "editorGadgetRockets")
                                {
                                    if(isSwitchable == true)
                                        saveSwitchable(type, column, row);
                                    else
                                        rocketSpawns.Add(new Vector2(column, row));
                                }
                                else if(type == "editorTurretBottom")
                                {
                                    // Turrets follow the block pattern: switchable ones wait for
                                    // addSwitchables, the rest roll the turret chance.
                                    if(game.CurrentWorld == 2 && isSwitchable == true)
                                    {
                                        saveSwitchable(type, column, row);
                                    }
                                    else if(shouldSpawnTurret())
                                    {
                                        game.CreateTurret(game.pfbTurretBottom, game.tiles[column, row], isSwitchable);
                                        currentRogueRoom.tiles[column, row].type = "editorTurretBottom";
                                    }
                                }
                                else if(type == "editorTurretLeft")
                                {
                                    if(game.CurrentWorld == 2 && isSwitchable == true)
                                    {
                                        saveSwitchable(type, column, row);
                                    }
                                    else if(shouldSpawnTurret())
                                    {
                                        game.CreateTurret(game.pfbTurretLeft, game.tiles[column, row], isSwitchable);
                                        currentRogueRoom.tiles[column, row].type = "editorTurretLeft";
                                    }
                                }
                                else if(type == "editorTurretRight")
                                {
                                    if(game.CurrentWorld == 2 && isSwitchable == true)
                                    {
                                        saveSwitchable(type, column, row);
                                    }
                                    else if(shouldSpawnTurret())
                                    {
                                        game.CreateTurret(game.pfbTurretRight, game.tiles[column, row], isSwitchable);
                                        currentRogueRoom.tiles[column, row].type = "editorTurretRight";
                                    }
                                }
                                else if(type == "editorTurretTop")
                                {
                                    if(game.CurrentWorld == 2 && isSwitchable == true)
                                    {
                                        saveSwitchable(type, column, row);
                                    }
                                    else if(shouldSpawnTurret())
                                    {
                                        game.CreateTurret(game.pfbTurretTop, game.tiles[column, row], isSwitchable);
                                        currentRogueRoom.tiles[column, row].type = "editorTurretTop";
                                    }
                                }
                                else if(type == "editorEnemyEasy" || type == "editorEnemyMedium" || type == "editorEnemyHard" || type == "editorEnemyBoss")
                                {
                                    // Enemy markers on the centre tile of an entrance or exit room
                                    // are discarded, keeping the spawn point and exit clear.
                                    bool keepEnemy = true;
                                    if(currentRogueRoom.isEntrance == true || currentRogueRoom.isExit == true)
                                        if(column == 2 && row == 4) //center of room
                                            keepEnemy = false;

                                    if(keepEnemy == true)
                                        enemySpawns.Add(new Vector2(column, row));
                                }
                                else if(type == "editorEnemyEasyWarp" || type == "editorEnemyMediumWarp" || type == "editorEnemyHardWarp" || type == "editorEnemyBossWarp")
                                {
                                    // Warp markers give world positions, stored as targets for
                                    // teleporting enemies.
                                    enemyWarps.Add(game.tiles[column, row]);
                                }
                                else if(type == "editorPlayerWarp1")
                                {
                                    if(spawnPlayerWarps[0] == true)
                                    {
                                        // CreatePlayerWarp reads the warp direction from the
                                        // current XML element. It is copied into the tile record
                                        // so a saved room restores it.
                                        GameObject warp = game.CreatePlayerWarp(game.pfbPickupWarp1, game.tiles[column, row], xmlReader);
                                        CPickup pickupObj = warp.GetComponent<CPickup>();
                                        currentRogueRoom.tiles[column, row].warpDir = pickupObj.warpDir;
                                        currentRogueRoom.tiles[column, row].pickupType = CPickup.ePickupType.PLAYERWARP1;
                                    }
                                }
                                else if(type == "editorPlayerWarp2")
                                {
                                    if(spawnPlayerWarps[1] == true)
                                    {
                                        GameObject warp = game.CreatePlayerWarp(game.pfbPickupWarp2, game.tiles[column, row], xmlReader);
                                        CPickup pickupObj = warp.GetComponent<CPickup>();
                                        currentRogueRoom.tiles[column, row].warpDir = pickupObj.warpDir;
                                        currentRogueRoom.tiles[column, row].pickupType = CPickup.ePickupType.PLAYERWARP2;
                                    }
                                }
                                else if(type == "editorPlayerWarp3")
                                {
                                    if(spawnPlayerWarps[2] == true)
                                    {
                                        GameObject warp = game.CreatePlayerWarp(game.pfbPickupWarp3, game.tiles[column, row], xmlReader);
                                        CPickup pickupObj = warp.GetComponent<CPickup>();
                                        currentRogueRoom.tiles[column, row].warpDir = pickupObj.warpDir;
                                        currentRogueRoom.tiles[column, row].pickupType = CPickup.ePickupType.PLAYERWARP3;
                                    }
                                }
                                else if(type == "editorMagicPulse")
                                {
                                    pulseSpawns.Add(new Vector2(column, row));
                                }
                                else if(game.CurrentWorld == 2 && isSwitchable == true)
                                {
                                    saveSwitchable(type, column, row);
                                }
                                else if(shouldSpawnRandomWall())
                                {
                                    // Any other authored object reuses the wall chance and is
                                    // created from its prefab by type name.
                                    GameObject prefab = game.GetPrefab(type);
                                    if(prefab != null)
                                    {
                                        GameObject obj = (GameObject)Instantiate(prefab, game.tiles[column, row], Quaternion.identity);
                                        currentRogueRoom.tiles[column, row].type = type;
                                        Transform rogueProps = obj.transform.FindChild("rogueProps");
                                        if(rogueProps != null)
                                            rogueProps.gameObject.SetActive(true);
                                        game.objects.Add(obj);
                                    }
                                }
                            }
                            
                            // Props are read from the same XML element, so this has to run before
                            // the reader moves on.
                            if(addProps == true)
                                AddProps(xmlReader, column, row);

                            // Rows advance per tile element, so each column element must list its
                            // rows in order.
                            row++;

                            break;
                    }
                }
            }
        }
        // Candidates are placed after the whole grid exists, in this order: health chest, enemies,
        // then switchables and axe or rocket (world 2) or pulse (world 3). The axe, rocket and
        // pulse placers check game.enemies, so they run after addEnemies.
        addHealthBreakables();
        addEnemies();


        // The gadget placers run only in world 2 and pulse only in world 3, matching the worlds
        // whose XML holds those markers.
        if(game.CurrentWorld == 2)
        {
            addSwitchables();
            addAxeOrRocket();
        }
        else if(game.CurrentWorld == 3)
        {
            addPulse();
        }
    }
    




    /// <summary>
    /// Fills the inner cells (columns 1 to 3, rows 1 to 7) with one reward kind, leaving a one-tile
    /// border of plain floor. Every cell is first recorded as blank, and the loot cells get health
    /// 3.
    /// </summary>
    private void loadSpecialRoom()
    {
        //0 = coins/crystals/rubies
        //1 = breakable
        //2 = gem
        int ChoiceIndex = 0;
        // A value of 0 means coins, crystals or rubies by world, 1 means breakables, and 2 means
        // gems.
        float Choice = UnityEngine.Random.value;
        Choice -= RankUp.perks[(int)CRogueRankUp.ePerkType.PICKUPS_AMOUNT].val / 300.0f;
        // PICKUPS_AMOUNT lowers this roll too. With no perk, below 0.05 gives gems (5%), below 0.18 gives
        // breakables (13%), and the rest gives currency (82%).
        if(Choice < 0.05f)
            ChoiceIndex = 2;
        else if(Choice < 0.18f)
            ChoiceIndex = 1;

        // The whole 5x9 grid gets floor, because this replaces the room's XML layout.
        for(int col = 0; col < 5; ++col)
        {
            for(int row = 0; row < 9; ++row)
            {
                game.CreateFloor(game.tiles[col, row], false);
                SetCurrentTileBlank(col, row);
                // Border cells are skipped for loot, which also keeps the door cells clear.
                if(col > 0 && col < 4 && row > 0 && row < 8)
                {
                    if(ChoiceIndex == 0)
                    {
                        if(game.CurrentWorld == 0)
                            currentRogueRoom.tiles[col, row].pickupType = CPickup.ePickupType.COINS;
                        else if(game.CurrentWorld == 1)
                            currentRogueRoom.tiles[col, row].pickupType = CPickup.ePickupType.CRYSTALS;
                        else if(game.CurrentWorld == 2)
                            currentRogueRoom.tiles[col, row].pickupType = CPickup.ePickupType.COINS;
                        else if(game.CurrentWorld == 3)
                            currentRogueRoom.tiles[col, row].pickupType = CPickup.ePickupType.RUBIES;
                    }
                    else if(ChoiceIndex == 1)
                    {
                        // In world 1 the breakable choice still places crystals.
                        if(game.CurrentWorld == 0)
                            currentRogueRoom.tiles[col, row].breakableType = CBreakable.eBreakableType.CRATE;
                        else if(game.CurrentWorld == 1)
                            currentRogueRoom.tiles[col, row].pickupType = CPickup.ePickupType.CRYSTALS;
                        else if(game.CurrentWorld == 2)
                            currentRogueRoom.tiles[col, row].breakableType = CBreakable.eBreakableType.CASE;
                        else if(game.CurrentWorld == 3)
                            currentRogueRoom.tiles[col, row].breakableType = CBreakable.eBreakableType.GIFT;
                    }
                    else if(ChoiceIndex == 2)
                    {
                        if(game.CurrentWorld == 0)
                            currentRogueRoom.tiles[col, row].pickupType = CPickup.ePickupType.GEM;
                        else if(game.CurrentWorld == 1)
                            currentRogueRoom.tiles[col, row].pickupType = CPickup.ePickupType.GEM;
                        else if(game.CurrentWorld == 2)
                            currentRogueRoom.tiles[col, row].pickupType = CPickup.ePickupType.GEM;
                        else if(game.CurrentWorld == 3)
                            currentRogueRoom.tiles[col, row].pickupType = CPickup.ePickupType.GEM;
                    }
                    // Health 3 is stored for every loot cell. Only breakables created by
                    // AddTileObjects read it.
                    currentRogueRoom.tiles[col, row].health = 3;
                    GameObject tileObj = AddTileObjects(col, row);
                }
            }
        }
    }

    /// <summary>
    /// Shows the exit marker of each open door. Markers that lead to visited rooms are recoloured
    /// with enemyUiColors[1], and the rest keep the player colour from ClearAllDoors.
    /// </summary>
    private void setDoorUiColors()
    {
        // Neighbour cells are read without a bounds check, so the maze layout must not put an open
        // door on the grid edge.
        if(currentRogueRoom.doors[0] == true)
        {
            if(maze[currentRogueRoom.column, currentRogueRoom.row - 1].visited == true)
                doors[0].exitUI.GetComponent<SpriteRenderer>().color = game.RoomAssetManager.enemyUiColors[1];
            doors[0].exitUI.SetActive(true);
        }

        if(currentRogueRoom.doors[1] == true)
        {
            if(maze[currentRogueRoom.column + 1, currentRogueRoom.row].visited == true)
                doors[1].exitUI.GetComponent<SpriteRenderer>().color = game.RoomAssetManager.enemyUiColors[1];
            doors[1].exitUI.SetActive(true);
        }

        if(currentRogueRoom.doors[2] == true)
        {
            if(maze[currentRogueRoom.column, currentRogueRoom.row + 1].visited == true)
                doors[2].exitUI.GetComponent<SpriteRenderer>().color = game.RoomAssetManager.enemyUiColors[1];
            doors[2].exitUI.SetActive(true);
        }

        if(currentRogueRoom.doors[3] == true)
        {
            if(maze[currentRogueRoom.column - 1, currentRogueRoom.row].visited == true)
                doors[3].exitUI.GetComponent<SpriteRenderer>().color = game.RoomAssetManager.enemyUiColors[1];
            doors[3].exitUI.SetActive(true);
        }
    }






    /// <summary>
    /// Blocks random loot on the centre of entrance and exit rooms and on the cell in front of each
    /// open door (column 2 at row 0 or 8, row 4 at column 0 or 4). Otherwise it rolls the
    /// floor-spawn chance.
    /// </summary>
    private bool canSpawnRandom(int column, int row)
    {
        // The centre of a start or exit room is where the player warps in and the exit marker
        // sits.
        if(currentRogueRoom.isEntrance == true || currentRogueRoom.isExit == true)
            if(column == 2 && row == 4) //center of room
                return false;

        // Door checks read the door ground state, so they depend on the entrance and exit elements
        // being parsed before the tiles.
        if(column == 2) //top/bottom
        {
            if(row == 0 && doors[0].ground.activeSelf == true) //top
                return false;
            else if(row == 8 && doors[2].ground.activeSelf == true) //bottom
                return false;
        }
        else if(row == 4) //left/right
        {
            if(column == 0 && doors[3].ground.activeSelf == true) //left
                return false;
            else if(column == 4 && doors[1].ground.activeSelf == true) //right
                return false;
        }

        // A chance above 1 makes the roll pass every time.
        float chance = chanceOfFloorSpawn;
        // PICKUPS_CHANCE adds whole percentage points. A value of 10 raises 15% to 25%.
        chance += RankUp.perks[(int)CRogueRankUp.ePerkType.PICKUPS_CHANCE].val / 100.0f;
        return UnityEngine.Random.value <= chance;
    }

    /// <summary>
    /// Maps the run's rooms visited to a table column: 0 to 2 give 0, 3 to 5 give 1, 6 to 7 give 2,
    /// 8 to 9 give 3, and 10 or more give 4.
    /// </summary>
    private int getChanceIndex()
    {
        if(numRoomsVisited < 3)
            return 0;
        else if(numRoomsVisited < 6)
            return 1;
        else if(numRoomsVisited < 8)
            return 2;
        else if(numRoomsVisited < 10)
            return 3;

        return 4;
    }

    /// <summary>
    /// Rolls the wall table at the current index, lowered by the LESS_WALLS perk.
    /// </summary>
    private bool shouldSpawnRandomWall()
    {
        float chance = chanceOfWall[getChanceIndex()];
        // LESS_WALLS removes whole percentage points from the wall chance. A chance of exactly zero
        // still passes when Random.value returns exactly 0.
        chance -= RankUp.perks[(int)CRogueRankUp.ePerkType.LESS_WALLS].val / 100.0f;
        return UnityEngine.Random.value <= chance;
    }

    /// <summary>
    /// Rolls the hazard table at the current index, lowered by LESS_HAZARDS.
    /// </summary>
    private bool shouldSpawnHazard()
    {
        float chance = chanceOfHazard[getChanceIndex()];
        // Hazards, turrets and timed hazards all share LESS_HAZARDS as their reduction.
        chance -= RankUp.perks[(int)CRogueRankUp.ePerkType.LESS_HAZARDS].val / 100.0f;
        return UnityEngine.Random.value <= chance;
    }

    /// <summary>
    /// Example: index 1 with LESS_HAZARDS at 20 gives 0.45 - 0.2 = 0.25.
    /// </summary>
    private bool shouldSpawnTurret()
    {
        float chance = chanceOfTurret[getChanceIndex()];
        chance -= RankUp.perks[(int)CRogueRankUp.ePerkType.LESS_HAZARDS].val / 100.0f;
        return UnityEngine.Random.value <= chance;
    }

    /// <summary>
    /// Rolls the timed-hazard table at the current index, lowered by LESS_HAZARDS.
    /// </summary>
    private bool shouldSpawnTimedHazard()
    {
        float chance = chanceOfTimedHazard[getChanceIndex()];
        chance -= RankUp.perks[(int)CRogueRankUp.ePerkType.LESS_HAZARDS].val / 100.0f;
        return UnityEngine.Random.value <= chance;
    }




    /// <summary>
    /// Lays the chosen floor kind, may put the world's random loot on it, and stores the type in
    /// the tile record last. Types other than the three handled here create no floor but still go
    /// through the loot roll.
    /// </summary>
    public void CreateFloorWithRandomTileObject(string type, int column, int row)
    {
        GameObject floor = null;
        CIceCracked floorObj = null;
        if(type == "editorBlank")
        {
            floor = game.CreateFloor(game.tiles[column, row], false);
        }
        else if(type == "editorIceSlick")
        {
            floor = game.CreateIceSlick(game.tiles[column, row], true, false);
        }
        else if(type == "editorIceCracked")
        {
            //Random ice cracked tile spawn on top to trigger
            floor = game.CreateIceCracked(game.tiles[column, row], true, false);
            floorObj = floor.GetComponent<CIceCracked>();
            floorObj.column = column;
            floorObj.row = row;
        }

        // World 1 gets a crystals pickup in place of a breakable, and the other worlds get their
        // own breakable.
        if(canSpawnRandom(column, row))
        {
            if(game.CurrentWorld == 0)
                currentRogueRoom.tiles[column, row].breakableType = CBreakable.eBreakableType.CRATE;
            else if(game.CurrentWorld == 1)
                currentRogueRoom.tiles[column, row].pickupType = CPickup.ePickupType.CRYSTALS;
            else if(game.CurrentWorld == 2)
                currentRogueRoom.tiles[column, row].breakableType = CBreakable.eBreakableType.CASE;
            else if(game.CurrentWorld == 3)
                currentRogueRoom.tiles[column, row].breakableType = CBreakable.eBreakableType.GIFT;
            // Breakables spawned this way start with health 3.
            currentRogueRoom.tiles[column, row].health = 3;
            GameObject tileObj = AddTileObjects(column, row);
            // A cracked ice tile keeps the spawned object, which may be null when the world gives
            // no pickup.
            if(floorObj != null)
            {
                floorObj.randomSpawn = tileObj;
            }
        }
        // Written after the loot step, so the record ends with the given floor type.
        currentRogueRoom.tiles[column, row].type = type;
    }





    /// <summary>
    /// When there is at least one candidate and the roll passes, one random candidate cell becomes
    /// a health chest with health 3. World 0 at index 0 with no perk gives a 0.2 chance.
    /// </summary>
    private void addHealthBreakables()
    {
        if(healthSpawns.Count > 0)
        {
            //spawn health breakable
            float chance = chanceOfHealth[game.CurrentWorld, getChanceIndex()];
            // HEALTH_CHANCE adds whole percentage points: 10 turns 0.2 into 0.3.
            chance += RankUp.perks[(int)CRogueRankUp.ePerkType.HEALTH_CHANCE].val / 100.0f;
            if(UnityEngine.Random.value <= chance)
            {
                // Random.Range with ints excludes the count, so every candidate can be chosen.
                Vector2 point = healthSpawns[UnityEngine.Random.Range(0, healthSpawns.Count)];
                int column = (int)point.x;
                int row = (int)point.y;

                currentRogueRoom.tiles[column, row].breakableType = CBreakable.eBreakableType.CHEST;
                currentRogueRoom.tiles[column, row].health = 3;

                AddTileObjects(column, row);
            }
        }
    }

    /// <summary>
    /// Rolls how many enemies to place, reduces the count with LESS_ENEMIES, then rolls a tier for
    /// each and places it on a random free spawn cell.
    /// </summary>
    private void addEnemies()
    {
        if(enemySpawns.Count > 0)
        {
            // Both bounds come from the same difficulty index. With 0 to 2 rooms visited they are
            // 1 and 4.
            int rangeLow    = rangeNumEnemiesLow[getChanceIndex()];
            int rangeHigh   = rangeNumEnemiesHigh[getChanceIndex()];
            // The upper bound is exclusive and capped by the spawn count. With bounds 1 and 4 and
            // six spawns, the count is 1 to 3.
            int numEnemies  = UnityEngine.Random.Range(rangeLow, Mathf.Min(rangeHigh, enemySpawns.Count));
            // LESS_ENEMIES removes a percentage of the rolled count, rounded down by the int cast. With
            // 3 enemies and a perk value of 40, 3 - (int)(3 * 0.4) = 3 - 1 = 2.
            numEnemies      -= (int)(numEnemies * (RankUp.perks[(int)CRogueRankUp.ePerkType.LESS_ENEMIES].val / 100.0f));

            // Each pass places at most one enemy and removes its cell, so spawns are never reused.
            for(int i = 0; i < numEnemies; ++i)
            {
                float eliteRoll                         = UnityEngine.Random.value;
                // LESS_ENEMYHEALTH is taken off every tier's chance, so a large perk value pushes the
                // thresholds toward or below zero. More rolls then fall through every tier and
                // spawn no enemy.
                float eliteSub                          = RankUp.perks[(int)CRogueRankUp.ePerkType.LESS_ENEMYHEALTH].val / 100.0f;

                // Thresholds at index 0 with no perk: boss below 0.05, hard below 0.20, medium
                // below 0.50. The easy check then compares against 0.75 alone, so a roll of 0.62
                // gives EASY and 0.9 gives no enemy.
                float chance                            = chanceOfEnemyBoss[getChanceIndex()];
                chance                                  -= eliteSub;
                float chanceBoss                        = chance;

                chance                                  = chanceOfEnemyHard[getChanceIndex()];
                chance                                  -= eliteSub;
                // Each tier's chance is added to the previous threshold, so the tiers stack in the
                // order boss, hard, medium.
                float chanceHard                        = chanceBoss + chance;

                chance                                  = chanceOfEnemyMedium[getChanceIndex()];
                chance                                  -= eliteSub;
                float chanceMedium                      = chanceHard + chance;

                chance                                  = chanceOfEnemyEasy[getChanceIndex()];
                chance                                  -= eliteSub;

                // The tiers are tested from boss down, and the first threshold above the roll
                // wins.
                if(eliteRoll < chanceBoss)
                {
                    addEnemy(CEnemy.eEnemyType.BOSS);
                }
                else if(eliteRoll < chanceHard)
                {
                    addEnemy(CEnemy.eEnemyType.HARD);
                }
                else if(eliteRoll < chanceMedium)
                {
                    addEnemy(CEnemy.eEnemyType.MEDIUM);
                }
                else if(eliteRoll < chance)
                {
                    addEnemy(CEnemy.eEnemyType.EASY);
                }
            }
        }
    }

    /// <summary>
    /// Picks a random remaining spawn cell and creates the enemy there, recording its type, health
    /// and teleport flag in the tile. In world 3, when warp targets remain, the enemy may teleport
    /// to a target that is then used up.
    /// </summary>
    private void addEnemy(CEnemy.eEnemyType type)
    {
        // enemySpawns must not be empty here, because a cell is read at this index.
        int index = UnityEngine.Random.Range(0, enemySpawns.Count);
        int column = (int)enemySpawns[index].x;
        int row = (int)enemySpawns[index].y;
        GameObject enemyObj = null;
        // Teleporting happens only in world 3, only while warp targets remain, and with the warp
        // chance at the current index.
        bool teleport = game.CurrentWorld == 3 && enemyWarps.Count > 0 && UnityEngine.Random.value <= chanceOfEnemyWarp[getChanceIndex()];
        if(type == CEnemy.eEnemyType.EASY)
        {
            enemyObj = game.CreateEnemy(game.pfbEnemyEasy, game.tiles[column, row], teleport);
            currentRogueRoom.tiles[column, row].type = "editorEnemyEasy";
        }
        else if(type == CEnemy.eEnemyType.MEDIUM)
        {
            enemyObj = game.CreateEnemy(game.pfbEnemyMedium, game.tiles[column, row], teleport);
            currentRogueRoom.tiles[column, row].type = "editorEnemyMedium";
        }
        else if(type == CEnemy.eEnemyType.HARD)
        {
            enemyObj = game.CreateEnemy(game.pfbEnemyHard, game.tiles[column, row], teleport);
            currentRogueRoom.tiles[column, row].type = "editorEnemyHard";
        }
        else if(type == CEnemy.eEnemyType.BOSS)
        {
            enemyObj = game.CreateEnemy(game.pfbEnemyBoss, game.tiles[column, row], teleport);
            currentRogueRoom.tiles[column, row].type = "editorEnemyBoss";
        }


        if(enemyObj != null)
        {
            // The cell is removed so the next enemy cannot be placed on it.
            enemySpawns.RemoveAt(index);
            CEnemy enemy = enemyObj.GetComponent<CEnemy>();
            if(teleport == true)
            {
                // The target is also stored in the tile, so a saved room restores the same
                // teleport.
                int targetIndex = UnityEngine.Random.Range(0, enemyWarps.Count);
                enemy.destinations[1] = enemyWarps[targetIndex];
                currentRogueRoom.tiles[column, row].teleportPos = enemyWarps[targetIndex];
                enemyWarps.RemoveAt(targetIndex);
            }
            // The prefab's starting health is saved so a return visit matches it.
            currentRogueRoom.tiles[column, row].health = enemy.health;
            currentRogueRoom.tiles[column, row].teleports = teleport;
            enemy.column = column;
            enemy.row = row;
        }
    }








    /// <summary>
    /// Stores a switchable cell until parsing ends, when addSwitchables knows whether the room has
    /// a switch.
    /// </summary>
    private void saveSwitchable(string type, int column, int row)
    {
        CSwitchableObj savedObj = new CSwitchableObj();
        savedObj.type = type;
        savedObj.column = column;
        savedObj.row = row;
        switchables.Add(savedObj);
    }

    /// <summary>
    /// With no switch in the room, blocks and spikes become plain floor that may get loot, and
    /// other switchable items are not placed. With a switch, each item is built as switchable and
    /// recorded with isSwitchable.
    /// </summary>
    private void addSwitchables()
    {
        for(int i = 0; i < switchables.Count; i++)
        {
            string type = switchables[i].type;
            int column = switchables[i].column;
            int row = switchables[i].row;
            GameObject obj = null;

            //Tiles
            if(type == "editorBlock")
            {
                // Switchable blocks are created only when a switch exists, and their cell is
                // recorded for switching.
                if(switchCreated == true)
                {
                    obj = game.CreateBlock(game.tiles[column, row], true, true);
                    currentRogueRoom.tiles[column, row].type = "editorBlock";
                    CWall wallObj = obj.GetComponent<CWall>();
                    wallObj.column = column;
                    wallObj.row = row;
                }
                else
                    CreateFloorWithRandomTileObject("editorBlank", column, row);
            }
            else if(type == "editorGadgetSpikes")
            {
                if(switchCreated == true)
                {
                    obj = game.CreateGadgetSpikes(game.tiles[column, row], true, true);
                    currentRogueRoom.tiles[column, row].type = "editorGadgetSpikes";
                    CGadgetSpikes spikeObj = obj.GetComponent<CGadgetSpikes>();
                    spikeObj.column = column;
                    spikeObj.row = row;
                }
                else
                    CreateFloorWithRandomTileObject("editorBlank", column, row);
            }




            else if(switchCreated == true)
            {
                //Gadgets
                if(type == "editorGadgetAxe")
                {
                    // Switchable gadgets become pickups through the tile record, so they appear
                    // with no roll.
                    currentRogueRoom.tiles[column, row].pickupType = CPickup.ePickupType.AXE;
                    AddTileObjects(column, row);
                }
                else if(type == "editorGadgetRockets")
                {
                    currentRogueRoom.tiles[column, row].pickupType = CPickup.ePickupType.ROCKETS;
                    AddTileObjects(column, row);
                }


                //Turrets
                else if(type == "editorTurretBottom")
                {
                    // The CTurret component sits on a child of the turret object, hence
                    // GetComponentInChildren.
                    obj = game.CreateTurret(game.pfbTurretBottom, game.tiles[column, row], true);
                    currentRogueRoom.tiles[column, row].type = "editorTurretBottom";
                    CTurret turretObj = obj.GetComponentInChildren<CTurret>();
                    turretObj.column = column;
                    turretObj.row = row;
                }
                else if(type == "editorTurretLeft")
                {
                    obj = game.CreateTurret(game.pfbTurretLeft, game.tiles[column, row], true);
                    currentRogueRoom.tiles[column, row].type = "editorTurretLeft";
                    CTurret turretObj = obj.GetComponentInChildren<CTurret>();
                    turretObj.column = column;
                    turretObj.row = row;
                }
                else if(type == "editorTurretRight")
                {
                    obj = game.CreateTurret(game.pfbTurretRight, game.tiles[column, row], true);
                    currentRogueRoom.tiles[column, row].type = "editorTurretRight";
                    CTurret turretObj = obj.GetComponentInChildren<CTurret>();
                    turretObj.column = column;
                    turretObj.row = row;
                }
                else if(type == "editorTurretTop")
                {
                    obj = game.CreateTurret(game.pfbTurretTop, game.tiles[column, row], true);
                    currentRogueRoom.tiles[column, row].type = "editorTurretTop";
                    CTurret turretObj = obj.GetComponentInChildren<CTurret>();
                    turretObj.column = column;
                    turretObj.row = row;
                }
                else
                {
                    // Other switchable objects are created from their prefab by type name and join
                    // game.switchables.
                    GameObject prefab = game.GetPrefab(type);
                    if(prefab != null)
                    {
                        obj = (GameObject)Instantiate(prefab, game.tiles[column, row], Quaternion.identity);
                        game.switchables.Add(obj);
                        CWall wall = obj.GetComponent<CWall>();
                        if(wall != null)
                        {
                            wall.allowRandomSpawnOnSwitch = true;
                            wall.column = column;
                            wall.row = row;
                            Transform rogueProps = obj.transform.FindChild("rogueProps");
                            if(rogueProps != null)
                                rogueProps.gameObject.SetActive(true);
                        }
                        currentRogueRoom.tiles[column, row].type = type;
                        game.objects.Add(obj);
                    }
                }
            }

            // Pickups from AddTileObjects leave obj null, so only built objects are flagged
            // switchable and get their switch material.
            if(obj != null)
            {
                //Activate *SwitchMat
                currentRogueRoom.tiles[column, row].isSwitchable = true;
                Transform switchMat = obj.transform.FindChild("switch");
                if(switchMat != null)
                    switchMat.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Runs only when the room has enemies. When both axe and rocket spots exist, the rocket is
    /// chosen with chance 0.75; the chosen gadget must still pass its own table roll, so a room may
    /// get neither.
    /// </summary>
    private void addAxeOrRocket()
    {
        if(game.enemies.Count > 0)
        {
            // When only one kind of spot exists, that kind is tried directly.
            if(axeSpawns.Count > 0 && rocketSpawns.Count > 0)
            {
                float chance = chanceOfRocketOverAxe;
                if(UnityEngine.Random.value <= chance)
                    addRocket();
                else
                    addAxe();
            }
            else if(axeSpawns.Count > 0)
                addAxe();
            else if(rocketSpawns.Count > 0)
                addRocket();
        }
    }

    /// <summary>
    /// Rolls the axe table at the current index and, if it passes, puts an axe pickup on one random
    /// axe spot.
    /// </summary>
    private void addAxe()
    {
        if(axeSpawns.Count > 0)
        {
            // At index 0 this is 0.1, so with both spot kinds an axe appears with chance 0.25 *
            // 0.1 = 0.025.
            float chance = chanceOfAxe[getChanceIndex()];
            if(UnityEngine.Random.value <= chance)
            {
                int index = UnityEngine.Random.Range(0, axeSpawns.Count);
                int column = (int)axeSpawns[index].x;
                int row = (int)axeSpawns[index].y;
                currentRogueRoom.tiles[column, row].pickupType = CPickup.ePickupType.AXE;
                AddTileObjects(column, row);
            }
        }
    }

    /// <summary>
    /// Rolls the rocket table at the current index and, if it passes, puts a rockets pickup on one
    /// random rocket spot.
    /// </summary>
    private void addRocket()
    {
        if(rocketSpawns.Count > 0)
        {
            float chance = chanceOfRocket[getChanceIndex()];
            if(UnityEngine.Random.value <= chance)
            {
                int index = UnityEngine.Random.Range(0, rocketSpawns.Count);
                int column = (int)rocketSpawns[index].x;
                int row = (int)rocketSpawns[index].y;
                currentRogueRoom.tiles[column, row].pickupType = CPickup.ePickupType.ROCKETS;
                AddTileObjects(column, row);
            }
        }
    }

    /// <summary>
    /// Records a cell as plain floor; later placements may overwrite it.
    /// </summary>
    public void SetCurrentTileBlank(int column, int row)
    {
        currentRogueRoom.tiles[column, row].type = "editorBlank";
    }

    /// <summary>
    /// In world 3, when the room has enemies and pulse spots, rolls the pulse table and puts one
    /// pulse pickup on a random spot.
    /// </summary>
    private void addPulse()
    {
        // Like the axe and rocket, the pulse is offered only when there are enemies.
        if(game.enemies.Count > 0)
        {
            if(pulseSpawns.Count > 0)
            {
                float chance = chanceOfPulse[getChanceIndex()];
                if(UnityEngine.Random.value <= chance)
                {
                    int index = UnityEngine.Random.Range(0, pulseSpawns.Count);
                    int column = (int)pulseSpawns[index].x;
                    int row = (int)pulseSpawns[index].y;
                    currentRogueRoom.tiles[column, row].pickupType = CPickup.ePickupType.PULSE;
                    AddTileObjects(column, row);
                }
            }
        }
    }







    /// <summary>
    /// Reads decoration flags from the current tile element. It places the four corner props only
    /// at the grid corners and a random wall prop on edge cells of the matching side, and records
    /// each one for addSavedProps.
    /// </summary>
    public void AddProps(XmlReader reader, int column, int row)
    {
        //props
        if(column == 0 && row == 0 && reader["detailProp01"] == "true")
        {
            // Corner attribute names count from 01 while prop indices count from 0, so
            // detailProp01 maps to pfbProps[0] and detailProp16 to pfbProps[15].
            GameObject prop                                         = (GameObject)Instantiate(game.pfbProps[0], game.tiles[column, row], Quaternion.identity);
            game.objects.Add(prop);
            currentRogueRoom.tiles[column, row].props[0]            = true;
        }
        if(column == 4 && row == 0 && reader["detailProp04"] == "true")
        {
            GameObject prop                                         = (GameObject)Instantiate(game.pfbProps[3], game.tiles[column, row], Quaternion.identity);
            game.objects.Add(prop);
            currentRogueRoom.tiles[column, row].props[3]            = true;
        }
        if(column == 0 && row == 8 && reader["detailProp13"] == "true")
        {
            GameObject prop                                         = (GameObject)Instantiate(game.pfbProps[12], game.tiles[column, row], Quaternion.identity);
            game.objects.Add(prop);
            currentRogueRoom.tiles[column, row].props[12]           = true;
        }
        if(column == 4 && row == 8 && reader["detailProp16"] == "true")
        {
            GameObject prop                                         = (GameObject)Instantiate(game.pfbProps[15], game.tiles[column, row], Quaternion.identity);
            game.objects.Add(prop);
            currentRogueRoom.tiles[column, row].props[15]           = true;
        }

        //TOP:
        string data                                                 = reader["detailPropTop"];
        // Side props are honoured only on the edge they belong to: top at row 0, right at column
        // 4, bottom at row 8, left at column 0.
        if(row == 0 && data != null && data == "true")
        {
            GameObject prop                                         = (GameObject)Instantiate(game.pfbPropsTop[UnityEngine.Random.Range(0, game.pfbPropsTop.Length)], game.tiles[column, row], Quaternion.identity);
            game.objects.Add(prop);
            currentRogueRoom.tiles[column, row].wallProps[0]        = true;
        }

        //RIGHT
        data                                                        = reader["detailPropRight"];
        if(column == 4 && data != null && data == "true")
        {
            GameObject prop                                         = (GameObject)Instantiate(game.pfbPropsRight[UnityEngine.Random.Range(0, game.pfbPropsRight.Length)], game.tiles[column, row], Quaternion.identity);
            game.objects.Add(prop);
            currentRogueRoom.tiles[column, row].wallProps[1]        = true;
        }

        //BOTTOM
        data                                                        = reader["detailPropBottom"];
        if(row == 8 && data != null && data == "true")
        {
            GameObject prop                                         = (GameObject)Instantiate(game.pfbPropsBottom[UnityEngine.Random.Range(0, game.pfbPropsBottom.Length)], game.tiles[column, row], Quaternion.identity);
            game.objects.Add(prop);
            currentRogueRoom.tiles[column, row].wallProps[2]        = true;
        }

        //LEFT
        data                                                        = reader["detailPropLeft"];
        if(column == 0 && data != null && data == "true")
        {
            GameObject prop                                         = (GameObject)Instantiate(game.pfbPropsLeft[UnityEngine.Random.Range(0, game.pfbPropsLeft.Length)], game.tiles[column, row], Quaternion.identity);
            game.objects.Add(prop);
            currentRogueRoom.tiles[column, row].wallProps[3]        = true;
        }
    }












    /// <summary>
    /// Clears per-maze state and empties the grid. numMazesVisited and the run totals are kept for
    /// the next maze.
    /// </summary>
    public void UnloadMaze()
    {
        UnloadRoom();

        // Clearing the door index to -1 marks the next room as a maze start and stops camera
        // slides.
        CamMoving                                                   = false;
        EnteringDoorIndex                                           = -1;
        ExitedMaze                                                  = false;
        numRooms                                                    = 0;
        numRoomsVisitedThisMaze                                     = 0;
        entrances.Clear();
        exits.Clear();

        // Every cell is set to null, so the next layout starts from an empty grid.
        for(int col = 0; col < 5; ++col)
            for(int row = 0; row < 9; ++row)
                maze[col, row]                                      = null;
    }

    /// <summary>
    /// Chooses a maze layout from the band for numMazesVisited, creates CRogueRoom entries with a
    /// random world and room number for each non-blank tile, picks the entrance and exit, and loads
    /// the start room.
    /// </summary>
    public void LoadMaze()
    {
        // Clearing first also resets the door index, so the start room gets the first-room
        // handling.
        UnloadMaze();




        //Create Maze Layout
        int column                                                  = -1;
        int row                                                     = 0;
        // Band bounds: the lowest maze number and the exclusive upper bound.
        int lowIndex;
        int high_index;
        // The comments below give 1-6, but int Random.Range excludes its upper bound, so 1 to 5
        // are picked. Example: maze 3 -> lowIndex 31, high 36, picks 31..35.
        if(numMazesVisited < mazeDifficultyDepth - 1)
        {
            // Bands start at numMazesVisited * 10 + 1, so maze 0 uses 1 to 5 and maze 2 uses 21 to
            // 25.
            lowIndex                                                = numMazesVisited * 10 + 1;
            high_index                                              = lowIndex + mazeVarietyDepth;
            //mazeVarietyDepth = 5, difficultyDepth = 5
            //iteration  0 -> 1-6
            //iteration  1 -> 11-16
            //iteration  2 -> 21-26
            //iteration  3 -> 31-36
        }
        else
        {
            lowIndex                                                = (mazeDifficultyDepth - 1) * 10 + 1;
            high_index                                              = lowIndex + mazeVarietyDepth;
            //iteration >3 -> 41-46
        }

        Debug.Log("MAZE LOW / HIGH: " + lowIndex + " / " + high_index);
        // Chosen before the increment, so this maze's band is based on the count before it.
        int mazeVarietyIndex                                        = UnityEngine.Random.Range(lowIndex, high_index);
        // Counted here, before the layout loads, so the first maze reads 1 from now on.
        numMazesVisited++;

        // Three-digit padding: 31 becomes maze031.
        string mazeNumberStr                                        = "maze";
        if(mazeVarietyIndex < 10)
            mazeNumberStr                                           += "00";
        else if(mazeVarietyIndex < 100)
            mazeNumberStr                                           += "0";
        mazeNumberStr                                               += mazeVarietyIndex;

        Debug.Log("LoadMaze(): " + mazeNumberStr);
        // The data copy needs a child with exactly this name.
        CLevel levelMaze                                            = rogueMazeDataObject.FindChild(mazeNumberStr).gameObject.GetComponent<CLevel>();

        MemoryStream memStream                                      = new MemoryStream(levelMaze.levelFile.bytes);
        using(XmlReader xmlReader = XmlReader.Create(memStream))
        {
            while(xmlReader.Read())
            {
                if(xmlReader.IsStartElement())
                {
                    switch(xmlReader.Name)
                    {
                        // Columns and rows are counted the same way as in loadNewRoom, starting at
                        // column -1.
                        case "column":

                            column++;
                            row = 0;

                            break;

                        case "tile":

                            string type                             = xmlReader["type"];
                            //Add valid room
                            CRogueRoom room                         = null;
                            // Blank cells stay null in the grid and are not counted as rooms.
                            if(type != "editorBlank")
                            {
                                numRooms++;
                                room                                = new CRogueRoom(type, column, row);
                                room.worldIndex                     = getRandomWorldAreaIndex();
                                room.roomNumber                     = getRandomRoomNumber();

                                // A tile flagged as both entrance and exit is only added to
                                // entrances.
                                string detailEntrance               = xmlReader["detailRogueEntrance"];
                                if(detailEntrance != null && detailEntrance == "true")
                                    entrances.Add(room);
                                else
                                {
                                    string detailExit               = xmlReader["detailRogueExit"];
                                    if(detailExit != null && detailExit == "true")
                                        exits.Add(room);
                                }
                            }

                            // The tile type string is kept as the room type and later selects the
                            // level area by name.
                            maze[column, row]                       = room;
                            row++;

                            break;
                    }
                }
            }
        }





        // setMazeEntranceExit sets currentRogueRoom, which LoadRoom needs.
        setMazeEntranceExit();
        LoadRoom();
    }


    /// <summary>
    /// On a coin flip, either an entrance-flagged room starts and an exit-flagged room ends, or the
    /// roles swap. Both lists need at least one room, since an index is taken from each.
    /// </summary>
    private void setMazeEntranceExit()
    {
        int index;
        // The swap lets one layout be played in either direction.
        if(UnityEngine.Random.value > 0.5f)
        {
            //First
            index                                                       = UnityEngine.Random.Range(0, entrances.Count);
            entrances[index].isEntrance                                 = true;
            currentRogueRoom                                            = entrances[index];
            
            index                                                       = UnityEngine.Random.Range(0, exits.Count);
            exits[index].isExit                                         = true;
        }
        else
        {
            //Second
            index                                                       = UnityEngine.Random.Range(0, exits.Count);
            exits[index].isEntrance                                     = true;
            currentRogueRoom                                            = exits[index];

            index                                                       = UnityEngine.Random.Range(0, entrances.Count);
            entrances[index].isExit                                     = true;
        }
    }
    

    /// <summary>
    /// Random room number from 1 to 50 inclusive, since the int upper bound is excluded.
    /// </summary>
    private int getRandomRoomNumber()
    {
        return UnityEngine.Random.Range(1, 51);
    }

    /// <summary>
    /// Picks a world evenly among the included areas: one area is returned directly, two split at
    /// 0.5, and three split in thirds. With no area included, it falls back to any of the four.
    /// </summary>
    private int getRandomWorldAreaIndex()
    {
        if(includedAreas[0] == true && includedAreas[1] == false && includedAreas[2] == false && includedAreas[3] == false)
            return 0;
        else if(includedAreas[0] == false && includedAreas[1] == true && includedAreas[2] == false && includedAreas[3] == false)
            return 1;
        else if(includedAreas[0] == false && includedAreas[1] == false && includedAreas[2] == true && includedAreas[3] == false)
            return 2;
        else if(includedAreas[0] == false && includedAreas[1] == false && includedAreas[2] == false && includedAreas[3] == true)
            return 3;



        else if(includedAreas[0] == true && includedAreas[1] == true && includedAreas[2] == false && includedAreas[3] == false)
            return UnityEngine.Random.value > 0.5f ? 0 : 1;
        else if(includedAreas[0] == true && includedAreas[1] == false && includedAreas[2] == true && includedAreas[3] == false)
            return UnityEngine.Random.value > 0.5f ? 0 : 2;
        else if(includedAreas[0] == true && includedAreas[1] == false && includedAreas[2] == false && includedAreas[3] == true)
            return UnityEngine.Random.value > 0.5f ? 0 : 3;

        else if(includedAreas[0] == false && includedAreas[1] == true && includedAreas[2] == true && includedAreas[3] == false)
            return UnityEngine.Random.value > 0.5f ? 1 : 2;
        else if(includedAreas[0] == false && includedAreas[1] == true && includedAreas[2] == false && includedAreas[3] == true)
            return UnityEngine.Random.value > 0.5f ? 1 : 3;

        else if(includedAreas[0] == false && includedAreas[1] == false && includedAreas[2] == true && includedAreas[3] == true)
            return UnityEngine.Random.value > 0.5f ? 2 : 3;



        else if(includedAreas[0] == true && includedAreas[1] == true && includedAreas[2] == true && includedAreas[3] == false)
            return UnityEngine.Random.Range(0, 3);
        else if(includedAreas[0] == true && includedAreas[1] == false && includedAreas[2] == true && includedAreas[3] == true)
        {
            // Cut points 0.666 and 0.333 give each of the three areas about a third.
            float rand = UnityEngine.Random.value;
            if(rand > 0.666f)
                return 0;
            else if(rand > 0.333f)
                return 2;
            else
                return 3;
        }
        else if(includedAreas[0] == true && includedAreas[1] == true && includedAreas[2] == false && includedAreas[3] == true)
        {
            float rand = UnityEngine.Random.value;
            if(rand > 0.666f)
                return 0;
            else if(rand > 0.333f)
                return 1;
            else
                return 3;
        }
        else if(includedAreas[0] == false && includedAreas[1] == true && includedAreas[2] == true && includedAreas[3] == true)
        {
            float rand = UnityEngine.Random.value;
            if(rand > 0.666f)
                return 1;
            else if(rand > 0.333f)
                return 2;
            else
                return 3;
        }



        // Reached when all four areas are included, or none; any world 0 to 3 may be chosen.
        return UnityEngine.Random.Range(0, 4);
    }



















    /// <summary>
    /// Score table indices do not follow area order. Frozen alone is 2 and gadget alone is 1. The
    /// listing below is the mapping the code uses.
    /// </summary>
    public int GetFreeRunAreaComboIndex()
    {
        //Free Run Scores Play Button Only:
            //No Selections: 
                //-1
            //Molten Only:
                //0 = current Molten
            //Frozen only:
                //2 = current Frozen
            //Gadget only:
                //1 = current Gadget
            //Magic only:
                //3 = current Magic
            //Molten and Frozen:
                //5 = Molten-Frozen
            //Molten and Gadget:
                //4 = Molten-Gadget
            //Molten and Magic
                //6 = Molten-Magic
            //Frozen and Gadget:
                //7 = Frozen-Gadget
            //Frozen and Magic:
                //9 = Frozen-Magic
            //Magic and Gardet:
                //8 = Magic-Gadget
            //Molten, Frozen, and Gadget:
                //10 = Molten-Frozen-Gadget
            //Molten, Frozen, and Magic:
                //12 = Molten-Frozen-Magic
            //Molten, Gadget, and Magic:
                //11 = Molten-Magic-Gadget
            //Frozen, Gadget, and Magic:
                //13 = Frozen-Gadget-Magic 
            //All 4:
                //14 = Molten-Frozen-Gadget-Magic



        int includedAreaScoreIndex = 0;
        // The checks read the flags through game.RogueMode. With no area included no branch
        // matches and the initial 0 is returned.
        if(game.RogueMode.includedAreas[0] == true && game.RogueMode.includedAreas[1] == false && game.RogueMode.includedAreas[2] == false && game.RogueMode.includedAreas[3] == false)
            includedAreaScoreIndex = 0;
        else if(game.RogueMode.includedAreas[0] == false && game.RogueMode.includedAreas[1] == true && game.RogueMode.includedAreas[2] == false && game.RogueMode.includedAreas[3] == false)
            includedAreaScoreIndex = 2;
        else if(game.RogueMode.includedAreas[0] == false && game.RogueMode.includedAreas[1] == false && game.RogueMode.includedAreas[2] == true && game.RogueMode.includedAreas[3] == false)
            includedAreaScoreIndex = 1;
        else if(game.RogueMode.includedAreas[0] == false && game.RogueMode.includedAreas[1] == false && game.RogueMode.includedAreas[2] == false && game.RogueMode.includedAreas[3] == true)
            includedAreaScoreIndex = 3;


        else if(game.RogueMode.includedAreas[0] == true && game.RogueMode.includedAreas[1] == true && game.RogueMode.includedAreas[2] == false && game.RogueMode.includedAreas[3] == false)
            includedAreaScoreIndex = 5;
        else if(game.RogueMode.includedAreas[0] == true && game.RogueMode.includedAreas[1] == false && game.RogueMode.includedAreas[2] == true && game.RogueMode.includedAreas[3] == false)
            includedAreaScoreIndex = 4;
        else if(game.RogueMode.includedAreas[0] == true && game.RogueMode.includedAreas[1] == false && game.RogueMode.includedAreas[2] == false && game.RogueMode.includedAreas[3] == true)
            includedAreaScoreIndex = 6;

        else if(game.RogueMode.includedAreas[0] == false && game.RogueMode.includedAreas[1] == true && game.RogueMode.includedAreas[2] == true && game.RogueMode.includedAreas[3] == false)
            includedAreaScoreIndex = 7;
        else if(game.RogueMode.includedAreas[0] == false && game.RogueMode.includedAreas[1] == true && game.RogueMode.includedAreas[2] == false && game.RogueMode.includedAreas[3] == true)
            includedAreaScoreIndex = 9;

        else if(game.RogueMode.includedAreas[0] == false && game.RogueMode.includedAreas[1] == false && game.RogueMode.includedAreas[2] == true && game.RogueMode.includedAreas[3] == true)
            includedAreaScoreIndex = 8;




        else if(game.RogueMode.includedAreas[0] == true && game.RogueMode.includedAreas[1] == true && game.RogueMode.includedAreas[2] == true && game.RogueMode.includedAreas[3] == false)
            includedAreaScoreIndex = 10;
        else if(game.RogueMode.includedAreas[0] == true && game.RogueMode.includedAreas[1] == true && game.RogueMode.includedAreas[2] == false && game.RogueMode.includedAreas[3] == true)
            includedAreaScoreIndex = 12;
        else if(game.RogueMode.includedAreas[0] == true && game.RogueMode.includedAreas[1] == false && game.RogueMode.includedAreas[2] == true && game.RogueMode.includedAreas[3] == true)
            includedAreaScoreIndex = 11;

        else if(game.RogueMode.includedAreas[0] == false && game.RogueMode.includedAreas[1] == true && game.RogueMode.includedAreas[2] == true && game.RogueMode.includedAreas[3] == true)
            includedAreaScoreIndex = 13;


        else if(game.RogueMode.includedAreas[0] == true && game.RogueMode.includedAreas[1] == true && game.RogueMode.includedAreas[2] == true && game.RogueMode.includedAreas[3] == true)
            includedAreaScoreIndex = 14;

        // The index picks this area combination's entry in the free-run score table.
        return includedAreaScoreIndex;
    }

    /// <summary>
    /// Ordinal text for numMazesVisited from 1 to 25.
    /// </summary>
    public string GetMazesVistedText()
    {
        switch(numMazesVisited)
        {
            case 1: return "First";
            case 2: return "Second";
            case 3: return "Third";
            case 4: return "Fourth";
            case 5: return "Fifth";
            case 6: return "Sixth";
            case 7: return "Seventh";
            case 8: return "Eighth";
            case 9: return "Ninth";
            case 10: return "Tenth";
            case 11: return "Eleventh";
            case 12: return "Twelfth";
            case 13: return "Thirteenth";
            case 14: return "Fourteenth";
            case 15: return "Finfteenth";
            case 16: return "Sixteenth";
            case 17: return "Seventeenth";
            case 18: return "Eighteenth";
            case 19: return "Nineteenth";
            case 20: return "Twentieth";
            case 21: return "Twenty-First";
            case 22: return "Twenty-Second";
            case 23: return "Twenty-Third";
            case 24: return "Twenty-Fourth";
            case 25: return "Twenty-Fifth";
        }
        // Values outside 1 to 25, including 0, fall through to this text.
        return "Past Twenty-Fifth";
    }

    
}
