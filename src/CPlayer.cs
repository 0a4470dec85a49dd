using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The player: walks in through the entrance, runs the tile grid and turns on a swipe, trades blows
/// with enemies, whacks containers open, takes pickups, is hurt by dangers and walks out through an
/// exit. Directions are numbered as the rogue doors: 0 up (+z), 1 right (+x), 2 down (-z), 3 left (-x).
/// </summary>
public class CPlayer : MonoBehaviour
{
	public CGame game;

	public Transform statusXform;
	public Image stickPos;
	public Image stickTarget;
	public GameObject pfbFlash;
	public GameObject pfbWarpFx;
	// Fired by the axe, rockets and pulse pickups: a CProjectile with its axe set, a CGadgetRocket,
	// and a CProjectile with its pulse set.
	public GameObject pfbAxe;
	public GameObject pfbRocket;
	public GameObject pfbPulse;

	// Units per second running, entering and exiting: two tiles a second.
	public float runSpeed = 8.0f;
	// Share of the screen width a finger must travel to turn, at sensitivity low, medium and high.
	public float[] swipeDistances = new float[] { 0.08f, 0.05f, 0.03f };
	// Seconds between the blows of a fight, and the player's damage per blow.
	public float blowInterval = 0.4f;
	public int playerDamage = 3;
	// An enemy's damage per blow by type, EASY to BOSS; a full-health player just outlasts a boss.
	public int[] enemyDamage = new int[] { 1, 2, 2, 3 };
	// Seconds between whacks on a container (also before a chest opens), and the damage of a whack.
	public float whackInterval = 0.3f;
	public int whackDamage = 1;
	// Seconds a switch turns, or a maze exit warps, before play goes on.
	public float pickupDelay = 0.5f;
	// Health given by a health pickup, a third of full health.
	public int healthPickup = 10;
	// Damage of one contact with a hazard (lava, spikes, icicles) and of one projectile.
	public int hazardDamage = 10;
	public int projectileDamage = 5;
	// In the cold, standing still for coldDelay seconds costs 1 health, then 1 more every coldInterval.
	public float coldDelay = 1.5f;
	public float coldInterval = 0.5f;
	// The status bar's place above the player's HUD position, as an enemy's (CEnemy).
	public Vector3 statusOffset = new Vector3(0, 0.2f, 0);

	// Full health is 30: the room summary scales its health bar for 30.
	[HideInInspector]
	public int health = 30;
	[HideInInspector]
	public int maxHealth = 30;
	[HideInInspector]
	public int coins;

	// Tiles are 4 units apart, centred on multiples of 4 in x and z.
	private const float tileSize = 4.0f;
	private static readonly Vector3[] dirs = new Vector3[] { Vector3.forward, Vector3.right, Vector3.back, Vector3.left };

	private bool moving;
	private int turnDir = -1;
	private Vector3 tile;
	private Vector3 exitPos;
	private Vector2 touchStart;
	private float actionTime;
	private float coldTime;
	private float hazardTime = -1;
	private Vector3 hazardTile;
	private int slicks;
	private Transform target;
	private CEnemy fightEnemy;
	private CBreakable breakable;
	private CChest chest;
	private CGadgetSwitch gadgetSwitch;
	private CPickup warpLanding;
	private List<CPickup> warps = new List<CPickup>();

	void Start()
	{
		statusXform.SetParent(game.uiHudPlayerXform);
	}

	// - State machine calls ------------------

	public void OnRogueLoading()
	{
		stop();
	}

	public void OnEntering()
	{
		stop();
		moving = true;
		slicks = 0;
		warpLanding = null;
		// Adventure rooms start at full health with no coins; in rogue mode health carries over.
		if (game.isRogue == false)
		{
			coins = 0;
			health = maxHealth;
		}
		updateStatus();
	}

	public void OnDying()
	{
		// The enemy of a fight the player lost has won it.
		if (fightEnemy != null)
		{
			fightEnemy.winFight();
		}
		stop();
	}

	private void stop()
	{
		moving = false;
		turnDir = -1;
		fightEnemy = null;
		breakable = null;
		chest = null;
		gadgetSwitch = null;
		stickPos.enabled = false;
		stickTarget.enabled = false;
	}

	public void setPosition(Vector3 pos)
	{
		transform.position = pos;
		tile = pos;
	}

	public void SetVecToExit(Vector3 pos)
	{
		exitPos = new Vector3(pos.x, transform.position.y, pos.z);
		transform.LookAt(exitPos);
	}

	public void resetHealth()
	{
		health = maxHealth;
		updateStatus();
	}

	private void updateStatus()
	{
		CStatus status = statusXform.GetComponent<CStatus>();
		status.num.text = health.ToString();
		status.bar.localScale = new Vector3((float)health / (float)maxHealth, 1, 1);
	}

	// - Moving -------------------------------

	/// <summary>
	/// EXITING walks straight to the exit; otherwise the player runs along its facing. A turn along
	/// the same axis, or from a standstill, is taken at once; a turn across waits for the next tile
	/// centre, where the player is snapped onto it.
	/// </summary>
	public void updateMovement()
	{
		float speed = runSpeed;
		if (game.isRogue)
		{
			// The perk is a percentage added to the speed.
			speed *= 1 + game.RogueMode.RankUp.perks[(int)CRogueRankUp.ePerkType.RUN_FASTER].val / 100.0f;
		}
		float step = speed * Time.fixedDeltaTime;
		Vector3 pos = transform.position;

		if (game.GameState == CGame.eGameState.EXITING)
		{
			Vector3 toExit = exitPos - pos;
			transform.position = (toExit.magnitude > step) ? pos + Vector3.Normalize(toExit) * step : exitPos;
		}
		else
		{
			int dir = cardinal(transform.forward);
			if (turnDir >= 0 && (moving == false || turnDir % 2 == dir % 2))
			{
				dir = turnDir;
				turnDir = -1;
				moving = true;
			}
			if (moving)
			{
				// Distance to the next tile centre ahead; 0.01 lets a position a hair past a centre
				// count as on it.
				float along = pos.x * dirs[dir].x + pos.z * dirs[dir].z;
				float ahead = (float)System.Math.Ceiling((along - 0.01f) / tileSize) * tileSize - along;
				if (ahead <= step)
				{
					tile = nearestTile(pos + dirs[dir] * ahead);
					if (turnDir >= 0)
					{
						pos = tile;
						dir = turnDir;
						turnDir = -1;
						step = 0;
					}
				}
				transform.position = pos + dirs[dir] * step;
				transform.rotation = Quaternion.Euler(0, dir * 90, 0);
			}
		}

		statusXform.localPosition = game.GetHudClampedPos(transform.position) + statusOffset;
	}

	/// <summary>
	/// Reads the first finger: stickPos shows where it went down and stickTarget follows it, both
	/// hidden on release. A move past the swipe distance gives a new direction (returns true) and
	/// measures the next swipe from there.
	/// </summary>
	public bool updateRotation()
	{
		bool wasDown = stickPos.enabled;
		Touch touch = (Input.touchCount > 0) ? Input.GetTouch(0) : new Touch { phase = TouchPhase.Ended };
		stickPos.enabled = touch.phase < TouchPhase.Ended;
		stickTarget.enabled = stickPos.enabled;
		if (touch.phase == TouchPhase.Began || (wasDown == false && stickPos.enabled))
		{
			touchStart = touch.position;
			stickPos.transform.position = game.gameCamera.ScreenToWorldPoint(touch.position);
		}
		stickTarget.transform.position = game.gameCamera.ScreenToWorldPoint(touch.position);

		float dx = touch.position.x - touchStart.x;
		float dy = touch.position.y - touchStart.y;
		if (Input.touchCount == 0 || (wasDown || stickPos.enabled) == false ||
			System.Math.Max(System.Math.Abs(dx), System.Math.Abs(dy)) < swipeDistances[game.gameSave.Sensitivity] * Screen.width)
		{
			return false;
		}
		touchStart = touch.position;
		// Screen up is world +z and screen right world +x.
		turnDir = cardinal(new Vector3(dx, 0, dy));
		return true;
	}

	private static int cardinal(Vector3 v)
	{
		if (System.Math.Abs(v.x) > System.Math.Abs(v.z))
		{
			return (v.x > 0) ? 1 : 3;
		}
		return (v.z > 0) ? 0 : 2;
	}

	public void bump(CWall wall)
	{
		if (free())
		{
			moving = false;
			turnDir = -1;
			transform.position = tile;
			game.SoundManager.PlayBoing();
			if (game.GameState == CGame.eGameState.SLIDING)
			{
				game.setState(CGame.eGameState.RUNNING);
			}
		}
	}

	// Free: running or sliding, so able to begin an action, stop or warp.
	private bool free()
	{
		return game.GameState == CGame.eGameState.RUNNING || game.GameState == CGame.eGameState.SLIDING;
	}

	// The tile centre nearest p, at p's height.
	private static Vector3 nearestTile(Vector3 p)
	{
		return new Vector3((float)System.Math.Round(p.x / tileSize) * tileSize, p.y, (float)System.Math.Round(p.z / tileSize) * tileSize);
	}

	// Stops where it is, facing the target, when free to begin an action; the first blow or whack
	// comes after its interval. It stays off the tile centre last passed: the target can be touched
	// only after that tile is left, and going back onto it would set off its hazard, pit or cracked
	// ice again.
	private bool stopAt(Transform _target, float delay)
	{
		if (free() == false)
		{
			return false;
		}
		target = _target;
		actionTime = delay;
		turnDir = -1;
		transform.rotation = Quaternion.Euler(0, cardinal(target.position - transform.position) * 90, 0);
		return true;
	}

	// A swipe toward the target is dropped; any other direction leaves it. A turn across is taken
	// on a tile centre: the player, stopped short of the target's tile, heads back to the centre it
	// last passed and turns there.
	private bool flee()
	{
		int toTarget = cardinal(target.position - transform.position);
		if (turnDir == toTarget)
		{
			turnDir = -1;
			return false;
		}
		if (turnDir % 2 != toTarget % 2)
		{
			transform.rotation = Quaternion.Euler(0, (toTarget + 2) % 4 * 90, 0);
			moving = true;
		}
		return true;
	}

	// Counts the fixed steps down to the next blow or whack; true when it is due.
	private bool nextAction(float interval)
	{
		actionTime -= Time.fixedDeltaTime;
		if (actionTime > 0)
		{
			return false;
		}
		actionTime = interval;
		return true;
	}

	// - Fights -------------------------------

	public void enterFight(CEnemy enemy)
	{
		if (stopAt(enemy.transform, blowInterval))
		{
			fightEnemy = enemy;
			game.setState(CGame.eGameState.FIGHTING);
		}
	}

	/// <summary>
	/// One exchange per interval: the player's blow, then the enemy's. In rogue mode a critical hit
	/// and a chain add to the blow, a leech heals, a block stops the enemy's blow and a counter
	/// strikes back.
	/// </summary>
	public void updateFight()
	{
		if (nextAction(blowInterval) == false)
		{
			return;
		}
		// An enemy killed meanwhile by something else, such as a rocket, ends the fight.
		if (fightEnemy.health <= 0)
		{
			fightEnemy = null;
			game.setState(CGame.eGameState.RUNNING);
			return;
		}
		CRogueRankUp rankUp = game.RogueMode.RankUp;
		int damage = playerDamage;
		if (game.isRogue)
		{
			damage += combatEvent(rankUp.GetCriticalDamage(), "Critical!") + combatEvent(rankUp.CanChain(Random.value), "Chain!");
			heal(combatEvent(rankUp.DidLeech(Random.value), "Leech!"));
		}
		fightEnemy.Damage(damage, true);
		if (wonFight())
		{
			return;
		}

		if (game.isRogue && rankUp.DidBlock(Random.value))
		{
			combatEvent(1, "Block!");
		}
		else
		{
			hurt(enemyDamage[(int)fightEnemy.enemyType], "Slain\nin Battle");
		}
		if (game.isRogue && fightEnemy != null)
		{
			int counter = combatEvent(rankUp.DidCounter(Random.value), "Counter!");
			if (counter > 0)
			{
				fightEnemy.Damage(counter, true);
				wonFight();
			}
		}
	}

	private bool wonFight()
	{
		if (fightEnemy.health > 0)
		{
			return false;
		}
		CEnemy enemy = fightEnemy;
		fightEnemy = null;
		// RUNNING comes before the kill is counted, so a rank-up pause the kill brings returns to it.
		game.setState(CGame.eGameState.RUNNING);
		if (game.isRogue)
		{
			game.RogueMode.KilledEnemy(enemy);
		}
		return true;
	}

	private int combatEvent(int value, string text)
	{
		if (value > 0)
		{
			game.createUiHudMsg(CHudMsg.eUiHudMsgType.COMBAT_EVENT, text, transform.position, value);
		}
		return value;
	}

	public bool fleeFlight()
	{
		if (flee() == false)
		{
			return false;
		}
		fightEnemy.endFight();
		fightEnemy = null;
		return true;
	}

	// - Containers ---------------------------

	public void enterContainer(CBreakable _breakable, CChest _chest)
	{
		if (stopAt((_breakable != null) ? _breakable.transform : _chest.transform, whackInterval))
		{
			breakable = _breakable;
			chest = _chest;
			game.setState(CGame.eGameState.OPENING);
		}
	}

	public void updateContainer()
	{
		if (nextAction(whackInterval) == false)
		{
			return;
		}
		if (breakable != null)
		{
			if (breakable.breakableType == CBreakable.eBreakableType.CASE)
			{
				game.SoundManager.PlayMetalWhack();
			}
			else
			{
				game.SoundManager.PlayCrateWhack();
			}
			if (breakable.Damage(whackDamage) == false)
			{
				return;
			}
			game.SoundManager.StopWhack();
		}
		else if (chest != null)
		{
			chest.Open();
		}
		game.setState(CGame.eGameState.RUNNING);
	}

	public bool fleeContainer()
	{
		if (flee() == false)
		{
			return false;
		}
		game.SoundManager.StopWhack();
		return true;
	}

	// - Pickups ------------------------------

	/// <summary>
	/// Takes the pickup by its type; true when it is taken, and then it is removed (a switch stays
	/// in the room, turned). Warps and the maze exit are used, not taken.
	/// </summary>
	public bool enterPickup(CPickup pickup)
	{
		CSoundManager sound = game.SoundManager;
		Vector3 pos = transform.position;
		string text = "+" + pickup.amount;
		switch (pickup.pickupType)
		{
			case CPickup.ePickupType.COINS:
			case CPickup.ePickupType.CRYSTALS:
			case CPickup.ePickupType.RUBIES:
				if (game.isRogue)
				{
					// Gold scores as it is taken, the summary's gold row.
					game.RogueMode.GetGold(pickup.amount);
					game.RogueMode.GetScore(pickup.amount * game.RogueMode.scoreGoldMultiplier, pos);
					game.createUiHudMsg(CHudMsg.eUiHudMsgType.GOLD, text, pos, pickup.amount);
				}
				else
				{
					coins += pickup.amount;
				}
				sound.PlayCoins();
				break;

			case CPickup.ePickupType.GEM:
				if (game.isRogue)
				{
					game.RogueMode.GetGem(pickup.amount);
					game.createUiHudMsg(CHudMsg.eUiHudMsgType.GEM, text, pos, pickup.amount);
				}
				else
				{
					game.gameSave.Gems += pickup.amount;
				}
				sound.PlayCoins();
				break;

			case CPickup.ePickupType.HEALTH:
				text = "+" + healthPickup;
				heal(healthPickup);
				sound.PlaySound(sound.sfxPickupHealth);
				break;

			case CPickup.ePickupType.AXE:
			case CPickup.ePickupType.ROCKETS:
				// A rocket at each living enemy; one axe at the nearest, as axes break on each other.
				bool axe = (pickup.pickupType == CPickup.ePickupType.AXE);
				CEnemy nearest = null;
				foreach (CEnemy enemy in game.enemies)
				{
					if (enemy != null && enemy.health > 0)
					{
						if (axe == false)
						{
							GameObject rocket = (GameObject)Instantiate(pfbRocket, pos, Quaternion.identity);
							rocket.GetComponent<CGadgetRocket>().Initialize(game, enemy.transform.position);
							game.objects.Add(rocket);
						}
						else if (nearest == null || Vector3.Distance(pos, enemy.transform.position) < Vector3.Distance(pos, nearest.transform.position))
						{
							nearest = enemy;
						}
					}
				}
				if (nearest != null)
				{
					GameObject shot = (GameObject)Instantiate(pfbAxe, pos, Quaternion.identity);
					shot.transform.LookAt(nearest.transform.position);
					CProjectile projectile = shot.GetComponent<CProjectile>();
					projectile.Initialize(game);
					game.projectiles.Add(projectile);
				}
				sound.PlaySound(axe ? sound.soundEventAxeThrow : sound.soundEventRocketLaunch);
				text = axe ? "Axe!" : "Rockets!";
				break;

			case CPickup.ePickupType.PULSE:
				CProjectile pulse = ((GameObject)Instantiate(pfbPulse, pos, Quaternion.identity)).GetComponent<CProjectile>();
				pulse.Initialize(game);
				game.projectiles.Add(pulse);
				sound.PlaySound(sound.soundEventMagicPulse);
				text = "Pulse!";
				break;

			case CPickup.ePickupType.SWITCH:
				gadgetSwitch = pickup.GetComponent<CGadgetSwitch>();
				if (gadgetSwitch.activateSwitch() == false)
				{
					gadgetSwitch = null;
					return false;
				}
				actionTime = pickupDelay;
				game.setState(CGame.eGameState.PICKINGUP);
				sound.PlaySound(sound.soundEventSwitch);
				text = "Switch!";
				break;

			case CPickup.ePickupType.PLAYERWARP1:
			case CPickup.ePickupType.PLAYERWARP2:
			case CPickup.ePickupType.PLAYERWARP3:
				warp(pickup);
				return false;

			case CPickup.ePickupType.MAZEEXIT:
				game.RogueMode.ExitedMaze = true;
				Instantiate(pfbWarpFx, pos, Quaternion.identity);
				sound.PlayWarp(true);
				actionTime = pickupDelay;
				game.setState(CGame.eGameState.PICKINGUP);
				return false;

			case CPickup.ePickupType.LOOT_BOOK:
				game.RogueMode.SpellSelect.GenerateSpell();
				text = "New Spell!";
				sound.PlayCoins();
				break;

			default:
				// The other loot raises a perk.
				text = game.RogueMode.RankUp.GotSpecialPickup(pickup.pickupType);
				sound.PlayCoins();
				break;
		}

		// Popup types share the pickup types' names.
		game.createUiHudPopup((CHudPopup.eUiHudPopupType)System.Enum.Parse(typeof(CHudPopup.eUiHudPopupType), pickup.pickupType.ToString()), text);
		if (pickup.pickupType != CPickup.ePickupType.SWITCH)
		{
			pickup.Uninitialize();
		}
		return true;
	}

	/// <summary>
	/// A turned switch is performed, or a maze exit leads to the next maze, after the pickup delay.
	/// </summary>
	public void updatePickup()
	{
		if (nextAction(0) == false)
		{
			return;
		}
		if (gadgetSwitch != null)
		{
			gadgetSwitch.performSwitch();
			gadgetSwitch = null;
			game.setState(CGame.eGameState.RUNNING);
		}
		else
		{
			game.setState(CGame.eGameState.ROGUE_LOADING);
		}
	}

	public void clearWarps()
	{
		warps.Clear();
	}

	public void addWarp(CPickup warp)
	{
		warps.Add(warp);
	}

	// Moves to the other warp of the same type and leaves along its warpDir.
	private void warp(CPickup from)
	{
		// The first touch of the warp just arrived at is the arrival, not a new warp.
		if (from == warpLanding || free() == false)
		{
			warpLanding = null;
			return;
		}
		foreach (CPickup to in warps)
		{
			if (to != null && to != from && to.pickupType == from.pickupType)
			{
				Instantiate(pfbWarpFx, transform.position, Quaternion.identity);
				Instantiate(pfbWarpFx, to.transform.position, Quaternion.identity);
				game.SoundManager.PlayWarp(true);
				game.createUiHudPopup(CHudPopup.eUiHudPopupType.WARP, "Warp!");
				warpLanding = to;
				setPosition(to.transform.position);
				transform.rotation = Quaternion.Euler(0, cardinal(to.warpDir) * 90, 0);
				moving = true;
				turnDir = -1;
				return;
			}
		}
	}

	private void heal(int amount)
	{
		if (amount > 0)
		{
			health = Mathf.Min(maxHealth, health + amount);
			game.createUiHudMsg(CHudMsg.eUiHudMsgType.HEALTH, "+" + amount, transform.position, amount);
			updateStatus();
		}
	}

	// - Dangers ------------------------------

	// In play: a state where the room is being played and the player can be hurt.
	private bool inPlay()
	{
		CGame.eGameState state = game.GameState;
		return state >= CGame.eGameState.RUNNING && state <= CGame.eGameState.SLIDING && state != CGame.eGameState.PAUSED;
	}

	private void hurt(int amount, string reason)
	{
		if (inPlay() == false)
		{
			return;
		}
		health = Mathf.Max(0, health - amount);
		game.createUiHudMsg(CHudMsg.eUiHudMsgType.DAMAGE_PLAYER, "-" + amount, transform.position, amount);
		game.SoundManager.PlayGrunt();
		updateStatus();
		if (health == 0)
		{
			die(reason);
		}
	}

	private void die(string reason)
	{
		if (game.isRogue)
		{
			game.RogueMode.summaryDeathReason = reason;
		}
		game.setState(CGame.eGameState.DYING);
	}

	private bool fall(string reason)
	{
		if (inPlay() == false)
		{
			return false;
		}
		health = 0;
		game.SoundManager.PlaySound(game.SoundManager.soundEventSplash);
		die(reason);
		return true;
	}

	public bool enterPit()
	{
		return fall("Fell into\na Pit");
	}

	public bool enterIcePit()
	{
		return fall("Fell through\nthe Ice");
	}

	public void enterHazard()
	{
		// Lava calls on entry; spikes and icicles every physics step while the player is inside and
		// they can hurt. A call on the step after one on the same tile (the one nearest the player)
		// goes on with that contact, so only a contact's first step hurts; as each hazard fills its
		// own tile, a call on another tile is another hazard's first contact.
		Vector3 onTile = nearestTile(transform.position);
		if (Time.time - hazardTime > Time.fixedDeltaTime * 1.5f || onTile.x != hazardTile.x || onTile.z != hazardTile.z)
		{
			hurt(hazardDamage, "Caught\nby a Trap");
		}
		hazardTime = Time.time;
		hazardTile = onTile;
	}

	public void enterProjectile()
	{
		hurt(projectileDamage, "Shot\nby a Turret");
	}

	public void enterCold()
	{
		coldTime = 0;
	}

	public void updateCold()
	{
		coldTime = moving ? 0 : coldTime + Time.fixedDeltaTime;
		if (coldTime >= coldDelay)
		{
			coldTime -= coldInterval;
			hurt(1, "Frozen\nStiff");
		}
	}

	public void enterSliding(CIceSlick slick)
	{
		slicks++;
		// SLIDING from ENTERING sets up the adventure doors only.
		CGame.eGameState state = game.GameState;
		if (moving && (state == CGame.eGameState.RUNNING || (state == CGame.eGameState.ENTERING && game.isRogue == false)))
		{
			game.setState(CGame.eGameState.SLIDING);
		}
	}

	public void exitSliding(CIceSlick slick)
	{
		slicks--;
		if (slicks <= 0 && game.GameState == CGame.eGameState.SLIDING)
		{
			game.setState(CGame.eGameState.RUNNING);
		}
	}
}
