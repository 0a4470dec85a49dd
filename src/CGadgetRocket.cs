/*
 * Flies a lobbed rocket: Initialize aims it at an apex 6 units above the midpoint between launch
 * and target. FixedUpdate flies straight to the apex at 16 units/s, snaps onto it, re-aims at the
 * target, and then continues in a straight line until y < -1, when it destroys itself. Movement
 * freezes in menu and dead states. It can hit only after the apex: a living enemy takes 10 damage
 * with recoil, and the rocket leaves gibs and a flash and is destroyed.
 */
using UnityEngine;


public class CGadgetRocket : MonoBehaviour
{
	public Transform			rocket;
	public GameObject			pfbGibs;
	public GameObject			pfbFlash;

	private Transform			xForm;
	private Vector3				dir;

	private CGame				game;

	private Vector3				target;
	private Vector3				apex;

	private bool				atApex;
	private float				speed = 16.0f;

	public void Initialize( CGame _game, Vector3 _target )
	{
		game = _game;

		target = _target;
		xForm = gameObject.transform;
		Vector3 targetDir = Vector3.Normalize(target - xForm.position);
		float apexDist = Vector3.Distance(target, xForm.position) / 2.0f;

		// For a launch at (0,0,0) and a target at (10,0,0), the apex is (5,6,0).
		apex = xForm.position + targetDir * apexDist + new Vector3(0.0f, 6.0f, 0.0f);
		xForm.LookAt(apex);
		dir = xForm.forward;

		atApex = false;
	}

	private void FixedUpdate()
	{
		if( game.GameState != CGame.eGameState.DEAD
			&& game.GameState != CGame.eGameState.PAUSED
			&& game.GameState != CGame.eGameState.ROOMSUMMARY
			&& game.GameState != CGame.eGameState.SHOP
			&& game.GameState != CGame.eGameState.IAP
			&& game.GameState != CGame.eGameState.SETTINGS )
		{
			if(atApex)
			{
				xForm.position += dir * speed * Time.fixedDeltaTime;

				// Past the apex, the rocket keeps the same heading through the target point until
				// it falls below y = -1.
				if( xForm.position.y < -1.0f )
				{
					Destroy(gameObject);
				}
			}
			else
			{
				Vector3 newPos = xForm.position + dir * speed * Time.fixedDeltaTime;

				// If this step would pass the apex, the rocket is placed exactly on it instead of
				// overshooting. At 16 units/s and a 0.02 s step, each move is 0.32.
				if(Vector3.Distance(newPos, xForm.position) > Vector3.Distance(apex, xForm.position))
				{
					atApex = true;
					xForm.position = apex;
					xForm.LookAt(target);
					dir = xForm.forward;
				}
				else
				{
					xForm.position = newPos;
				}
			}

			// This spins the rocket about its own forward axis at 400° per second.
			xForm.Rotate(0.0f, 0.0f, 400.0f * Time.fixedDeltaTime);
		}
	}

	private void CreateGibs()
	{
		GameObject tGO = (GameObject)Instantiate(pfbGibs, gameObject.transform.position, Quaternion.identity);
		CGibTosser gibTosser = tGO.GetComponent<CGibTosser>();
		gibTosser.Initialize(game);

		GameObject flash = (GameObject)Instantiate(pfbFlash, xForm.position, Quaternion.identity);
		flash.GetComponent<CFlash>().Initialize(game.RoomAssetManager.flashSprites[game.CurrentWorld]);
	}

	private void OnTriggerEnter(Collider other)
	{
		// Triggers are ignored on the way up, so enemies under the climb are not hit.
		if(!atApex)
		{
			return;
		}

		CEnemy enemy = other.gameObject.GetComponent<CEnemy>();
		if( enemy != null && enemy.health > 0 )
		{
			enemy.Damage(10, true);

			// Health at or below zero right after Damage means this hit was the kill.
			if(game.isRogue && enemy.health <= 0)
			{
				game.RogueMode.KilledEnemy(enemy);
			}

			CreateGibs();

			Destroy(gameObject);
		}
	}
}
