/*
 * Runs a spike trap through DOWN, RAISING, UP and LOWERING. It first rises 1 s after Awake, moves
 * 2 units/s between -0.395 and 0, stays up 2 s, then waits 2 s down before rising again. In any
 * state but DOWN, a player in the trigger gets enterHazard. Initialize must run first, since
 * FixedUpdate does nothing until it sets active. A pause shifts both timers by its length and
 * stops, then resumes, the slicing sound. The public column, row and spawn flag are read by
 * CGadgetSwitch when it turns the spikes off.
 */
using UnityEngine;


public class CGadgetSpikes : MonoBehaviour
{
	private enum eSpikesState
	{
		DOWN = 0,
		RAISING = 1,
		UP = 2,
		LOWERING = 3
	}

	public SpriteRenderer		surface;
	public Transform			spikeBase;
	public Transform[]			spikes;

	private eSpikesState		spikesState;

	[HideInInspector] public bool allowRandomSpawnOnSwitch;
	[HideInInspector] public int column;
	[HideInInspector] public int row;

	private float				raiseTime;
	private float				lowerTime;

	private bool				paused;
	private float				pauseTime;

	private bool				active;

	private CGame				game;

	private void Awake()
	{
		paused = false;
		pauseTime = 0.0f;

		spikesState = eSpikesState.DOWN;
		spikeBase.localPosition = new Vector3(spikeBase.localPosition.x, -0.395f, spikeBase.localPosition.z);

		// This is set in Awake, so time before Initialize counts toward the first 1 s.
		raiseTime = Time.time + 1.0f;
	}

	public void Initialize(CGame _game)
	{
		active = true;

		game = _game;
		// This uses the same wrapped room index as the floor: room 7 with 5 colors uses index 1.
		surface.color = game.RoomAssetManager.metalAreaFloorColors[(game.CurrentRoom - 1) % game.RoomAssetManager.metalAreaFloorColors.Length];
	}

	private void FixedUpdate()
	{
		if(!active)
		{
			return;
		}

		// These states freeze the trap without shifting its timers, unlike PAUSED below.
		if(game.GameState == CGame.eGameState.DEAD
			|| game.GameState == CGame.eGameState.ROOMSUMMARY
			|| game.GameState == CGame.eGameState.SHOP
			|| game.GameState == CGame.eGameState.IAP
			|| game.GameState == CGame.eGameState.SETTINGS )
		{
			return;
		}

		// Only the first paused step records the start time and stops the sound.
		if( !paused && game.GameState == CGame.eGameState.PAUSED )
		{
			paused = true;
			pauseTime = Time.time;
			game.SoundManager.StopSound(game.SoundManager.soundEventSlicing);
			return;
		}
		else if( paused && game.GameState == CGame.eGameState.PAUSED )
		{
			return;
		}
		else if( paused && game.GameState != CGame.eGameState.PAUSED )
		{
			paused = false;
			// For example, a pause from 10 s to 13 s moves a raiseTime of 11 s to 14 s.
			raiseTime += Time.time - pauseTime;
			lowerTime += Time.time - pauseTime;
			if( spikesState != eSpikesState.DOWN )
			{
				game.SoundManager.PlaySoundIfNotPlaying(game.SoundManager.soundEventSlicing, true);
			}
		}

		// Exactly four spikes are rocked, so the array needs at least four entries. Each one is
		// swung to sin(12t) × 25.5 degrees about Z.
		for( int i = 0; i < 4; ++i )
		{
			Quaternion newRot = Quaternion.Euler(new Vector3(spikes[i].rotation.eulerAngles.x,
															 spikes[i].rotation.eulerAngles.y,
															 Mathf.Sin(Time.time * 12.0f) * 25.5f));
			spikes[i].rotation = newRot;
		}

		switch(spikesState)
		{
			case eSpikesState.DOWN:
				if( Time.time > raiseTime )
				{
					// The slicing sound is not started while the game is exiting.
					if(game.GameState != CGame.eGameState.EXITING)
					{
						game.SoundManager.PlaySoundIfNotPlaying(game.SoundManager.soundEventSlicing, true);
					}
					spikesState = eSpikesState.RAISING;
				}
				break;
			case eSpikesState.RAISING:
				// At 2 units/s, the 0.395 travel takes about 0.2 s.
				spikeBase.localPosition += new Vector3(0.0f, 2.0f * Time.fixedDeltaTime, 0.0f);
				if( spikeBase.localPosition.y > 0.0f )
				{
					spikeBase.localPosition = new Vector3(spikeBase.localPosition.x, 0.0f, spikeBase.localPosition.z);
					spikesState = eSpikesState.UP;
					lowerTime = Time.time + 2.0f;
				}
				break;
			case eSpikesState.UP:
				if( Time.time > lowerTime )
				{
					spikesState = eSpikesState.LOWERING;
				}
				break;
			case eSpikesState.LOWERING:
				spikeBase.localPosition -= new Vector3(0.0f, 2.0f * Time.fixedDeltaTime, 0.0f);
				if( spikeBase.localPosition.y < -0.395f )
				{
					spikeBase.localPosition = new Vector3(spikeBase.localPosition.x, -0.395f, spikeBase.localPosition.z);
					game.SoundManager.StopSound(game.SoundManager.soundEventSlicing);
					spikesState = eSpikesState.DOWN;
					raiseTime = Time.time + 2.0f;
				}
				break;
		}
	}

	private void SpikePlayer(Collider other)
	{
		// Raising, up and lowering all hurt the player.
		if(spikesState != eSpikesState.DOWN)
		{
			CPlayer player = other.gameObject.GetComponent<CPlayer>();
			if( player != null )
			{
				player.enterHazard();
			}
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		SpikePlayer(other);
	}

	/// <summary>
	/// Stay is handled as well, so a player already standing on the trap is hit once the spikes
	/// leave DOWN.
	/// </summary>
	private void OnTriggerStay(Collider other)
	{
		SpikePlayer(other);
	}
}
