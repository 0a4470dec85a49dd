/*
 * Provides a Unity room editor that reads and writes room layouts as XML files under
 * Assets/Resources/LevelData, in either puzzle or rogue mode. Load picks a file path from the game
 * mode, the current world, the room name and, for rogue worlds below 4, a parent folder name. It
 * then fills a fixed 5-by-9 grid of tile sprites, the four door walls and each tile's CTile detail
 * values. UpdateDetails copies the selected tile's details into the side-panel widgets, such as
 * CEnemyTeleports, which write changes back to that tile. Save walks the same grid and writes it
 * back to the path rebuilt from the state the last Load left behind.
 */
using System;
using System.Xml;
using UnityEngine;
    
/// <summary>
/// Holds the editor's mode, the loaded room's identity and the tile grid; the widget components
/// reach it through their editor field, read EditorMode and CurrentTile, and write toggled values
/// back to the selected tile.
/// </summary>
public class CEditor : MonoBehaviour
{
    /// <summary>
    /// Only SAVE has behaviour in this class: entering it saves at once, and Update returns to EDIT
    /// one second later; CEnemyTeleports accepts clicks only in EDIT or DETAIL.
    /// </summary>
    public enum eEditorMode
    {
		EDIT,
        DETAIL,
		LOAD,
		SAVE,
    }

    /// <summary>
    /// PUZZLE reads and writes LevelData/World{n}; ROGUE reads and writes LevelData/Rogue, either a
    /// per-world parent folder or the shared Mazes folder.
    /// </summary>
    public enum eEditorGameMode
    {
        PUZZLE,
        ROGUE,
    }

    public Transform actionHighlight;

    public Transform buttonHighlight;

    public Transform tileHighlight;

    public Transform levelHighlight;

    public Transform worldHighlight;

    public Transform actionEdit;

    /// <summary>
    /// Door slots: ClearDoors and Save index 5 entries in the top and bottom arrays and 9 in the
    /// left and right arrays, so each array needs at least that many; Load indexes them with the
    /// door's saved index attribute.
    /// </summary>
    public SpriteRenderer[] wallTop;
    public SpriteRenderer[] wallBottom;
    public SpriteRenderer[] wallLeft;
    public SpriteRenderer[] wallRight;

    /// <summary>
    /// Awake copies each column array's first 9 renderers into one column of the tiles grid, so
    /// every array needs at least 9 entries, listed in row order.
    /// </summary>
    public SpriteRenderer[] column0;
    public SpriteRenderer[] column1;
    public SpriteRenderer[] column2;
    public SpriteRenderer[] column3;
    public SpriteRenderer[] column4;

    /// <summary>
    /// UpdateDetails drives the first 16 entries, one for each of detailProp01 to detailProp16 in
    /// order.
    /// </summary>
    public CProp[] props;

    public CProp propTop;
    public CProp propBottom;
    public CProp propLeft;
    public CProp propRight;

    public CRandomSpawn randomSpawn;

    public CSwitchable switchable;

    public CRogueRandom rogueRandom;
    public CRogueDoor rogueEntrance;
    public CRogueDoor rogueExit;

    public CEnemyTeleports enemyTeleports;

    public CPlayerWarpDir playerWarpUp;
    public CPlayerWarpDir playerWarpDown;
    public CPlayerWarpDir playerWarpLeft;
    public CPlayerWarpDir playerWarpRight;

    /// <summary>
    /// GetSprite maps type names to these sprites on load, and Save writes each tile's texture name
    /// as its type. A tile round-trips only if its texture name is one of the strings GetSprite
    /// matches; any other name reloads as editorBlank.
    /// </summary>
    public Sprite editorBlank;
    public Sprite editorBlock;
    public Sprite editorBreakable;
    public Sprite editorGem;
    public Sprite editorChest;
    public Sprite editorEnemyBoss;
    public Sprite editorEnemyEasy;
    public Sprite editorEnemyHard;
    public Sprite editorEnemyMedium;
    public Sprite editorEntrance;
    public Sprite editorExit;
    public Sprite editorLava;
    public Sprite editorPit;
    public Sprite editorIceHole;
    public Sprite editorIceCracked;
    public Sprite editorIceSlick;
    public Sprite editorIceDrop;
    public Sprite editorGadgetSpikes;
    public Sprite editorGadgetSwitch;
    public Sprite editorGadgetAxe;
    public Sprite editorGadgetRockets;
    public Sprite editorMagicPulse;
    public Sprite editorEnemyEasyWarp;
    public Sprite editorEnemyMediumWarp;
    public Sprite editorEnemyHardWarp;
    public Sprite editorEnemyBossWarp;
    public Sprite editorPlayerWarp1;
    public Sprite editorPlayerWarp2;
    public Sprite editorPlayerWarp3;
    public Sprite editorTurretBottom;
    public Sprite editorTurretLeft;
    public Sprite editorTurretRight;
    public Sprite editorTurretTop;
    public Sprite editorWallCornerNE;
    public Sprite editorWallCornerNW;
    public Sprite editorWallCornerSE;
    public Sprite editorWallCornerSW;
    public Sprite editorWallHoriz;
    public Sprite editorWallHorizLeft;
    public Sprite editorWallHorizRight;
    public Sprite editorWallVert;
    public Sprite editorWallVertBottom;
    public Sprite editorWallVertTop;

    public Sprite editorCornerDownLeft;
    public Sprite editorCornerLeftUp;
    public Sprite editorCornerRightDown;
    public Sprite editorCornerUpRight;

    public Sprite editorDeadEndDown;
    public Sprite editorDeadEndLeft;
    public Sprite editorDeadEndRight;
    public Sprite editorDeadEndUp;
    public Sprite editorHall4Way;
    public Sprite editorHallHoriz;
    public Sprite editorHallVert;

    public Sprite editorTDown;
    public Sprite editorTLeft;
    public Sprite editorTRight;
    public Sprite editorTUp;
    
    /// <summary>
    /// Set on the component, not by code in this class; Load and Save both branch on it to choose
    /// the folder.
    /// </summary>
    public eEditorGameMode EditorGameMode;
    
    /// <summary>
    /// Starts as LOAD, so clicks on widgets that check for EDIT or DETAIL are ignored until another
    /// class calls SetState.
    /// </summary>
    private eEditorMode editorMode = eEditorMode.LOAD;
    /// <summary>
    /// Holds only the single mode before the last SetState call; SetState reads it to spot the
    /// return from SAVE to EDIT.
    /// </summary>
    private eEditorMode previousMode = eEditorMode.LOAD;

    private int currentWorld = 0;
    public eEditorMode EditorMode
    {
        get { return editorMode; }
    }
    public int CurrentWorld
    {
        get { return currentWorld; }
        set { currentWorld = value; }
    }

    private Sprite currentButton;
    public Sprite CurrentButton
    {
        get { return currentButton; }
        set { currentButton = value; }
    }
    private CTile currentTile;
    public CTile CurrentTile
    {
        get { return currentTile; }
        set { currentTile = value; }
    }

    /// <summary>
    /// Set by Load or by another class through the write-only property; Save uses it as the file
    /// name.
    /// </summary>
    private string currentRoom;
    public string CurrentRoom
    {
        set { currentRoom = value; }
    }

    /// <summary>
    /// Indexed [column, row], 5 columns by 9 rows; filled in Awake, rewritten by Load and read by
    /// Save.
    /// </summary>
    private SpriteRenderer[,] tiles;

    /// <summary>
    /// Time.time value after which Update leaves SAVE mode.
    /// </summary>
    private float saveEndTime;

    /// <summary>
    /// Set only on the rogue branch for worlds below 4, and reused by Save, so a rogue save writes
    /// to the folder of the last rogue load.
    /// </summary>
    private string roomParentName;

    /// <summary>
    /// Builds the grid before Start runs, so Load can index it. Each loop copies one column array
    /// into tiles[index, 0..8], and index advances from 0 to 4.
    /// </summary>
    void Awake()
    {
        tiles = new SpriteRenderer[5,9];
        int index = 0;
        for(int y=0; y<9; y++)
        {
            tiles[index,y] = column0[y];
        }
        index++;
        for (int y = 0; y < 9; y++)
        {
            tiles[index, y] = column1[y];
        }
        index++;
        for (int y = 0; y < 9; y++)
        {
            tiles[index, y] = column2[y];
        }
        index++;
        for (int y = 0; y < 9; y++)
        {
            tiles[index, y] = column3[y];
        }
        index++;
        for (int y = 0; y < 9; y++)
        {
            tiles[index, y] = column4[y];
        }

        // A blank default, so the current button is never null before anything is chosen.
        currentButton = editorBlank;
    }

	/// <summary>
	/// Opens the editor in LOAD mode with puzzle world 0's first room already shown.
	/// </summary>
	void Start()
    {
        SetState(eEditorMode.LOAD);
        LoadWorld(0);
    }

    /// <summary>
    /// Moves the level highlight to a fixed spot and loads that world's "level001". With no parent
    /// transform, a rogue world below 4 would use the "hallVert" folder.
    /// </summary>
    public void LoadWorld(int worldIndex)
    {
        // The z of 0.4 matches the value LoadRogueWorld uses, so both highlights sit at the same
        // depth.
        levelHighlight.position = new Vector3(5.76f, -2.09f, 0.4f);
        currentWorld = worldIndex;
        Load("level001", null);
    }

    /// <summary>
    /// Opens the first room of a rogue world, with the level highlight at the rogue button's fixed
    /// position.
    /// </summary>
    public void LoadRogueWorld(int worldIndex)
    {
        levelHighlight.position = new Vector3(3.9f, 0.134f, 0.4f);
        currentWorld = worldIndex;
        // Uses the same cut-off of 4 as Load and Save: worlds 0 to 3 open "level001" from the
        // hallVert folder, and world 4 and above open "maze001" from Mazes.
        if (worldIndex < 4)
        {
            Load("level001", null);
        }
        else
        {
            Load("maze001", null);
        }
    }

    /// <summary>
    /// Records the old mode and switches to the new one. SetState(SAVE) saves at once; the mode
    /// change itself is cheap, so calling it twice in a row saves twice.
    /// </summary>
    public void SetState(eEditorMode mode)
    {
        // Must run before editorMode is overwritten, or the SAVE-to-EDIT check below could never
        // match.
        previousMode = editorMode;
        editorMode = mode;

        if (editorMode == eEditorMode.SAVE)
        {
            // Saving happens inside this call, so Save finishes before SetState returns. The
            // one-second window only delays Update's automatic switch back to EDIT.
            saveEndTime = Time.time + 1.0f;
            Save();
        }

		// True only when Update ends the save window. The action highlight moves back onto the
		// Edit button, pushed 0.1 further along z so it draws behind it.
		if(editorMode == eEditorMode.EDIT && previousMode == eEditorMode.SAVE)
		{
			actionHighlight.position = actionEdit.position + Vector3.forward * 0.1f;
		}
    }

    /// <summary>
    /// Polls every frame. Once the save window has passed (for example, saved at t=10.0, so at the
    /// first frame after t=11.0), SetState(EDIT) runs once and moves the highlight.
    /// </summary>
    void Update()
    {
        if (editorMode == eEditorMode.SAVE && Time.time > saveEndTime)
        {
            SetState(eEditorMode.EDIT);            
        }
    }

    /// <summary>
    /// Builds the XML path, clears all door slots, then streams the file to fill the grid, and
    /// finally selects the centre tile and refreshes the detail panel. A missing or malformed file
    /// throws out of XmlReader before the centre tile is selected.
    /// </summary>
    public void Load(string roomName, Transform roomParent)
    {
        Debug.Log("Load() - begin");

        currentRoom = roomName;
        // Door slots are only written when the file lists an entrance or exit, so they are blanked
        // first; otherwise the previous room's doors would stay on screen.
        ClearDoors();

        // Column cursor starts at -1 because each column element moves it forward before its
        // tiles. A tile that comes before any column would index -1 and throw.
        int index = -1;
        int y = 0;

        string path;
        // Example: puzzle world 2 with room "level003" reads
        // Assets/Resources/LevelData/World2/level003.xml.
        if (EditorGameMode == eEditorGameMode.PUZZLE)
        {
            path = "Assets/Resources/LevelData/World" + currentWorld + "/" + roomName + ".xml";
        }
        else // ROGUE
        {
            if (currentWorld < 4)
            {
                // With no parent transform the folder defaults to "hallVert". The name is kept in
                // roomParentName so Save writes back to the same folder.
                if (roomParent == null)
                {
                    roomParentName = "hallVert";
                }
                else
                {
                    roomParentName = roomParent.name;
                }
                path = "Assets/Resources/LevelData/Rogue/World" + currentWorld + "/" + roomParentName + "/" + roomName + ".xml";
            }
            else
            {
                // Worlds 4 and above ignore roomParent and share one Mazes folder, so
                // roomParentName keeps whatever value it had before.
                path = "Assets/Resources/LevelData/Rogue/Mazes/" + roomName + ".xml";
            }
        }
        Debug.Log("Load() - " + path);

        // The using block disposes the reader even if parsing throws part way through the file.
        using (XmlReader xmlReader = XmlReader.Create(path))
        {
            while (xmlReader.Read())
            {
                // Only start tags are handled; end tags, text and whitespace are skipped, so the
                // column count comes only from how many column start tags appear.
                if (!xmlReader.IsStartElement())
                {
                    continue;
                }

                string nodeName = xmlReader.Name;
                switch (nodeName)
                {
                    // Sets the door sprite on the named wall at the given slot. An unknown wall
                    // value places nothing, and an index beyond the array throws.
                    case "entrance":
                        string wallEntrance = xmlReader["wall"];
                        // Convert.ToInt32 turns a missing index attribute (null) into 0, so such a
                        // door goes to slot 0.
                        int indexEntrance = Convert.ToInt32(xmlReader["index"]);
                        if (wallEntrance == "top")
                        {
                            wallTop[indexEntrance].sprite = editorEntrance;
                        }
                        else if (wallEntrance == "bottom")
                        {
                            wallBottom[indexEntrance].sprite = editorEntrance;
                        }
                        else if (wallEntrance == "left")
                        {
                            wallLeft[indexEntrance].sprite = editorEntrance;
                        }
                        else if (wallEntrance == "right")
                        {
                            wallRight[indexEntrance].sprite = editorEntrance;
                        }
                        break;
                    case "exit":
                        string wallExit = xmlReader["wall"];
                        int indexExit = Convert.ToInt32(xmlReader["index"]);
                        if (wallExit == "top")
                        {
                            wallTop[indexExit].sprite = editorExit;
                        }
                        else if (wallExit == "bottom")
                        {
                            wallBottom[indexExit].sprite = editorExit;
                        }
                        else if (wallExit == "left")
                        {
                            wallLeft[indexExit].sprite = editorExit;
                        }
                        else if (wallExit == "right")
                        {
                            wallRight[indexExit].sprite = editorExit;
                        }                            
                        break;
                    // Starts the next grid column and resets the row to 0. At most five columns
                    // fit; a sixth would index out of range.
                    case "column":
                        index++;
                        y = 0;
                        break;

                    // Fills tiles[index, y] and then moves y down one row; more than 9 tiles in a
                    // column would throw.
                    case "tile":
                        tiles[index, y].sprite = GetSprite(xmlReader["type"]);

                        string detailProp01 = xmlReader["detailProp01"];
                        CTile tile = tiles[index, y].gameObject.GetComponent<CTile>();
                        // Whether detailProp01 is present decides everything here: with it, all
                        // detail values are read from the attributes; without it, the tile's
                        // details are reset, whatever other attributes it has.
                        if (detailProp01 != null)
                        {
                            tile.props["detailProp01"] = detailProp01;
                            // Attributes absent from the file are stored as null rather than
                            // "false". UpdateDetails treats null the same as "false", since it
                            // compares with "true".
                            tile.props["detailProp02"] = xmlReader["detailProp02"];
                            tile.props["detailProp03"] = xmlReader["detailProp03"];
                            tile.props["detailProp04"] = xmlReader["detailProp04"];
                            tile.props["detailProp05"] = xmlReader["detailProp05"];
                            tile.props["detailProp06"] = xmlReader["detailProp06"];
                            tile.props["detailProp07"] = xmlReader["detailProp07"];
                            tile.props["detailProp08"] = xmlReader["detailProp08"];
                            tile.props["detailProp09"] = xmlReader["detailProp09"];
                            tile.props["detailProp10"] = xmlReader["detailProp10"];
                            tile.props["detailProp11"] = xmlReader["detailProp11"];
                            tile.props["detailProp12"] = xmlReader["detailProp12"];
                            tile.props["detailProp13"] = xmlReader["detailProp13"];
                            tile.props["detailProp14"] = xmlReader["detailProp14"];
                            tile.props["detailProp15"] = xmlReader["detailProp15"];
                            tile.props["detailProp16"] = xmlReader["detailProp16"];

                            // The four side values default to the string "false" when absent, so
                            // older files that lack them still give non-null entries.
                            if (xmlReader["detailPropTop"] != null)
                                tile.props["detailPropTop"] = xmlReader["detailPropTop"];
                            else
                                tile.props["detailPropTop"] = "false";
                            if (xmlReader["detailPropBottom"] != null)
                                tile.props["detailPropBottom"] = xmlReader["detailPropBottom"];
                            else
                                tile.props["detailPropBottom"] = "false";
                            if (xmlReader["detailPropLeft"] != null)
                                tile.props["detailPropLeft"] = xmlReader["detailPropLeft"];
                            else
                                tile.props["detailPropLeft"] = "false";
                            if (xmlReader["detailPropRight"] != null)
                                tile.props["detailPropRight"] = xmlReader["detailPropRight"];
                            else
                                tile.props["detailPropRight"] = "false";

                            string detailAllowRandomSpawn = xmlReader["detailAllowRandomSpawn"];                            
                            // A flag is true only when its attribute is exactly "true". A missing
                            // attribute or any other spelling, such as "True", gives false.
                            tile.allowRandomSpawn = detailAllowRandomSpawn != null && detailAllowRandomSpawn == "true";
                            string detailIsSwitchable = xmlReader["detailIsSwitchable"];
                            tile.isSwitchable = detailIsSwitchable != null && detailIsSwitchable == "true";
                            string detailRogueRandom = xmlReader["detailRogueRandom"];
                            tile.isRogueRandom = detailRogueRandom != null && detailRogueRandom == "true";
                            string detailRogueEntrance = xmlReader["detailRogueEntrance"];
                            tile.isRogueEntrance = detailRogueEntrance != null && detailRogueEntrance == "true";
                            string detailRogueExit = xmlReader["detailRogueExit"];
                            tile.isRogueExit = detailRogueExit != null && detailRogueExit == "true";
                            string detailEnemyTeleports = xmlReader["detailEnemyTeleports"];
                            tile.enemyTeleports = detailEnemyTeleports != null && detailEnemyTeleports == "true";
                            string detailPlayerWarpDirUp = xmlReader["detailPlayerWarpDirUp"];
                            tile.playerWarpDirUp = detailPlayerWarpDirUp != null && detailPlayerWarpDirUp == "true";
                            string detailPlayerWarpDirDown = xmlReader["detailPlayerWarpDirDown"];
                            tile.playerWarpDirDown = detailPlayerWarpDirDown != null && detailPlayerWarpDirDown == "true";
                            string detailPlayerWarpDirLeft = xmlReader["detailPlayerWarpDirLeft"];
                            tile.playerWarpDirLeft = detailPlayerWarpDirLeft != null && detailPlayerWarpDirLeft == "true";
                            string detailPlayerWarpDirRight = xmlReader["detailPlayerWarpDirRight"];
                            tile.playerWarpDirRight = detailPlayerWarpDirRight != null && detailPlayerWarpDirRight == "true";
                        }                        
                        else
                        {
                            // Reached for tiles saved without detail attributes.
                            tile.ResetDetails();
                        }
                        
                        // Moves to the next row of the current column; the next column tag resets
                        // it to 0.
                        y++;
                        break;
                }
            }
        }

        // After every load the centre cell (column 2, row 4 of the 5-by-9 grid) is selected and
        // highlighted, 0.1 further along z than the tile itself.
        currentTile = tiles[2, 4].gameObject.GetComponent<CTile>();
        tileHighlight.position = tiles[2, 4].gameObject.transform.position + Vector3.forward * 0.1f;

        // Refreshes the panel to show the newly selected tile's details, since the previous tile's
        // values may still be on screen.
        UpdateDetails();
        Debug.Log("Load() - end");
    }

    /// <summary>
    /// Pushes currentTile's details into the panel widgets. currentTile must be set, and its props
    /// must hold every key read here, or the lookups fail.
    /// </summary>
    public void UpdateDetails()
    {
        string prop;
        for (int i = 0; i < 16; i++)
        {
            // Builds zero-padded keys: i=0 gives "detailProp01", i=8 gives "detailProp09", and i=9
            // gives "detailProp10", matching the attribute names used in Load and Save.
            if (i < 9)
                prop = "detailProp0";
            else
                prop = "detailProp";
            prop = prop + (i + 1);

            // Only the exact string "true" switches a prop on; null or "false" switches it off.
            if (currentTile.props[prop] == "true")
                props[i].SetProp(true);
            else
                props[i].SetProp(false);
        }

        // Side props use the same exact "true" test as the numbered props.
        propTop.SetProp(currentTile.props["detailPropTop"] == "true");
        propBottom.SetProp(currentTile.props["detailPropBottom"] == "true");
        propLeft.SetProp(currentTile.props["detailPropLeft"] == "true");
        propRight.SetProp(currentTile.props["detailPropRight"] == "true");

        // The remaining flags are already booleans on CTile and pass through unchanged.
        randomSpawn.SetAllowRandom(currentTile.allowRandomSpawn);

        switchable.SetSwitchable(currentTile.isSwitchable);

        rogueRandom.SetRogueRandom(currentTile.isRogueRandom);
        rogueEntrance.SetRogueDoor(currentTile.isRogueEntrance);
        rogueExit.SetRogueDoor(currentTile.isRogueExit);

        enemyTeleports.SetTeleports(currentTile.enemyTeleports);

        playerWarpUp.SetDir(currentTile.playerWarpDirUp);
        playerWarpDown.SetDir(currentTile.playerWarpDirDown);
        playerWarpLeft.SetDir(currentTile.playerWarpDirLeft);
        playerWarpRight.SetDir(currentTile.playerWarpDirRight);
    }

    /// <summary>
    /// Blanks door slots 0 to 4 of the top and bottom walls and 0 to 8 of the left and right walls,
    /// matching the 5-by-9 grid.
    /// </summary>
    private void ClearDoors()
    {
        for (int x = 0; x < 5; x++)
        {
            wallTop[x].sprite = editorBlank;
        }

        for (int x = 0; x < 5; x++)
        {
            wallBottom[x].sprite = editorBlank;
        }

        for (int y = 0; y < 9; y++)
        {
            wallLeft[y].sprite = editorBlank;
        }

        for (int y = 0; y < 9; y++)
        {
            wallRight[y].sprite = editorBlank;
        }
    }

    /// <summary>
    /// Maps a saved type string to an editor sprite by exact, case-sensitive match. A null, unknown
    /// or differently cased name returns editorBlank, so a bad type loads as an empty tile and
    /// raises no error.
    /// </summary>
    private Sprite GetSprite(string type)
    {
        if (type == "editorBlank")
            return editorBlank;

        if (type == "editorBlock")
            return editorBlock;
        if (type == "editorBreakable")
            return editorBreakable;
        if (type == "editorGem")
            return editorGem;
        if (type == "editorChest")
            return editorChest;
        if (type == "editorEnemyBoss")
            return editorEnemyBoss;
        if (type == "editorEnemyEasy")
            return editorEnemyEasy;
        if (type == "editorEnemyHard")
            return editorEnemyHard;
        if (type == "editorEnemyMedium")
            return editorEnemyMedium;
        if (type == "editorEntrance")
            return editorEntrance;
        if (type == "editorExit")
            return editorExit;
        if (type == "editorLava")
            return editorLava;
        if (type == "editorPit")
            return editorPit;
        if (type == "editorIceHole")
            return editorIceHole;
        if (type == "editorIceCracked")
            return editorIceCracked;
        if (type == "editorIceSlick")
            return editorIceSlick;
        if (type == "editorIceDrop")
            return editorIceDrop;
        if (type == "editorGadgetSpikes")
            return editorGadgetSpikes;
        if (type == "editorGadgetSwitch")
            return editorGadgetSwitch;
        if (type == "editorGadgetAxe")
            return editorGadgetAxe;
        if (type == "editorGadgetRockets")
            return editorGadgetRockets;
        if (type == "editorMagicPulse")
            return editorMagicPulse;
        if (type == "editorEnemyEasyWarp")
            return editorEnemyEasyWarp;
        if (type == "editorEnemyMediumWarp")
            return editorEnemyMediumWarp;
        if (type == "editorEnemyHardWarp")
            return editorEnemyHardWarp;
        if (type == "editorEnemyBossWarp")
            return editorEnemyBossWarp;
        if (type == "editorPlayerWarp1")
            return editorPlayerWarp1;
        if (type == "editorPlayerWarp2")
            return editorPlayerWarp2;
        if (type == "editorPlayerWarp3")
            return editorPlayerWarp3;
        if (type == "editorTurretBottom")
            return editorTurretBottom;
        if (type == "editorTurretLeft")
            return editorTurretLeft;
        if (type == "editorTurretRight")
            return editorTurretRight;
        if (type == "editorTurretTop")
            return editorTurretTop;
        if (type == "editorWallCornerNE")
            return editorWallCornerNE;
        if (type == "editorWallCornerNW")
            return editorWallCornerNW;
        if (type == "editorWallCornerSE")
            return editorWallCornerSE;
        if (type == "editorWallCornerSW")
            return editorWallCornerSW;
        if (type == "editorWallHoriz")
            return editorWallHoriz;
        if (type == "editorWallHorizLeft")
            return editorWallHorizLeft;
        if (type == "editorWallHorizRight")
            return editorWallHorizRight;
        if (type == "editorWallVert")
            return editorWallVert;
        if (type == "editorWallVertBottom")
            return editorWallVertBottom;
        if (type == "editorWallVertTop")
            return editorWallVertTop;        

        // From here on, the strings drop the "editor" prefix even though the fields keep it. For
        // example, "hallVert" returns editorHallVert, but "editorHallVert" falls through to
        // editorBlank.
        if (type == "cornerDownLeft")
            return editorCornerDownLeft;
        if (type == "cornerLeftUp")
            return editorCornerLeftUp;
        if (type == "cornerRightDown")
            return editorCornerRightDown;
        if (type == "cornerUpRight")
            return editorCornerUpRight;

        if (type == "deadEndDown")
            return editorDeadEndDown;
        if (type == "deadEndLeft")
            return editorDeadEndLeft;
        if (type == "deadEndRight")
            return editorDeadEndRight;
        if (type == "deadEndUp")
            return editorDeadEndUp;
        if (type == "hall4Way")
            return editorHall4Way;
        if (type == "hallHoriz")
            return editorHallHoriz;
        if (type == "hallVert")
            return editorHallVert;

        if (type == "tDown")
            return editorTDown;
        if (type == "tLeft")
            return editorTLeft;
        if (type == "tRight")
            return editorTRight;
        if (type == "tUp")
            return editorTUp;
            
        // Fallback for any unmatched name, null included.
        return editorBlank;
    }

    /// <summary>
    /// Writes the whole room back to the path built from the current mode, world, room and stored
    /// parent folder. It is called from SetState(SAVE), and the existing file at that path is
    /// replaced.
    /// </summary>
    public void Save()
    {
        Debug.Log("Save() - begin");
        string path;
        // Mirrors Load's path choice. In rogue mode for worlds below 4 it relies on roomParentName
        // from the last rogue load, which may be null if no such load has happened.
        if (EditorGameMode == eEditorGameMode.PUZZLE)
        {
            path = "Assets/Resources/LevelData/World" + currentWorld + "/" + currentRoom + ".xml";
        }
        else // ROGUE
        {
            if (currentWorld < 4)
            {
                path = "Assets/Resources/LevelData/Rogue/World" + currentWorld + "/" + roomParentName + "/" + currentRoom + ".xml";
            }
            else
            {
                path = "Assets/Resources/LevelData/Rogue/Mazes/" + currentRoom + ".xml";
            }
        }
        Debug.Log("Save() - " + path);

        // The layout is: a level root, then entrance and exit elements, then 5 column elements of
        // 9 tile elements each, the order Load expects.
        XmlWriter xmlWriter = XmlWriter.Create(path);
        xmlWriter.WriteStartDocument();
        xmlWriter.WriteStartElement("level");

        // A slot counts as a door by its sprite's texture name, not by sprite reference, so the
        // door sprites' textures must be named editorEntrance and editorExit.
        for (int x = 0; x < 5; x++)
        {
            if(wallTop[x].sprite.texture.name == "editorEntrance")
            {
                SaveDoor(xmlWriter, true, "top", x);
            }
            else if(wallTop[x].sprite.texture.name == "editorExit")
            {
                SaveDoor(xmlWriter, false, "top", x);
            }
        }

        for (int x = 0; x < 5; x++)
        {
            if (wallBottom[x].sprite.texture.name == "editorEntrance")
            {
                SaveDoor(xmlWriter, true, "bottom", x);
            }
            else if (wallBottom[x].sprite.texture.name == "editorExit")
            {
                SaveDoor(xmlWriter, false, "bottom", x);
            }
        }

        for (int y = 0; y < 9; y++)
        {
            if (wallLeft[y].sprite.texture.name == "editorEntrance")
            {
                SaveDoor(xmlWriter, true, "left", y);
            }
            else if (wallLeft[y].sprite.texture.name == "editorExit")
            {
                SaveDoor(xmlWriter, false, "left", y);
            }
        }

        for (int y = 0; y < 9; y++)
        {
            if (wallRight[y].sprite.texture.name == "editorEntrance")
            {
                SaveDoor(xmlWriter, true, "right", y);
            }
            else if (wallRight[y].sprite.texture.name == "editorExit")
            {
                SaveDoor(xmlWriter, false, "right", y);
            }
        }

        // Columns go out left to right and rows top index first. Load rebuilds the grid purely
        // from this order, since no column or row numbers are written.
        for (int x = 0; x < 5; x++)
        {
            xmlWriter.WriteStartElement("column");
            for (int y = 0; y < 9; y++)
            {
                xmlWriter.WriteStartElement("tile");
                // The type is the texture name, which GetSprite must recognise for this tile to
                // load back unchanged.
                xmlWriter.WriteAttributeString("type", tiles[x, y].sprite.texture.name);
                CTile tile = tiles[x, y].gameObject.GetComponent<CTile>();
                // String props are written as stored; each key must exist in tile.props or the
                // lookup fails here.
                xmlWriter.WriteAttributeString("detailProp01", tile.props["detailProp01"]);
                xmlWriter.WriteAttributeString("detailProp02", tile.props["detailProp02"]);
                xmlWriter.WriteAttributeString("detailProp03", tile.props["detailProp03"]);
                xmlWriter.WriteAttributeString("detailProp04", tile.props["detailProp04"]);
                xmlWriter.WriteAttributeString("detailProp05", tile.props["detailProp05"]);
                xmlWriter.WriteAttributeString("detailProp06", tile.props["detailProp06"]);
                xmlWriter.WriteAttributeString("detailProp07", tile.props["detailProp07"]);
                xmlWriter.WriteAttributeString("detailProp08", tile.props["detailProp08"]);
                xmlWriter.WriteAttributeString("detailProp09", tile.props["detailProp09"]);
                xmlWriter.WriteAttributeString("detailProp10", tile.props["detailProp10"]);
                xmlWriter.WriteAttributeString("detailProp11", tile.props["detailProp11"]);
                xmlWriter.WriteAttributeString("detailProp12", tile.props["detailProp12"]);
                xmlWriter.WriteAttributeString("detailProp13", tile.props["detailProp13"]);
                xmlWriter.WriteAttributeString("detailProp14", tile.props["detailProp14"]);
                xmlWriter.WriteAttributeString("detailProp15", tile.props["detailProp15"]);
                xmlWriter.WriteAttributeString("detailProp16", tile.props["detailProp16"]);
                xmlWriter.WriteAttributeString("detailPropTop", tile.props["detailPropTop"]);
                xmlWriter.WriteAttributeString("detailPropBottom", tile.props["detailPropBottom"]);
                xmlWriter.WriteAttributeString("detailPropLeft", tile.props["detailPropLeft"]);
                xmlWriter.WriteAttributeString("detailPropRight", tile.props["detailPropRight"]);
                // Boolean flags are always written as "true" or "false", so a saved file reloads
                // with the same values under Load's exact "true" test.
                if(tile.allowRandomSpawn)
                {
                    xmlWriter.WriteAttributeString("detailAllowRandomSpawn", "true");
                }
                else
                {
                    xmlWriter.WriteAttributeString("detailAllowRandomSpawn", "false");
                }
                if (tile.isSwitchable)
                {
                    xmlWriter.WriteAttributeString("detailIsSwitchable", "true");
                }
                else
                {
                    xmlWriter.WriteAttributeString("detailIsSwitchable", "false");
                }
                if (tile.isRogueRandom)
                {
                    xmlWriter.WriteAttributeString("detailRogueRandom", "true");
                }
                else
                {
                    xmlWriter.WriteAttributeString("detailRogueRandom", "false");
                }
                if (tile.isRogueEntrance)
                {
                    xmlWriter.WriteAttributeString("detailRogueEntrance", "true");
                }
                else
                {
                    xmlWriter.WriteAttributeString("detailRogueEntrance", "false");
                }
                if (tile.isRogueExit)
                {
                    xmlWriter.WriteAttributeString("detailRogueExit", "true");
                }
                else
                {
                    xmlWriter.WriteAttributeString("detailRogueExit", "false");
                }
                if (tile.enemyTeleports)
                {
                    xmlWriter.WriteAttributeString("detailEnemyTeleports", "true");
                }
                else
                {
                    xmlWriter.WriteAttributeString("detailEnemyTeleports", "false");
                }
                // Same true/false encoding as the flags above, written inline.
                xmlWriter.WriteAttributeString("detailPlayerWarpDirUp", tile.playerWarpDirUp ? "true" : "false");
                xmlWriter.WriteAttributeString("detailPlayerWarpDirDown", tile.playerWarpDirDown ? "true" : "false");
                xmlWriter.WriteAttributeString("detailPlayerWarpDirLeft", tile.playerWarpDirLeft ? "true" : "false");
                xmlWriter.WriteAttributeString("detailPlayerWarpDirRight", tile.playerWarpDirRight ? "true" : "false");
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }
        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndDocument();
        xmlWriter.Close();
        Debug.Log("Save() - end");
    }

    /// <summary>
    /// Writes one empty entrance or exit element with the wall name and slot index that Load reads
    /// back.
    /// </summary>
    private void SaveDoor(XmlWriter xmlWriter, bool isEntrance, string wall, int index)
    {
        if (isEntrance)
        {
            xmlWriter.WriteStartElement("entrance");
        }
        else
        {
            xmlWriter.WriteStartElement("exit");
        }

        xmlWriter.WriteAttributeString("wall", wall);
        xmlWriter.WriteAttributeString("index", index.ToString());
        xmlWriter.WriteEndElement();
    }
}
