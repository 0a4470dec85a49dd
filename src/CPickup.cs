/*
 * Spins pickups, pulses the warp and exit sprites, and decides what a touching player receives.
 * Coin, crystal and ruby amounts are rolled at touch time, and rogue mode scales them by the
 * PICKUPS_AMOUNT perk; gems may roll a triple collect. In rogue mode, a taken pickup other than a
 * player warp is also cleared from the current room's tile grid.
 */
using System;
using UnityEngine;

public class CPickup : MonoBehaviour
{
	public enum ePickupType
	{
		NONE,			// 0
		HEALTH,			// 1
		COINS,			// 2
		CRYSTALS,		// 3
		AXE,			// 4
		ROCKETS,		// 5
		SWITCH,			// 6
		RUBIES,			// 7
		PULSE,			// 8
		PLAYERWARP1,	// 9
		PLAYERWARP2,	// 10
		PLAYERWARP3,	// 11
		MAZEEXIT,		// 12
		GEM,			// 13
		LOOT_HELM,			// 14
		LOOT_STAFF,			// 15
		LOOT_SHIELDLOW,		// 16
		LOOT_SHIELDMEDIUM,	// 17
		LOOT_SHIELDHIGH,	// 18
		LOOT_SWORDLOW,		// 19
		LOOT_SWORDMEDIUM,	// 20
		LOOT_SWORDHIGH,		// 21
		LOOT_BOOK		// 22
	}

	public ePickupType pickupType;
	public int amount;
	public Transform scaleSprite1;
	public Transform scaleSprite2;

	// Warping pickup
	[HideInInspector]public Vector3 warpDir;
	[HideInInspector]public int column;
	[HideInInspector]public int row;

	float scaleSpriteDefault;

	// Awakes only called when activeSelf
	void Awake ()
	{
		// The default scale is captured only for the warp and exit types, the only ones that pulse
		// in FixedUpdate.
		if (pickupType == ePickupType.PLAYERWARP1 || pickupType == ePickupType.PLAYERWARP2 || pickupType == ePickupType.PLAYERWARP3 || pickupType == ePickupType.MAZEEXIT) {
			scaleSpriteDefault = scaleSprite1.localScale.x;
		}
	}

	void FixedUpdate ()
	{
		// Rotate pickup
		if (pickupType != ePickupType.CRYSTALS && pickupType != ePickupType.SWITCH) {
			gameObject.transform.Rotate (0f, 200f * Time.fixedDeltaTime, 0f);
		}

		// Pulse if warping pickup
		if (pickupType == ePickupType.PLAYERWARP1 || pickupType == ePickupType.PLAYERWARP2 || pickupType == ePickupType.PLAYERWARP3 || pickupType == ePickupType.MAZEEXIT) {
			// The scale swings 0.25 either side of the default, so a default of 1 ranges from 0.75
			// to 1.25.
			float scale = scaleSpriteDefault + Mathf.Sin (Time.time * 10f) * 0.25f;
			Vector3 scaleVec = new Vector3 (scale, scale, scale);
			scaleSprite1.localScale = scaleVec;
			scaleSprite2.localScale = scaleVec;
		}
	}

	public void Uninitialize ()
	{
		Destroy (gameObject);
	}

	void OnTriggerEnter (Collider other)
	{
		CPlayer player = other.gameObject.GetComponent<CPlayer> ();

		// Don't interact with pickups if paused
		if (player != null && player.game.GameState == CGame.eGameState.PAUSED) {
			return;
		}

		if (player != null && player.game.GameState != CGame.eGameState.EXITING && player.game.GameState != CGame.eGameState.DYING) {

			// Coins, crystals and rubies have a small chance to give a larger amount
			// Gems give extra collects based on chance
			if (pickupType == ePickupType.COINS || pickupType == ePickupType.CRYSTALS || pickupType == ePickupType.RUBIES) {
				// One touch in ten gives the large amount. The perk value is a percentage, so val
				// 20 turns the rogue 75 into 75 + 15 = 90.
				if (UnityEngine.Random.value < 0.1) {
					if (player.game.isRogue) {
						amount = 75;

						// Improve amount by perk
						float perkMod = player.game.RogueMode.RankUp.perks [(int)CRogueRankUp.ePerkType.PICKUPS_AMOUNT].val / 100f;
						amount += (int)(amount * perkMod);
					} else {
						amount = 250;
					}
				} else {
					if (player.game.isRogue) {
						int lowVal = 8;
						int highVal = 20;

						// Improve amount by perk
						float perkMod = player.game.RogueMode.RankUp.perks [(int)CRogueRankUp.ePerkType.PICKUPS_AMOUNT].val / 100f;
						// The low bound grows by a tenth of the perk value and the high bound by
						// its percentage. For example, val 50 gives Range(13, 30); since the
						// integer upper bound is exclusive, the result is 13 to 29.
						lowVal += (int)(10 * perkMod);
						highVal += (int)(highVal * perkMod);
						amount = UnityEngine.Random.Range (lowVal, highVal);
					} else {
						// Outside rogue mode, amounts are multiples of ten from 80 to 140.
						amount = UnityEngine.Random.Range (8, 15) * 10;
					}
				}
			} else if (pickupType == ePickupType.GEM) {
				amount = 1;
				if (player.game.isRogue) {
					float chanceRand = player.game.RogueMode.ChanceOfSpecialPickup;

					// Improve chance by perk
					chanceRand += player.game.RogueMode.RankUp.perks [(int)CRogueRankUp.ePerkType.PICKUPS_AMOUNT].val / 300f;
					if (UnityEngine.Random.value < chanceRand) {
						amount = 3;
					}
				}
			}

			bool canRemove = player.enterPickup (this);
			// The tile is cleared only when enterPickup reports the pickup can be removed, using
			// the column and row stored on this pickup.
			if (player.game.isRogue && canRemove && pickupType != ePickupType.PLAYERWARP1 && pickupType != ePickupType.PLAYERWARP2 && pickupType != ePickupType.PLAYERWARP3) {
				player.game.RogueMode.currentRogueRoom.tiles [this.column, this.row].pickupType = CPickup.ePickupType.NONE;
			}
		}
	}
}
