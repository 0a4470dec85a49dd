/*
 * Fills in the room stats screen: area totals in an overlay, one room's gems, times and score, and
 * a background and button set chosen from the game state. It also plays a short effect where
 * copies of the gems and a praise line grow and fade out. InitializeMenuRoomStats must run first,
 * because it caches the transforms, default scales and message table the other methods use.
 * UpdateMenuRoomStatsUI rebuilds the screen and stops any running effect through HideScaleGems.
 * SetDelayMessage, then StartScaleGems, start the effect, and UpdateMenuRoomStats moves it on by
 * one step per call until the first gem copy is fully faded.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CMenuRoomStats : MonoBehaviour
{
    public GameObject           overlayObj;
    public GameObject           leaderboardObj;

	public Text					area1Text;
	public Text					area2Text;
	public Text					area3Text;
    public Image                overlayTopImage;
    public Image                overlayBottomImage;
    public Text[]               overlayRoomsText;
    public Text[]               overlayChallengesText;
    public Text[]               overlayScoreText;
    public Text[]               overlayTimeText;
    public GameObject           overlayLoot;
    public Text[]               overlayGemsText;
    public Text[]               overlayGoldText;
    public Image[]              panelImages;
	public Text					title1Text;
	public Text					title2Text;
	public Text					title3Text;
    public GameObject           gem1Obj;
    public GameObject           gem2Obj;
    public GameObject           gem3Obj;
    public Image                gem1ScaleImage;
    public Image                gem2ScaleImage;
    public Image                gem3ScaleImage;
    public Text[]               challengeTimeText;
    public Text[]               timeText;
    public Text[]               scoreText;
    public GameObject           statsDelayMsgObj;
    public Text[]               statsDelayMsgText;
    public Text                 statsDelayMsgScaleText;
    public GameObject           buttonsGlobal;
    public GameObject           buttonSettings;
    public GameObject           backgroundMapRoomObj;
    public GameObject           backgroundPauseObj;
    public GameObject           backgroundDeadObj;
    public GameObject           backgroundRoomSummaryObj;
    public Transform            buttonsRoom;
    public Transform            buttonsPause;
    public Transform            buttonsDead;
    public Transform            buttonsRoomSummary;
    public GameObject           buttonMovie;
    public GameObject           lootObj;
    public Text[]               gemsText;
    public Text[]               goldText;
    private CGame               game;
    private CGameSave           gameSave;
    private Color               gemNot;
    /// <summary>
    /// Growth added to each scale axis per second of fixed timestep. With the 0.9 fade below, the
    /// effect lasts about 1/0.9 ≈ 1.11 s, so each copy ends roughly 0.033 larger than its start
    /// scale.
    /// </summary>
    private float               gemScaleAdd = 0.03f;
    /// <summary>
    /// Alpha removed per second of fixed timestep. From the white (alpha 1) set in StartScaleGems,
    /// alpha drops below 0.001 after about 1.11 s.
    /// </summary>
    private float               gemFadeSubtract = 0.9f;
    /// <summary>
    /// True while the grow-and-fade effect is running. StartScaleGems sets it; HideScaleGems, or
    /// the fade finishing in UpdateMenuRoomStats, clears it.
    /// </summary>
    private bool                scaleGems;
    private Vector3             gemScaleDefaultScale;
    private RectTransform       gem1ScaleRectXform;
    private RectTransform       gem2ScaleRectXform;
    private RectTransform       gem3ScaleRectXform;
    private RectTransform       statsDelayMsgScaleXform;
    /// <summary>
    /// Start values copied back onto the message copy by StartScaleGems, so each run begins at the
    /// size and colour set up in the scene.
    /// </summary>
    private Vector3             statsDelayMsgScaleDefaultScale;
    private Color               statsDelayMsgScaleDefaultColor;
    /// <summary>
    /// Praise lines for SetDelayMessage, filled once in InitializeMenuRoomStats.
    /// </summary>
    private string[]            statsDelayMessages;

    public void InitializeMenuRoomStats(CGame _game)
    {
        this.game = _game;

        // Looks up the save component on the same GameObject as the game, so the two must be
        // attached together.
        this.gameSave = this.game.gameObject.GetComponent<CGameSave>();
        this.gemNot = new Color(0.5f, 0.5f, 0.5f, 0.7f);

        this.gem1ScaleRectXform = this.gem1ScaleImage.GetComponent<RectTransform>();
        this.gem2ScaleRectXform = this.gem2ScaleImage.GetComponent<RectTransform>();
        this.gem3ScaleRectXform = this.gem3ScaleImage.GetComponent<RectTransform>();
        // Only gem 1's scale is read, and StartScaleGems resets all three copies to it, so the
        // three copies are expected to share one starting scale.
        this.gemScaleDefaultScale = this.gem1ScaleRectXform.localScale;

        this.statsDelayMsgScaleXform = this.statsDelayMsgScaleText.GetComponent<RectTransform>();
        this.statsDelayMsgScaleDefaultScale = this.statsDelayMsgScaleXform.localScale;
        this.statsDelayMsgScaleDefaultColor = this.statsDelayMsgScaleText.color;

        // The size must match the assignments below. SetDelayMessage picks by Length, so an empty
        // slot would show a null string.
        this.statsDelayMessages = new string[57];
        this.statsDelayMessages[0] = "Super swipey!";
        this.statsDelayMessages[1] = "Nice one!";
        this.statsDelayMessages[2] = "Way to swipe!";
        this.statsDelayMessages[3] = "Not bad, not bad!";
        this.statsDelayMessages[4] = "Good job!";
        this.statsDelayMessages[5] = "Impressive!";
        this.statsDelayMessages[6] = "You're doing well!";
        this.statsDelayMessages[7] = "You're a pro!";
        this.statsDelayMessages[8] = "Smooth moves!";
        this.statsDelayMessages[9] = "That's the way!";
        this.statsDelayMessages[10] = "You've got it!";
        this.statsDelayMessages[11] = "Keep going!";
        this.statsDelayMessages[12] = "Keep at it!";
        this.statsDelayMessages[13] = "Making Progress!";
        this.statsDelayMessages[14] = "You rock!";
        this.statsDelayMessages[15] = "That was great!";
        this.statsDelayMessages[16] = "Pretty awesome!";
        this.statsDelayMessages[17] = "Oh Ya!";
        this.statsDelayMessages[18] = "Superb!";
        this.statsDelayMessages[19] = "Amazing!";
        this.statsDelayMessages[20] = "Good one!";
        this.statsDelayMessages[21] = "Swipe master!";
        this.statsDelayMessages[22] = "So good!";
        this.statsDelayMessages[23] = "Yes, exactly!";
        this.statsDelayMessages[24] = "Ya, like that!";
        this.statsDelayMessages[25] = "You're awesome!";
        this.statsDelayMessages[26] = "Tremendous!";
        this.statsDelayMessages[27] = "Brilliant!";
        this.statsDelayMessages[28] = "Excellent!";
        this.statsDelayMessages[29] = "You champion!";
        this.statsDelayMessages[30] = "Expert swipes!";
        this.statsDelayMessages[31] = "Outstanding!";
        this.statsDelayMessages[32] = "Swipe virtuoso!";
        this.statsDelayMessages[33] = "Ace of swipes!";
        this.statsDelayMessages[34] = "Best swipes ever!";
        this.statsDelayMessages[35] = "You cool cat!";
        this.statsDelayMessages[36] = "Exquisite run!";
        this.statsDelayMessages[37] = "Out of sight!";
        this.statsDelayMessages[38] = "Peachy keen!";
        this.statsDelayMessages[39] = "Praiseworthy!";
        this.statsDelayMessages[40] = "Super effort!";
        this.statsDelayMessages[41] = "Superior swipe!";
        this.statsDelayMessages[42] = "Unreal dude!";
        this.statsDelayMessages[43] = "Precision!";
        this.statsDelayMessages[44] = "Intense!";
        this.statsDelayMessages[45] = "Extreme!";
        this.statsDelayMessages[46] = "Big-time pro!";
        this.statsDelayMessages[47] = "Exceptional!";
        this.statsDelayMessages[48] = "Tip top!";
        this.statsDelayMessages[49] = "Major league!";
        this.statsDelayMessages[50] = "Top notch!";
        this.statsDelayMessages[51] = "Splendid!";
        this.statsDelayMessages[52] = "Glorious!";
        this.statsDelayMessages[53] = "Keep swiping!";
        this.statsDelayMessages[54] = "Swipe it up!";
        this.statsDelayMessages[55] = "Swipe-tastic!";
        this.statsDelayMessages[56] = "You = uber!";
    }

    /// <summary>
    /// Stops the effect at once and hides the gem copies, the delay message and its growing copy.
    /// Called at the start of every UpdateMenuRoomStatsUI, so redrawing the screen cancels any
    /// effect in progress.
    /// </summary>
    public void HideScaleGems()
    {
        this.scaleGems = false;

        this.gem1ScaleImage.gameObject.SetActive(false);
        this.gem2ScaleImage.gameObject.SetActive(false);
        this.gem3ScaleImage.gameObject.SetActive(false);

        this.statsDelayMsgObj.SetActive(false);
        this.statsDelayMsgScaleText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the delay message, either the fixed all-challenges text or a random praise line. The
    /// int overload of Random.Range excludes its upper bound, so any index from 0 to 56 can be
    /// picked. Call this before StartScaleGems, which copies the chosen text.
    /// </summary>
    public void SetDelayMessage(bool gotAllChallenges)
    {
        if (gotAllChallenges) {
            this.game.setUiText(this.statsDelayMsgText, "You Beat\nAll Challenges!");
        }
        else {
            this.game.setUiText(this.statsDelayMsgText, this.statsDelayMessages[UnityEngine.Random.Range(0, this.statsDelayMessages.Length)]);
        }
        this.statsDelayMsgObj.SetActive(true);
    }

    /// <summary>
    /// Restarts the effect from the beginning: copies back at full white, default scale and
    /// visible. The message copy takes the text of statsDelayMsgText[0], so it repeats whatever
    /// SetDelayMessage last set.
    /// </summary>
    public void StartScaleGems()
    {
        this.scaleGems = true;

        this.gem1ScaleImage.color = Color.white;
        this.gem2ScaleImage.color = Color.white;
        this.gem3ScaleImage.color = Color.white;

        this.gem1ScaleRectXform.localScale = this.gemScaleDefaultScale;
        this.gem2ScaleRectXform.localScale = this.gemScaleDefaultScale;
        this.gem3ScaleRectXform.localScale = this.gemScaleDefaultScale;

        this.gem1ScaleImage.gameObject.SetActive(true);
        this.gem2ScaleImage.gameObject.SetActive(true);
        this.gem3ScaleImage.gameObject.SetActive(true);

        this.statsDelayMsgScaleText.text = this.statsDelayMsgText[0].text;
        this.statsDelayMsgScaleText.color = this.statsDelayMsgScaleDefaultColor;
        this.statsDelayMsgScaleXform.localScale = this.statsDelayMsgScaleDefaultScale;
        this.statsDelayMsgScaleText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Moves the effect on by one step per call. The step is Time.fixedDeltaTime however often the
    /// method is called. For example, with a 0.02 s step, each call lowers alpha by 0.018 and adds
    /// 0.0006 to the scale, so it ends after 56 calls.
    /// </summary>
    public void UpdateMenuRoomStats()
    {
        if (this.scaleGems == true) {
            this.gem1ScaleRectXform.localScale += Vector3.one * this.gemScaleAdd * Time.fixedDeltaTime;
            // Color is a struct, so the alpha is changed by building a new Color from the old
            // channels.
            this.gem1ScaleImage.color = new Color(this.gem1ScaleImage.color.r, this.gem1ScaleImage.color.g, this.gem1ScaleImage.color.b, 
                                                  this.gem1ScaleImage.color.a - (this.gemFadeSubtract * Time.fixedDeltaTime));

            this.gem2ScaleRectXform.localScale += Vector3.one * this.gemScaleAdd * Time.fixedDeltaTime;
            this.gem2ScaleImage.color = new Color(this.gem2ScaleImage.color.r, this.gem2ScaleImage.color.g, this.gem2ScaleImage.color.b, 
                                                  this.gem2ScaleImage.color.a - (this.gemFadeSubtract * Time.fixedDeltaTime));

            this.gem3ScaleRectXform.localScale += Vector3.one * this.gemScaleAdd * Time.fixedDeltaTime;
            this.gem3ScaleImage.color = new Color(this.gem3ScaleImage.color.r, this.gem3ScaleImage.color.g, this.gem3ScaleImage.color.b, 
                                                  this.gem3ScaleImage.color.a - (this.gemFadeSubtract * Time.fixedDeltaTime));

            this.statsDelayMsgScaleXform.localScale += Vector3.one * this.gemScaleAdd * Time.fixedDeltaTime;
            this.statsDelayMsgScaleText.color = new Color(this.statsDelayMsgScaleText.color.r, this.statsDelayMsgScaleText.color.g, this.statsDelayMsgScaleText.color.b,
                                                  this.statsDelayMsgScaleText.color.a - (this.gemFadeSubtract * Time.fixedDeltaTime));

            // Only gem 1's alpha decides when the effect ends. All copies start and fade together,
            // while the message copy starts from its own default alpha and may not reach zero by
            // then.
            if (this.gem1ScaleImage.color.a < 0.001f) {
                this.gem1ScaleImage.gameObject.SetActive(false);
                this.gem2ScaleImage.gameObject.SetActive(false);
                this.gem3ScaleImage.gameObject.SetActive(false);
                this.statsDelayMsgScaleText.gameObject.SetActive(false);
                this.scaleGems = false;
            }
        }
    }
	
    /// <summary>
    /// roomNumber is 1-based (1 to 50) and picks whose stats are shown. The button logic further
    /// down reads game.CurrentRoom instead.
    /// </summary>
    public void UpdateMenuRoomStatsUI(int roomNumber)
    {
        this.HideScaleGems();

        // During LOADING the area overlay is hidden and none of its totals are refreshed.
        if (game.GameState != CGame.eGameState.LOADING) {
            this.overlayTopImage.color = this.game.RoomAssetManager.mapTopColors[this.game.CurrentWorld];
            this.overlayBottomImage.color = this.game.RoomAssetManager.mapTopColors[this.game.CurrentWorld];

            // The leaderboard shows only when the current room is the special challenge room
            // listed for this area in the save.
            if (this.game.CurrentRoom == this.game.gameSave.SpecialChallengeRooms[this.game.CurrentWorld]) {
                this.leaderboardObj.SetActive(true);
            }
            else {
                this.leaderboardObj.SetActive(false);
            }

            this.area1Text.text = gameSave.AreaStats[this.game.CurrentWorld].Name;
            this.area2Text.text = this.area1Text.text;
            this.area3Text.text = this.area1Text.text;
            this.area3Text.color = this.game.RoomAssetManager.areaTitleColors[this.game.CurrentWorld];

            // The totals are shown against fixed denominators of 50 rooms and 150 challenges per
            // area.
            this.game.setUiText(this.overlayRoomsText, this.gameSave.AreaStats[this.game.CurrentWorld].RoomsBeaten + "/50");
            this.game.setUiText(this.overlayChallengesText, this.gameSave.AreaStats[this.game.CurrentWorld].ChallengesCompleted + "/150");

            // The "#,#" format turns zero into an empty string, so zero is special-cased. With
            // en-US settings, 1234567 shows as "1,234,567".
            string score = gameSave.AreaStats[this.game.CurrentWorld].TotalScore == 0 ? "0" : gameSave.AreaStats[this.game.CurrentWorld].TotalScore.ToString("#,#");
            this.game.setUiText(this.overlayScoreText, score);

            TimeSpan totalTimeSpan = TimeSpan.FromMilliseconds(Math.Round(this.gameSave.AreaStats[this.game.CurrentWorld].TotalTime / 10) * 10);
            // Shown as minutes, seconds and hundredths, rounded to the hundredth first so that 995 ms
            // and up carry into the seconds. Example: 83456 ms gives "01:23.46".
            string totalTimeString = totalTimeSpan.Minutes.ToString("00") + ":" + totalTimeSpan.Seconds.ToString("00") + "." + (totalTimeSpan.Milliseconds / 10.0f).ToString("00");
            this.game.setUiText(this.overlayTimeText, totalTimeString);

			// On the map room the gem and gold counts sit inside the overlay. In other states they
			// go in lootObj near the end, so only one loot display is active at a time.
			if (this.game.GameState == CGame.eGameState.MAPROOM) {
	            this.game.setUiText(this.overlayGemsText, this.gameSave.Gems.ToString());
	            this.game.setUiText(this.overlayGoldText, gameSave.Gold == 0 ? "0" : gameSave.Gold.ToString("#,#"));
	            this.overlayLoot.SetActive(true);
			}
			else {
	            this.overlayLoot.SetActive(false);
			}

            this.overlayObj.SetActive(true);
        }
        else {
            this.overlayObj.SetActive(false);
        }

        // RoomStats is 0-based by room, hence the minus one. A roomNumber outside 1 to 50 would
        // index out of range here.
        CGameSave.CRoomStats roomStats = this.gameSave.RoomStats[this.game.CurrentWorld, roomNumber - 1];

        // All backgrounds are cleared first so a previous state's background never stays on. The
        // states tested below are exclusive, so at most one is shown, and none during LOADING.
        this.backgroundMapRoomObj.SetActive(false);
        this.backgroundPauseObj.SetActive(false);
        this.backgroundDeadObj.SetActive(false);
        this.backgroundRoomSummaryObj.SetActive(false);

        if (this.game.GameState == CGame.eGameState.MAPROOM) {
            this.backgroundMapRoomObj.SetActive(true);
        }
        if (this.game.GameState == CGame.eGameState.PAUSED) {
            this.backgroundPauseObj.SetActive(true);
        }
        else if (this.game.GameState == CGame.eGameState.DEAD) {
            this.backgroundDeadObj.SetActive(true);
        }
        else if (this.game.GameState == CGame.eGameState.ROOMSUMMARY) {
            this.backgroundRoomSummaryObj.SetActive(true);
        }

        this.title1Text.text = "Room " + roomNumber.ToString();
        this.title2Text.text = "Room " + roomNumber.ToString();
        this.title3Text.text = "Room " + roomNumber.ToString();
        this.title3Text.color = this.game.RoomAssetManager.areaTitleColors[this.game.CurrentWorld];

        // Each gem icon shows only if that star is recorded for the room.
        this.gem1Obj.SetActive(roomStats.GotStar1);
        this.gem2Obj.SetActive(roomStats.GotStar2);
        this.gem3Obj.SetActive(roomStats.GotStar3);
        this.game.setUiText(this.challengeTimeText, "Speedrun\n" + roomStats.ChallengeTimeString);
        this.game.setUiText(this.timeText, roomStats.TimeString);
        this.game.setUiText(this.scoreText, roomStats.Score == 0 ? "0" : roomStats.Score.ToString("#,#"));

        if (this.game.GameState == CGame.eGameState.LOADING) {
            this.buttonsGlobal.SetActive(false);
        }
        else {
            this.buttonsGlobal.SetActive(true);
        }

        // Every button set is hidden first, then at most one is chosen and shown. In LOADING, or
        // any state not listed, buttonsToDisplay stays null and no set appears.
        this.buttonsRoom.gameObject.SetActive(false);
        this.buttonsPause.gameObject.SetActive(false);
        this.buttonsDead.gameObject.SetActive(false);
        this.buttonsRoomSummary.gameObject.SetActive(false);

        Transform buttonsToDisplay = null;
        if (this.game.GameState == CGame.eGameState.MAPROOM) {
            buttonsToDisplay = this.buttonsRoom;
        }
        else if (this.game.GameState == CGame.eGameState.PAUSED)
        {
            // The paused, dead and summary sets show only while the player is still on the room
            // whose stats were first displayed. After browsing to another room, the plain room
            // buttons are used.
            if (this.game.CurrentRoom == this.game.RoomOnInitialRoomStatsDisplay) {
                buttonsToDisplay = this.buttonsPause;
            }
            else {
                buttonsToDisplay = this.buttonsRoom;
            }
        }
        else if (this.game.GameState == CGame.eGameState.DEAD)
        {
            if (this.game.CurrentRoom == this.game.RoomOnInitialRoomStatsDisplay) {
                buttonsToDisplay = this.buttonsDead;
            }
            else {
                buttonsToDisplay = this.buttonsRoom;
            }
        }
        else if (this.game.GameState == CGame.eGameState.ROOMSUMMARY)
        {
            if (this.game.CurrentRoom == this.game.RoomOnInitialRoomStatsDisplay) {
                buttonsToDisplay = this.buttonsRoomSummary;
            }
            else {
                buttonsToDisplay = this.buttonsRoom;
            }
        }
            
        if (buttonsToDisplay != null) {
            Image image = buttonsToDisplay.FindChild("previous").gameObject.GetComponent<Image>();
            // CurrentRoom is 1-based, so room 1 has no previous room and its button is dimmed to
            // alpha 0.3 rather than hidden.
            if (this.game.CurrentRoom == 1) {
                image.color = new Color(image.color.r, image.color.g, image.color.b, 0.3f);
            }
            else {
                image.color = new Color(image.color.r, image.color.g, image.color.b, 1.0f);
            }
            Image image2 = buttonsToDisplay.FindChild("next").gameObject.GetComponent<Image>();
            // Because CurrentRoom is 1-based, RoomStats[world, CurrentRoom] is the next room. For
            // example, on room 7 it checks room 8. The room-50 test comes first, so the
            // short-circuit avoids index 50.
            if (this.game.CurrentRoom == 50 || !this.gameSave.RoomStats[this.game.CurrentWorld, this.game.CurrentRoom].Unlocked) {
                image2.color = new Color(image2.color.r, image2.color.g, image2.color.b, 0.3f);
            }
            else {
                image2.color = new Color(image2.color.r, image2.color.g, image2.color.b, 1.0f);
            }

            // The movie button is switched only here, for the summary set, and only shown when a
            // recording was created.
            if (buttonsToDisplay == this.buttonsRoomSummary) {
                if (this.game.lastRecordingCreated == true) {
                    this.buttonMovie.SetActive(true);
                }
                else {
                    this.buttonMovie.SetActive(false);
                }
                Transform t = buttonsToDisplay.FindChild("nextGreen");
                // In the summary, "nextGreen" replaces "next" when the next room is unlocked but
                // the room after it is not, or when the next room is room 50. For example, on room
                // 7 with room 8 unlocked and room 9 locked, the green button shows. The
                // CurrentRoom == 49 test keeps CurrentRoom + 1 within the 50 rooms.
                if (this.game.CurrentRoom < 50 && this.gameSave.RoomStats[this.game.CurrentWorld, this.game.CurrentRoom].Unlocked) {
                    if (this.game.CurrentRoom == 49 || !this.gameSave.RoomStats[this.game.CurrentWorld, this.game.CurrentRoom + 1].Unlocked) {
                        image2.gameObject.SetActive(false);
                        t.gameObject.SetActive(true);
                    }
                    else {
                        t.gameObject.SetActive(false);
                        image2.gameObject.SetActive(true);
                    }
                }
                else {
                    t.gameObject.SetActive(false);
                    image2.gameObject.SetActive(true);
                }
            }
            else {
                // Outside the summary, "next" is made visible again, in case an earlier summary
                // display hid it.
                image2.gameObject.SetActive(true);
            }

            buttonsToDisplay.gameObject.SetActive(true);
        }

        // The settings button is hidden on the map room and shown in every other state, LOADING
        // included.
        if (this.game.GameState == CGame.eGameState.MAPROOM) {
            this.buttonSettings.gameObject.SetActive(false);
        }
        else {
            this.buttonSettings.gameObject.SetActive(true);
        }

        // Hidden during LOADING, and on the map room, where the overlay shows the loot instead.
        if (this.game.GameState == CGame.eGameState.LOADING || this.game.GameState == CGame.eGameState.MAPROOM) {
            this.lootObj.SetActive(false);
        }
        else {
            this.game.setUiText(this.gemsText, this.gameSave.Gems.ToString());
            this.game.setUiText(this.goldText, this.gameSave.Gold == 0 ? "0" : this.gameSave.Gold.ToString("#,#"));
            this.lootObj.SetActive(true);
        }
    }
}
