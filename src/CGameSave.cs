/*
 * Player progress is kept in two places: fields in memory and PlayerPrefs entries whose keys are
 * built by joining the string fields with indexes. Awake builds the challenge-time table, then
 * compares the stored save version and calls Load, which either reads each key or writes its
 * default. Load collects those writes and flushes them with a single PlayerPrefs.Save at the end.
 * After that, the property setters, the shop purchases and code redemption write their keys and
 * flush straight away. Save rewrites every key and recomputes the per-area totals.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;


/// <summary>
/// Keeps the player's progress in PlayerPrefs and mirrors it in memory: settings, gold, gems,
/// free-run best scores, saved spells, area and room stats, and redeemed codes. Every key name is
/// built from the string fields below, so changing the value of any of them loses the existing
/// saves for that key.
/// </summary>
public class CGameSave : MonoBehaviour
{
    /// <summary>
    /// One perk of a saved spell as Load reads it back. type is cast from the int stored under the
    /// perk key, val comes from that key plus "val", and isFraction is true only when the key plus
    /// "isFrac" holds 1.
    /// </summary>
    public class CSaveSpellPerk
    {
        public CRogueRankUp.ePerkType type;
        public int val;
        public bool isFraction;
    };
    /// <summary>
    /// Load creates perks only when it adds the first perk, so every entry in the spells list has
    /// between one and three perks.
    /// </summary>
    public class CSaveSpell
    {
        public List<CSaveSpellPerk> perks;
    };

    /// <summary>
    /// Per-area record. Only Unlocked has its own key. TotalScore, TotalTime, RoomsBeaten and
    /// ChallengesCompleted are summed from the area's 50 room entries by Load and again by Save.
    /// Name, UnlockCost and beatRoomCost are assigned from constants at the end of Load.
    /// </summary>
    public class CAreaStats
    {
        public string Name;
        public bool Unlocked;
        public int UnlockCost;
        public int TotalScore;
        public float TotalTime;
        public int RoomsBeaten;
        public int ChallengesCompleted;


        /// <summary>
        /// Gold that BuyBeatRoom takes for the current world, copied from the matching
        /// *BeatRoomCost field in Load.
        /// </summary>
        public int beatRoomCost;
    };

    /// <summary>
    /// State of one room. Load creates all 4 x 50 entries, and SaveRoom writes each field of an
    /// entry under its own key.
    /// </summary>
    public class CRoomStats
    {
        /// <summary>
        /// The two string properties below call through this reference, so it must be set before
        /// they are read. Load sets it on every entry it creates.
        /// </summary>
        public CGame game;

        public bool Unlocked;
        public bool Beaten;
        public bool GotStar1;
        public bool GotStar2;
        public bool GotStar3;
        /// <summary>
        /// Load writes this same default when no time key exists. It is larger than every value in
        /// the challenge table (the largest is 21700), so a room with the default time never earns
        /// the third star.
        /// </summary>
        public float TimeFloat = 60000;
        /// <summary>
        /// Taken from the challengeTimes table on every Load, never from the value stored in prefs.
        /// </summary>
        public float ChallengeTimeFloat;
        public int Score;

        public string TimeString { get { return game.getFormatedRoomTime(TimeFloat); } }
        public string ChallengeTimeString { get { return game.getFormatedRoomTime(ChallengeTimeFloat); } }
    };


    /// <summary>
    /// The attribute applies only to the next field, so androidStoreLink still shows in the
    /// Inspector.
    /// </summary>
    [HideInInspector]
    public string iosStoreLink = "https://itunes.apple.com/us/app/swipey-rogue/idYOUR_APP_ID?ls=1&mt=8";
    public string androidStoreLink = "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID";


    bool DEBUG_FORCE_RESET = false;
    /// <summary>
    /// Read only by the AdsOn getter. It hides ads without changing the stored adsOn value.
    /// </summary>
    bool DEBUG_HIDE_ADS = false;
    /// <summary>
    /// When true, Load marks every area unlocked and writes 1 to its key on each run, whatever was
    /// stored.
    /// </summary>
    bool DEBUG_UNLOCK_ADVENTURE_AREAS = false;


    /// <summary>
    /// These settings use 1 for on. Load writes 1 as the default for adsOn, musicOn, sfxOn and
    /// sensitivity.
    /// </summary>
    int adsOn = 1;
    int musicOn = 1;
    int sfxOn = 1;
    int sensitivity = 1;
    int gold = 0;
    int gems = 0;
    /// <summary>
    /// Holds 15 best scores, one per free-run area combination, stored under freeRunScore0 to
    /// freeRunScore14. The index comes from game.RogueMode.GetFreeRunAreaComboIndex.
    /// </summary>
    int[] freeRunScore;
    int adventureDeaths = 0;
    /// <summary>
    /// Filled by Load from prefs. Save does not write from this list: SaveSpells writes
    /// game.RogueMode.SpellSelect.spells instead.
    /// </summary>
    public List<CSaveSpell> spells = null;

    /// <summary>
    /// Both arrays are replaced with new ones on every Load, so references taken before a Load
    /// point to the old objects.
    /// </summary>
    public CAreaStats[] AreaStats;
    public CRoomStats[,] RoomStats;
	
	/// <summary>
	/// Load assigns these by area index: 0 uses the lava costs, 1 the ice costs, 2 the metal costs
	/// and 3 the magic costs.
	/// </summary>
	private int lavaBeatRoomCost = 1000;
	private int unlockMetalCost = 150;
	private int metalBeatRoomCost = 1000;
	private int unlockIceCost = 250;
	private int iceBeatRoomCost = 1000;
	private int unlockMagicCost = 350;
	private int magicBeatRoomCost = 1000;
    /// <summary>
    /// All four beat-room costs are 1000 as set above, so a gem currently costs the same as a
    /// beat-room purchase.
    /// </summary>
    public int gemCost { get { return magicBeatRoomCost; } } // from magicBeatRoomCost to make it always the max cost

    public int[] SpecialChallengeRooms = { 41,  35,  31,  36 };
    /// <summary>
    /// Indexed [area, room]. setChallengeTimes fills it in Awake before Load runs, because Load
    /// reads it for every room.
    /// </summary>
    float[,] challengeTimes;
    


    // codes
    public List<string> UsedCodes;



    /// <summary>
    /// If this key is missing or holds a number other than SAVE_VERSION, Awake calls Load(true),
    /// which deletes all PlayerPrefs. Changing SAVE_VERSION therefore wipes every existing save on
    /// its next start.
    /// </summary>
    string sSaveVersion = "saveVersion";
    int SAVE_VERSION = 6;

    /// <summary>
    /// Room keys join world, area index, room, room index and field, so area 2 room 17 stores its
    /// beaten flag as "world2room17beaten". Perk keys look like "spell3perk1", with "val" or
    /// "isFrac" added for the other two parts.
    /// </summary>
    string sAdsOn = "adsOn";
    string sMusicOn = "musicOn";
    string sSfxOn = "sfxOn";
    string sSensitivity = "sensitivity";
    string sGold = "gold";
    string sGems = "gems";
    string sFreeRunScore = "freeRunScore";
    string sAdventureDeaths = "adventureDeaths";
    string sSpell = "spell";
    string sPerk = "perk";
    string sVal = "val";
    string sFrac = "isFrac";
    string sWorld = "world";
    string sRoom = "room";
    string sUnlocked = "unlocked";
    string sBeaten = "beaten";
    string sGotStar1 = "sGotStar1";
    string sGotStar2 = "sGotStar2";
    string sGotStar3 = "sGotStar3";
    string sTime = "time";
    string sChallengeTime = "challengeTime";
    string sScore = "score";

    /// <summary>
    /// A redeemed code's key is this prefix plus its list index, for example "usedCode0".
    /// </summary>
    string sUsedCode = "usedCode";




    /// <summary>
    /// Both are fetched from this GameObject in Awake.
    /// </summary>
    CGame game;
    CServMan servMan;

    /// <summary>
    /// Becomes true only after Load returns inside Awake.
    /// </summary>
    public bool IsInitialized = false;

    /// <summary>
    /// The order matters here. game must be fetched first because Load stores it in every
    /// CRoomStats, and setChallengeTimes must run first because Load reads challengeTimes.
    /// </summary>
    void Awake()
    {
        game = gameObject.GetComponent<CGame>();
        servMan = gameObject.GetComponent<CServMan>();

        setChallengeTimes();

        bool reset = false;

        // For example, a stored version of 5 against SAVE_VERSION 6 gives reset = true, and so
        // does a first launch with no key.
        if (PlayerPrefs.HasKey(sSaveVersion) && PlayerPrefs.GetInt(sSaveVersion) == SAVE_VERSION)
        {
            reset = false;
        }
        else
        {
            reset = true;
        }

        Load(reset);
        IsInitialized = true;
    }

    void Start()
    {
        // Start runs after Awake, so the save is already loaded by the time this is called.
        InternetReachabilityVerifier.Instance.Initialize();
    }

    public bool AdsOn
    {
        get
        {
            // The debug flag only hides ads when they would otherwise show. When adsOn is 0 the
            // result is false anyway.
            if (adsOn == 1 && DEBUG_HIDE_ADS)
            {
                return false;
            }

            return adsOn == 1;
        }
    }
    /// <summary>
    /// Writes 0, flushes at once, then hides both remove-ads objects. In this class adsOn returns
    /// to 1 only when Load runs with reset or finds no adsOn key.
    /// </summary>
    public void RemoveAds()
    {
        adsOn = 0;
        PlayerPrefs.SetInt(sAdsOn, adsOn);
        SavePlayerPrefs();

        game.uiMainRemoveAdsObj.SetActive(false);
        game.uiShopRemoveAdsObj.SetActive(false);
    }

    public int MusicOn
    {
        get
        {
            return musicOn;
        }
        // Each setter in this group stores the key and calls PlayerPrefs.Save straight away, so
        // every assignment writes to disk.
        set
        {
            musicOn = value;
            PlayerPrefs.SetInt(sMusicOn, musicOn);
            SavePlayerPrefs();
        }
    }

    public int SfxOn
    {
        get
        {
            return sfxOn;
        }
        set
        {
            sfxOn = value;
            PlayerPrefs.SetInt(sSfxOn, sfxOn);
            SavePlayerPrefs();
        }
    }

    public int Sensitivity
    {
        get
        {
            return sensitivity;
        }
        set
        {
            sensitivity = value;
            PlayerPrefs.SetInt(sSensitivity, sensitivity);
            SavePlayerPrefs();
        }
    }

    public int Gold
    {
        get
        {
            return gold;
        }
        // Any value is stored, negative included. The setter does not check whether the player can
        // afford anything.
        set
        {
            gold = value;
            PlayerPrefs.SetInt(sGold, gold);
            SavePlayerPrefs();
        }
    }

    public int Gems
    {
        get
        {
            return gems;
        }
        set
        {
            gems = value;
            PlayerPrefs.SetInt(sGems, gems);
            SavePlayerPrefs();
        }
    }

    /// <summary>
    /// Both the getter and the setter use the current area-combination index, so the value depends
    /// on the free-run mode that is active.
    /// </summary>
    public int FreeRunScore
    {
        get
        {
            return freeRunScore[game.RogueMode.GetFreeRunAreaComboIndex()];
        }
        set
        {
            // Keeps only a higher score. With 120 stored, setting 90 leaves 120 and setting 150
            // stores 150. This updates memory only; the key is written on the next Save.
            if (value > freeRunScore[game.RogueMode.GetFreeRunAreaComboIndex()])
            {
                freeRunScore[game.RogueMode.GetFreeRunAreaComboIndex()] = value;
            }
        }
    }

    public int AdventureDeaths
    {
        get
        {
            return adventureDeaths;
        }
        set
        {
            adventureDeaths = value;
            PlayerPrefs.SetInt(sAdventureDeaths, adventureDeaths);
            SavePlayerPrefs();
        }
    }

    /// <summary>
    /// Adds the cached area totals, so the result is as fresh as the last Load or Save. The area
    /// count of 4 is hard-coded here.
    /// </summary>
    public int TotalScore
    {
        get
        {
            int total = 0;
            for (int i = 0; i < /*NUM_AREAS*/ 4; ++i)
            {
                total += AreaStats[i].TotalScore;
            }
            return total;
        }
    }

    /// <summary>
    /// Rooms without a recorded time still hold the 60000 default. An untouched area therefore adds
    /// 50 x 60000 = 3,000,000 to this total.
    /// </summary>
    public float TotalTime
    {
        get
        {
            float total = 0;
            for (int i = 0; i < /*NUM_AREAS*/ 4; ++i)
            {
                total += AreaStats[i].TotalTime;
            }
            return total;
        }
    }

    /// <summary>
    /// Counts rooms in one area that hold the chosen star. challengeType 1, 2 and 3 map to
    /// GotStar1, GotStar2 and GotStar3; any other value returns 0. areaIndex must be between 0 and
    /// 3.
    /// </summary>
    public int CompletedChallengesOfTypeInArea(int areaIndex, int challengeType)
    {
        int total = 0;
        for (int i = 0; i < /*NUM_ROOMS*/ 50; ++i)
        {
            if (challengeType == 1 && RoomStats[areaIndex, i].GotStar1)
            {
                total++;
            }
            else if (challengeType == 2 && RoomStats[areaIndex, i].GotStar2)
            {
                total++;
            }
            else if (challengeType == 3 && RoomStats[areaIndex, i].GotStar3)
            {
                total++;
            }
        }
        return total;
    }

    public void DoBeatRoom(int area, int room)
    {
        // Beaten and Unlocked are set together, and SaveRoom writes them without flushing. The
        // caller has to flush, as BuyBeatRoom does through Save.
        RoomStats[area, room].Beaten = true;
        RoomStats[area, room].Unlocked = true;
        SaveRoom(area, room);

        // Room 49 is the last of 50, so beating it unlocks nothing further. game.mapRooms is
        // indexed by room only, without the area.
        if (room < 49)
        {
            RoomStats[area, room + 1].Unlocked = true;
            game.mapRooms[room + 1].UpdateMapRoomUI();
            SaveRoom(area, room + 1);
        }
    }

    public void BuyBeatRoom()
    {
        // CurrentRoom is treated as one-based here. With CurrentRoom 5, room index 4 is beaten and
        // index 5 is unlocked.
        DoBeatRoom(game.CurrentWorld, game.CurrentRoom - 1);

        // The Gold setter flushes at once. The Save call at the end then rewrites and flushes
        // every key.
        Gold -= AreaStats[game.CurrentWorld].beatRoomCost;

        // disable
        game.uiShopBeatLevel.interactable = false;
        // A purchased beat-room cannot be bought again in the same shop visit. The button is
        // disabled, its labels are dimmed to half alpha and its images are greyed.
        Image im = game.uiShopBeatLevel.gameObject.GetComponent<Image>();
        im.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);

        game.uiShopBeatLevelText.color = new Color(game.uiShopBeatLevelText.color.r, game.uiShopBeatLevelText.color.g, game.uiShopBeatLevelText.color.b, 0.5f);
        game.uiShopBeatLevelText2.color = new Color(game.uiShopBeatLevelText2.color.r, game.uiShopBeatLevelText2.color.g, game.uiShopBeatLevelText2.color.b, 0.5f);
        game.uiShopBeatLevelText3.color = new Color(game.uiShopBeatLevelText3.color.r, game.uiShopBeatLevelText3.color.g, game.uiShopBeatLevelText3.color.b, 0.5f);

        game.uiShopBeatLevelGoldImage.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        // The second gold image is dimmed to half-transparent black rather than grey, the same
        // treatment BuyGem gives its second images.
        game.uiShopBeatLevelGoldImage2.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
        game.uiShopBeatLevelCost.color = new Color(game.uiShopBeatLevelCost.color.r, game.uiShopBeatLevelCost.color.g, game.uiShopBeatLevelCost.color.b, 0.5f);
        game.uiShopBeatLevelCost2.color = new Color(game.uiShopBeatLevelCost2.color.r, game.uiShopBeatLevelCost2.color.g, game.uiShopBeatLevelCost2.color.b, 0.5f);
        game.uiShopBeatLevelCost3.color = new Color(game.uiShopBeatLevelCost3.color.r, game.uiShopBeatLevelCost3.color.g, game.uiShopBeatLevelCost3.color.b, 0.5f);
        
        // update player gold
        game.uiShopPlayerGold.text = Gold == 0 ? "0" : Gold.ToString("#,#");
        // The other two gold labels copy the first label's text instead of formatting it again.
        game.uiShopPlayerGold2.text = game.uiShopPlayerGold.text;
        game.uiShopPlayerGold3.text = game.uiShopPlayerGold.text;

        game.SoundManager.PlayCoins();

        Save();
    }

    /// <summary>
    /// Affordability is not checked here. The method takes gemCost gold, adds one gem and updates
    /// the shop labels. Each setter flushes on its own, and Save is not called.
    /// </summary>
    public void BuyGem()
    {
        Gold -= gemCost;

        Gems += 1;

        // The button is greyed out only when the remaining gold cannot buy another gem. For
        // example, 2500 gold drops to 1500 and the button stays on; the next purchase leaves 500
        // and turns it off.
        if (Gold < gemCost)
        {
            // disable
            game.uiShopBuyGem.interactable = false;
            Image im = game.uiShopBuyGem.gameObject.GetComponent<Image>();
            im.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);

            game.uiShopBuyGemText.color = new Color(game.uiShopBuyGemText.color.r, game.uiShopBuyGemText.color.g, game.uiShopBuyGemText.color.b, 0.5f);
            game.uiShopBuyGemText2.color = new Color(game.uiShopBuyGemText2.color.r, game.uiShopBuyGemText2.color.g, game.uiShopBuyGemText2.color.b, 0.5f);
            game.uiShopBuyGemText3.color = new Color(game.uiShopBuyGemText3.color.r, game.uiShopBuyGemText3.color.g, game.uiShopBuyGemText3.color.b, 0.5f);
            game.uiShopBuyGemGemImage.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            game.uiShopBuyGemGemImage2.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);

            game.uiShopBuyGemCost.color = new Color(game.uiShopBuyGemCost.color.r, game.uiShopBuyGemCost.color.g, game.uiShopBuyGemCost.color.b, 0.5f);
            game.uiShopBuyGemCost2.color = new Color(game.uiShopBuyGemCost2.color.r, game.uiShopBuyGemCost2.color.g, game.uiShopBuyGemCost2.color.b, 0.5f);
            game.uiShopBuyGemCost3.color = new Color(game.uiShopBuyGemCost3.color.r, game.uiShopBuyGemCost3.color.g, game.uiShopBuyGemCost3.color.b, 0.5f);
            game.uiShopBuyGemGoldImage.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            game.uiShopBuyGemGoldImage2.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
        }

        // update player gems and gold
        game.uiShopPlayerGems.text = Gems.ToString();
        game.uiShopPlayerGems2.text = game.uiShopPlayerGems.text;
        game.uiShopPlayerGems3.text = game.uiShopPlayerGems.text;

        // The "#,#" format gives an empty string for zero, so zero is written out as "0". Other
        // values get group separators, such as 12,500.
        game.uiShopPlayerGold.text = Gold == 0 ? "0" : Gold.ToString("#,#");
        game.uiShopPlayerGold2.text = game.uiShopPlayerGold.text;
        game.uiShopPlayerGold3.text = game.uiShopPlayerGold.text;

        game.SoundManager.PlayCoins();
    }

    /// <summary>
    /// Every value follows the same rule: if not resetting and the key exists, read it; otherwise
    /// use a default, write it, and flag registerPrefsChanges. The single flush at the end covers
    /// all of those writes.
    /// </summary>
    public void Load(bool reset)
    {
        bool registerPrefsChanges = false;

        if (reset)
        {
            // After DeleteAll the version is written again, so the next launch does not reset.
            // Every default branch below sets the flag, so a reset always ends with a flush.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt(sSaveVersion, SAVE_VERSION);
        }
        
        if (!reset && PlayerPrefs.HasKey(sAdsOn))
            adsOn = PlayerPrefs.GetInt(sAdsOn);
        else
        {
            adsOn = 1;
            PlayerPrefs.SetInt(sAdsOn, adsOn);
            registerPrefsChanges = true;
        }

        if (!reset && PlayerPrefs.HasKey(sMusicOn))
            musicOn = PlayerPrefs.GetInt(sMusicOn);
        else
        {
            musicOn = 1;
            PlayerPrefs.SetInt(sMusicOn, musicOn);
            registerPrefsChanges = true;
        }

        if (!reset && PlayerPrefs.HasKey(sSfxOn))
            sfxOn = PlayerPrefs.GetInt(sSfxOn);
        else
        {
            sfxOn = 1;
            PlayerPrefs.SetInt(sSfxOn, sfxOn);
            registerPrefsChanges = true;
        }

        if (!reset && PlayerPrefs.HasKey(sSensitivity))
            sensitivity = PlayerPrefs.GetInt(sSensitivity);
        else
        {
            sensitivity = 1;
            PlayerPrefs.SetInt(sSensitivity, sensitivity);
            registerPrefsChanges = true;
        }

        if (!reset && PlayerPrefs.HasKey(sGold))
            gold = PlayerPrefs.GetInt(sGold);
        else
        {
            gold = 0;
            PlayerPrefs.SetInt(sGold, gold);
            registerPrefsChanges = true;
        }

        if (!reset && PlayerPrefs.HasKey(sGems))
            gems = PlayerPrefs.GetInt(sGems);
        else
        {
            gems = 0;
            PlayerPrefs.SetInt(sGems, gems);
            registerPrefsChanges = true;
        }



        // The 15 slots match the size of freeRunScore and the loop in Save.
        freeRunScore = new int[15];
        for (int i=0; i<15; ++i)
        {
            string sFreeRunScoreCmb = sFreeRunScore + i;
            if (!reset && PlayerPrefs.HasKey(sFreeRunScoreCmb))
                freeRunScore[i] = PlayerPrefs.GetInt(sFreeRunScoreCmb);
            else
            {
                freeRunScore[i] = 0;
                PlayerPrefs.SetInt(sFreeRunScoreCmb, 0);
                registerPrefsChanges = true;
            }
        }


        // Spells are read in index order, up to 100. The perk loop stops at the first missing perk
        // key, and a perk whose "val" key is missing is skipped. Scanning ends at the first spell
        // that yields no perk. For example, if spell0perk0 and its val exist but spell1perk0 does
        // not, the result is one spell with one perk. On reset the list stays empty.
        spells = new List<CSaveSpell>();
        if (!reset)
        {
            for (int spellIndex = 0; spellIndex < 100; ++spellIndex)
            {
                CSaveSpell saveSpell = null;

                for (int perk = 0; perk < 3; ++perk)
                {
                    string sKey = sSpell + spellIndex + sPerk + perk;
                    if (PlayerPrefs.HasKey(sKey))
                    {
                        string sValKey = sKey + sVal;
                        if (PlayerPrefs.HasKey(sValKey))
                        {
                            if (saveSpell == null)
                            {
                                saveSpell = new CSaveSpell();
                                saveSpell.perks = new List<CSaveSpellPerk>();
                            }
                            CSaveSpellPerk saveSpellPerk = new CSaveSpellPerk();
                            saveSpellPerk.type = (CRogueRankUp.ePerkType)PlayerPrefs.GetInt(sKey);
                            saveSpellPerk.val = PlayerPrefs.GetInt(sValKey);
                            // PlayerPrefs.GetInt returns 0 for a missing key, so a perk with no
                            // "isFrac" entry loads as not a fraction.
                            saveSpellPerk.isFraction = (PlayerPrefs.GetInt(sKey + sFrac) == 1 ? true : false);
                            saveSpell.perks.Add(saveSpellPerk);
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                if (saveSpell == null)
                {
                    // no more spells
                    break;
                }
                else
                {
                    spells.Add(saveSpell);
                }
            }
        }

        if (!reset && PlayerPrefs.HasKey(sAdventureDeaths))
            adventureDeaths = PlayerPrefs.GetInt(sAdventureDeaths);
        else
        {
            adventureDeaths = 0;
            PlayerPrefs.SetInt(sAdventureDeaths, adventureDeaths);
            registerPrefsChanges = true;
        }


        // Both arrays are rebuilt here. The four running totals below are computed in the same
        // pass that reads each room.
        AreaStats = new CAreaStats[4];
        RoomStats = new CRoomStats[4, 50];
        string prefsKey;
        for (int worldIndex = 0; worldIndex < 4; ++worldIndex)
        {
            int totalScore = 0;
            float totalTime = 0.0f;
            int roomsCompleted = 0;
            int challengesCompleted = 0;

            AreaStats[worldIndex] = new CAreaStats();

            for (int roomIndex = 0; roomIndex < 50; ++roomIndex)
            {
                CGameSave.CRoomStats roomStats = new CRoomStats();
                roomStats.game = game;

                prefsKey = sWorld + worldIndex + sRoom + roomIndex + sUnlocked;
                if (!reset && PlayerPrefs.HasKey(prefsKey))
                    roomStats.Unlocked = PlayerPrefs.GetInt(prefsKey) == 1 ? true : false;
                else
                {
                    // With no stored entry, only room 0 of each area starts unlocked.
                    if (roomIndex == 0)
                    {
                        roomStats.Unlocked = true;
                        PlayerPrefs.SetInt(prefsKey, 1);
                    }
                    else
                    {
                        roomStats.Unlocked = false;
                        PlayerPrefs.SetInt(prefsKey, 0);
                    }
                    registerPrefsChanges = true;
                }

                // Beaten rooms are counted into RoomsBeaten for the area.
                prefsKey = sWorld + worldIndex + sRoom + roomIndex + sBeaten;
                if (!reset && PlayerPrefs.HasKey(prefsKey))
                    roomStats.Beaten = PlayerPrefs.GetInt(prefsKey) == 1 ? true : false;
                else
                {
                    roomStats.Beaten = false;
                    PlayerPrefs.SetInt(prefsKey, 0);
                    registerPrefsChanges = true;
                }
                if (roomStats.Beaten)
                {
                    roomsCompleted++;
                }


                // Star 1 and star 2 are read as stored. Star 3 is checked against the time below
                // before it is counted.
                prefsKey = sWorld + worldIndex + sRoom + roomIndex + sGotStar1;
                if (!reset && PlayerPrefs.HasKey(prefsKey))
                    roomStats.GotStar1 = PlayerPrefs.GetInt(prefsKey) == 1 ? true : false;
                else
                {
                    roomStats.GotStar1 = false;
                    PlayerPrefs.SetInt(prefsKey, 0);
                    registerPrefsChanges = true;
                }
                if (roomStats.GotStar1)
                {
                    challengesCompleted++;
                }

                prefsKey = sWorld + worldIndex + sRoom + roomIndex + sGotStar2;
                if (!reset && PlayerPrefs.HasKey(prefsKey))
                    roomStats.GotStar2 = PlayerPrefs.GetInt(prefsKey) == 1 ? true : false;
                else
                {
                    roomStats.GotStar2 = false;
                    PlayerPrefs.SetInt(prefsKey, 0);
                    registerPrefsChanges = true;
                }
                if (roomStats.GotStar2)
                {
                    challengesCompleted++;
                }

                prefsKey = sWorld + worldIndex + sRoom + roomIndex + sGotStar3;
                if (!reset && PlayerPrefs.HasKey(prefsKey))
                    roomStats.GotStar3 = PlayerPrefs.GetInt(prefsKey) == 1 ? true : false;
                else
                {
                    roomStats.GotStar3 = false;
                    PlayerPrefs.SetInt(prefsKey, 0);
                    registerPrefsChanges = true;
                }

                // Stored under the "time" suffix. A missing key takes the 60000 default, which
                // never qualifies for the third star.
                prefsKey = sWorld + worldIndex + sRoom + roomIndex + sTime;
                if (!reset && PlayerPrefs.HasKey(prefsKey))
                    roomStats.TimeFloat = PlayerPrefs.GetFloat(prefsKey);
                else
                {
                    roomStats.TimeFloat = 60000;
                    PlayerPrefs.SetFloat(prefsKey, 60000);
                    registerPrefsChanges = true;
                }

                prefsKey = sWorld + worldIndex + sRoom + roomIndex + sChallengeTime;
                // This value always comes from the table, even without a reset. The stored copy is
                // rewritten only when it is missing or differs, so editing the table updates
                // existing saves.
                roomStats.ChallengeTimeFloat = challengeTimes[worldIndex, roomIndex];
                if (!PlayerPrefs.HasKey(prefsKey) || PlayerPrefs.GetFloat(prefsKey) != challengeTimes[worldIndex, roomIndex])
                {
                    PlayerPrefs.SetFloat(prefsKey, challengeTimes[worldIndex, roomIndex]);
                    registerPrefsChanges = true;
                }
                // Star 3 is granted when the stored time is at or under the challenge time. It is
                // revoked only when the time exceeds the challenge time by more than 0.1. With a
                // challenge of 10000, a time of 10000.05 keeps an existing star but does not grant
                // a new one, while 10050 revokes it.
                if (!roomStats.GotStar3 && roomStats.TimeFloat <= roomStats.ChallengeTimeFloat)
                {
                    roomStats.GotStar3 = true;
                    prefsKey = sWorld + worldIndex + sRoom + roomIndex + sGotStar3;
                    PlayerPrefs.SetInt(prefsKey, 1);
                    registerPrefsChanges = true;
                }
                if (roomStats.GotStar3 && roomStats.TimeFloat > roomStats.ChallengeTimeFloat + 0.1f)
                {
                    roomStats.GotStar3 = false;
                    prefsKey = sWorld + worldIndex + sRoom + roomIndex + sGotStar3;
                    PlayerPrefs.SetInt(prefsKey, 0);
                    registerPrefsChanges = true;
                }
                // Counted after the adjustment above, so ChallengesCompleted matches the star 3
                // that was actually kept.
                if (roomStats.GotStar3)
                {
                    challengesCompleted++;
                }


                prefsKey = sWorld + worldIndex + sRoom + roomIndex + sScore;
                if (!reset && PlayerPrefs.HasKey(prefsKey))
                    roomStats.Score = PlayerPrefs.GetInt(prefsKey);
                else
                {
                    roomStats.Score = 0;
                    PlayerPrefs.SetInt(prefsKey, 0);
                    registerPrefsChanges = true;
                }
                // Every room is added to the totals, including rooms still holding the default
                // 60000 time.
                totalScore += roomStats.Score;
                totalTime += roomStats.TimeFloat;

                RoomStats[worldIndex, roomIndex] = roomStats;
            }
            AreaStats[worldIndex].TotalScore = totalScore;
            AreaStats[worldIndex].TotalTime = totalTime;
            AreaStats[worldIndex].RoomsBeaten = roomsCompleted;
            AreaStats[worldIndex].ChallengesCompleted = challengesCompleted;

            // Area unlock uses a key with no room part, for example "world1unlocked". Without a
            // stored value, only area 0 starts unlocked.
            prefsKey = sWorld + worldIndex + sUnlocked;
            if (!reset && PlayerPrefs.HasKey(prefsKey))
                AreaStats[worldIndex].Unlocked = PlayerPrefs.GetInt(prefsKey) == 1 ? true : false;
            else
            {
                if (worldIndex == 0)
                {
                    AreaStats[worldIndex].Unlocked = true;
                    PlayerPrefs.SetInt(prefsKey, 1);
                }
                else
                {
                    AreaStats[worldIndex].Unlocked = false;
                    PlayerPrefs.SetInt(prefsKey, 0);
                }
                registerPrefsChanges = true;
            }

            if (DEBUG_UNLOCK_ADVENTURE_AREAS)
            {
                AreaStats[worldIndex].Unlocked = true;
                PlayerPrefs.SetInt(prefsKey, 1);
                registerPrefsChanges = true;
            }
        }

        // Names, unlock costs and beat-room costs are set after the loop, and on every Load,
        // because they are not stored in prefs.
        AreaStats[0].Name = "Molten";
        AreaStats[1].Name = "Frozen";
        AreaStats[2].Name = "Gadget";
        AreaStats[3].Name = "Magic";

        AreaStats[0].UnlockCost = 0;
        // Index 1 takes the ice unlock cost and index 2 the metal cost, matching the beat-room
        // mapping below.
        AreaStats[1].UnlockCost = unlockIceCost;
        AreaStats[2].UnlockCost = unlockMetalCost;
        AreaStats[3].UnlockCost = unlockMagicCost;
        AreaStats[0].beatRoomCost = lavaBeatRoomCost;
        AreaStats[1].beatRoomCost = iceBeatRoomCost;
        AreaStats[2].beatRoomCost = metalBeatRoomCost;
        AreaStats[3].beatRoomCost = magicBeatRoomCost;

        


        // Indexes 0 to 199 are checked one by one without stopping at a gap, so a missing index
        // does not end the scan. On reset, no codes are loaded.
        UsedCodes = new List<string>();
        for (int i = 0; i < 200; ++i)
        {
            string sCode = sUsedCode + i;
            if (PlayerPrefs.HasKey(sCode))
            {
                if (reset)
                {
                    PlayerPrefs.DeleteKey(sCode);
                }
                else
                {
                    string code = PlayerPrefs.GetString(sCode);
                    UsedCodes.Add(code);
                }
            }
        }




        // One flush covers every default written above. A load that finds all its keys writes
        // nothing, unless the challenge-time table has changed.
        if (registerPrefsChanges)
        {
            SavePlayerPrefs();
        }
    }

    /// <summary>
    /// Rewrites every value from memory. Spells come from SpellSelect, the area totals are
    /// recomputed while each room is saved, and the redeemed codes follow. It ends with a single
    /// flush.
    /// </summary>
    public void Save()
    {
        PlayerPrefs.SetInt(sSaveVersion, SAVE_VERSION);
        PlayerPrefs.SetInt(sAdsOn, adsOn);
        PlayerPrefs.SetInt(sMusicOn, musicOn);
        PlayerPrefs.SetInt(sSfxOn, sfxOn);
        PlayerPrefs.SetInt(sSensitivity, sensitivity);
        PlayerPrefs.SetInt(sGold, gold);
        PlayerPrefs.SetInt(sGems, gems);

        for (int i=0; i<15; ++i)
        {
            string sFreeRunScoreCmb = sFreeRunScore + i;
            PlayerPrefs.SetInt(sFreeRunScoreCmb, freeRunScore[i]);
        }

        // Passing false makes SaveSpells skip its own flush, because the SavePlayerPrefs call at
        // the end of Save covers it.
        SaveSpells(false);

        PlayerPrefs.SetInt(sAdventureDeaths, adventureDeaths);


        for (int worldIndex = 0; worldIndex < 4; ++worldIndex)
        {
            PlayerPrefs.SetInt(sWorld + worldIndex + sUnlocked, AreaStats[worldIndex].Unlocked ? 1 : 0);
        }
        // The totals are summed the same way as in Load, so the cached AreaStats figures stay in
        // step with the room entries after a Save.
        for (int worldIndex = 0; worldIndex < 4; ++worldIndex)
        {
            int totalScore = 0;
            float totalTime = 0.0f;
            int roomsCompleted = 0;
            int challengesCompleted = 0;
            for (int roomIndex = 0; roomIndex < 50; ++roomIndex)
            {
                CRoomStats roomStats = RoomStats[worldIndex, roomIndex];

                totalScore += roomStats.Score;
                totalTime += roomStats.TimeFloat;

                if (roomStats.Beaten)
                {
                    roomsCompleted++;
                }

                if (roomStats.GotStar1)
                {
                    challengesCompleted++;
                }
                if (roomStats.GotStar2)
                {
                    challengesCompleted++;
                }
                if (roomStats.GotStar3)
                {
                    challengesCompleted++;
                }

                SaveRoom(worldIndex, roomIndex);
            }
            AreaStats[worldIndex].TotalScore = totalScore;
            AreaStats[worldIndex].TotalTime = totalTime;
            AreaStats[worldIndex].RoomsBeaten = roomsCompleted;
            AreaStats[worldIndex].ChallengesCompleted = challengesCompleted;
        }

        SaveUsedCodes();

        SavePlayerPrefs();
    }

    /// <summary>
    /// Writes the room's eight keys but does not flush. The caller must follow with SavePlayerPrefs
    /// or Save.
    /// </summary>
    public void SaveRoom(int worldIndex, int roomIndex)
    {
        CRoomStats roomStats = RoomStats[worldIndex, roomIndex];
        PlayerPrefs.SetInt(sWorld + worldIndex + sRoom + roomIndex + sUnlocked, roomStats.Unlocked ? 1 : 0);
        PlayerPrefs.SetInt(sWorld + worldIndex + sRoom + roomIndex + sBeaten, roomStats.Beaten ? 1 : 0);
        PlayerPrefs.SetInt(sWorld + worldIndex + sRoom + roomIndex + sGotStar1, roomStats.GotStar1 ? 1 : 0);
        PlayerPrefs.SetInt(sWorld + worldIndex + sRoom + roomIndex + sGotStar2, roomStats.GotStar2 ? 1 : 0);
        PlayerPrefs.SetInt(sWorld + worldIndex + sRoom + roomIndex + sGotStar3, roomStats.GotStar3 ? 1 : 0);
        PlayerPrefs.SetFloat(sWorld + worldIndex + sRoom + roomIndex + sTime, roomStats.TimeFloat);
        // The challenge time is written back as well, although Load always replaces it with the
        // table value.
        PlayerPrefs.SetFloat(sWorld + worldIndex + sRoom + roomIndex + sChallengeTime, roomStats.ChallengeTimeFloat);
        PlayerPrefs.SetInt(sWorld + worldIndex + sRoom + roomIndex + sScore, roomStats.Score);
    }

    /// <summary>
    /// First removes every possible key for 100 spells x 3 perks, then writes the current
    /// SpellSelect spells from index 0. For example, if 5 spells were saved before and 3 now, the
    /// keys for spell3 and spell4 are gone, so Load stops after three. Load reads at most 100
    /// spells and perks 0 to 2 of each.
    /// </summary>
    public void SaveSpells(bool savePrefs)
    {
        for (int spellIndex = 0; spellIndex < /*MAX_NUM_SPELLS_TO_SHOW*/ 100; ++spellIndex)
        {
            for (int perk = 0; perk < 3; ++perk)
            {
                string sKey = sSpell + spellIndex + sPerk + perk;
                if (PlayerPrefs.HasKey(sKey))
                {
                    PlayerPrefs.DeleteKey(sKey);
                }
                string sValKey = sKey + sVal;
                if (PlayerPrefs.HasKey(sValKey))
                {
                    PlayerPrefs.DeleteKey(sValKey);
                }
                string sFracKey = sKey + sFrac;
                if (PlayerPrefs.HasKey(sFracKey))
                {
                    PlayerPrefs.DeleteKey(sFracKey);
                }
            }
        }

        for (int spellIndex = 0; spellIndex < game.RogueMode.SpellSelect.spells.Count; ++spellIndex)
        {
            CRogueSpell spell = game.RogueMode.SpellSelect.spells[spellIndex];

            for (int perk = 0; perk < spell.perks.Count; ++perk)
            {
                string sKey = sSpell + spellIndex + sPerk + perk;
                PlayerPrefs.SetInt(sKey, (int)spell.perks[perk].type);
                PlayerPrefs.SetInt(sKey + sVal, spell.perks[perk].val);
                PlayerPrefs.SetInt(sKey + sFrac, spell.perks[perk].isFraction ? 1 : 0);
            }
        }

        if (savePrefs)
        {
            SavePlayerPrefs();
        }
    }

    /// <summary>
    /// Uses the string == operator, so the comparison is exact and case-sensitive, checking each
    /// entry in turn.
    /// </summary>
    public bool HasUsedCode(string code)
    {
        for (int i = 0; i < UsedCodes.Count; ++i)
        {
            if (code == UsedCodes[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Duplicates are not checked here; HasUsedCode is the check. The method appends the code,
    /// rewrites the whole list and flushes.
    /// </summary>
    public void UsedCode(string code)
    {
        UsedCodes.Add(code);
        SaveUsedCodes();
        SavePlayerPrefs();
    }

    /// <summary>
    /// Writes each code under its list index starting at 0. It does not flush and does not remove
    /// keys beyond the list's length.
    /// </summary>
    public void SaveUsedCodes()
    {
        for(int i=0; i<UsedCodes.Count; ++i)
        {
            PlayerPrefs.SetString(sUsedCode + i, UsedCodes[i]);
        }
    }

    /// <summary>
    /// The only place in this class that calls PlayerPrefs.Save.
    /// </summary>
    public void SavePlayerPrefs()
    {
        PlayerPrefs.Save();
    }


    /// <summary>
    /// Builds the 4 x 50 table that Load compares against each room's TimeFloat to set or clear the
    /// third star. Every entry is then assigned explicitly, so the zero fill is overwritten.
    /// Changing a value here changes which saved rooms hold star 3 on the next Load.
    /// </summary>
    void setChallengeTimes()
    {
        challengeTimes = new float[/*NUM_AREAS*/ 4, /*NUM_ROOMS*/ 50];

        // init challenge times
        for (int i = 0; i < /*NUM_AREAS*/ 4; ++i)
        {
            for (int j = 0; j < /*NUM_ROOMS*/ 50; ++j)
            {
                challengeTimes[i, j] = 0.0f;
            }
        }
        
        // Fire 01-50 fast
        {
            // Each value sits on the same scale as TimeFloat, because Load compares the two
            // directly.
            challengeTimes[0, 0] = 10000.0f; // fire 1
            challengeTimes[0, 1] = 9000.0f; // fire 2
            challengeTimes[0, 2] = 8000.0f; // fire 3
            challengeTimes[0, 3] = 16100.0f; // fire 4
            challengeTimes[0, 4] = 13500.0f; // fire 5
            
            challengeTimes[0, 5] = 12300.0f; // fire 6
            challengeTimes[0, 6] = 14000.0f; // fire 7
            challengeTimes[0, 7] = 10700.0f; // fire 8
            challengeTimes[0, 8] = 6700.0f; // fire 9
            challengeTimes[0, 9] = 11600.0f; // fire 10
            
            challengeTimes[0, 10] = 9000.0f; // fire 11
            challengeTimes[0, 11] = 14500.0f; // fire 12
            challengeTimes[0, 12] = 7200.0f; // fire 13
            challengeTimes[0, 13] = 13200.0f; // fire 14
            challengeTimes[0, 14] = 12000.0f; // fire 15
            
            challengeTimes[0, 15] = 10200.0f; // fire 16
            challengeTimes[0, 16] = 9100.0f; // fire 17
            challengeTimes[0, 17] = 11300.0f; // fire 18
            challengeTimes[0, 18] = 8700.0f; // fire 19
            challengeTimes[0, 19] = 8800.0f; // fire 20
            
            challengeTimes[0, 20] = 9800.0f; // fire 21
            challengeTimes[0, 21] = 7700.0f; // fire 22
            challengeTimes[0, 22] = 20100.0f; // fire 23
            challengeTimes[0, 23] = 8200.0f; // fire 24
            challengeTimes[0, 24] = 6600.0f; // fire 25
            
            challengeTimes[0, 25] = 12800.0f; // fire 26
            challengeTimes[0, 26] = 12000.0f; // fire 27
            challengeTimes[0, 27] = 6800.0f; // fire 28
            challengeTimes[0, 28] = 13300.0f; // fire 29
            challengeTimes[0, 29] = 8400.0f; // fire 30

            challengeTimes[0, 30] = 14600.0f; // fire 31
            challengeTimes[0, 31] = 9700.0f; // fire 32
            challengeTimes[0, 32] = 8100.0f; // fire 33
            challengeTimes[0, 33] = 14300.0f; // fire 34
            challengeTimes[0, 34] = 7700.0f; // fire 35
            
            challengeTimes[0, 35] = 7700.0f; // fire 36
            challengeTimes[0, 36] = 9100.0f; // fire 37
            challengeTimes[0, 37] = 9500.0f; // fire 38
            challengeTimes[0, 38] = 8900.0f; // fire 39
            challengeTimes[0, 39] = 8600.0f; // fire 40

            challengeTimes[0, 40] = 6000.0f; // fire 41
            challengeTimes[0, 41] = 14200.0f; // fire 42
            challengeTimes[0, 42] = 7400.0f; // fire 43
            challengeTimes[0, 43] = 8200.0f; // fire 44
            challengeTimes[0, 44] = 5900.0f; // fire 45

            challengeTimes[0, 45] = 7400.0f; // fire 46
            challengeTimes[0, 46] = 9800.0f; // fire 47
            challengeTimes[0, 47] = 13900.0f; // fire 48
            challengeTimes[0, 48] = 9500.0f; // fire 49
            challengeTimes[0, 49] = 6400.0f; // fire 50
        }

        // Ice 01-50 fast
        {
            // Area index 1, named "Frozen" in Load, with its unlock cost taken from unlockIceCost.
            challengeTimes[1, 0] = 13400.0f; // ice 1
            challengeTimes[1, 1] = 8200.0f; // ice 2
            challengeTimes[1, 2] = 8100.0f; // ice 3
            challengeTimes[1, 3] = 5900.0f; // ice 4
            challengeTimes[1, 4] = 11200.0f; // ice 5

            challengeTimes[1, 5] = 11300.0f; // ice 6
            challengeTimes[1, 6] = 8800.0f; // ice 7
            challengeTimes[1, 7] = 8400.0f; // ice 8
            challengeTimes[1, 8] = 14400.0f; // ice 9
            challengeTimes[1, 9] = 13200.0f; // ice 10

            challengeTimes[1, 10] = 9200.0f; // ice 11
            challengeTimes[1, 11] = 13600.0f; // ice 12
            challengeTimes[1, 12] = 9500.0f; // ice 13
            challengeTimes[1, 13] = 8900.0f; // ice 14
            challengeTimes[1, 14] = 8600.0f; // ice 15

            challengeTimes[1, 15] = 8700.0f; // ice 16
            challengeTimes[1, 16] = 15200.0f; // ice 17
            challengeTimes[1, 17] = 7300.0f; // ice 18
            challengeTimes[1, 18] = 9500.0f; // ice 19
            challengeTimes[1, 19] = 14000.0f; // ice 20

            challengeTimes[1, 20] = 7500.0f; // ice 21
            challengeTimes[1, 21] = 8600.0f; // ice 22
            challengeTimes[1, 22] = 9000.0f; // ice 23
            challengeTimes[1, 23] = 11600.0f; // ice 24
            challengeTimes[1, 24] = 9200.0f; // ice 25

            challengeTimes[1, 25] = 9200.0f; // ice 26
            challengeTimes[1, 26] = 9400.0f; // ice 27
            challengeTimes[1, 27] = 8900.0f; // ice 28
            challengeTimes[1, 28] = 11200.0f; // ice 29
            challengeTimes[1, 29] = 9200.0f; // ice 30

            challengeTimes[1, 30] = 7200.0f; // ice 31
            challengeTimes[1, 31] = 8500.0f; // ice 32
            challengeTimes[1, 32] = 8500.0f; // ice 33
            challengeTimes[1, 33] = 11000.0f; // ice 34
            challengeTimes[1, 34] = 4900.0f; // ice 35

            challengeTimes[1, 35] = 8000.0f; // ice 36
            challengeTimes[1, 36] = 12400.0f; // ice 37
            challengeTimes[1, 37] = 9900.0f; // ice 38
            challengeTimes[1, 38] = 9400.0f; // ice 39
            challengeTimes[1, 39] = 8700.0f; // ice 40

            challengeTimes[1, 40] = 9000.0f; // ice 41
            challengeTimes[1, 41] = 7200.0f; // ice 42
            challengeTimes[1, 42] = 10000.0f; // ice 43
            challengeTimes[1, 43] = 8600.0f; // ice 44
            challengeTimes[1, 44] = 7400.0f; // ice 45

            challengeTimes[1, 45] = 6900.0f; // ice 46
            challengeTimes[1, 46] = 10600.0f; // ice 47
            challengeTimes[1, 47] = 8600.0f; // ice 48
            challengeTimes[1, 48] = 9500.0f; // ice 49
            challengeTimes[1, 49] = 9200.0f; // ice 50
        }

        // Gadget 01-50 fast
        {
            // Area index 2, named "Gadget" in Load, with costs from unlockMetalCost and
            // metalBeatRoomCost.
            challengeTimes[2, 0] = 6000.0f; // gadget 1
            challengeTimes[2, 1] = 7000.0f; // gadget 2
            challengeTimes[2, 2] = 11400.0f; // gadget 3
            challengeTimes[2, 3] = 11100.0f; // gadget 4
            challengeTimes[2, 4] = 8700.0f; // gadget 5

            challengeTimes[2, 5] = 8400.0f; // gadget 6
            challengeTimes[2, 6] = 15200.0f; // gadget 7
            challengeTimes[2, 7] = 7200.0f; // gadget 8
            challengeTimes[2, 8] = 8200.0f; // gadget 9
            challengeTimes[2, 9] = 11000.0f; // gadget 10

            challengeTimes[2, 10] = 10600.0f; // gadget 11
            challengeTimes[2, 11] = 9300.0f; // gadget 12
            challengeTimes[2, 12] = 5600.0f; // gadget 13
            challengeTimes[2, 13] = 8300.0f; // gadget 14
            challengeTimes[2, 14] = 8000.0f; // gadget 15

            challengeTimes[2, 15] = 15400.0f; // gadget 16
            challengeTimes[2, 16] = 10900.0f; // gadget 17
            challengeTimes[2, 17] = 7600.0f; // gadget 18
            challengeTimes[2, 18] = 7200.0f; // gadget 19
            challengeTimes[2, 19] = 8800.0f; // gadget 20

            challengeTimes[2, 20] = 12700.0f; // gadget 21
            challengeTimes[2, 21] = 6900.0f; // gadget 22
            challengeTimes[2, 22] = 6800.0f; // gadget 23
            challengeTimes[2, 23] = 8500.0f; // gadget 24
            challengeTimes[2, 24] = 21700.0f; // gadget 25

            challengeTimes[2, 25] = 7200.0f; // gadget 26
            challengeTimes[2, 26] = 9200.0f; // gadget 27
            challengeTimes[2, 27] = 10200.0f; // gadget 28
            challengeTimes[2, 28] = 7900.0f; // gadget 29
            challengeTimes[2, 29] = 10000.0f; // gadget 30

            challengeTimes[2, 30] = 6900.0f; // gadget 31
            challengeTimes[2, 31] = 10600.0f; // gadget 32
            challengeTimes[2, 32] = 7600.0f; // gadget 33
            challengeTimes[2, 33] = 16600.0f; // gadget 34
            challengeTimes[2, 34] = 10600.0f; // gadget 35

            challengeTimes[2, 35] = 10900.0f; // gadget 36
            challengeTimes[2, 36] = 10400.0f; // gadget 37
            challengeTimes[2, 37] = 8500.0f; // gadget 38
            challengeTimes[2, 38] = 6200.0f; // gadget 39
            challengeTimes[2, 39] = 15400.0f; // gadget 40

            challengeTimes[2, 40] = 10000.0f; // gadget 41
            challengeTimes[2, 41] = 10200.0f; // gadget 42
            challengeTimes[2, 42] = 15600.0f; // gadget 43
            challengeTimes[2, 43] = 8600.0f; // gadget 44
            challengeTimes[2, 44] = 10900.0f; // gadget 45

            challengeTimes[2, 45] = 15000.0f; // gadget 46
            challengeTimes[2, 46] = 11400.0f; // gadget 47
            challengeTimes[2, 47] = 10300.0f; // gadget 48
            challengeTimes[2, 48] = 9400.0f; // gadget 49
            challengeTimes[2, 49] = 13300.0f; // gadget 50
        }

        // Magic 01-50 fast
        {
            // Area index 3 ends the table at [3, 49]. Adding a room would need the array size
            // changed here and in Load, and the hard-coded 50 changed in Save, DoBeatRoom and
            // CompletedChallengesOfTypeInArea.
            challengeTimes[3, 0] = 9200.0f; // Magic 1
            challengeTimes[3, 1] = 8400.0f; // Magic 2
            challengeTimes[3, 2] = 8200.0f; // Magic 3
            challengeTimes[3, 3] = 8100.0f; // Magic 4
            challengeTimes[3, 4] = 7100.0f; // Magic 5

            challengeTimes[3, 5] = 6100.0f; // Magic 6
            challengeTimes[3, 6] = 10100.0f; // Magic 7
            challengeTimes[3, 7] = 9500.0f; // Magic 8
            challengeTimes[3, 8] = 8000.0f; // Magic 9
            challengeTimes[3, 9] = 11900.0f; // Magic 10

            challengeTimes[3, 10] = 10500.0f; // Magic 11
            challengeTimes[3, 11] = 5900.0f; // Magic 12
            challengeTimes[3, 12] = 9100.0f; // Magic 13
            challengeTimes[3, 13] = 7200.0f; // Magic 14
            challengeTimes[3, 14] = 8500.0f; // Magic 15

            challengeTimes[3, 15] = 8300.0f; // Magic 16
            challengeTimes[3, 16] = 8300.0f; // Magic 17
            challengeTimes[3, 17] = 9600.0f; // Magic 18
            challengeTimes[3, 18] = 6900.0f; // Magic 19
            challengeTimes[3, 19] = 8600.0f; // Magic 20

            challengeTimes[3, 20] = 8400.0f; // Magic 21
            challengeTimes[3, 21] = 6100.0f; // Magic 22
            challengeTimes[3, 22] = 7000.0f; // Magic 23
            challengeTimes[3, 23] = 6200.0f; // Magic 24
            challengeTimes[3, 24] = 9000.0f; // Magic 25

            challengeTimes[3, 25] = 5800.0f; // Magic 26
            challengeTimes[3, 26] = 3600.0f; // Magic 27
            challengeTimes[3, 27] = 12400.0f; // Magic 28
            challengeTimes[3, 28] = 11000.0f; // Magic 29
            challengeTimes[3, 29] = 7100.0f; // Magic 30

            challengeTimes[3, 30] = 6600.0f; // Magic 31
            challengeTimes[3, 31] = 6500.0f; // Magic 32
            challengeTimes[3, 32] = 7600.0f; // Magic 33
            challengeTimes[3, 33] = 9900.0f; // Magic 34
            challengeTimes[3, 34] = 8200.0f; // Magic 35

            challengeTimes[3, 35] = 2600.0f; // Magic 36
            challengeTimes[3, 36] = 8000.0f; // Magic 37
            challengeTimes[3, 37] = 14900.0f; // Magic 38
            challengeTimes[3, 38] = 7600.0f; // Magic 39
            challengeTimes[3, 39] = 10200.0f; // Magic 40

            challengeTimes[3, 40] = 9800.0f; // Magic 41
            challengeTimes[3, 41] = 9200.0f; // Magic 42
            challengeTimes[3, 42] = 7900.0f; // Magic 43
            challengeTimes[3, 43] = 9300.0f; // Magic 44
            challengeTimes[3, 44] = 10200.0f; // Magic 45

            challengeTimes[3, 45] = 11600.0f; // Magic 46
            challengeTimes[3, 46] = 10300.0f; // Magic 47
            challengeTimes[3, 47] = 3900.0f; // Magic 48
            challengeTimes[3, 48] = 8900.0f; // Magic 49
            challengeTimes[3, 49] = 7000.0f; // Magic 50
        }
    }
}
