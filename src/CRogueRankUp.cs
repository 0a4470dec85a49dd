/*
 * Runs the rogue-mode rank-up screen as a timed state machine, and holds the perk values that
 * combat code reads through chance rolls. OnRankUp enters the first splash state. The caller must
 * then call UpdateRankUp each frame; it moves to the next state once Time.time passes
 * rankUpTransitionTime and returns true when the screen closes. SetRankUpState does each state's
 * one-time setup: splash, panel, then three slots that cycle through random perks and lock one by
 * one, then a pick through uiButtonSelectPerk that increments the chosen perk. Initialize must run
 * before any roll or rank-up, because it fills perks and availablePerks through InitPerks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CRogueRankUp : MonoBehaviour {
	
	/// <summary>
	/// Values are used as indices into perks, so the order here must match the perks array.
	/// </summary>
	public enum ePerkType {
		CRITICAL_CHANCE,
		CRITICAL_AMOUNT,
		BLOCK_CHANCE,
		COUNTER_CHANCE,
		COUNTER_AMOUNT,
		LEECH_CHANCE,
		LEECH_AMOUNT,
		CHAIN_CHANCE,
		CHAIN_AMOUNT,
		LESS_WALLS,
		LESS_HAZARDS,
		LESS_ENEMIES,
		LESS_ENEMYHEALTH,
		PICKUPS_CHANCE,
		PICKUPS_AMOUNT,
		HEALTH_CHANCE,
		RUN_FASTER,
		REVIVE_CHANCE,
	
		/// <summary>
		/// NUM_PERKS is a count, not a perk; InitPerks sets up each of the 18 entries above it, so
		/// perks needs at least that many elements.
		/// </summary>
		NUM_PERKS,
	}

	/// <summary>
	/// Set to 1 in Awake and raised by one on every finished rank-up in UpdateRankUp, before the
	/// check is acted on: values 3, 6, 9 and so on show an ad when ads are on. A multiple of 15
	/// shows the rate prompt only when the ad branch did not take it, so with ads on it is never
	/// reached, since 15 is a multiple of 3.
	/// </summary>
	int rogueRankCounter;
	/// <summary>
	/// States in the order the screen passes through them; PERK3LOCK waits for a button press
	/// instead of a timer, and AD and RATE are entered only from SELECTED.
	/// </summary>
	enum eRogueRankUpState {
		SPLASH1,
		SPLASH2,
		PANELSHOW,
		RANDOMSTART,
		PERK1LOCK,
		PERK2LOCK,
		PERK3LOCK,
		SELECTED,
		AD,
		RATE
	};
	eRogueRankUpState rogueRankUpState;
	/// <summary>
	/// Deadline in Time.time for the current state, set as a fraction of rankUpTransitionDelay:
	/// with the delay at 1.0 that is 0.6 s for SPLASH1 and PANELSHOW, 0.75 s for RANDOMSTART and
	/// the first two locks, and 1 s for SPLASH2 and SELECTED.
	/// </summary>
	float rankUpTransitionTime;
	float rankUpTransitionDelay = 1.0f;

	public GameObject playerPerksObj;
	public CPerk[] perks;

	public GameObject splashObj;
	public Text splashRankText;
	public Text splashRankScaleText;
	/// <summary>
	/// Found in Awake; SPLASH2 restores the default scale because UpdateRankUp grows this text
	/// every frame during that state.
	/// </summary>
	RectTransform splashRankScaleXform;
	Vector3 splashRankScaleDefaultScale;
	public GameObject splashContinueObj;
	public GameObject rankPanelObj;
	public Text rankText;
	public GameObject instructionObj;

	public Image newPerk1SlotImage;
	public Button newPerk1Button;
	public Image newPerk1Image;
	public Text[] newPerk1Text;

	public Image newPerk2SlotImage;
	public Button newPerk2Button;
	public Image newPerk2Image;
	public Text[] newPerk2Text;

	public Image newPerk3SlotImage;
	public Button newPerk3Button;
	public Image newPerk3Image;
	public Text[] newPerk3Text;

	public Color slotColor;
	public Color slotColorLocked;
	/// <summary>
	/// Built in Awake for dimmed slots and icons; slotHalfAlpha keeps slotColor's RGB at half
	/// alpha.
	/// </summary>
	Color slotHalfAlpha;
	Color perkHalfAlpha;
	/// <summary>
	/// Slot chosen by the player, 0 to 2, or -1 until a pick; selectionIndices holds the perk index
	/// shown in each of the three slots.
	/// </summary>
	int selectedIndex;
	int[] selectionIndices;
	/// <summary>
	/// Perk indices that rank-ups may offer: InitPerks fills it, SELECTED adds the combat AMOUNT
	/// perks and removes REVIVE_CHANCE once it reaches 60.
	/// </summary>
	[HideInInspector]
	public List<int> availablePerks;
	/// <summary>
	/// Copy of availablePerks for the current rank-up, drawn from by getRandomPerkIndex.
	/// </summary>
	List<int> slotViewAvailablePerks;

	CGame game;

	void Awake() {
		slotHalfAlpha = new Color( slotColor.r, slotColor.g, slotColor.b, 0.5f );
		perkHalfAlpha = new Color( 1.0f, 1.0f, 1.0f, 0.5f );

		splashRankScaleXform = splashRankScaleText.gameObject.GetComponent<RectTransform>();
		splashRankScaleDefaultScale = splashRankScaleXform.localScale;

		rogueRankCounter = 1;
	}

	/// <summary>
	/// game is stored before InitPerks because every perk's Initialize is passed it.
	/// </summary>
	public void Initialize( CGame _game ) {
		game = _game;

		InitPerks();
	}

	/// <summary>
	/// The critical chance perk's val is a percent chance; at val 15 a roll below 0.15 returns the
	/// critical amount perk's val as bonus damage, otherwise 0.
	/// </summary>
	public int GetCriticalDamage() {
		if( Random.value < (perks[(int)ePerkType.CRITICAL_CHANCE].val/100.0f) )
			return perks[(int)ePerkType.CRITICAL_AMOUNT].val;
		return 0;
	}

	/// <summary>
	/// The roll comes from the caller, so one value can be tested against several perks; returns
	/// COUNTER_AMOUNT's val when the roll is below COUNTER_CHANCE as a fraction, otherwise 0. With
	/// the chance at 0, a roll of 0 or more never passes.
	/// </summary>
	public int DidCounter( float randomVal ) {
		if( randomVal < (perks[(int)ePerkType.COUNTER_CHANCE].val/100.0f) )
			return perks[(int)ePerkType.COUNTER_AMOUNT].val;
		return 0;
	}

	/// <summary>
	/// True when randomVal is below BLOCK_CHANCE's val over 100; at val 15 a roll of 0.14 blocks
	/// and 0.15 does not.
	/// </summary>
	public bool DidBlock( float randomVal ) {
		if( randomVal < (perks[(int)ePerkType.BLOCK_CHANCE].val/100.0f) )
			return true;
		return false;
	}

	/// <summary>
	/// Same pattern as DidCounter: LEECH_AMOUNT's val on success, 0 otherwise.
	/// </summary>
	public int DidLeech( float randomVal ) {
		if( randomVal < (perks[(int)ePerkType.LEECH_CHANCE].val/100.0f) )
			return perks[(int)ePerkType.LEECH_AMOUNT].val;
		return 0;
	}

	/// <summary>
	/// Same pattern: CHAIN_AMOUNT's val when the roll is below CHAIN_CHANCE, otherwise 0.
	/// </summary>
	public int CanChain( float randomVal ) {
		if( randomVal < (perks[(int)ePerkType.CHAIN_CHANCE].val/100.0f) )
			return perks[(int)ePerkType.CHAIN_AMOUNT].val;
		return 0;
	}

	/// <summary>
	/// Rolls its own value, unlike DidBlock and the others; at REVIVE_CHANCE val 10 a roll under
	/// 0.1 revives. Both numbers are logged on every call.
	/// </summary>
	public bool ShouldRevive() {
		
		float randomVal = Random.value;
		float perkValGoal = perks[(int)ePerkType.REVIVE_CHANCE].val/100.0f;
		
		Debug.Log( "ShouldRevive() - " + randomVal + " / " + perkValGoal );
		
		if( randomVal < perkValGoal )
			return true;
		return false;
	}

	/// <summary>
	/// Maps eight loot types to a chance perk and raises it by 1 to 4, since Random.Range's int
	/// upper bound is exclusive; it then refreshes that perk's UI and HUD and returns its base text
	/// with the gain, such as "+3%". Any other pickup type changes nothing and returns an empty
	/// string. Unlike a rank-up pick, this never adds an AMOUNT perk to availablePerks.
	/// </summary>
	public string GotSpecialPickup( CPickup.ePickupType pickupType ) {
		int index = -1;

		switch( pickupType ) {
		case CPickup.ePickupType.LOOT_HELM: index = (int)ePerkType.REVIVE_CHANCE; break;
		case CPickup.ePickupType.LOOT_STAFF: index = (int)ePerkType.CHAIN_CHANCE; break;
		case CPickup.ePickupType.LOOT_SHIELDLOW: index = (int)ePerkType.BLOCK_CHANCE; break;
		case CPickup.ePickupType.LOOT_SHIELDMEDIUM: index = (int)ePerkType.COUNTER_CHANCE; break;
		case CPickup.ePickupType.LOOT_SHIELDHIGH: index = (int)ePerkType.HEALTH_CHANCE; break;
		case CPickup.ePickupType.LOOT_SWORDLOW: index = (int)ePerkType.LESS_ENEMYHEALTH; break;
		case CPickup.ePickupType.LOOT_SWORDMEDIUM: index = (int)ePerkType.LEECH_CHANCE; break;
		case CPickup.ePickupType.LOOT_SWORDHIGH: index = (int)ePerkType.CRITICAL_CHANCE; break;
		}

		if( index != -1 ) {
			int rand = Random.Range( 1, 5 );
			perks[index].val += rand;
			perks[index].UpdateCurrentPerkUi( false );
			game.RogueMode.AddHudPerk( perks[index].perkSprite );

			return ( perks[index].baseText + "+" + rand + "%" );
		}
		return string.Empty;
	}

	/// <summary>
	/// Lowers the service manager's RewardAdCount by one on every rank-up, then opens the splash;
	/// UpdateRankUp carries on from there.
	/// </summary>
	public void OnRankUp() {
		game.ServMan.RewardAdCount--;
		
		SetRankUpState( eRogueRankUpState.SPLASH1 );
	}

	/// <summary>
	/// Does only the one-time setup of a state; the per-frame work and the moves between states
	/// happen in UpdateRankUp, except the move from PERK3LOCK to SELECTED, which comes from
	/// uiButtonSelectPerk.
	/// </summary>
	void SetRankUpState( eRogueRankUpState _rogueRankUpState ) {
		rogueRankUpState = _rogueRankUpState;
		
		switch( rogueRankUpState ) {
		case eRogueRankUpState.SPLASH1: 
			Debug.Log( "SetRankUpState( SPLASH1 )" );
			rankPanelObj.SetActive( false );
			game.SoundManager.PlaySound( game.SoundManager.soundEffectWhooshQuick, false );
			// Shows playerLevel minus one, so playerLevel must already be raised when OnRankUp
			// runs; SPLASH2 then shows the new value.
			splashRankText.text = (game.RogueMode.playerLevel-1).ToString();
			splashRankScaleText.gameObject.SetActive( false );
			splashContinueObj.SetActive( false );
			splashObj.SetActive( true );
			// The whole object is activated here, because a previous rank-up deactivated it on
			// closing.
			gameObject.SetActive( true );
			rankUpTransitionTime = Time.time + rankUpTransitionDelay*0.6f;
			break;
			
		case eRogueRankUpState.SPLASH2: 
			Debug.Log( "SetRankUpState( SPLASH2 )" );
			game.SoundManager.PlaySound( getRankSound(), false );
			game.SoundManager.PlaySound( getRankApplause(), false );
			splashRankText.text = game.RogueMode.playerLevel.ToString();
			// The scale text copies the rank text's string and colour, which resets its alpha, and
			// restarts from its default scale; UpdateRankUp then grows and fades it.
			splashRankScaleText.text = splashRankText.text;
			splashRankScaleText.color = splashRankText.color;
			splashRankScaleXform.localScale = splashRankScaleDefaultScale;
			splashRankScaleText.gameObject.SetActive( true );
			rankUpTransitionTime = Time.time + rankUpTransitionDelay;
			break;
			
		case eRogueRankUpState.PANELSHOW: 
			Debug.Log( "SetRankUpState( PANELSHOW )" );
			splashObj.SetActive( false );
			game.SoundManager.PlaySound( game.SoundManager.soundEffectWhooshQuick, false );
			rankText.text = game.RogueMode.playerLevel.ToString();
			instructionObj.SetActive( false );
			newPerk1Button.gameObject.SetActive( false );
			newPerk2Button.gameObject.SetActive( false );
			newPerk3Button.gameObject.SetActive( false );
			// Slots start dimmed; each lock state gives its slot slotColorLocked, and PERK3LOCK
			// gives all three slotColor once a pick can be made.
			newPerk1SlotImage.color = slotHalfAlpha;
			newPerk2SlotImage.color = slotHalfAlpha;
			newPerk3SlotImage.color = slotHalfAlpha;
			
			RectTransform perksXform = playerPerksObj.GetComponent<RectTransform>();
			// Only the y of the perk list is changed; x and z are kept.
			perksXform.anchoredPosition3D = new Vector3( perksXform.anchoredPosition3D.x, -9.849991f, perksXform.anchoredPosition3D.z );
			
			playerPerksObj.SetActive( true );
			rankPanelObj.SetActive( true );
			rankUpTransitionTime = Time.time + rankUpTransitionDelay*0.6f;
			break;
			
		case eRogueRankUpState.RANDOMSTART: 
			Debug.Log( "SetRankUpState( RANDOMSTART )" );
			selectedIndex = -1;
			selectionIndices = new int[]{ -1, -1, -1 };
			
			// Each rank-up draws from a fresh copy, so removals for this rank-up never shrink
			// availablePerks. Needs at least three entries or a later draw indexes an empty list.
			slotViewAvailablePerks = new List<int>();
			for( int i = 0; i < availablePerks.Count; i++ )
				slotViewAvailablePerks.Add( availablePerks[i] );
			
			// Started here and stopped in PERK3LOCK, so it runs across the whole cycling phase.
			game.SoundManager.PlaySound( game.SoundManager.soundEffectTallyGold, true );
			newPerk1Image.color = perkHalfAlpha;
			newPerk2Image.color = perkHalfAlpha;
			newPerk3Image.color = perkHalfAlpha;
			// The buttons are shown but not clickable while the slots cycle, so no pick can happen
			// before all three lock.
			newPerk1Button.interactable = false;
			newPerk2Button.interactable = false;
			newPerk3Button.interactable = false;
			newPerk1Button.gameObject.SetActive( true );
			newPerk2Button.gameObject.SetActive( true );
			newPerk3Button.gameObject.SetActive( true );
			rankUpTransitionTime = Time.time + rankUpTransitionDelay*0.75f;
			break;
			
		case eRogueRankUpState.PERK1LOCK: 
			Debug.Log( "SetRankUpState( PERK1LOCK )" );
			game.SoundManager.PlaySound( game.SoundManager.soundEffectCashRegister, false );
			newPerk1SlotImage.color = slotColorLocked;
			newPerk1Image.color = Color.white;
			// Drawn with remove true, so the locked perk leaves slotViewAvailablePerks and the
			// later slots cannot lock the same perk.
			selectionIndices[0] = getRandomPerkIndex( true );
			newPerk1Image.sprite = perks[ selectionIndices[0] ].perkSprite;
			game.setUiText( newPerk1Text, perks[ selectionIndices[0] ].GetNewDesc() );
			rankUpTransitionTime = Time.time + rankUpTransitionDelay*0.75f;
			break;
			
		case eRogueRankUpState.PERK2LOCK: 
			Debug.Log( "SetRankUpState( PERK2LOCK )" );
			game.SoundManager.PlaySound( game.SoundManager.soundEffectCashRegister, false );
			newPerk2SlotImage.color = slotColorLocked;
			newPerk2Image.color = Color.white;
			selectionIndices[1] = getRandomPerkIndex( true );
			newPerk2Image.sprite = perks[ selectionIndices[1] ].perkSprite;
			game.setUiText( newPerk2Text, perks[ selectionIndices[1] ].GetNewDesc() );
			rankUpTransitionTime = Time.time + rankUpTransitionDelay*0.75f;
			break;
			
		case eRogueRankUpState.PERK3LOCK: 
			Debug.Log( "SetRankUpState( PERK3LOCK )" );
			game.SoundManager.PlaySound( game.SoundManager.soundEffectCashRegister, false );
			// No deadline is set here; UpdateRankUp does nothing in this state until a button
			// calls uiButtonSelectPerk.
			game.SoundManager.StopSound( game.SoundManager.soundEffectTallyGold );
			newPerk1SlotImage.color = slotColor;
			newPerk2SlotImage.color = slotColor;
			newPerk3SlotImage.color = slotColor;
			newPerk3Image.color = Color.white;
			selectionIndices[2] = getRandomPerkIndex( true );
			newPerk3Image.sprite = perks[ selectionIndices[2] ].perkSprite;
			game.setUiText( newPerk3Text, perks[ selectionIndices[2] ].GetNewDesc() );
			newPerk1Button.interactable = true;
			newPerk2Button.interactable = true;
			newPerk3Button.interactable = true;
			instructionObj.SetActive( true );
			break;
			
		case eRogueRankUpState.SELECTED: 
			Debug.Log( "SetRankUpState( SELECTED )" );
			game.SoundManager.PlaySound( game.SoundManager.soundEventRogueSummaryReveal, false );
			game.SoundManager.PlayCoins();
			newPerk1Button.interactable = false;
			newPerk2Button.interactable = false;
			newPerk3Button.interactable = false;
			// Dims the two slots that were not chosen and leaves the chosen one at full colour.
			if( selectedIndex != 0 ) {
				newPerk1SlotImage.color = slotHalfAlpha;
				newPerk1Image.color = perkHalfAlpha;
			}
			if( selectedIndex != 1 ) {
				newPerk2SlotImage.color = slotHalfAlpha;
				newPerk2Image.color = perkHalfAlpha;
			}
			if( selectedIndex != 2 ) {
				newPerk3SlotImage.color = slotHalfAlpha;
				newPerk3Image.color = perkHalfAlpha;
			}
			
			// Turns the chosen slot into the perk index locked in it.
			int index = selectionIndices[selectedIndex];
			
			if( perks[index].type == ePerkType.CRITICAL_CHANCE ) {
				// The first pick adds the AMOUNT perk, once and never duplicated, even where loot
				// or a spell raised the chance before.
				if( !availablePerks.Contains( (int)ePerkType.CRITICAL_AMOUNT ) )
					availablePerks.Add( (int)ePerkType.CRITICAL_AMOUNT );
			} else if( perks[index].type == ePerkType.COUNTER_CHANCE ) {
				if( !availablePerks.Contains( (int)ePerkType.COUNTER_AMOUNT ) )
					availablePerks.Add( (int)ePerkType.COUNTER_AMOUNT );
			} else if( perks[index].type == ePerkType.LEECH_CHANCE ) {
				if( !availablePerks.Contains( (int)ePerkType.LEECH_AMOUNT ) )
					availablePerks.Add( (int)ePerkType.LEECH_AMOUNT );
			} else if( perks[index].type == ePerkType.CHAIN_CHANCE ) {
				if( !availablePerks.Contains( (int)ePerkType.CHAIN_AMOUNT ) )
					availablePerks.Add( (int)ePerkType.CHAIN_AMOUNT );
			}
			
			// Applies the pick, refreshes that perk's UI and adds its sprite to the HUD, the same
			// three steps GotSpecialPickup does for loot.
			perks[index].Increment();
			perks[index].UpdateCurrentPerkUi( false );
			game.RogueMode.AddHudPerk( perks[index].perkSprite );
			
			// Once REVIVE_CHANCE reaches 60 or more after a pick, it is taken out of
			// availablePerks so later rank-ups stop offering it; the loop searches for its
			// position because index is a perk index, not a list position.
			if( perks[index].type == ePerkType.REVIVE_CHANCE && perks[index].val >= 60 ) {
				int indexToRemove = 0;
				for( int i = 0; i < availablePerks.Count; i++ ) {
					if( availablePerks[i] == index ) {
						indexToRemove = i;
						break;
					}
				}
				availablePerks.RemoveAt( indexToRemove );
			}
			
			rankUpTransitionTime = Time.time + rankUpTransitionDelay;
			break;
		// Hides the panel and shows the splash with its continue object, then asks the service
		// manager for an ad; uiButtonAdFinished hides the continue object, which is what
		// UpdateRankUp waits for.
		case eRogueRankUpState.AD:
			rankPanelObj.SetActive( false );
			playerPerksObj.SetActive( false );
			splashContinueObj.SetActive( true );
			splashObj.SetActive( true );
			game.ServMan.ShowAd();
			break;

		// When ShowRateUs returns false nothing is shown, and splashContinueObj is still inactive
		// from SPLASH1, so the next UpdateRankUp closes the screen at once.
		case eRogueRankUpState.RATE:
			if( game.ServMan.ShowRateUs() ) {
				rankPanelObj.SetActive( false );
				playerPerksObj.SetActive( false );
				splashContinueObj.SetActive( true );
				splashObj.SetActive( true );
			}
			break;
		}
	}

	/// <summary>
	/// Call once per frame while the screen is open; it returns true only on the frame the screen
	/// closes, after which this object is inactive.
	/// </summary>
	public bool UpdateRankUp() {
		switch( rogueRankUpState ) {
		case eRogueRankUpState.SPLASH1:
			if( Time.time > rankUpTransitionTime ) {
				SetRankUpState( eRogueRankUpState.SPLASH2 );
			} 
			break;
			
		case eRogueRankUpState.SPLASH2:
			if( Time.time > rankUpTransitionTime ) {
				SetRankUpState( eRogueRankUpState.PANELSHOW );
			} else {
				// Grows and fades by Time.fixedDeltaTime per call; with it at 0.02, alpha drops
				// 0.028 and scale grows 0.0018 per call, so alpha goes from 1 to 0 in about 36
				// calls.
				splashRankScaleXform.localScale += Vector3.one*0.09f*Time.fixedDeltaTime;
				splashRankScaleText.color = new Color( splashRankScaleText.color.r, splashRankScaleText.color.g, splashRankScaleText.color.b, splashRankScaleText.color.a-(1.4f*Time.fixedDeltaTime) );
			}
			break;
			
		case eRogueRankUpState.PANELSHOW:
			if( Time.time > rankUpTransitionTime ) {
				SetRankUpState( eRogueRankUpState.RANDOMSTART );
			}
			break;
			
		case eRogueRankUpState.RANDOMSTART:
			if( Time.time > rankUpTransitionTime ) {
				SetRankUpState( eRogueRankUpState.PERK1LOCK );
			} else {
				// Until the deadline, all three slots are redrawn every frame without removal to
				// give the cycling look; duplicates can appear here, because only the locking
				// draws remove entries.
				selectionIndices[0] = getRandomPerkIndex( false );
				newPerk1Image.sprite = perks[ selectionIndices[0] ].perkSprite;
				game.setUiText( newPerk1Text, perks[ selectionIndices[0] ].GetNewDesc() );
				
				selectionIndices[1] = getRandomPerkIndex( false );
				newPerk2Image.sprite = perks[ selectionIndices[1] ].perkSprite;
				game.setUiText( newPerk2Text, perks[ selectionIndices[1] ].GetNewDesc() );
				
				selectionIndices[2] = getRandomPerkIndex( false );
				newPerk3Image.sprite = perks[ selectionIndices[2] ].perkSprite;
				game.setUiText( newPerk3Text, perks[ selectionIndices[2] ].GetNewDesc() );
			}
			break;
			
		case eRogueRankUpState.PERK1LOCK:
			if( Time.time > rankUpTransitionTime ) {
				SetRankUpState( eRogueRankUpState.PERK2LOCK );
			} else {
				// Slot 0 is locked now, so only the other two keep cycling.
				selectionIndices[1] = getRandomPerkIndex( false );
				newPerk2Image.sprite = perks[ selectionIndices[1] ].perkSprite;
				game.setUiText( newPerk2Text, perks[ selectionIndices[1] ].GetNewDesc() );
				
				selectionIndices[2] = getRandomPerkIndex( false );
				newPerk3Image.sprite = perks[ selectionIndices[2] ].perkSprite;
				game.setUiText( newPerk3Text, perks[ selectionIndices[2] ].GetNewDesc() );
			}
			break;
			
		case eRogueRankUpState.PERK2LOCK:
			if( Time.time > rankUpTransitionTime ) {
				SetRankUpState( eRogueRankUpState.PERK3LOCK );
			} else {
				// Only the last slot still cycles.
				selectionIndices[2] = getRandomPerkIndex( false );
				newPerk3Image.sprite = perks[ selectionIndices[2] ].perkSprite;
				game.setUiText( newPerk3Text, perks[ selectionIndices[2] ].GetNewDesc() );
			}
			break;
			
		case eRogueRankUpState.PERK3LOCK:
			// Nothing to do; this state ends through uiButtonSelectPerk.
			break;
			
		case eRogueRankUpState.SELECTED:
			if( Time.time > rankUpTransitionTime ) {
				// The counter is raised on every branch, so each finished rank-up counts once
				// whichever path it takes.
				if( game.gameSave.AdsOn && rogueRankCounter % 3 == 0 ) {
					rogueRankCounter++;
					SetRankUpState( eRogueRankUpState.AD );
				} else if( rogueRankCounter % 15 == 0 ) {
					rogueRankCounter++;
					SetRankUpState( eRogueRankUpState.RATE );
				} else {
					rogueRankCounter++;
					
					game.SoundManager.PlaySound( game.SoundManager.soundEffectWhooshQuick, false );
					// Plain close: hides the perk list and this object and reports true to the
					// caller.
					playerPerksObj.SetActive( false );
					gameObject.SetActive( false );
					
					return true;
				}
			}
			break;

		case eRogueRankUpState.AD:
		case eRogueRankUpState.RATE:
			// Closes once splashContinueObj is inactive, which uiButtonAdFinished does after an
			// ad.
			if( !splashContinueObj.activeSelf ) {
				game.SoundManager.PlaySound( game.SoundManager.soundEffectWhooshQuick, false );
				gameObject.SetActive( false );
				return true;
			}
			break;
		}
		
		return false;
	}

	/// <summary>
	/// Returns a perk index, not a list position, chosen uniformly from slotViewAvailablePerks;
	/// with list [0, 2, 3] a roll of 1 returns 2, and with remove true the 2 is taken out.
	/// </summary>
	int getRandomPerkIndex( bool remove ) {
		int index = Random.Range( 0, slotViewAvailablePerks.Count );
		int val = slotViewAvailablePerks[index];
		if( remove )
			slotViewAvailablePerks.RemoveAt( index );

		return val;
	}

	/// <summary>
	/// Called by the slot buttons with 0, 1 or 2; this file makes them interactable only in
	/// PERK3LOCK.
	/// </summary>
	public void uiButtonSelectPerk( int _selectedIndex ) {
		Debug.Log( "uiButtonSelectPerk()" );
		selectedIndex = _selectedIndex;
		SetRankUpState( eRogueRankUpState.SELECTED );
	}

	/// <summary>
	/// forceGray is passed to every perk; the rank-up paths in this file call UpdateCurrentPerkUi
	/// with false.
	/// </summary>
	public void UpdatePerksUi( bool forceGray ) {
		for( int i = 0; i < perks.Length; i++ ) {
			perks[i].UpdateCurrentPerkUi( forceGray );
		}
	}

	public void uiButtonAdFinished() {
		splashContinueObj.SetActive( false );
	}

	/// <summary>
	/// True as soon as any perk's val is above its valDefault, whether raised by a pick or by loot;
	/// false when none is.
	/// </summary>
	public bool AnyPerksAboveDefault() {
		for( int i = 0; i < perks.Length; i++ ) {
			if( perks[i].val > perks[i].valDefault )
				return true;
		}
		return false;
	}

	/// <summary>
	/// Chosen by the new playerLevel: levels 0 to 2 share one clip, 3 to 8 each have their own, and
	/// anything else, including negatives, uses the default.
	/// </summary>
	public AudioClip getRankSound() {
		switch( game.RogueMode.playerLevel ) {
		case 0: return game.SoundManager.soundEventExiting;
		case 1: return game.SoundManager.soundEventExiting;
		case 2: return game.SoundManager.soundEventExiting;
		case 3: return game.SoundManager.soundEventAchievementTime;
		case 4: return game.SoundManager.soundEventAchievementScore;
		case 5: return game.SoundManager.soundEventAchievementFirstStar;
		case 6: return game.SoundManager.soundEventAchievementSecondStar;
		case 7: return game.SoundManager.soundEventAchievementThirdStar;
		case 8: return game.SoundManager.soundEventAchievementAllStars;
		default: return game.SoundManager.soundEventAchievementAllStars2;
		}
	}
	/// <summary>
	/// Same mapping for applause, except that level 8 already falls to the default clip.
	/// </summary>
	public AudioClip getRankApplause() {
		switch( game.RogueMode.playerLevel ) {
		case 0: return game.SoundManager.sfxApplauseExiting;
		case 1: return game.SoundManager.sfxApplauseExiting;
		case 2: return game.SoundManager.sfxApplauseExiting;
		case 3: return game.SoundManager.sfxApplauseTime;
		case 4: return game.SoundManager.sfxApplauseScore;
		case 5: return game.SoundManager.sfxApplauseFirstStar;
		case 6: return game.SoundManager.sfxApplauseSecondStar;
		case 7: return game.SoundManager.sfxApplauseThirdStar;
		default: return game.SoundManager.sfxApplauseAllStars;
		}
	}

	/// <summary>
	/// Rebuilds availablePerks from scratch and calls Initialize on every perk, so calling it again
	/// discards earlier picks. The list starts with 14 entries and can grow to 18 as the combat
	/// AMOUNT perks are added.
	/// </summary>
	public void InitPerks() {
		availablePerks = new List<int>();
		
		availablePerks.Add( (int)ePerkType.CRITICAL_CHANCE );
		// Arguments after the type follow CPerk.Initialize; the combat AMOUNT perks are kept out of
		// availablePerks until their chance perk is first picked.
		perks[(int)ePerkType.CRITICAL_CHANCE].Initialize( ePerkType.CRITICAL_CHANCE, 0, 15, true, "Critical\nChance", game );
		perks[(int)ePerkType.CRITICAL_AMOUNT].Initialize( ePerkType.CRITICAL_AMOUNT, 1, 1, false, "Critical\nDamage", game );

		availablePerks.Add( (int)ePerkType.BLOCK_CHANCE );
		perks[(int)ePerkType.BLOCK_CHANCE].Initialize( ePerkType.BLOCK_CHANCE, 0, 15, true, "Block\nChance", game );
		availablePerks.Add( (int)ePerkType.COUNTER_CHANCE );
		perks[(int)ePerkType.COUNTER_CHANCE].Initialize( ePerkType.COUNTER_CHANCE, 0, 15, true, "Counter\nChance", game );
		perks[(int)ePerkType.COUNTER_AMOUNT].Initialize( ePerkType.COUNTER_AMOUNT, 1, 1, false, "Counter\nDamage", game );

		availablePerks.Add( (int)ePerkType.LEECH_CHANCE );
		perks[(int)ePerkType.LEECH_CHANCE].Initialize( ePerkType.LEECH_CHANCE, 0, 15, true, "Leech\nChance", game );
		perks[(int)ePerkType.LEECH_AMOUNT].Initialize( ePerkType.LEECH_AMOUNT, 1, 1, false, "Leech\nAmount", game );

		availablePerks.Add( (int)ePerkType.CHAIN_CHANCE );
		perks[(int)ePerkType.CHAIN_CHANCE].Initialize( ePerkType.CHAIN_CHANCE, 0, 15, true, "Chain\nChance", game );
		perks[(int)ePerkType.CHAIN_AMOUNT].Initialize( ePerkType.CHAIN_AMOUNT, 1, 1, false, "Chain\nDamage", game );

		availablePerks.Add( (int)ePerkType.LESS_WALLS );
		perks[(int)ePerkType.LESS_WALLS].Initialize( ePerkType.LESS_WALLS, 0, 15, true, "Less\nWalls", game );

		availablePerks.Add( (int)ePerkType.LESS_HAZARDS );
		perks[(int)ePerkType.LESS_HAZARDS].Initialize( ePerkType.LESS_HAZARDS, 0, 15, true, "Less\nHazards", game );

		availablePerks.Add( (int)ePerkType.LESS_ENEMIES );
		perks[(int)ePerkType.LESS_ENEMIES].Initialize( ePerkType.LESS_ENEMIES, 0, 15, true, "Less\nEnemies", game );
		availablePerks.Add( (int)ePerkType.LESS_ENEMYHEALTH );
		perks[(int)ePerkType.LESS_ENEMYHEALTH].Initialize( ePerkType.LESS_ENEMYHEALTH, 0, 15, true, "Easier\nEnemies", game );

		availablePerks.Add( (int)ePerkType.PICKUPS_CHANCE );
		perks[(int)ePerkType.PICKUPS_CHANCE].Initialize( ePerkType.PICKUPS_CHANCE, 0, 15, true, "More\nPickups", game );
		availablePerks.Add( (int)ePerkType.PICKUPS_AMOUNT );
		// Unlike the combat AMOUNT perks, PICKUPS_AMOUNT is offered from the start.
		perks[(int)ePerkType.PICKUPS_AMOUNT].Initialize( ePerkType.PICKUPS_AMOUNT, 0, 15, true, "Pickups\nValue", game );


		availablePerks.Add( (int)ePerkType.HEALTH_CHANCE );
		perks[(int)ePerkType.HEALTH_CHANCE].Initialize( ePerkType.HEALTH_CHANCE, 0, 15, true, "Health\nChance", game );
		availablePerks.Add( (int)ePerkType.RUN_FASTER );
		perks[(int)ePerkType.RUN_FASTER].Initialize( ePerkType.RUN_FASTER, 0, 15, true, "Run\nFaster", game );

		availablePerks.Add( (int)ePerkType.REVIVE_CHANCE );
		// REVIVE_CHANCE passes 10 where the other chance perks pass 15.
		perks[(int)ePerkType.REVIVE_CHANCE].Initialize( ePerkType.REVIVE_CHANCE, 0, 10, true, "Revive\nChance", game );
	}
}
