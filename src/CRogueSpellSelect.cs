/*
 * Shows the player's saved start spells as a horizontal row of UI objects, lets the player pick
 * one, and applies its perks to the rank-up perks when it is used. Initialize builds the row from
 * the game save and snapshots the perk pool, which GenerateSpell draws three random perks from.
 * GenerateSpell and UseSpell re-lay the row and write the spell list back to the save.
 * UpdateSpellSelect is meant to run every frame and drives touch-drag scrolling with momentum
 * through a ten-slot velocity ring buffer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class CRogueSpellSelect : MonoBehaviour {

	public GameObject pfbSpell;
	public Text[] descText;
	public RectTransform spellsXform;
	public Text[] gemsText;
	public Text[] goldText;

	[HideInInspector] public List<CRogueSpell> spells;
	[HideInInspector] public CRogueSpell currentSpell;
	/// <summary>
	/// Snapshot of the rank-up perk pool taken once in Initialize; GenerateSpell draws from a fresh
	/// copy each call, so the snapshot itself is never depleted.
	/// </summary>
	private List<int> basePerks;
	private CRogueRankUp rankUp;

	/// <summary>
	/// Horizontal gap between neighbouring spell objects; it also sets the scroll limits in
	/// ScrollMap.
	/// </summary>
	private float uiSpellOffset = 12.5f;
	private CGame game;

	// Scrolling support
	private bool scrolling = false;
	private Vector3 scrollPos;
	private float scrollVelocity = 0.0f;
	private bool scrollIsNew = false;
	private int scrollVelocityIndex = 0;
	/// <summary>
	/// Ring buffer of the last ten drag samples, averaged on release to give the glide speed.
	/// </summary>
	private float[] scrollVelocities;

	/// <summary>
	/// Must run before any other method here, since they all rely on game, rankUp, spells or
	/// basePerks being set.
	/// </summary>
	public void Initialize( CGame _game ) {
		game = _game;

		rankUp = game.RogueMode.RankUp;

		CGameSave save = game.gameObject.GetComponent<CGameSave>();

		// Initialize spells from game save
		spells = new List<CRogueSpell>();
		for( int i = 0; i < save.spells.Count; i++ ) {
			addSpellObject( save.spells[i] );
		}
		sortSpellObjects();

		// Store the perks
		basePerks = new List<int>();
		for( int i = 0; i < rankUp.availablePerks.Count; i++ ) {
			basePerks.Add( rankUp.availablePerks[i] );
		}
	}

	/// <summary>
	/// The object is parented under spellsXform at its origin; its real slot in the row is set only
	/// when sortSpellObjects runs.
	/// </summary>
	private void addSpellObject( CGameSave.CSaveSpell spell ) {
		GameObject newObj = Object.Instantiate( pfbSpell );
		RectTransform xform = newObj.GetComponent<RectTransform>();
		xform.SetParent( spellsXform.gameObject.transform );
		xform.anchoredPosition3D = Vector3.zero;
		xform.localRotation = Quaternion.identity;
		CRogueSpell rogueSpell = newObj.GetComponent<CRogueSpell>();

		rogueSpell.Initialize( game, this, spell );

		spells.Add( rogueSpell );
	}

	/// <summary>
	/// Positions follow list order: with a spacing of 12.5, the third spell (index 2) sits at x =
	/// 25.
	/// </summary>
	public void sortSpellObjects() {
		for( int i = 0; i < spells.Count; i++ ) {
			GameObject obj = spells[i].gameObject;
			RectTransform xform = obj.GetComponent<RectTransform>();
			xform.anchoredPosition3D = new Vector3( ( uiSpellOffset * ( float )i ), 0, 0 );
		}
	}

	/// <summary>
	/// Builds a three-perk spell from the perk pool, then adds, lays out and saves it.
	/// </summary>
	public void GenerateSpell() {
		Debug.Log( "GenerateSpell()" );

		// Store the base perks
		List<int> availablePerks = new List<int>();
		for( int i = 0; i < basePerks.Count; i++ ) {
			availablePerks.Add( basePerks[i] );
		}

		CGameSave.CSaveSpell newSpell = new CGameSave.CSaveSpell();
		newSpell.perks = new List<CGameSave.CSaveSpellPerk>();

		// Choose 3 random perks
		for( int i = 0, l = 3; i < l; i++ ) {
			CGameSave.CSaveSpellPerk newPerk = new CGameSave.CSaveSpellPerk();

			// Select a random perk
			int rando = Random.Range( 0, availablePerks.Count );
			int val = availablePerks[rando];
			availablePerks.RemoveAt( rando );

			// Then store its antagonist (stand against in place of)
			if( rankUp.perks[val].type == CRogueRankUp.ePerkType.CRITICAL_CHANCE && !availablePerks.Contains( ( int )CRogueRankUp.ePerkType.CRITICAL_AMOUNT ) ) {
				// Drawing a chance perk puts its amount partner into the pool for the later draws
				// if it is missing; pool entries are used both as indices into rankUp.perks and as
				// ePerkType values.
				availablePerks.Add( ( int )CRogueRankUp.ePerkType.CRITICAL_AMOUNT );
			} else if( rankUp.perks[val].type == CRogueRankUp.ePerkType.COUNTER_CHANCE && !availablePerks.Contains( ( int )CRogueRankUp.ePerkType.COUNTER_AMOUNT ) ) {
				availablePerks.Add( ( int )CRogueRankUp.ePerkType.COUNTER_AMOUNT );
			} else if( rankUp.perks[val].type == CRogueRankUp.ePerkType.LEECH_CHANCE && !availablePerks.Contains( ( int )CRogueRankUp.ePerkType.LEECH_AMOUNT ) ) {
				availablePerks.Add( ( int )CRogueRankUp.ePerkType.LEECH_AMOUNT );
			} else if( rankUp.perks[val].type == CRogueRankUp.ePerkType.CHAIN_CHANCE && !availablePerks.Contains( ( int )CRogueRankUp.ePerkType.CHAIN_AMOUNT ) ) {
				availablePerks.Add( ( int )CRogueRankUp.ePerkType.CHAIN_AMOUNT );
			}

			// Assign the new perk
			newPerk.type = rankUp.perks[val].type;
			// The integer Random.Range excludes its upper bound, so the value is 7–20 when the
			// increment exceeds 10, 5–15 when it exceeds 5, and 1–4 otherwise.
			if( rankUp.perks[val].valIncrement > 10 ) {
				newPerk.val = Random.Range( 7, 21 );
			} else if( rankUp.perks[val].valIncrement > 5 ) {
				newPerk.val = Random.Range( 5, 16 );
			} else {
				newPerk.val = Random.Range( 1, 5 );
			}
			newPerk.isFraction = rankUp.perks[val].isFraction;
			newSpell.perks.Add( newPerk );
		}

		// Create the new spell
		addSpellObject( newSpell );

		// Sort spell objects, as we just added a new one
		sortSpellObjects();

		// And save the spells
		game.gameSave.SaveSpells( true );
	}

	/// <summary>
	/// Builds a spell from three given perk indices and values; the new object is neither
	/// positioned in the row nor saved here.
	/// </summary>
	public void GenerateSpellFromReward( CWebRewardSpell rewardSpell ) {
		Debug.Log( "GenerateSpellFromReward()" );

		CGameSave.CSaveSpell newSpell = new CGameSave.CSaveSpell();
		newSpell.perks = new List<CGameSave.CSaveSpellPerk>();

		CGameSave.CSaveSpellPerk newPerk1 = new CGameSave.CSaveSpellPerk();
		newPerk1.type = rankUp.perks[rewardSpell.perk1].type;
		newPerk1.val = rewardSpell.val1;
		// The fraction flag comes from the reward value, not the perk definition: a value of 12
		// gives true, 10 gives false.
		newPerk1.isFraction = rewardSpell.val1 > 10 ? true : false;
		newSpell.perks.Add( newPerk1 );

		CGameSave.CSaveSpellPerk newPerk2 = new CGameSave.CSaveSpellPerk();
		newPerk2.type = rankUp.perks[rewardSpell.perk2].type;
		newPerk2.val = rewardSpell.val2;
		newPerk2.isFraction = rewardSpell.val2 > 10 ? true : false;
		newSpell.perks.Add( newPerk2 );

		CGameSave.CSaveSpellPerk newPerk3 = new CGameSave.CSaveSpellPerk();
		newPerk3.type = rankUp.perks[rewardSpell.perk3].type;
		newPerk3.val = rewardSpell.val3;
		newPerk3.isFraction = rewardSpell.val3 > 10 ? true : false;
		newSpell.perks.Add( newPerk3 );

		// Create the new spell
		addSpellObject( newSpell );
	}

	/// <summary>
	/// Ignored outside the spell-select state; otherwise exactly one spell shows its selection
	/// marker.
	/// </summary>
	public void SelectSpell( CRogueSpell spell ) {
		if( game.GameState != CGame.eGameState.ROGUE_SPELLSELECT ) {
			return;
		}

		currentSpell = spell;

		for( int i = 0; i < spells.Count; i++ ) {
			if( spells[i] == spell ) {
				spells[i].selectedObj.SetActive( true );
			} else {
				spells[i].selectedObj.SetActive( false );
			}
		}

		game.SoundManager.PlaySound( game.SoundManager.soundEventButton, false );
	}

	public void UseSpell() {
		if( currentSpell != null ) {
			// Each perk's value is added to the rank-up perk whose index equals its type, and that
			// perk's UI and the HUD are refreshed.
			for( int i = 0; i < currentSpell.perks.Count; i++ ) {
				game.RogueMode.RankUp.perks[( int )currentSpell.perks[i].type].val += currentSpell.perks[i].val;
				game.RogueMode.RankUp.perks[( int )currentSpell.perks[i].type].UpdateCurrentPerkUi( false );
				game.RogueMode.AddHudPerk( currentSpell.perks[i].perkSprite );
			}

			// Remove the spell
			for( int i = 0; i < spells.Count; i++ ) {
				if( spells[i] == currentSpell ) {
					Destroy( currentSpell.gameObject );
					spells.RemoveAt( i );
					break;
				}
			}

			sortSpellObjects();

			// And save the spell
			game.gameSave.SaveSpells( true );
		}
	}

	public void OnEnterSpellSelect() {
		scrollVelocity = 0.0f;
		// Resets the row to its leftmost position and stops any leftover glide from a previous
		// visit.
		spellsXform.anchoredPosition3D = new Vector3( 0, spellsXform.anchoredPosition3D.y, spellsXform.anchoredPosition3D.z );

		// Automatically select the first spell
		if( spells.Count > 0 ) {
			game.setUiText( descText, "Select Start Spell" );
			SelectSpell( spells[0] );
		} else {
			game.setUiText( descText, "You Have No Start Spells" );
			currentSpell = null;
		}

		// Gem and gold count
		game.setUiText( gemsText, game.gameSave.Gems.ToString() );
		// The "#,#" format turns zero into an empty string, hence the explicit "0"; 1234567
		// becomes "1,234,567" with a comma separator.
		game.setUiText( goldText, ( game.gameSave.Gold == 0 ) ? "0" : game.gameSave.Gold.ToString( "#,#" ) );
	}

	public void UpdateSpellSelect() {
		// Map scrolling
		ScrollMap();
	}

	/// <summary>
	/// Clears the buffer and marks the next sample as the first of a new drag.
	/// </summary>
	private void ResetScrollVelocities() {
		scrollIsNew = true;
		scrollVelocityIndex = 0;
		scrollVelocities = new float[10];
		for( int i = 0; i < 10; i++ ) {
			scrollVelocities[i] = 0.0f;
		}
	}

	private void UpdateScrollVelocities( float currentVelocity ) {
		// Reads the scrollVelocity field rather than the parameter; at its only call site both
		// hold the same value.
		scrollVelocities[scrollVelocityIndex] = scrollVelocity * 1.5f;

		// The first sample of a drag fills every slot at double speed, so a short flick is not
		// averaged down by empty slots.
		if( ( scrollVelocityIndex == 0 ) && ( scrollIsNew ) ) {
			scrollIsNew = false;
			for( int i = 0; i < 10; i++ ) {
				scrollVelocities[i] = scrollVelocity * 2.0f;
			}
		}

		scrollVelocityIndex++;
		if( scrollVelocityIndex > 9 ) {
			scrollVelocityIndex = 0;
		}
	}

	/// <summary>
	/// Example: five samples of 1.0 leave six slots at 2.0 and four at 1.5, an average of 1.8,
	/// clamped to 1.55.
	/// </summary>
	private void AverageScrollVelocities() {
		float velocityTotal = 0.0f;
		for( int i = 0; i < 10; i++ ) {
			velocityTotal += scrollVelocities[i];
		}
		velocityTotal /= 10.0f;

		if( velocityTotal > 1.55f ) {
			velocityTotal = 1.55f;
		} else if( velocityTotal < -1.55f ) {
			velocityTotal = -1.55f;
		}

		scrollVelocity = velocityTotal;
	}

	/// <summary>
	/// While a finger is down, the row follows the x movement of the physics hit point; once it
	/// lifts, the row keeps gliding with decaying speed.
	/// </summary>
	private void ScrollMap() {
		if( Input.touchCount > 0 ) {
			if( ( Input.GetTouch( 0 ).phase == TouchPhase.Began ) || ( Input.GetTouch( 0 ).phase == TouchPhase.Moved ) ) {
				RaycastHit hit;
				Vector3 fingerPos = new Vector3( Input.GetTouch( 0 ).position.x, Input.GetTouch( 0 ).position.y, 15.0f );
				Ray ray = Camera.main.ScreenPointToRay( fingerPos );
				// A touch that hits no collider, or is stationary, changes nothing, and the drag
				// stays open.
				if( Physics.Raycast( ray, out hit, Mathf.Infinity ) ) {
					if( !scrolling ) {
						scrolling = true;
						scrollVelocity = 0.0f;
						scrollPos = hit.point;
						ResetScrollVelocities();
					} else {
						// The world-space x change of the hit point since the last frame is
						// applied directly as the row's anchored-x step.
						scrollVelocity = ( hit.point.x - scrollPos.x );
						scrollPos = hit.point;

						float newPos = spellsXform.anchoredPosition3D.x + scrollVelocity;
						// Left limit puts the last spell at the origin; with no spells it is +12.5,
						// above the right limit of 0.
						if( newPos < ( -uiSpellOffset * ( spells.Count - 1 ) ) ) {
							newPos = ( -uiSpellOffset * ( spells.Count - 1 ) );
						} else if( newPos > 0 ) {
							newPos = 0;
						}
						spellsXform.anchoredPosition3D = new Vector3( newPos, spellsXform.anchoredPosition3D.y, spellsXform.anchoredPosition3D.z );

						UpdateScrollVelocities( scrollVelocity );
					}
				}
			}
		} else {
			if( scrolling ) {
				scrolling = false;

				AverageScrollVelocities();
			}


			// Runs every frame with no touch, also after the glide has died down; at a limit the
			// row stays pinned while speed keeps decaying.
			float newScrollPos = spellsXform.anchoredPosition3D.x + scrollVelocity;
			if( newScrollPos < ( -uiSpellOffset * ( spells.Count - 1 ) ) ) {
				newScrollPos = ( -uiSpellOffset * ( spells.Count - 1 ) );
			} else if( newScrollPos > 0 ) {
				newScrollPos = 0;
			}
			spellsXform.anchoredPosition3D = new Vector3( newScrollPos, spellsXform.anchoredPosition3D.y, spellsXform.anchoredPosition3D.z );

			// Speed shrinks by 2.5% per frame: 1.55 falls to about 0.12 after 100 frames.
			scrollVelocity *= 0.975f;
		}
	}
}
