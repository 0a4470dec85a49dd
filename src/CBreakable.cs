/*
 * Models a breakable container on a grid cell, with a health widget on the HUD. Initialize must
 * run first: it stores the game reference that every other method uses, builds the widget hidden
 * and resets health. Each Damage call lowers health and refreshes the widget. At zero it picks
 * loot by container type, spawns it, records litter on the rogue tile, throws gibs and calls
 * Uninitialize. A touch from the player reveals the widget and hands this container to the player.
 */
using UnityEngine;
using UnityEngine.UI;

public class CBreakable : MonoBehaviour
{
    /// <summary>
    /// The type decides the loot rule, the smash sound and the litter recorded on the rogue tile;
    /// NONE drops nothing and plays no sound.
    /// </summary>
    public enum eBreakableType {
        NONE,
        CHEST,
        CRATE,
        CASE,
        GIFT
    }

    public eBreakableType breakableType;

    public GameObject pfbStatus;
    public GameObject pfbGibs;
    public int maxHealth;
    /// <summary>
    /// Current hit points, reset to maxHealth in Awake and Initialize and forced to zero on
    /// destruction.
    /// </summary>
    [HideInInspector]
    public int health;
    /// <summary>
    /// The grid cell indexes the rogue room's tile records and is the starting point for choosing a
    /// pickup spawn cell.
    /// </summary>
    [HideInInspector]
    public int column;
    [HideInInspector]
    public int row;

    CGame game;

    CStatus status;
    public RectTransform statusXform;
    Vector3 statusOffset;

    CPickup pickup;

    void Awake()
    {
        health = maxHealth;
        statusOffset = new Vector3(0, 0.2f, 0);
    }

    public void Initialize(CGame _game)
    {
        game = _game;

        GameObject statusGO = Instantiate(pfbStatus);
        statusXform = statusGO.GetComponent<RectTransform>();
        statusXform.SetParent(game.uiHudEntitiesXform);

        statusXform.anchoredPosition3D = game.GetHudClampedPos(gameObject.transform.position) + statusOffset;
        statusXform.localRotation = Quaternion.identity;
        status = statusGO.GetComponent<CStatus>();
        status.numBg.sprite = game.RoomAssetManager.hudNumBgEnemy;
        status.numCircle.color = game.RoomAssetManager.entityUiColor;
        // The widget starts full: the number shows maxHealth and the bar's x-scale is 1.
        status.num.text = maxHealth.ToString();
        status.barBg.sprite = game.RoomAssetManager.hudBarBgEnemy;
        status.bar.localScale = Vector3.one;

        health = maxHealth;

        gameObject.SetActive(true);
        // The widget stays hidden until the player first touches the container in OnTriggerEnter.
        statusXform.gameObject.SetActive(false);
        
    }

    /// <summary>
    /// Integer Random.Range excludes its upper bound, so r runs from 0 to 8. Cases 0 to 7 each
    /// return an equipment prefab with chance 1/9. For r = 8, a book drops one time in three (about
    /// 1/27 overall) while fewer than 100 spells are held; otherwise the gem prefab is returned.
    /// </summary>
    GameObject getSpecialPickupPrefab()
    {
        //get a random special item 
        int r = Random.Range(0, 9);
        switch (r)
        {
            case 0:
                return game.RogueMode.pfbLootHelm;
            case 1:
                return game.RogueMode.pfbLootStaff;
            case 2:
                return game.RogueMode.pfbLootShieldLow;
            case 3:
                return game.RogueMode.pfbLootShieldMedium;
            case 4:
                return game.RogueMode.pfbLootShieldHigh;
            case 5:
                return game.RogueMode.pfbLootSwordLow;
            case 6:
                return game.RogueMode.pfbLootSwordMedium;
            case 7:
                return game.RogueMode.pfbLootSwordHigh;
            default:
                if(Random.value < 0.333f && game.RogueMode.SpellSelect.spells.Count < 100)
                {
                    return game.RogueMode.pfbLootBook;
                }
                else
                {
                    return game.pfbPickupGem;
                }
        }
        

    }

    /// <summary>
    /// Returns true only when this hit destroys the container. Example: with maxHealth 10 and
    /// health 4, Damage(4) leaves 0 and the loot branch runs, while Damage(3) leaves 1 and only the
    /// widget updates.
    /// </summary>
    public bool Damage(int amount)
    {
        game.createUiHudMsg(CHudMsg.eUiHudMsgType.DAMAGE_ENTITY, "-" + amount, gameObject.transform.position, amount);

        health -= amount;

        if (health > 0)
        {
            status.num.text = health.ToString();
            // The float casts avoid integer division, which would scale the bar to 0 for any
            // health below maxHealth; 4 of 10 gives 0.4.
            status.bar.localScale = new Vector3((float)health / (float)maxHealth, 1, 1);
            // Keeps the rogue room's tile record in step with the damage taken.
            if (game.isRogue)
                game.RogueMode.currentRogueRoom.tiles[column, row].health = health;

            return false;
        }
        else
        {
            GameObject pickupToSpawn = null;
            CRogueTile.eLitterType type = CRogueTile.eLitterType.NONE;

 

            // A chest always yields a health pickup. The other types first roll ShouldSpawnPickup
            // and, if that passes, ShouldSpawnSpecialPickup to choose between a special item and
            // their regular currency prefab.
            if (breakableType == CBreakable.eBreakableType.CHEST)
            {
                pickupToSpawn = game.pfbPickupHealth;
                type = CRogueTile.eLitterType.CHEST;
                game.SoundManager.PlaySound(game.SoundManager.sfxCrateSmash, false);
            }
            else if (breakableType == CBreakable.eBreakableType.CRATE)
            {
                if (game.ShouldSpawnPickup(false))
                {                
                    if (game.ShouldSpawnSpecialPickup())
                        pickupToSpawn = getSpecialPickupPrefab();
                    else
                        pickupToSpawn = game.pfbPickupsCoins;
                }              

                type = CRogueTile.eLitterType.CRATE; 
                game.SoundManager.PlaySound(game.SoundManager.sfxCrateSmash, false);
            }
            else if (breakableType == CBreakable.eBreakableType.CASE)
            {
                if (game.ShouldSpawnPickup(false))
                {
                    if (game.ShouldSpawnSpecialPickup())
                        pickupToSpawn = getSpecialPickupPrefab();
                    else
                        pickupToSpawn = game.pfbPickupsCoins;
                }

                type = CRogueTile.eLitterType.CASE; 
                game.SoundManager.PlaySound(game.SoundManager.sfxMetalSmash, false);
            }
            else if (breakableType == CBreakable.eBreakableType.GIFT)
            {
                if (game.ShouldSpawnPickup(false))
                {
                    if (game.ShouldSpawnSpecialPickup())
                        pickupToSpawn = getSpecialPickupPrefab();
                    else
                        pickupToSpawn = game.pfbPickupRubies;
                }

                type = CRogueTile.eLitterType.GIFT; 
                game.SoundManager.PlaySound(game.SoundManager.sfxCrateSmash, false);
            }

            // pickupToSpawn stays null for NONE or a failed roll, so nothing drops and no drop
            // sound plays.
            if (pickupToSpawn != null)
            {
                //sfxItemDrop
                game.SoundManager.PlaySound(game.SoundManager.sfxItemDrop, false);

                Vector3 loc = gameObject.transform.position;
                int spawnCol = column;
                int spawnRow = row;
                // In rogue mode the game supplies a spawn cell, truncated to ints, and that tile's
                // position is used; otherwise the pickup appears where the container stood.
                if (game.isRogue)
                {
                    Vector2 spawn = game.GetPickupSpawnLoc(column, row);
                    spawnCol = (int)spawn.x;
                    spawnRow = (int)spawn.y;
                    loc = game.tiles[spawnCol, spawnRow];
                }

                GameObject newPickup = (GameObject)Instantiate(pickupToSpawn, loc, Quaternion.identity);

                if (game.isRogue)
                {
                    CPickup npc = newPickup.GetComponent<CPickup>();
                    npc.column = spawnCol;
                    npc.row = spawnRow;
                    game.RogueMode.currentRogueRoom.tiles[spawnCol, spawnRow].pickupType = npc.pickupType;
                }

                game.objects.Add(newPickup);
            }

            if (game.isRogue)
                game.RogueMode.currentRogueRoom.tiles[column, row].litterType = type;

            GameObject gibs = (GameObject)Instantiate(pfbGibs, gameObject.transform.position, Quaternion.identity);
            CGibTosser gt = gibs.GetComponent<CGibTosser>();
            gt.Initialize(game);

            // Zero health makes Uninitialize treat the container as broken and clear the tile's
            // breakable type, while the litter type set above stays.
            health = 0;

            Uninitialize();

            return true;
        }
    }

    /// <summary>
    /// Destroys the status UI and the container and, in rogue mode, clears a broken one from its
    /// tile.
    /// </summary>
    public void Uninitialize()
    {
        if (statusXform != null)
            Destroy(statusXform.gameObject);

        // If health is still above zero, the tile keeps its breakable type, so only destroyed
        // containers leave the room record.
        if (game.isRogue && health <= 0)
            game.RogueMode.currentRogueRoom.tiles[column, row].breakableType = CBreakable.eBreakableType.NONE;

        Destroy(gameObject);
    }

    void OnTriggerEnter(Collider other)
    {

        // While the game is paused, touches are ignored, and the widget stays hidden.
        if (game.GameState == CGame.eGameState.PAUSED)
            return;


        CPlayer player = (CPlayer)other.gameObject.GetComponent("CPlayer");
        if (player != null && game.GameState != CGame.eGameState.EXITING && game.GameState != CGame.eGameState.DYING)
        {
            statusXform.gameObject.SetActive(true);
            // The chest argument is null because this is a breakable; CChest passes the opposite
            // pair.
            player.enterContainer(this, null);
        }
    }
}
