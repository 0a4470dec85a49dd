/*
 * Runs a lava pit whose two floor flaps cycle through closed, opening, open and closing on timers,
 * and swallows a player who touches it while open is set. Initialize must supply the game before
 * the first FixedUpdate, which reads its state. Timers shift forward by the time spent paused, so
 * a pause does not use up wait time. After a catch, the pit stays in GOTPLAYER and, during the
 * dying state, drags the player toward the target and spawns splash effects.
 */
using System;
using UnityEngine;

public class CPit : MonoBehaviour
{
	public enum ePitState
	{
		CLOSED,
		OPENING,
		OPEN,
		CLOSING,
		GOTPLAYER
	}
	
	public Transform target;
	public Transform floorTopLeft;
	public Transform floorTopRight;
	
	public SpriteRenderer lava;

	public GameObject pfbSplash;

	ePitState pitState;

	float openTime;
	float closeTime;

	Transform playerXform;
	Vector3 vecToTarget;
	
	/// <summary>
	/// True while the floor is open far enough to swallow; set within 70 degrees of open and
	/// cleared within 20 degrees of closed.
	/// </summary>
	bool open;

	bool paused;
	float pauseTime;

	Vector3 topLeftOpen 	= new Vector3 (0f, 0f, -90f);
	Vector3 topLeftClosed 	= new Vector3 (0f, 0f, 0f);
	Vector3 topRightOpen 	= new Vector3 (0f, 0f, 90f);
	Vector3 topRightClosed 	= new Vector3 (0f, 0f, 0f);

	CGame game;

	float gotPlayerFxDelay;
	bool createdGotPlayerFx;

	void Awake ()
	{
		open = false;

		paused = false;
		pauseTime = 0f;

		pitState = ePitState.CLOSED;
		// The first opening comes one second after the pit is created.
		openTime = Time.time + 1f;
	}

	public void Initialize (CGame _game)
	{
		game = _game;

		// set floor sprite and colour, cycle through alts
		Sprite spriteLeft;
		Sprite spriteRight;
		// Rooms start at 1, so room n uses index n - 1; the else branch wraps with modulo, so with
		// 4 sprites room 6 uses index 5 % 4 = 1.
		if (game.CurrentRoom <= game.RoomAssetManager.lavaAreaFloorTiles.Length) {
			// Use unique asset
			spriteLeft = game.RoomAssetManager.lavaAreaFloorTilesA [game.CurrentRoom - 1];
			spriteRight = game.RoomAssetManager.lavaAreaFloorTilesB [game.CurrentRoom - 1];
		} else {
			// Reuse unique asset
			spriteLeft = game.RoomAssetManager.lavaAreaFloorTilesA [(game.CurrentRoom - 1) % game.RoomAssetManager.lavaAreaFloorTilesA.Length];
			spriteRight = game.RoomAssetManager.lavaAreaFloorTilesB [(game.CurrentRoom - 1) % game.RoomAssetManager.lavaAreaFloorTilesB.Length];
		}
		floorTopLeft.FindChild ("floor").gameObject.GetComponent<SpriteRenderer> ().sprite = spriteLeft;
		floorTopRight.FindChild ("floor").gameObject.GetComponent<SpriteRenderer> ().sprite = spriteRight;

		Color floorColor;
		if (game.CurrentRoom <= game.RoomAssetManager.lavaAreaFloorColors.Length) {
			// Use unique asset
			floorColor = game.RoomAssetManager.lavaAreaFloorColors [game.CurrentRoom - 1];
		} else {
			// Reuse unique asset
			floorColor = game.RoomAssetManager.lavaAreaFloorColors [(game.CurrentRoom - 1) % game.RoomAssetManager.lavaAreaFloorColors.Length];
		}
		floorTopLeft.FindChild ("floor").gameObject.GetComponent<SpriteRenderer> ().color = floorColor;
		floorTopRight.FindChild ("floor").gameObject.GetComponent<SpriteRenderer> ().color = floorColor;
	}

	void FixedUpdate ()
	{
		// Don't do anything if paused
		// Pause all internal timers
		if (game.GameState == CGame.eGameState.DEAD || game.GameState == CGame.eGameState.ROOMSUMMARY || game.GameState == CGame.eGameState.SHOP || game.GameState == CGame.eGameState.IAP || game.GameState == CGame.eGameState.SETTINGS) {
			return;
		} else if (!paused && game.GameState == CGame.eGameState.PAUSED) {
			paused = true;
			pauseTime = Time.time;
			return;
		} else if (paused && game.GameState == CGame.eGameState.PAUSED) {
			return;
		} else if (paused && game.GameState != CGame.eGameState.PAUSED) {
			paused = false;
			// Both timers move forward by the pause length, so a 3 second pause delays the next
			// open or close by 3 seconds.
			openTime += Time.time - pauseTime;
			closeTime += Time.time - pauseTime;
		}

		switch (pitState) {
		case ePitState.CLOSED:
			if (Time.time > openTime) {
				pitState = ePitState.OPENING;
			}
			break;

		case ePitState.OPENING:
			float angle = Quaternion.Angle (floorTopLeft.rotation, Quaternion.Euler (topLeftOpen));
			// Flags open once within 70 degrees of open, before the flaps finish turning.
			if (!open && angle < 70f) {
				// Half open
				open = true;
			} else if (angle < 0.5f) {
				// Within half a degree, the flaps snap exactly open and the pit stays open for two
				// seconds.
				floorTopLeft.rotation = Quaternion.Euler (topLeftOpen);
				floorTopRight.rotation = Quaternion.Euler (topRightOpen);
				closeTime = Time.time + 2f;
				pitState = ePitState.OPEN;
			} else {
				// Each step covers a 10 × fixedDeltaTime fraction of the remaining turn, so the
				// flaps ease out and slow near the end; closing uses half that rate.
				floorTopLeft.rotation = Quaternion.Lerp (floorTopLeft.rotation, Quaternion.Euler (topLeftOpen), 10f * Time.fixedDeltaTime);
				floorTopRight.rotation = Quaternion.Lerp (floorTopRight.rotation, Quaternion.Euler (topRightOpen), 10f * Time.fixedDeltaTime);
			}
			break;

		case ePitState.OPEN:
			if (Time.time > closeTime) {
				pitState = ePitState.CLOSING;
			}
			break;

		case ePitState.CLOSING:
			angle = Quaternion.Angle (floorTopLeft.rotation, Quaternion.Euler (topLeftClosed));
			if (open && angle < 20f) {
				// Mostly closed
				open = false;
			} else if (angle < 0.5f) {
				floorTopLeft.rotation = Quaternion.Euler (topLeftClosed);
				floorTopRight.rotation = Quaternion.Euler (topRightClosed);
				// After snapping shut, the pit waits two seconds before opening again.
				openTime = Time.time + 2f;
				pitState = ePitState.CLOSED;
			} else {
				floorTopLeft.rotation = Quaternion.Lerp (floorTopLeft.rotation, Quaternion.Euler (topLeftClosed), 5f * Time.fixedDeltaTime);
				floorTopRight.rotation = Quaternion.Lerp (floorTopRight.rotation, Quaternion.Euler (topRightClosed), 5f * Time.fixedDeltaTime);
			}
			break;

		case ePitState.GOTPLAYER:
			// Wait for player death flow to call stop
			if (game.GameState == CGame.eGameState.DYING) {

				// Delay splash fx a little
				if (!createdGotPlayerFx && Time.time > gotPlayerFxDelay) {
					// The flag limits the splash to a single spawn, 0.3 seconds after the catch.
					createdGotPlayerFx = true;
					createGotPlayerFx ();
				}

				// vecToTarget was normalized on entry, so the player moves along that fixed
				// direction at 8 units per second.
				playerXform.position += vecToTarget * 8f * Time.fixedDeltaTime;
			}
			break;
		}
	}

	void createGotPlayerFx ()
	{
		// Three splashes appear 3 to 6 units above the target and up to 1 unit off on each
		// horizontal axis, each using the current world's flash sprite.
		for (int i = 0; i < 3; i++) {
			Vector3 pos = new Vector3 (target.position.x + UnityEngine.Random.Range (-1f, 1f), target.position.y + UnityEngine.Random.Range (3f, 6f), target.position.z + UnityEngine.Random.Range (-1f, 1f));
			GameObject obj = (GameObject)Instantiate (pfbSplash, pos, Quaternion.identity);
			obj.GetComponent<CFlash > ().Initialize (game.RoomAssetManager.flashSprites [game.CurrentWorld]);
		}
	}

	void OnTriggerEnter (Collider other)
	{
		// A catch needs open set, no player already held and enterPit agreeing; a refused player
		// is tried again on every stay.
		if (open && pitState != ePitState.GOTPLAYER) {
			CPlayer player = other.gameObject.GetComponent<CPlayer> ();

			if (player != null && player.enterPit ()) {
				createdGotPlayerFx = false;
				gotPlayerFxDelay = Time.time + 0.3f;

				playerXform = other.gameObject.transform;
				vecToTarget = Vector3.Normalize (target.position - playerXform.position);
				pitState = ePitState.GOTPLAYER;
			}
		}
	}

	void OnTriggerStay (Collider other)
	{
		// Repeating the check while the player stays means someone already standing on the flaps
		// when they open is still caught.
		if (open && pitState != ePitState.GOTPLAYER) {
			CPlayer player = other.gameObject.GetComponent<CPlayer> ();
			
			if (player != null && player.enterPit ()) {
				createdGotPlayerFx = false;
				gotPlayerFxDelay = Time.time + 0.3f;

				playerXform = other.gameObject.transform;
				vecToTarget = Vector3.Normalize (target.position - playerXform.position);
				pitState = ePitState.GOTPLAYER;
			}
		}
	}
}
