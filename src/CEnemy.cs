/*
 * Controls one enemy from setup to death. Awake sets defaults, and Initialize must run before the
 * first FixedUpdate because it sets the game and player references. Initialize also creates a HUD
 * status widget under the game's HUD parent, sizes max health from the player's max health by
 * enemy type, and, if asked, sets up warping between the spawn point and a warp point. While
 * health is above zero, FixedUpdate makes the enemy face the player and warps it every couple of
 * seconds. Damage either refreshes the health UI or runs the death sequence, which in rogue mode
 * also updates the room's tile record and may drop a pickup.
 */
using UnityEngine;
using UnityEngine.UI;


public class CEnemy : MonoBehaviour
{
	public enum eEnemyType
	{
		EASY = 0,
		MEDIUM = 1,
		HARD = 2,
		BOSS = 3
	}

	/// <summary>
	/// The numeric value is used as an index into enemyUiColors, sfxEnemyDeaths and enemyWarps, so
	/// those arrays need one entry per type, in this order.
	/// </summary>
	public eEnemyType							enemyType;
	public GameObject							uiStatus;
	public SpriteRenderer						ring;
	public Animator								animator;
	public GameObject							pfbGibsBones;
	public GameObject							pfbWarpFx;
	public GameObject[]							hideOnDeath;

	[HideInInspector] public int				health;
	private int									maxHealth;
	[HideInInspector] public bool				teleports;
	private float								teleportTime;

	/// <summary>
	/// These are the grid cell in the rogue room, used to write back health and clear the tile on
	/// death.
	/// </summary>
	[HideInInspector] public int				column;
	[HideInInspector] public int				row;

	private CGame								game;

	private Transform							xForm;
	private Transform							target;

	private CStatus								status;
	public RectTransform						statusXform;
	private Vector3								statusOffset;

	private Color[]								colors;

	/// <summary>
	/// Slot 0 is the spawn position. Slot 1 starts at y = -20, and the first warp replaces any
	/// slot-1 value below y = -1 with the game's warp point for this type.
	/// </summary>
	[HideInInspector] public Vector3[]			destinations;
	private int									destinationIndex;

	private void Awake()
	{
		health = 1;
		maxHealth = 1;
		// This lifts the status widget 0.2 above the clamped HUD position of the enemy.
		statusOffset = new Vector3(0.0f, 0.2f, 0.0f);

		xForm = gameObject.transform;

		colors = new Color[4];
		colors[0] = new Color(0.98046875f, 0.99609375f, 0.0f, 1.0f);
		colors[1] = new Color(0.99609375f, 0.5546875f, 0.0f, 1.0f);
		colors[2] = new Color(0.99609375f, 0.0f, 0.0f, 1.0f);
		colors[3] = new Color(0.77734375f, 0.0f, 0.99609375f, 1.0f);
	}

	public void Initialize( CGame _game, bool _teleports )
	{
		game = _game;
		target = game.player.gameObject.transform;
		teleports = _teleports;

		if(teleports)
		{
			// The base delay is 2 s; the type checks below add 0.25, 0.5 or 0.75 s, so a HARD
			// enemy first warps 2.5 s after Initialize.
			teleportTime = Time.time + 2.0f;

			destinations = new Vector3[2];
			destinations[0] = xForm.position;
			destinations[1] = new Vector3(0.0f, -20.0f, 0.0f);
			destinationIndex = 0;
		}

		GameObject tGO = (GameObject)Instantiate(uiStatus);
		statusXform = tGO.GetComponent<RectTransform>();
		statusXform.SetParent(game.uiHudEntitiesXform);

		updateStatus();

		statusXform.localRotation = Quaternion.identity;

		status = tGO.GetComponent<CStatus>();
		if( enemyType == eEnemyType.EASY )
		{
			// The cast truncates. With a player max health of 100, this gives 15, 30, 50 or 75;
			// with 10 it gives 1, 3, 5 or 7.
			maxHealth = (int)((float)game.player.maxHealth * 0.15f);
		}
		if( enemyType == eEnemyType.MEDIUM )
		{
			maxHealth = (int)((float)game.player.maxHealth * 0.30f);
			teleportTime += 0.25f;
		}
		if( enemyType == eEnemyType.HARD )
		{
			maxHealth = (int)((float)game.player.maxHealth * 0.50f);
			teleportTime += 0.50f;
		}
		if( enemyType == eEnemyType.BOSS )
		{
			maxHealth = (int)((float)game.player.maxHealth * 0.75f);
			teleportTime += 0.75f;

			status.numBg.sprite = game.RoomAssetManager.hudNumBgBoss;
			RectTransform numBgXform = status.numBg.gameObject.GetComponent<RectTransform>();
			// Only the boss number background is nudged up by 0.05.
			numBgXform.anchoredPosition3D = new Vector3(numBgXform.anchoredPosition3D.x, numBgXform.anchoredPosition3D.y + 0.05f, numBgXform.anchoredPosition3D.z);
		}
		else
		{
			status.numBg.sprite = game.RoomAssetManager.hudNumBgEnemy;
		}
		status.barBg.sprite = game.RoomAssetManager.hudBarBgEnemy;

		status.numCircle.color = game.RoomAssetManager.enemyUiColors[(int)enemyType];
		status.num.text = maxHealth.ToString();
		status.bar.localScale = Vector3.one;

		// Health is set only after maxHealth is known, so a fresh enemy starts full.
		health = maxHealth;

		gameObject.SetActive(true);
		statusXform.gameObject.SetActive(true);

		animator.Play("idle");
	}

	private void FixedUpdate()
	{
		if( health > 0 )
		{
			if( teleports )
			{
				if( Time.time > teleportTime )
				{
					// The warp waits for the idle animation and a live, unmenued game. When
					// blocked, teleportTime stays in the past, so the warp is retried every fixed
					// step.
					if( animator.GetCurrentAnimatorStateInfo(0).IsName("idle")
						&& game.GameState != CGame.eGameState.DYING
						&& game.GameState != CGame.eGameState.DEAD
						&& game.GameState != CGame.eGameState.PAUSED
						&& game.GameState != CGame.eGameState.SHOP
						&& game.GameState != CGame.eGameState.IAP
						&& game.GameState != CGame.eGameState.SETTINGS
						&& game.GameState != CGame.eGameState.EXITING )
					{
						teleportTime = Time.time + 2.0f;

						Instantiate(pfbWarpFx, xForm.position, Quaternion.identity);

						if(destinations[1].y < -1.0f)
						{
							destinations[1] = game.enemyWarps[(int)enemyType];
						}

						// This toggles between 0 and 1, so the first warp goes to the warp point
						// and the next one returns to spawn.
						destinationIndex = 1 - destinationIndex;

						xForm.position = destinations[destinationIndex];

						// The status widget follows only on warps and at setup, since updateStatus
						// is not called anywhere else.
						if(statusXform != null)
						{
							updateStatus();
						}

						game.SoundManager.PlayWarp(false);

						Instantiate(pfbWarpFx, xForm.position, Quaternion.identity);
					}
				}
			}

			xForm.LookAt(target.position);
		}
	}

	private void updateStatus()
	{
		// The world position is mapped to a clamped HUD position, then raised by statusOffset.
		statusXform.anchoredPosition3D = game.GetHudClampedPos(xForm.position) + statusOffset;
	}

	public void updateHealthUI()
	{
		status.num.text = health.ToString();
		// The bar width is the fraction of health left; for example, 12 of 30 scales x to 0.4.
		status.bar.localScale = new Vector3((float)health / (float)maxHealth, 1, 1);
	}

	/// <summary>
	/// The damage popup shows the full amount, even when it exceeds the remaining health.
	/// </summary>
	public void Damage( int amount, bool doRecoil )
	{		
		// The popup is created before health is reduced.
		game.createUiHudMsg(CHudMsg.eUiHudMsgType.DAMAGE_ENTITY, "-" + amount, gameObject.transform.position, amount);
		
		health -= amount;
		if( health > 0 )
		{
			if(doRecoil)
			{
				animator.Play("recoil");
			}
			updateHealthUI();

			if(game.isRogue)
			{
				// The rogue room tile keeps the remaining health in step with this enemy.
				game.RogueMode.currentRogueRoom.tiles[column, row].health = health;
			}
		}
		else
		{
			// Callers test health > 0 before calling Damage, as the rocket trigger does, so these
			// death steps follow a killing hit.
			game.KilledEnemy();

			for( int i = 0; i < hideOnDeath.Length; ++i )
			{
				hideOnDeath[i].SetActive(false);
			}

			// Health is clamped from a negative overshoot to 0, which also stops FixedUpdate and
			// OnTriggerEnter, since both require health > 0.
			health = 0;
			animator.Play("die");
			statusXform.gameObject.SetActive(false);
			ring.gameObject.SetActive(false);

			GameObject tGO = (GameObject)Instantiate(pfbGibsBones, gameObject.transform.position, Quaternion.identity);
			CGibTosser gibTosser = tGO.GetComponent<CGibTosser>();
			gibTosser.Initialize(game);

			game.SoundManager.PlaySound(game.SoundManager.sfxEnemyRattles[Random.Range(0, game.SoundManager.sfxEnemyRattles.Length)], false);
			game.SoundManager.PlaySound(game.SoundManager.sfxEnemyDeaths[(int)enemyType], false);

			// The body is pushed 4 units along its facing, which LookAt keeps pointed at the
			// player.
			xForm.position += xForm.forward * 4.0f;

			if(game.isRogue)
			{
				// The tile is cleared and marked with bones before a pickup is rolled.
				game.RogueMode.SetCurrentTileBlank(column, row);
				game.RogueMode.currentRogueRoom.tiles[column, row].litterType = CRogueTile.eLitterType.BONES;

				spawnPickup();
			}
		}
	}

	private GameObject getSpecialPickupPrefab()
	{
		// There is an 87.5% chance of type-based gear. HARD picks helm, shield or sword by thirds.
		// The remaining 12.5% gives a book a 1-in-3 chance, about 4.2% overall, if fewer than 100
		// spells exist; otherwise it gives a gem.
		if( Random.value < 0.875f )
		{
			switch(enemyType)
			{
				case eEnemyType.EASY: return game.RogueMode.pfbLootSwordLow;
				case eEnemyType.MEDIUM: 
					if( Random.value < 0.5f )
						return game.RogueMode.pfbLootShieldLow;
					else 
						return game.RogueMode.pfbLootStaff;
				case eEnemyType.HARD: 
					float r = Random.value;
					if( r < 0.333f )
						return game.RogueMode.pfbLootHelm;
					else if( r < 0.666f )
						return game.RogueMode.pfbLootShieldMedium;
					else 
						return game.RogueMode.pfbLootSwordMedium;
				case eEnemyType.BOSS: 
					if(Random.value < 0.5f)
						return game.RogueMode.pfbLootShieldHigh;
					else 
						return game.RogueMode.pfbLootSwordHigh;
			}
		}

		if( Random.value < 0.333 && game.RogueMode.SpellSelect.spells.Count < 100 )
		{
			return game.RogueMode.pfbLootBook;
		}

		return game.pfbPickupGem;
	}

	private void spawnPickup()
	{
		// Only Damage calls this, and only in rogue mode. Coins are the default, a special pickup
		// overrides them, and otherwise world 1 gives crystals and world 3 gives rubies.
		if( game.ShouldSpawnPickup(true) )
		{
			game.SoundManager.PlaySound(game.SoundManager.sfxItemDrop, false);

			GameObject pfbPickup = game.pfbPickupsCoins;

			if( game.ShouldSpawnSpecialPickup() )
			{
				pfbPickup = getSpecialPickupPrefab();
			}
			else if( game.CurrentWorld == 1 )
			{
				pfbPickup = game.pfbPickupCrystals;
			}
			else if( game.CurrentWorld == 3 )
			{
				pfbPickup = game.pfbPickupRubies;
			}

			// The spawn cell comes back as a Vector2 and is truncated to column and row.
			Vector2 col_row = game.GetPickupSpawnLoc(column, row);
			int nCol = (int)col_row.x;
			int nRow = (int)col_row.y;

			GameObject tGO = (GameObject)Instantiate(pfbPickup, game.tiles[nCol, nRow], Quaternion.identity);
			CPickup pickup = tGO.GetComponent<CPickup>();
			pickup.column = nCol;
			pickup.row = nRow;

			// The rogue tile records the pickup type, and the object joins game.objects.
			game.RogueMode.currentRogueRoom.tiles[nCol, nRow].pickupType = pickup.pickupType;

			game.objects.Add(tGO);
		}
	}

	public void endFight()
	{
		animator.Play("idle");
	}

	public void winFight()
	{
	}

	/// <summary>
	/// The status widget is parented to the HUD rather than to the enemy, so it must be destroyed
	/// separately.
	/// </summary>
	public void Uninitialize()
	{
		if( statusXform != null )
		{
			Destroy(statusXform.gameObject);
		}
		Destroy(gameObject);
	}

	// Collision handling //

	private void OnTriggerEnter(Collider other)
	{
		// Contact starts a fight only while alive and while the game is not exiting, dying or
		// picking up.
		if( health > 0
			&& game.GameState != CGame.eGameState.EXITING
			&& game.GameState != CGame.eGameState.DYING
			&& game.GameState != CGame.eGameState.PICKINGUP )
		{
			CPlayer player = other.gameObject.GetComponent<CPlayer>();
			if( player != null )
			{
				animator.Play("attack");
				player.enterFight(this);
			}
		}
	}
}
