/*
 * Timed icicle hazard: the icicles wait at their height, then fall at a fixed speed, with gibs
 * spawned as each lands and a flash on the first one. While a drop is under way and at least one
 * icicle has landed, any player inside the trigger enters a hazard. FixedUpdate runs an
 * UP/DROPPING cycle timed with Time.time. A pause shifts its deadlines by the paused time, so the
 * cycle resumes where it stopped. Initialize must run before the first physics step, since
 * FixedUpdate reads game.
 */
using UnityEngine;

public class CIceDrop : MonoBehaviour {

	private enum eIciclesState{
		UP,
		DROPPING
	}	
	public SpriteRenderer surface;
	public Transform iciclesBase;
	public Transform[] icicles;
	private eIciclesState iciclesState;
	private float dropTime;
	private float stopDropTime;
	private float[] icicleHeights;
	private bool[] dropped;
	private int numDropped;
	public GameObject pfbIceGibs;
	public GameObject pfbIceFlash;
	private bool paused;
	private float pauseTime;
	private CGame game;


	void Awake(){
		paused = false;
		pauseTime = 0;
		iciclesState = eIciclesState.UP;
		// Starting heights are saved so each icicle can be put back at its top position after it
		// lands.
		icicleHeights = new float[icicles.Length];
		dropped = new bool[icicles.Length];
		for (int i = 0; i < icicles.Length; ++i){
			icicleHeights[i] = icicles[i].localPosition.y;
			dropped[i] = false;
		}
		// The first drop is due one second after creation.
		dropTime = Time.time + 1.0f;
		iciclesBase.gameObject.SetActive (true);
	}

	public void Initialize (CGame _game){
		game = _game;
		// The floor sprite and color are picked by room number, wrapping around the arrays; for
		// example, room 7 with 4 tiles gives (7-1)%4 = 2.
		surface.sprite = game.RoomAssetManager.iceAreaFloorTiles [(game.CurrentRoom-1) % game.RoomAssetManager.iceAreaFloorTiles.Length];
		surface.color = game.RoomAssetManager.iceAreaFloorColors [(game.CurrentRoom - 1) % game.RoomAssetManager.iceAreaFloorColors.Length];
	}

	
	void FixedUpdate () {
		// During death, exit or the room summary, the icicles are hidden and the cycle stops
		// advancing.
		if (game.GameState == CGame.eGameState.DEAD || game.GameState == CGame.eGameState.EXITING || game.GameState == CGame.eGameState.ROOMSUMMARY ){
			iciclesBase.gameObject.SetActive (false);
			return;
		}
		if (game.GameState == CGame.eGameState.SHOP || game.GameState == CGame.eGameState.IAP || game.GameState == CGame.eGameState.SETTINGS){
			return;
		}
		if (!paused && game.GameState == CGame.eGameState.PAUSED){
			paused = true;
			pauseTime = Time.time;
			iciclesBase.gameObject.SetActive (false);
			return;
		} else if (paused && game.GameState == CGame.eGameState.PAUSED) {
			return;
		} else if (paused && game.GameState != CGame.eGameState.PAUSED){
			paused = false;
			// Both deadlines move back by the paused time; for example, a pause from 10s to 13s
			// turns a drop due at 11s into one due at 14s.
			dropTime += Time.time - pauseTime;
			stopDropTime += Time.time - pauseTime;
			iciclesBase.gameObject.SetActive (true);
		}

		switch (iciclesState){
		case eIciclesState.UP:
			if (Time.time > dropTime){
				numDropped = 0;
				stopDropTime = Time.time + 1.0f;
				for (int i = 0; i < dropped.Length; ++i){
					dropped[i] = false;
				}
				// A random spin of the base changes where the icicles fall on each drop.
				iciclesBase.Rotate (0, Random.value*360, 0);
				iciclesState = eIciclesState.DROPPING;
			}
			break;
		case eIciclesState.DROPPING:
			for (int i = 0; i < icicles.Length; ++i){
				if (!dropped[i]){
					// Each icicle falls 8 units per second. Once below zero it snaps back to its
					// saved height but stays marked dropped until the next cycle.
					icicles[i].transform.localPosition -= new Vector3(0, 8*Time.fixedDeltaTime, 0);
					if (icicles[i].transform.localPosition.y < 0){
						numDropped++;
						dropped[i] = true;
						icicles[i].transform.localPosition = new Vector3(icicles[i].transform.localPosition.x, icicleHeights[i], icicles[i].transform.localPosition.z);
						GameObject gibsObj = (GameObject) Instantiate (pfbIceGibs, gameObject.transform.position, Quaternion.identity);
						CGibTosser gibs = gibsObj.GetComponent<CGibTosser>();
						gibs.Initialize(game);
						if (numDropped == 1){
							GameObject flashObj = (GameObject) Instantiate (pfbIceFlash, gameObject.transform.position, Quaternion.identity);
							CFlash flash = flashObj.GetComponent<CFlash> ();
							flash.Initialize (game.RoomAssetManager.flashSprites [game.CurrentWorld]);
						}
					}
				}
			}
			// The cycle returns to UP only after every icicle has landed and a second has passed
			// since the drop began. The next drop then follows one second later.
			if (numDropped == icicles.Length && Time.time > stopDropTime){
				dropTime = Time.time + 1.0f;
				iciclesState = eIciclesState.UP;
			}
			break;
		}
	}

	private void SpikePlayer(Collider other) {
		// Damage applies only after at least one icicle has landed in the current drop. It is
		// checked on entry and on every physics step while the player stays inside.
		if (iciclesState == eIciclesState.DROPPING && numDropped > 0){
			CPlayer player = other.gameObject.GetComponent<CPlayer>();
			if (player != null) {
				player.enterHazard();
			}
		}
	}


	void OnTriggerEnter(Collider other) {
		SpikePlayer (other);
	}

	void OnTriggerStay (Collider other) {
		SpikePlayer (other);
	}
}
