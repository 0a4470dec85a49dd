/*
 * Drives one projectile whose kind is set by which child transforms are assigned: axe, pulse, or
 * neither (arrows and plain projectiles, which are the ones that hurt the player). Initialize must
 * run before the first physics step or trigger, because FixedUpdate and OnTriggerEnter read the
 * game reference and cached transform it sets. Non-pulse projectiles fly straight and are
 * destroyed by what they hit, while a pulse stays put, grows and spins its rings until it expires.
 * Hits spawn gibs and a world-specific flash through CreateGibs.
 */
using UnityEngine;

public class CProjectile : MonoBehaviour {

	public Transform axe;
	public Transform arrow;
	public Transform pulse;
	public Transform ring1;
	public Transform ring2;

	public GameObject pfbGibs;
	public GameObject pfbFlash;

	public SpriteRenderer spriteRenderer;

	private Transform		xForm;
	private Vector3			dir;
	/// <summary>
	/// Units per second; Initialize raises it to 16 for axes (10 × 1.6).
	/// </summary>
	private float			speed = 10f;
	/// <summary>
	/// Read only by the pulse branch; other projectiles live until they hit something.
	/// </summary>
	private float			expireTime;
	private CGame			game;

	// Use this for initialization
	public void Initialize(CGame _game) {

		game			= _game;
		xForm			= gameObject.transform;	

		// Travel direction is captured once, so the Y spin given to plain projectiles later turns
		// the object without bending its path.
		dir				= xForm.forward;
		expireTime		= Time.time + 0.6f;

		if (axe != null) {
			speed			*= 1.6f;
		} 

		// Only plain projectiles take their sprite from the per-world table, so spriteRenderer
		// must be assigned on those.
		if (arrow == null && axe == null && pulse == null) {
			spriteRenderer.sprite = game.RoomAssetManager.projectileSprites[game.CurrentWorld];
		}
	}

	void	FixedUpdate() {
		// Movement freezes in these states, but pulse expiry uses Time.time, so a pulse paused
		// past its expiry vanishes on the first resumed step.
		if (game.GameState == CGame.eGameState.DEAD || 
			game.GameState == CGame.eGameState.PAUSED || 
			game.GameState == CGame.eGameState.ROOMSUMMARY ||
			game.GameState == CGame.eGameState.SHOP  ||
			game.GameState == CGame.eGameState.IAP  ||
			game.GameState == CGame.eGameState.SETTINGS) {
			return;
		}

		if (pulse == null) 
		{
			xForm.position += (dir * speed * Time.fixedDeltaTime);

			if (arrow != null) {
				arrow.Rotate (0, 0, 300 * Time.fixedDeltaTime);
			} else if (axe != null) {
				axe.Rotate (0, 0, 300 * Time.fixedDeltaTime);
			} else {
				xForm.Rotate(0, 200 * Time.fixedDeltaTime, 0);
			}
		}
		else {
			// expires after short time
			if (Time.time > expireTime) {
				Destroy (gameObject);
				return;
			}
			else {
				// Scale grows 8.4 units per second; at a 0.02 step each update adds 0.168, about 5
				// over the 0.6 second life.
				float scale = xForm.localScale.x + (14 * 0.6f * Time.fixedDeltaTime);
				xForm.localScale = new Vector3 (scale, scale, scale);
				ring1.Rotate (0, 0, 100 * Time.fixedDeltaTime);
				ring2.Rotate (0, 0, -100 * Time.fixedDeltaTime);
			}
		}
	}

	void CreateGibs(Vector3 pos) {
		GameObject gibs = (GameObject) Instantiate (pfbGibs, pos, Quaternion.identity);
		CGibTosser tosser = gibs.GetComponent <CGibTosser>();
		tosser.Initialize (game);

		GameObject flash = (GameObject) Instantiate (pfbFlash, pos, Quaternion.identity);
		CFlash flashScript = flash.GetComponent <CFlash>();
		flashScript.Initialize (game.RoomAssetManager.flashSprites[game.CurrentWorld]);
	}

	void OnTriggerEnter(Collider other)
	{
		if (axe != null) {
			CProjectile proj = other.gameObject.GetComponent<CProjectile>();
			if (proj != null) {
				game.SoundManager.PlaySound(game.SoundManager.soundEventAxeHit, false);
				Destroy (gameObject);
				return;
			}
			CEnemy enemy = other.gameObject.GetComponent<CEnemy>();
			// The health check stops an already dead enemy from absorbing the axe; health is
			// reread after Damage to choose gibs or a kill.
			if (enemy != null && enemy.health >0) {
				enemy.Damage(5, true);
				if (enemy.health > 0) {
					CreateGibs(xForm.position);
					game.SoundManager.PlaySound(game.SoundManager.soundEventEnemyHit, false);
				} else {
					// Kills are reported only in rogue mode.
					if (game.isRogue) {
						game.RogueMode.KilledEnemy(enemy);
					}
				}

				Destroy (gameObject);
				return;
			}
			CBreakable breakable = other.gameObject.GetComponent<CBreakable>();
			if (breakable != null && breakable.health >0) {
				breakable.Damage (5);
				CreateGibs(xForm.position);
				Destroy (gameObject);
				return;
			}

		} else if (pulse != null) {
			// spell pulse ignores other projectiles
			CProjectile proj = other.gameObject.GetComponent<CProjectile>();
			if (proj != null) {
				return;
			}
			CEnemy enemy = other.gameObject.GetComponent<CEnemy>();
			if (enemy != null && enemy.health >0) {
				// The pulse is not destroyed here, so one pulse can hit several enemies in turn.
				enemy.Damage (10, true);

				if (enemy.health > 0) {
					CreateGibs(other.gameObject.transform.position + Vector3.up);
					game.SoundManager.PlaySound(game.SoundManager.soundEventEnemyHit, false);
				} else {
					if (game.isRogue) {
						game.RogueMode.KilledEnemy(enemy);
					}
				}

				return;
			}
			CBreakable breakable = other.gameObject.GetComponent<CBreakable>();
			if (breakable != null && breakable.health >0) {
				breakable.Damage (5);
				if (breakable.health > 0) {
					CreateGibs(other.gameObject.transform.position + Vector3.up);
				}

				return;
			}
		}
		else {
			// Arrows and plain projectiles land here and damage only the player.
			CPlayer player = other.gameObject.GetComponent<CPlayer>();
			if (player != null) {
				player.enterProjectile();
				CreateGibs(xForm.position);
				Destroy (gameObject);
				return;
			}
			else {
				// acid twisters are destroyed by axes and pulses
				CProjectile proj = other.gameObject.GetComponent<CProjectile>();
				// Other projectiles pass through unless they are axes or pulses.
				if (proj != null) {
					if (proj.axe != null ||
						proj.pulse != null)
					{
						CreateGibs(xForm.position);
						Destroy (gameObject);
						return;
					}
				}
			}
		}
				
		// fireballs and twisters go away when they hit walls
		if (pulse == null) {
			CWall wall = other.gameObject.GetComponent<CWall> ();
			if (wall != null) {
				CreateGibs (xForm.position);
				if (axe != null) {
					game.SoundManager.PlaySound (game.SoundManager.soundEventAxeHit, false);
				}
				Destroy (gameObject);
				return;
			} 
			else {
				triggerEnter trigger = other.gameObject.GetComponent<triggerEnter> ();
				if (trigger != null) {
					Destroy (gameObject);
					return;
				}
				triggerExit triggerex = other.gameObject.GetComponent<triggerExit> ();
				if (triggerex != null) {
					Destroy (gameObject);
					return;
				}
			}
		}

	}
} // END MonoBehaviour
