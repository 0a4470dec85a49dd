/*
 * Runs a floor switch: activateSwitch moves it from UP to ACTIVATING, after which FixedUpdate
 * spins it. performSwitch sets DOWN without checking the prior state. It then walks
 * game.switchables: each non-null object gets gibs and three flashes, is replaced according to
 * whether it holds spikes, an inner wall or a turret, has its rogue tile record updated, and is
 * deactivated.
 */
using UnityEngine;


public class CGadgetSwitch : MonoBehaviour
{
	public enum eSwitchState
	{
		UP = 0,
		ACTIVATING = 1,
		DOWN = 2
	}

	public Transform					model;
	[HideInInspector] public eSwitchState		switchState;

	public GameObject					pfbGibs;
	public GameObject					pfbFlash;

	private CGame						game;

	public void Initialize( CGame _game )
	{
		game = _game;
		switchState = eSwitchState.UP;
	}

	private void CreateFx( Vector3 pos )
	{
		GameObject tGO = (GameObject)Instantiate(pfbGibs, pos, Quaternion.identity);
		CGibTosser gibTosser = tGO.GetComponent<CGibTosser>();
		gibTosser.Initialize(game);

		for( int i = 0; i < 3; ++i )
		{
			// Flashes are scattered up to 1 unit horizontally and 1.5 to 2.5 units above the
			// object.
			Vector3 flashPos = new Vector3(pos.x + Random.Range(-1.0f, 1.0f), pos.y + Random.Range(1.5f, 2.5f), pos.z + Random.Range(-1.0f, 1.0f));
			GameObject flash = (GameObject)Instantiate(pfbFlash, flashPos, Quaternion.identity);
			flash.GetComponent<CFlash>().Initialize(game.RoomAssetManager.flashSprites[game.CurrentWorld]);
		}
	}

	public bool activateSwitch()
	{
		if( switchState == eSwitchState.UP )
		{
			switchState = eSwitchState.ACTIVATING;
			// True is returned only on the UP-to-ACTIVATING change; later calls return false.
			return true;
		}
		return false;
	}

	public void performSwitch()
	{
		switchState = eSwitchState.DOWN;

		for( int i = 0; i < game.switchables.Count; ++i )
		{
			GameObject go = game.switchables[i];
			// Null entries in switchables are skipped.
			if( go != null )
			{
				CreateFx(go.transform.position);
				
				CGadgetSpikes spikes = go.GetComponent<CGadgetSpikes>();

				if(spikes != null)
				{
					// Rogue mode uses the spawn flag directly to choose a floor with a random tile
					// object or a plain floor. Outside rogue mode, the flag also needs a 50% roll.
					if(game.isRogue)
					{
						if(spikes.allowRandomSpawnOnSwitch)
						{
							game.RogueMode.CreateFloorWithRandomTileObject("editorBlank", spikes.column, spikes.row);
						}
						else
						{
							game.CreateFloor(go.transform.position, false);
						}

						// The tile is cleared and no longer marked switchable.
						game.RogueMode.SetCurrentTileBlank(spikes.column, spikes.row);
						game.RogueMode.currentRogueRoom.tiles[spikes.column, spikes.row].isSwitchable = false;
					}
					else
					{
						game.CreateFloor(go.transform.position, spikes.allowRandomSpawnOnSwitch && Random.value > 0.5f);
					}
				}
				else
				{
					CWall innerWall = go.GetComponent<CWall>();

					if( innerWall != null )
					{
						if(game.isRogue)
						{
							// A wall that makes floor gets a plain floor or one with a random
							// object. Otherwise, the spawn flag turns the tile into a CASE
							// breakable with 3 health. With neither, nothing replaces it.
							if( innerWall.createFloorOnSwitchOff )
							{
								if(innerWall.allowRandomSpawnOnSwitch)
								{
									game.RogueMode.CreateFloorWithRandomTileObject("editorBlank", innerWall.column, innerWall.row);
								}
								else
								{
									game.CreateFloor(go.transform.position, false);
								}
							}
							else if(innerWall.allowRandomSpawnOnSwitch)
							{
								game.RogueMode.currentRogueRoom.tiles[innerWall.column, innerWall.row].breakableType = CBreakable.eBreakableType.CASE;
								game.RogueMode.currentRogueRoom.tiles[innerWall.column, innerWall.row].health = 3;
								game.RogueMode.AddTileObjects(innerWall.column, innerWall.row);
							}

							game.RogueMode.SetCurrentTileBlank(innerWall.column, innerWall.row);
							game.RogueMode.currentRogueRoom.tiles[innerWall.column, innerWall.row].isSwitchable = false;
						}
						else
						{
							// One roll is shared by the floor branch and the inner random-spawn
							// branch.
							bool allowRandomSpawn = innerWall.allowRandomSpawnOnSwitch && Random.value > 0.5f;
							if(innerWall.createFloorOnSwitchOff)
							{
								game.CreateFloor(go.transform.position, allowRandomSpawn);
							}
							else if(allowRandomSpawn)
							{
								game.CreateRandomSpawnInner(go.transform.position);
							}
						}
					}
					else
					{
						// The turret is looked up in children. Outside rogue mode, it is only
						// deactivated.
						CTurret turret = go.GetComponentInChildren<CTurret>();
						if(turret != null && game.isRogue)
						{
							game.RogueMode.SetCurrentTileBlank(turret.column, turret.row);
							game.RogueMode.currentRogueRoom.tiles[turret.column, turret.row].isSwitchable = false;
						}
					}
				}

				// Every switchable is deactivated after any replacement has been created.
				go.SetActive(false);
			}
		}
	}

	private void FixedUpdate()
	{
		if(switchState == eSwitchState.ACTIVATING)
		{
			// Time.deltaTime inside FixedUpdate equals the fixed step, so this spins at 200° per
			// second about Y until performSwitch sets DOWN.
			gameObject.transform.Rotate(0.0f, 200.0f * Time.deltaTime, 0.0f);
		}
	}
}
