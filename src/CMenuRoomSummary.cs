/*
 * Runs the end-of-room summary screen as a chain of timed steps: this run's time against the best,
 * the loot counted into the saved gold, a score tally of time, enemy and health bonuses, up to
 * three star challenges, and a gem bonus tied to every fifth room. InitializeMenuRoomSummary must
 * run first to cache the game, save and sound objects and the starting look of the pop-up texts.
 * SetState(TIME_CURRENT) then loads this room's stats and clears the per-visit flags that every
 * later state relies on. SetState does each state's entry work, and UpdateMenuRoomSummary counts,
 * animates and advances once the shared transitionTime passes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CMenuRoomSummary : MonoBehaviour
{
    // PUBLIC VARIABLES ................................................

    public RectTransform        goldScaleRectXform;
    public Text                 goldScaleText;
    /// <summary>
    /// The Text arrays are filled and shown through game.setUiText and game.toggleUiText, which
    /// take the whole array at once.
    /// </summary>
    public Text[]               highScoreText;
    public GameObject           lootObj;

    public GameObject           newScoreRecordObj;
    /// <summary>
    /// Cloned twelve times for each star award and for the gem bonus; every clone's CUiGib
    /// component is fetched and initialised right after it is made, so the prefab must carry one.
    /// </summary>
    public GameObject           pfbRewardGem;

    public Image[]              panelImages;

    /// <summary>
    /// Only one of the three loot icons is shown, picked by the current world in GOLD_COLLECTED.
    /// </summary>
    public GameObject           rubiesObj;

    public GameObject           scoreObj;
    public GameObject           scoreTallyObj;


    /// <summary>
    /// Pop-up copy of the running score that appears, grows and fades after each bonus lands,
    /// restarted from the cached scale and colour each time.
    /// </summary>
    public RectTransform        scoreScaleRectXform;
    public Text                 scoreScaleText;
    public Text[]               scoreText;
    /// <summary>
    /// Its width follows the player's health, set when the score tally starts.
    /// </summary>
    public RectTransform        healthBonusBar;
    public Text[]               healthBonusText;
    public Text[]               enemyBonusText;
    public Text[]               enemiesKilledText;
    public Text[]               timeBonusText;
    /// <summary>
    /// SCORE_HIGHEST and SCORE_NEWRECORD colour entries 0 to 2 one by one, so this array needs at
    /// least three elements.
    /// </summary>
    public Text[]               finalScoreText;
    /// <summary>
    /// Each star has a panel, a drop copy that slides along z, a fade copy that flashes and
    /// expands, a reward number and a stand; the STARn_CHALLENGE and STARn_GOTSTAR states use the
    /// three sets the same way.
    /// </summary>
    public GameObject           star1;
    public GameObject           star1DropObj;
    public GameObject           star1FadeObj;
    public GameObject           star1RewardNumObj;
    public GameObject           star2;
    public GameObject           star2DropObj;
    public GameObject           star2FadeObj;
    public GameObject           star2RewardNumObj;
    public GameObject           star3;
    public GameObject           star3DropObj;
    public GameObject           star3FadeObj;
    public GameObject           star3RewardNumObj;
    public Text[]               star1Text;
    public Text[]               star2Text;
    public Text[]               star3Text;
    public Text[]               star3TimeText;
    public GameObject           stand1;
    public GameObject           stand2;
    public GameObject           stand3;

    /// <summary>
    /// All three labels get the same room text; only the third is tinted with the world's colour.
    /// </summary>
    public Text                 roomText01;
    public Text                 roomText02;
    public Text                 roomText03;

    public GameObject           coinsObj;
    public Text[]               coinsText;
    public Text[]               goldText;

    public GameObject           crystalsObj;

    /// <summary>
    /// The plain plaque and the new-record plaque swap when this run sets a new best time.
    /// </summary>
    public GameObject           timeBGPlaque;
    public GameObject           timeObj;
    public GameObject           timeNewRecordPlaque;
    public Text[]               timeText;

    /// <summary>
    /// TIME_FASTEST and TIME_NEWRECORD colour entries 0 to 2 one by one, so this array needs at
    /// least three elements.
    /// </summary>
    public Text[]               fastestTimeText;

    /// <summary>
    /// bonusToGoObj shows how many rooms remain to the next gem bonus and bonusRewardObj shows the
    /// gems won; bonusToGoObj's transform is also the spawn point for the bonus gem burst.
    /// </summary>
    public GameObject           bonusObj;
    public GameObject           bonusRewardObj;
    public GameObject           bonusToGoObj;
    public Text[]               bonusToGoNumText;
    public Text[]               bonusToGoText;
    public Text[]               bonusRewardText;


    // PRIVATE NON-SERIALIZED VARIABLES ................................

    private CGame               game;
    private CGameSave           gameSave;
    /// <summary>
    /// Stats for the current world and room, loaded in TIME_CURRENT; later states read and update
    /// the best time, best score, star flags and Beaten through it.
    /// </summary>
    private CGameSave.CRoomStats    roomStats;
    /// <summary>
    /// Current step, which UpdateMenuRoomSummary switches on to pick its per-call work.
    /// </summary>
    private eRoomSummaryState   roomSummaryState;
    private CSoundManager       soundMan;
    /// <summary>
    /// Time.time after which the current step may advance; timed states set it on entry as
    /// Time.time plus a multiple of transitionDelay, e.g. 0.8 × 1.0 gives a 0.8 second pause.
    /// </summary>
    private float               transitionTime;

    /// <summary>
    /// Running total built from the three bonuses during the tally, later compared with the stored
    /// best score.
    /// </summary>
    private int                 score;
    /// <summary>
    /// Value shown for the bonus being counted; reset to 0 at the start of each bonus step and
    /// raised toward that step's target on each update.
    /// </summary>
    private int                 bonus;
    /// <summary>
    /// Targets of the three tally steps; each is set to -1 once its count lands, so its counting
    /// branch stops matching and the step moves on to its pause.
    /// </summary>
    private int                 timeBonus;
    private int                 enemyBonus;
    private int                 healthBonus;
    /// <summary>
    /// Shown loot count and the total it climbs to; the total is copied from the player when
    /// GOLD_COLLECTED starts.
    /// </summary>
    private int                 coins;
    private int                 coinsCollected;

    /// <summary>
    /// Point at the parts of whichever star is animating, set when a STARn_CHALLENGE state starts;
    /// the matching GOTSTAR state and the per-call animation use them, so a GOTSTAR state must
    /// follow its own CHALLENGE state.
    /// </summary>
    private RectTransform       starDropXform;
    private Image               starFadeImage;
    private RectTransform       starFadeXform;

    private Vector3             scoreScaleDefault;
    private Color               scoreScaleColor;

    private Vector3             goldScaleDefault;
    private Color               goldScaleColor;

    /// <summary>
    /// Read from star 1's fade copy and reused as the starting scale for all three fade copies.
    /// </summary>
    private Vector3             starScaleDefault;

    /// <summary>
    /// True only for stars earned during this visit; a star that roomStats already held leaves its
    /// flag false, and TIME_CURRENT clears all three.
    /// </summary>
    private bool                gotStar1;
    private bool                gotStar2;
    private bool                gotStar3;

    /// <summary>
    /// Set by the two sound pickers when their count is 3, and read in DONE to choose the all-star
    /// sounds.
    /// </summary>
    private bool                gotAllStars;
    /// <summary>
    /// Stars earned during this visit; DONE adds one gem for each.
    /// </summary>
    private int                 newChallengesCompleted;

    /// <summary>
    /// Base pause in seconds that each state scales, e.g. 0.4 for a star drop and 2.5 for a gem
    /// bonus.
    /// </summary>
    private float               transitionDelay = 1.0f;

    /// <summary>
    /// Each is multiplied by Time.fixedDeltaTime once per update call; at a fixed step of 0.02 the
    /// drop moves 0.44 along z, the fade copy grows 0.0012 in scale and loses 0.03 alpha per call.
    /// </summary>
    private float               starDropSpeed = 22f;
    private float               starScaleAdd = 0.06f;
    private float               starFadeSubtract = 1.5f;

    /// <summary>
    /// Grey at 0.7 alpha, the tint a star's fade copy starts with before its GOTSTAR state turns it
    /// white.
    /// </summary>
    private Color               gemNot;


    // PUBLIC FUNCTIONS ................................................

    public bool GotStar1
    {
        // Reports a star earned during this summary, not one the room already held.
        get { return gotStar1; }
    }

    public bool GotStar2
    {
        get { return gotStar2; }
    }

    public bool GotStar3
    {
        get { return gotStar3; }
    }

    public bool GotAllStars
    {
        get { return gotAllStars; }
    }

    /// <summary>
    /// Must run before any SetState call; fetches the CGameSave component from the game's own
    /// object and caches the starting scale and colour of the pop-up texts so each pop can restart
    /// from them.
    /// </summary>
    public void InitializeMenuRoomSummary( CGame _game )
    {
        game = _game;
        gameSave = game.gameObject.GetComponent<CGameSave>();
        soundMan = game.SoundManager;

        scoreScaleDefault = this.scoreScaleRectXform.localScale;
        scoreScaleColor = this.scoreScaleText.color;

        goldScaleDefault = this.goldScaleRectXform.localScale;
        goldScaleColor = this.goldScaleText.color;

        // Star 1's fade copy supplies the default scale for all three stars.
        starScaleDefault = star1FadeObj.GetComponent<RectTransform>().localScale;

        gemNot = new Color( 0.5f, 0.5f, 0.5f, 0.7f );
    }

    /// <summary>
    /// Counts the stars roomStats now holds, including one just set by a STARn_CHALLENGE state, and
    /// picks the first, second or third-star sound; any other count takes the third-star sound and
    /// sets gotAllStars. E.g. a room that held star 1 and now earns star 2 counts 2 and plays the
    /// second-star sound.
    /// </summary>
    AudioClip GetAchievementSound()
    {
        int numGot = 0;
        if ( roomStats.GotStar1 == true )
        {
            ++numGot;
        }
        if ( roomStats.GotStar2 == true )
        {
            ++numGot;
        }
        if ( roomStats.GotStar3 == true )
        {
            ++numGot;
        }
        if ( numGot == 1 )
        {
            return soundMan.soundEventAchievementFirstStar;
        }
        else if ( numGot == 2 )
        {
            return soundMan.soundEventAchievementSecondStar;
        }
        else
        {
            gotAllStars = true;
            return soundMan.soundEventAchievementThirdStar;
        }
    }

    /// <summary>
    /// Same count as GetAchievementSound but returns applause; both are called for each star award,
    /// so either may set gotAllStars.
    /// </summary>
    AudioClip GetApplauseSound()
    {
        int numGot = 0;
        if ( roomStats.GotStar1 == true )
        {
            ++numGot;
        }
        if ( roomStats.GotStar2 == true )
        {
            ++numGot;
        }
        if ( roomStats.GotStar3 == true )
        {
            ++numGot;
        }
        if ( numGot == 1 )
        {
            return soundMan.sfxApplauseFirstStar;
        }
        else if ( numGot == 2 )
        {
            return soundMan.sfxApplauseSecondStar;
        }
        else
        {
            gotAllStars = true;
            return soundMan.sfxApplauseThirdStar;
        }
    }

    /// <summary>
    /// Does the entry work for a state: texts, objects, sounds and transitionTime. A state with
    /// nothing to show calls SetState for the next one at once, so one call can pass through
    /// several states, e.g. no new best time and no loot goes TIME_NEWRECORD, GOLD_COLLECTED,
    /// SCORE_TIMEBONUS in one call.
    /// </summary>
    public void SetState( eRoomSummaryState state )
    {
        roomSummaryState = state;

        switch ( roomSummaryState )
        {
            case eRoomSummaryState.TIME_CURRENT:
                roomText01.text = "Room " + game.CurrentRoom;
                roomText02.text = roomText01.text;
                roomText03.text = roomText01.text;
                // Colours are indexed by world number.
                roomText03.color = game.RoomAssetManager.areaTitleColors[game.CurrentWorld];

                // RoomStats is indexed by world and by zero-based room, so room 1 is index 0;
                // every later state reads this entry.
                roomStats = gameSave.RoomStats[game.CurrentWorld, game.CurrentRoom-1];

                // Cleared here so flags and counts from an earlier summary do not carry into this
                // one.
                gotStar1 = false;
                gotStar2 = false;
                gotStar3 = false;
                gotAllStars = false;
                newChallengesCompleted = 0;

                // The best-time text stays hidden until TIME_FASTEST, so the current time is shown
                // alone first.
                game.toggleUiText( fastestTimeText, false );
                timeBGPlaque.SetActive( true );
                timeNewRecordPlaque.SetActive( false );
                game.setUiText( timeText, game.getFormatedRoomTime( game.RoomMilliseconds ) );
                game.toggleUiText( timeText, true );

                timeObj.SetActive( true );
                transitionTime = Time.time + (transitionDelay*0.8f);
                break;

            case eRoomSummaryState.TIME_FASTEST:
                // Shows the stored best before this run is compared with it.
                game.setUiText( fastestTimeText, "Best\n" + roomStats.TimeString );
                fastestTimeText[0].color = game.RoomAssetManager.uiColorsDark[0];
                fastestTimeText[1].color = game.RoomAssetManager.uiColorsDarkOnLight02;
                fastestTimeText[2].color = game.RoomAssetManager.uiColorsDark[2];
                game.toggleUiText( fastestTimeText, true );
                soundMan.PlaySound( soundMan.soundEffectGongHard, false );
                transitionTime = Time.time + (transitionDelay*0.8f);
                break;

            case eRoomSummaryState.TIME_NEWRECORD:
                // Only a strictly lower time is a new best; a tie keeps the old best and goes
                // straight to the loot step.
                if ( game.RoomMilliseconds < roomStats.TimeFloat )
                {
                    // The new best is written into the room's stats here, before the text and
                    // plaques change.
                    roomStats.TimeFloat = game.RoomMilliseconds;
                    fastestTimeText[0].color = game.RoomAssetManager.uiColorsLight[0];
                    fastestTimeText[1].color = game.RoomAssetManager.uiColorsLight[1];
                    fastestTimeText[2].color = game.RoomAssetManager.uiColorsLight[2];
                    game.setUiText( fastestTimeText, "New Best!" );
                    timeBGPlaque.SetActive( false );
                    timeNewRecordPlaque.SetActive( true );
                    soundMan.PlaySound( soundMan.soundEventAchievementTime, false );
                    soundMan.PlaySound( soundMan.sfxApplauseTime, false );
                    transitionTime = Time.time + (transitionDelay*0.8f);
                }
                else
                {
                    SetState( eRoomSummaryState.GOLD_COLLECTED );
                }
                break;

            case eRoomSummaryState.GOLD_COLLECTED:
                timeObj.SetActive( false );
                // With no loot the counting step is skipped entirely.
                if ( game.player.coins > 0 )
                {
                    coins = 0;
                    coinsCollected = game.player.coins;
                    coinsObj.SetActive( false );
                    crystalsObj.SetActive( false );
                    rubiesObj.SetActive( false );

                    // Worlds 0 and 2 show coins, 1 crystals and 3 rubies; any other world shows no
                    // icon.
                    if ( game.CurrentWorld == 0 || game.CurrentWorld == 2 )
                    {
                        coinsObj.SetActive( true );
                    }
                    else if ( game.CurrentWorld == 1 )
                    {
                        crystalsObj.SetActive( true );
                    }
                    else if ( game.CurrentWorld == 3 )
                    {
                        rubiesObj.SetActive( true );
                    }

                    game.setUiText( coinsText, "0" );
                    // The "#,#" format turns zero into an empty string, so zero is written as "0"
                    // explicitly; 12345 shows as 12,345 with the culture's group separator.
                    game.setUiText( goldText, (gameSave.Gold == 0) ? "0" : gameSave.Gold.ToString( "#,#" ) );
                    goldScaleText.gameObject.SetActive( false );
                    // This looping tally sound is stopped in UpdateMenuRoomSummary when the count
                    // lands.
                    soundMan.PlaySound( soundMan.soundEffectTallyGold, true );
                    lootObj.SetActive( true );
                }
                else
                {
                    SetState( eRoomSummaryState.SCORE_TIMEBONUS );
                }
                break;

            case eRoomSummaryState.SCORE_TIMEBONUS:
                lootObj.SetActive( false );

                // The time bonus drops one point per 10 ms under 60000 and is never negative:
                // 45000 ms gives (60000 - 45000) / 10 = 1500, while 70000 ms gives 0.
                timeBonus = Mathf.Max( 0, (int)((60000 - game.RoomMilliseconds) / 10) );
                // E.g. 3 kills give 6000 and 25 health gives 5000, so that run tallies 1500 + 6000
                // + 5000 = 12500.
                enemyBonus = (game.NumRoomEnemiesKilled * 2000);
                healthBonus = (game.player.health * 200);

                // The score tally plays whenever there is a bonus to count up; only a score that
                // beats the stored best is saved, in SCORE_NEWRECORD. With no bonus the screen
                // jumps to the stars.
                if ( timeBonus + enemyBonus + healthBonus > 0 )
                {
                    game.toggleUiText( finalScoreText, false );
                    game.toggleUiText( highScoreText, false );
                    newScoreRecordObj.SetActive( false );

                    bonus = 0;
                    game.setUiText( timeBonusText, ": 0" );
                    game.setUiText( enemiesKilledText, "x" + game.NumRoomEnemiesKilled );
                    game.setUiText( enemyBonusText, ": 0" );
                    // Width is proportional to health: 30 gives 0.0126 and 15 gives 0.0063, while
                    // height and depth stay 0.012.
                    healthBonusBar.localScale = new Vector3( game.player.health/30f*0.0126f, 0.012f, 0.012f );

                    game.setUiText( healthBonusText, ": 0" );

                    score = 0;
                    // Placeholder until the first bonus lands and the real score replaces it.
                    game.setUiText( scoreText, "--------\n00000" );
                    game.toggleUiText( scoreText, true );

                    soundMan.PlaySound( soundMan.soundEffectTally, true );
                    scoreTallyObj.SetActive( true );
                    scoreObj.SetActive( true );
                }
                else
                {
                    SetState( eRoomSummaryState.STAR1_CHALLENGE );
                }
                break;

            // The enemy and health steps only reset the counter and restart the looping tally
            // sound; their counting happens in UpdateMenuRoomSummary.
            case eRoomSummaryState.SCORE_ENEMYBONUS:
                bonus = 0;
                soundMan.PlaySound( soundMan.soundEffectTally, true );
                break;

            case eRoomSummaryState.SCORE_HEALTHBONUS:
                bonus = 0;
                soundMan.PlaySound( soundMan.soundEffectTally, true );
                break;

            case eRoomSummaryState.SCORE_HIGHEST:
                scoreTallyObj.SetActive( false );

                // Final score starts in light colours and switches to dark ones in SCORE_NEWRECORD
                // when it beats the best.
                finalScoreText[0].color = game.RoomAssetManager.uiColorsLight[0];
                finalScoreText[1].color = game.RoomAssetManager.uiColorsLight[1];
                finalScoreText[2].color = game.RoomAssetManager.uiColorsLight[2];

                game.setUiText( finalScoreText, (score == 0 ? "0" : score.ToString( "#,#" )) );
                game.toggleUiText( finalScoreText, true );

                if ( roomStats.Score == 0 )
                {
                    game.setUiText( highScoreText, "Best: 0" );
                }
                else
                {
                    game.setUiText( highScoreText, "Best: " + (roomStats.Score == 0 ? "0" : roomStats.Score.ToString( "#,#" )) );
                }
                game.toggleUiText( highScoreText, true );

                // Stopped before the gong so the looping tally does not play under it.
                soundMan.StopSound( soundMan.soundEffectTally );

                soundMan.PlaySound( soundMan.soundEffectGongHard, false );

                // The pause is 1.0 seconds when a new best will follow and 0.8 otherwise.
                if ( score > roomStats.Score )
                {
                    transitionTime = Time.time + transitionDelay;
                }
                else
                {
                    transitionTime = Time.time + (transitionDelay*0.8f);
                }
                break;

            case eRoomSummaryState.SCORE_NEWRECORD:
                // Only a strictly higher score is a new best; a tie goes straight to the star
                // challenges.
                if ( score > roomStats.Score )
                {
                    finalScoreText[0].color = game.RoomAssetManager.uiColorsDark[0];
                    finalScoreText[1].color = game.RoomAssetManager.uiColorsDark[1];
                    finalScoreText[2].color = game.RoomAssetManager.uiColorsDark[2];

                    // Stored into the room's stats before the "New Best!" text appears.
                    roomStats.Score = score;
                    game.setUiText( highScoreText, "New Best!" );
                    newScoreRecordObj.SetActive( true );

                    soundMan.StopSound( soundMan.soundEffectTally );
                    soundMan.PlaySound( soundMan.soundEventAchievementScore, false );
                    soundMan.PlaySound( soundMan.sfxApplauseScore, false );
                    transitionTime = Time.time + transitionDelay;
                }
                else
                {
                    soundMan.StopSound( soundMan.soundEffectTally );
                    SetState( eRoomSummaryState.STAR1_CHALLENGE );
                }
                break;

            case eRoomSummaryState.STAR1_CHALLENGE:
                scoreObj.SetActive( false );

                // Star 1 goes only to the first escape of the room and also marks the room Beaten;
                // if already held, the summary moves straight to star 2.
                if ( roomStats.GotStar1 == false )
                {
                    gotStar1 = true;
                    roomStats.GotStar1 = true;
                    roomStats.Beaten = true;
                    ++newChallengesCompleted;

                    soundMan.PlaySound( soundMan.soundEffectWhooshQuick, false );

                    star1RewardNumObj.SetActive( false );
                    stand1.SetActive( false );

                    starDropXform = star1DropObj.GetComponent<RectTransform>();
                    // The drop copy starts at z -20 and slides forward on each update until
                    // STAR1_GOTSTAR puts it at -5.
                    starDropXform.anchoredPosition3D = new Vector3( starDropXform.anchoredPosition3D.x, starDropXform.anchoredPosition3D.y, -20f );
                    star1DropObj.SetActive( true );

                    starFadeImage = star1FadeObj.GetComponent<Image>();
                    // The fade copy starts grey and at the default scale, then turns white, grows
                    // and fades out once the star is given.
                    starFadeImage.color = gemNot;
                    starFadeXform = star1FadeObj.GetComponent<RectTransform>();
                    starFadeXform.localScale = starScaleDefault;
                    star1FadeObj.SetActive( true );

                    game.setUiText( star1Text, "You Escaped\nRoom " + game.CurrentRoom + "!" );
                    game.toggleUiText( star1Text, true );

                    star1.SetActive( true );
                    // The drop lasts 0.4 seconds before the star is awarded.
                    transitionTime = Time.time + (transitionDelay*0.4f);
                }
                else
                {
                    SetState( eRoomSummaryState.STAR2_CHALLENGE );
                }
                break;

            case eRoomSummaryState.STAR1_GOTSTAR:
                // Fixes the drop copy at its resting depth whatever distance it covered during the
                // drop.
                starDropXform.anchoredPosition3D = new Vector3( starDropXform.anchoredPosition3D.x, starDropXform.anchoredPosition3D.y, -5f );
                starFadeImage.color = Color.white;

                star1RewardNumObj.SetActive( true );
                stand1.SetActive( true );

                // Twelve gems with yaw 30, 60 and so on up to 360 degrees form an even ring. Each
                // is parented to the fade copy to take its position, then moved to this object;
                // Unity keeps the world position on reparenting, so the gem stays at the star but
                // is not hidden with the star's objects.
                for ( int i = 1 ; i < 13 ; ++i )
                {
                    GameObject newGib = (GameObject)Instantiate( pfbRewardGem );
                    newGib.transform.parent = star1FadeObj.transform;
                    newGib.transform.localPosition = Vector3.zero;
                    newGib.transform.rotation = Quaternion.Euler( 90f, i*30f, 0f );
                    newGib.transform.parent = this.gameObject.transform;

                    CUiGib uiGib = newGib.GetComponent<CUiGib>();
                    uiGib.Init( 2.8f );
                }

                soundMan.PlayCoins();
                // Both pickers count the stars now in roomStats, which already include this one,
                // so the sound rises with the room's total rather than with this visit's awards.
                soundMan.PlaySound( GetAchievementSound(), false );
                soundMan.PlaySound( GetApplauseSound(), false );

                transitionTime = Time.time + (transitionDelay*0.8f);
                break;

            case eRoomSummaryState.STAR2_CHALLENGE:
                star1.SetActive( false );

                // Star 2 needs kills at least equal to the room's enemy count; if it is already
                // held or not met, the summary moves to star 3.
                if ( roomStats.GotStar2 == false && game.NumRoomEnemiesKilled >= game.NumRoomEnemies )
                {
                    gotStar2 = true;
                    roomStats.GotStar2 = true;
                    ++newChallengesCompleted;

                    soundMan.PlaySound( soundMan.soundEffectWhooshQuick, false );

                    star2RewardNumObj.SetActive( false );
                    stand2.SetActive( false );

                    // Same drop and fade setup as star 1, with star 2's objects.
                    starDropXform = star2DropObj.GetComponent<RectTransform>();
                    starDropXform.anchoredPosition3D = new Vector3( starDropXform.anchoredPosition3D.x, starDropXform.anchoredPosition3D.y, -20f );
                    star2DropObj.SetActive( true );

                    starFadeImage = star2FadeObj.GetComponent<Image>();
                    starFadeImage.color = gemNot;
                    starFadeXform = star2FadeObj.GetComponent<RectTransform>();
                    starFadeXform.localScale = starScaleDefault;
                    star2FadeObj.SetActive( true );

                    game.toggleUiText( star2Text, true );

                    star2.SetActive( true );
                    transitionTime = Time.time + (transitionDelay*0.4f);
                }
                else
                {
                    SetState( eRoomSummaryState.STAR3_CHALLENGE );
                }
                break;

            case eRoomSummaryState.STAR2_GOTSTAR:
                // Same award as star 1: depth fixed at -5, fade copy turned white, ring of twelve
                // gems and sounds by star count.
                starDropXform.anchoredPosition3D = new Vector3( starDropXform.anchoredPosition3D.x, starDropXform.anchoredPosition3D.y, -5f );
                starFadeImage.color = Color.white;

                star2RewardNumObj.SetActive( true );
                stand2.SetActive( true );

                for ( int i = 1 ; i < 13 ; ++i )
                {
                    GameObject newGib = (GameObject)Instantiate( pfbRewardGem );
                    newGib.transform.parent = star2FadeObj.transform;
                    newGib.transform.localPosition = Vector3.zero;
                    newGib.transform.rotation = Quaternion.Euler( 90f, i*30f, 0f );
                    newGib.transform.parent = this.gameObject.transform;

                    CUiGib uiGib = newGib.GetComponent<CUiGib>();
                    uiGib.Init( 2.8f );
                }

                soundMan.PlayCoins();
                soundMan.PlaySound( GetAchievementSound(), false );
                soundMan.PlaySound( GetApplauseSound(), false );

                transitionTime = Time.time + (transitionDelay*0.8f);
                break;

            case eRoomSummaryState.STAR3_CHALLENGE:
                star2.SetActive( false );

                // Star 3 needs a room time at or under the challenge time, so matching it exactly
                // counts; otherwise the summary moves to the bonus step.
                if ( roomStats.GotStar3 == false && game.RoomMilliseconds <= roomStats.ChallengeTimeFloat )
                {
                    gotStar3 = true;
                    roomStats.GotStar3 = true;
                    ++newChallengesCompleted;

                    soundMan.PlaySound( soundMan.soundEffectWhooshQuick, false );

                    star3RewardNumObj.SetActive( false );
                    stand3.SetActive( false );

                    starDropXform = star3DropObj.GetComponent<RectTransform>();
                    starDropXform.anchoredPosition3D = new Vector3( starDropXform.anchoredPosition3D.x, starDropXform.anchoredPosition3D.y, -20f );
                    star3DropObj.SetActive( true );

                    starFadeImage = star3FadeObj.GetComponent<Image>();
                    starFadeImage.color = gemNot;
                    starFadeXform = star3FadeObj.GetComponent<RectTransform>();
                    starFadeXform.localScale = starScaleDefault;
                    star3FadeObj.SetActive( true );

                    // Shows the target time beside this run's time.
                    game.setUiText( star3Text, "Beat Speedrun!\n" + roomStats.ChallengeTimeString );
                    game.toggleUiText( star3Text, true );

                    game.setUiText( star3TimeText, game.getFormatedRoomTime( game.RoomMilliseconds ) );
                    game.toggleUiText( star3TimeText, true );

                    star3.SetActive( true );
                    transitionTime = Time.time + (transitionDelay*0.4f);
                }
                else
                {
                    SetState( eRoomSummaryState.BONUS );
                }
                break;

            case eRoomSummaryState.STAR3_GOTSTAR:
                // Same award as the other stars, using star 3's objects.
                starDropXform.anchoredPosition3D = new Vector3( starDropXform.anchoredPosition3D.x, starDropXform.anchoredPosition3D.y, -5f );
                starFadeImage.color = Color.white;

                star3RewardNumObj.SetActive( true );
                stand3.SetActive( true );

                for ( int i = 1 ; i < 13 ; ++i )
                {
                    GameObject newGib = (GameObject)Instantiate( pfbRewardGem );
                    newGib.transform.parent = star3FadeObj.transform;
                    newGib.transform.localPosition = Vector3.zero;
                    newGib.transform.rotation = Quaternion.Euler( 90f, i*30f, 0f );
                    newGib.transform.parent = this.gameObject.transform;

                    CUiGib uiGib = newGib.GetComponent<CUiGib>();
                    uiGib.Init( 2.8f );
                }

                soundMan.PlayCoins();
                soundMan.PlaySound( GetAchievementSound(), false );
                soundMan.PlaySound( GetApplauseSound(), false );

                transitionTime = Time.time + (transitionDelay*0.8f);
                break;

            case eRoomSummaryState.BONUS:
                star3.SetActive( false );

                // mod5 drives both bonus branches: 0 means this room is itself a bonus room,
                // otherwise 5 - mod5 rooms remain to the next one.
                int mod5 = game.CurrentRoom%5;
                // The gem bonus goes only to a room whose star 1 was earned during this visit and
                // whose number is a multiple of 5: multiples of 10 give 10 gems (room 20) and the
                // rest give 5 (room 15).
                if ( gotStar1 == true && (game.CurrentRoom == 50 || mod5 == 0) )
                {
                    if ( game.CurrentRoom%10 == 0 )
                    {
                        gameSave.Gems += 10;
                        game.setUiText( bonusRewardText, "+10" );
                    }
                    else
                    {
                        gameSave.Gems += 5;
                        game.setUiText( bonusRewardText, "+5" );
                    }

                    bonusToGoObj.SetActive( false );
                    bonusRewardObj.SetActive( true );

                    // The burst is spawned at bonusToGoObj's position even though that object was
                    // just hidden.
                    for ( int i = 1 ; i < 13 ; ++i )
                    {
                        GameObject newGib = (GameObject)Instantiate( pfbRewardGem );
                        newGib.transform.parent = bonusToGoObj.transform;
                        newGib.transform.localPosition = Vector3.zero;
                        newGib.transform.rotation = Quaternion.Euler( 90f, i*30f, 0f );
                        newGib.transform.parent = this.gameObject.transform;

                        CUiGib uiGib = newGib.GetComponent<CUiGib>();
                        uiGib.Init( 2.8f );
                    }

                    soundMan.PlayCoins();
                    soundMan.PlaySound( soundMan.soundEventAchievementThirdStar, false );
                    soundMan.PlaySound( soundMan.sfxApplauseSecondStar, false );

                    bonusObj.SetActive( true );
                    // The longest pause, 2.5 seconds, so the reward stays on screen.
                    transitionTime = Time.time + (transitionDelay*2.5f);
                }
                else if ( gotStar1 == true && game.CurrentRoom < 50 && mod5 != 0 && gameSave.RoomStats[game.CurrentWorld, (game.CurrentRoom + (5-mod5))-1].GotStar1 == false )
                {
                    // Reached on a first clear below room 50 that is not a multiple of 5, and only
                    // while the next multiple-of-5 room in this world lacks star 1: room 12 has
                    // mod5 2, checks room 15 at index 14, and shows 3 rooms to go.
                    int roomsToGo = 5-mod5;
                    game.setUiText( bonusToGoNumText, roomsToGo.ToString() );

                    // Singular wording when exactly one room remains.
                    if ( roomsToGo > 1 )
                    {
                        game.setUiText( bonusToGoText, "Rooms to\nGem Bonus!" );
                    }
                    else
                    {
                        game.setUiText( bonusToGoText, "Room to\nGem Bonus!" );
                    }

                    bonusToGoObj.SetActive( true );
                    bonusRewardObj.SetActive( false );
                    
                    soundMan.PlaySound( soundMan.soundEffectGongHard, false );
                    bonusObj.SetActive( true );
                    transitionTime = Time.time + (transitionDelay*1.5f);
                }
                else
                {
                    // No bonus and no countdown to show, so the summary ends at once.
                    SetState( eRoomSummaryState.DONE );
                }
                break;

            case eRoomSummaryState.DONE:
                bonusObj.SetActive( false );

                // gotAllStars is set only by the sound pickers, so it is true only when a star was
                // earned this visit and the room then held all three.
                if ( gotAllStars == true )
                {
                    soundMan.PlaySound( soundMan.soundEventAchievementAllStars2, false );
                    soundMan.PlaySound( soundMan.sfxApplauseAllStars, false );
                }
                else
                {
                    soundMan.PlaySound( soundMan.soundEventRoomSummary, false );
                    soundMan.PlaySound( soundMan.sfxApplauseExiting, false );
                }

                // One gem per star earned during this visit, on top of any gem bonus from BONUS:
                // stars 1 and 3 on a first clear add 2 gems.
                if ( newChallengesCompleted > 0 )
                {
                    gameSave.Gems += newChallengesCompleted;
                }
                
                // Hands control back to the game; UpdateMenuRoomSummary has no DONE case, so
                // nothing further happens here.
                game.setState( CGame.eGameState.ROOMSUMMARY );
                break;
        }
    }
    
    /// <summary>
    /// Does the per-call work of the current state: timed states wait for transitionTime, counting
    /// states raise their counters, and star states move and fade the star copies. Motion steps are
    /// scaled by Time.fixedDeltaTime on each call, so their speed follows how often this method is
    /// called.
    /// </summary>
    public void UpdateMenuRoomSummary()
    {
        switch ( roomSummaryState )
        {
            case eRoomSummaryState.TIME_CURRENT:
                if ( Time.time > transitionTime )
                {
                    SetState( eRoomSummaryState.TIME_FASTEST );
                }
                break;

            case eRoomSummaryState.TIME_FASTEST:
                if ( Time.time > transitionTime )
                {
                    SetState( eRoomSummaryState.TIME_NEWRECORD );
                }
                break;

            case eRoomSummaryState.TIME_NEWRECORD:
                // Reached only when a new best time was shown; otherwise SetState already moved
                // the summary on.
                if ( Time.time > transitionTime ) 
                {
                    SetState( eRoomSummaryState.GOLD_COLLECTED );
                }
                break;

            case eRoomSummaryState.GOLD_COLLECTED:
                // Counts up by 3 per call and stops exactly on the total: 10 coins show 3, 6, 9,
                // then 10.
                if ( coins < coinsCollected )
                {
                    coins = Mathf.Min( coinsCollected, coins+3 );
                    game.setUiText( coinsText, (coins == 0 ? "0" : coins.ToString( "#,#" )) );

                    if ( coins == coinsCollected )
                    {
                        // Added to the saved gold once, on the call where the count lands, which
                        // also starts a 0.8 second pause.
                        gameSave.Gold += coinsCollected;
                        game.setUiText( goldText, (gameSave.Gold == 0) ? "0" : gameSave.Gold.ToString( "#,#" ) );
                        goldScaleText.text = ((gameSave.Gold == 0) ? "0" : gameSave.Gold.ToString( "#,#" ));
                        goldScaleText.color = goldScaleColor;
                        goldScaleRectXform.localScale = goldScaleDefault;
                        goldScaleText.gameObject.SetActive( true );

                        soundMan.StopSound( soundMan.soundEffectTallyGold );
                        soundMan.PlaySound( soundMan.soundEffectCashRegister, false );
                        transitionTime = Time.time + (transitionDelay*0.8f);
                    }
                }
                else if ( Time.time > transitionTime )
                {
                    goldScaleText.gameObject.SetActive( false );
                    SetState( eRoomSummaryState.SCORE_TIMEBONUS );
                }
                else
                {
                    // While paused, the gold pop-up grows by 0.17 and loses 2.4 alpha per unit of
                    // fixed time, e.g. 0.0034 in scale and 0.048 alpha per call at a fixed step of
                    // 0.02.
                    goldScaleRectXform.localScale += (new Vector3( 1.0f, 1.0f, 1.0f ) * 0.17f*Time.fixedDeltaTime);
                    goldScaleText.color = new Color( goldScaleText.color.r, goldScaleText.color.g, goldScaleText.color.b, goldScaleText.color.a - 2.4f*Time.fixedDeltaTime );
                }
                break;

            case eRoomSummaryState.SCORE_TIMEBONUS:
                // A zero target still enters once: bonus stays 0, equals the target, adds nothing
                // and triggers the pop and pause. A target of 1500 rises by 165 per call, 165 up
                // to 1485, and is capped at 1500 on the tenth call.
                if ( timeBonus == 0 || bonus < timeBonus )
                {
                    bonus = Mathf.Min( timeBonus, bonus+165 );
                    game.setUiText( timeBonusText, ": " + (bonus == 0 ? "0" : bonus.ToString( "#,#" )) );

                    if ( bonus == timeBonus )
                    {
                        score += timeBonus;
                        game.setUiText( scoreText, "--------\n" + (score == 0 ? "0" : score.ToString( "#,#" )) );
                        scoreScaleText.text = (score == 0 ? "0" : score.ToString( "#,#" ));
                        scoreScaleText.color = scoreScaleColor;
                        scoreScaleRectXform.localScale = scoreScaleDefault;
                        scoreScaleText.gameObject.SetActive( true );

                        soundMan.StopSound( soundMan.soundEffectTally );
                        soundMan.PlaySound( soundMan.soundEffectWhooshQuick, false );
                        transitionTime = Time.time + (transitionDelay*0.4f);
                        // With -1 both tests fail, since bonus is not below -1 and -1 is not 0, so
                        // later calls take the pause and fade branches.
                        timeBonus = -1;
                    }
                }
                else if ( Time.time > transitionTime )
                {
                    scoreScaleText.gameObject.SetActive( false );
                    // Hidden here because the next step's pop reuses the same text and restarts
                    // its scale and colour.
                    SetState( eRoomSummaryState.SCORE_ENEMYBONUS );
                }
                else
                {
                    scoreScaleRectXform.localScale += (new Vector3( 1.0f, 1.0f, 1.0f ) * 0.17f*Time.fixedDeltaTime);
                    scoreScaleText.color = new Color( scoreScaleText.color.r, scoreScaleText.color.g, scoreScaleText.color.b, scoreScaleText.color.a - 2.4f*Time.fixedDeltaTime );
                }
                break;

            case eRoomSummaryState.SCORE_ENEMYBONUS:
                // Same counting as the time bonus, with enemyBonus as the target.
                if ( enemyBonus == 0 || bonus < enemyBonus )
                {
                    bonus = Mathf.Min( enemyBonus, bonus+165 );
                    game.setUiText( enemyBonusText, ": " + (bonus == 0 ? "0" : bonus.ToString( "#,#" )) );
                    
                    if ( bonus == enemyBonus )
                    {
                        score += enemyBonus;
                        game.setUiText( scoreText, "--------\n" + (score == 0 ? "0" : score.ToString( "#,#" )) );
                        scoreScaleText.text = (score == 0 ? "0" : score.ToString( "#,#" ));
                        scoreScaleText.color = scoreScaleColor;
                        scoreScaleRectXform.localScale = scoreScaleDefault;
                        scoreScaleText.gameObject.SetActive( true );

                        soundMan.StopSound( soundMan.soundEffectTally );
                        soundMan.PlaySound( soundMan.soundEffectWhooshQuick, false );
                        transitionTime = Time.time + (transitionDelay*0.4f);
                        // Same -1 marker as the time bonus, sending later calls to the pause and
                        // fade.
                        enemyBonus = -1;
                    }
                }
                else if ( Time.time > transitionTime )
                {
                    scoreScaleText.gameObject.SetActive( false );
                    SetState( eRoomSummaryState.SCORE_HEALTHBONUS );
                }
                else
                {
                    scoreScaleRectXform.localScale += (new Vector3( 1.0f, 1.0f, 1.0f ) * 0.17f*Time.fixedDeltaTime);
                    scoreScaleText.color = new Color( scoreScaleText.color.r, scoreScaleText.color.g, scoreScaleText.color.b, scoreScaleText.color.a - 2.4f*Time.fixedDeltaTime );
                }
                break;

            case eRoomSummaryState.SCORE_HEALTHBONUS:
                // Same counting with a smaller step of 95: a target of 5000 takes 53 calls, since
                // 52 steps reach 4940 and the 53rd is capped at 5000.
                if ( healthBonus == 0 || bonus < healthBonus )
                {
                    bonus = Mathf.Min( healthBonus, bonus+95 );
                    game.setUiText( healthBonusText, ": " + (bonus == 0 ? "0" : bonus.ToString( "#,#" )) );

                    if ( bonus == healthBonus )
                    {
                        score += healthBonus;
                        game.setUiText( scoreText, "--------\n" + (score == 0 ? "0" : score.ToString( "#,#" )) );
                        scoreScaleText.text = (score == 0 ? "0" : score.ToString( "#,#" ));
                        scoreScaleText.color = scoreScaleColor;
                        scoreScaleRectXform.localScale = scoreScaleDefault;
                        scoreScaleText.gameObject.SetActive( true );

                        soundMan.StopSound( soundMan.soundEffectTally );
                        soundMan.PlaySound( soundMan.soundEffectWhooshQuick, false );
                        // The last bonus gets a 0.8 second pause, twice the 0.4 used by the other
                        // two, before the final score shows.
                        transitionTime = Time.time + (transitionDelay*0.8f);
                        healthBonus = -1;
                    }
                }
                else if ( Time.time > transitionTime )
                {
                    scoreScaleText.gameObject.SetActive( false );
                    SetState( eRoomSummaryState.SCORE_HIGHEST );
                }
                else
                {
                    // Same grow and fade as the other bonus pop-ups.
                    scoreScaleRectXform.localScale += (new Vector3( 1.0f, 1.0f, 1.0f ) * 0.17f*Time.fixedDeltaTime);
                    scoreScaleText.color = new Color( scoreScaleText.color.r, scoreScaleText.color.g, scoreScaleText.color.b, scoreScaleText.color.a - 2.4f*Time.fixedDeltaTime );
                }
                break;

            case eRoomSummaryState.SCORE_HIGHEST:
                if ( Time.time > transitionTime )
                {
                    SetState( eRoomSummaryState.SCORE_NEWRECORD );
                }
                break;

            case eRoomSummaryState.SCORE_NEWRECORD:
                if ( Time.time > transitionTime )
                {
                    SetState( eRoomSummaryState.STAR1_CHALLENGE );
                }
                break;

            case eRoomSummaryState.STAR1_CHALLENGE:
                // Slides the drop copy forward from z -20 for the 0.4 second drop; the distance
                // covered depends on how many calls fall in that time.
                starDropXform.anchoredPosition3D += (Vector3.forward * starDropSpeed * Time.fixedDeltaTime);
                if ( Time.time > transitionTime )
                {
                    SetState( eRoomSummaryState.STAR1_GOTSTAR );
                }
                break;

            case eRoomSummaryState.STAR1_GOTSTAR:
                // Grows the white fade copy and lowers its alpha each call until the next star
                // step begins.
                starFadeXform.localScale += ((Vector3.one * starScaleAdd) * Time.fixedDeltaTime);
                starFadeImage.color = new Color( starFadeImage.color.r, starFadeImage.color.g, starFadeImage.color.b, starFadeImage.color.a - starFadeSubtract*Time.fixedDeltaTime );

                if ( Time.time > transitionTime )
                {
                    SetState( eRoomSummaryState.STAR2_CHALLENGE );
                }
                break;

            case eRoomSummaryState.STAR2_CHALLENGE:
                // Same drop motion as star 1, on star 2's drop copy.
                starDropXform.anchoredPosition3D += (Vector3.forward * starDropSpeed * Time.fixedDeltaTime);

                if ( Time.time > transitionTime )
                {
                    SetState( eRoomSummaryState.STAR2_GOTSTAR );
                }
                break;

            case eRoomSummaryState.STAR2_GOTSTAR:
                // Same grow and fade as star 1, on star 2's fade copy.
                starFadeXform.localScale += ((Vector3.one * starScaleAdd) * Time.fixedDeltaTime);
                starFadeImage.color = new Color( starFadeImage.color.r, starFadeImage.color.g, starFadeImage.color.b, starFadeImage.color.a - starFadeSubtract*Time.fixedDeltaTime );

                if ( Time.time > transitionTime )
                {
                    SetState( eRoomSummaryState.STAR3_CHALLENGE );
                }
                break;

            case eRoomSummaryState.STAR3_CHALLENGE:
                // Same drop motion, on star 3's drop copy.
                starDropXform.anchoredPosition3D += (Vector3.forward * starDropSpeed * Time.fixedDeltaTime);
                if ( Time.time > transitionTime )
                {
                    SetState( eRoomSummaryState.STAR3_GOTSTAR );
                }
                break;

            case eRoomSummaryState.STAR3_GOTSTAR:
                // Same grow and fade, on star 3's fade copy.
                starFadeXform.localScale += ((Vector3.one * starScaleAdd) * Time.fixedDeltaTime);
                starFadeImage.color = new Color( starFadeImage.color.r, starFadeImage.color.g, starFadeImage.color.b, starFadeImage.color.a - starFadeSubtract*Time.fixedDeltaTime );

                if ( Time.time > transitionTime )
                {
                    SetState( eRoomSummaryState.BONUS );
                }
                break;

            case eRoomSummaryState.BONUS:
                // Waits out the bonus or countdown display before the final sounds and the
                // hand-back.
                if ( Time.time > transitionTime )
                {
                    SetState( eRoomSummaryState.DONE );
                }
                break;
        }
    }


    /// <summary>
    /// States in the order the summary passes through them; SetState skips ahead when a step has
    /// nothing to show, and each star's CHALLENGE state comes directly before its GOTSTAR state.
    /// </summary>
    public enum eRoomSummaryState
    {
        TIME_CURRENT,
        TIME_FASTEST,
        TIME_NEWRECORD,
        GOLD_COLLECTED,
        SCORE_TIMEBONUS,
        SCORE_ENEMYBONUS,
        SCORE_HEALTHBONUS,
        SCORE_HIGHEST,
        SCORE_NEWRECORD,
        STAR1_CHALLENGE,
        STAR1_GOTSTAR,
        STAR2_CHALLENGE,
        STAR2_GOTSTAR,
        STAR3_CHALLENGE,
        STAR3_GOTSTAR,
        BONUS,
        DONE
    }
}
