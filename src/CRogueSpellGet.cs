/*
 * Runs a prize screen as a state machine over eLottoState. The player starts a spin by watching a
 * rewarded ad or by paying 5 gems, or redeems a typed code instead. A spin rolls three hidden
 * prizes and animates the spinner on each update. It then waits for a shield pick, reveals every
 * prize with bursts of gib objects, pays out the picked one and returns to IDLE after timed
 * delays. A redeemed code skips the spin and goes straight to CODESUMMARY, which applies the web
 * reward at redeemCodeRewardIndex. SetSpellGetState does each state's one-time setup,
 * UpdateSpellGet moves between states on position or time checks, and Initialize must run first so
 * game and webCom are set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

//=============================================================================

public class CRogueSpellGet : MonoBehaviour
{
	//-------------------------------------------------------------------------

	public enum eLottoState
	{
		IDLE,
		SPINNING,
		SELECTION,
		REVEAL,
		SUMMARY,
		CODESUMMARY,
		EXIT,
		CODEEXIT
	}

	/// <summary>
	/// Current screen state. Only SetSpellGetState writes it; UpdateSpellGet and
	/// uiButtonSelectShield read it to decide what an update or a tap does.
	/// </summary>
	private eLottoState		lottoState;

	/// <summary>
	/// Parent that holds a won spell's UI object during SUMMARY, until EXIT moves that object into
	/// the spell list.
	/// </summary>
	public

	Transform				summaryXform;
	public GameObject		summaryPrizeGoldObj;
	public UnityEngine.UI.Text[]	summaryPrizeGoldText;
	public GameObject		summaryPrizeGemsObj;
	public UnityEngine.UI.Text[]	summaryPrizeGemsText;
	public GameObject		summaryPrizeSpellsObj;
	public UnityEngine.UI.Text[]	summaryPrizeSpellsText;

	/// <summary>
	/// Prize prefabs, one of which is instantiated per shield in SPINNING. The instance's name, set
	/// right after creation, is what later tells which kind of prize it is.
	/// </summary>
	public GameObject		pfbPrizeGold;
	public GameObject		pfbPrizeGems;
	public GameObject		pfbPrizeSpell;
	
	/// <summary>
	/// Gib prefabs, spawned twelve at a time and chosen to match the kind of prize won.
	/// </summary>
	public GameObject		pfbPrizeGoldGib;
	public GameObject		pfbPrizeGemsGib;
	public GameObject		pfbPrizeSpellGib;
	
	public UnityEngine.UI.Text[]	descText;
	
	public RectTransform	spinner;
	/// <summary>
	/// shields, selected and prizes are indexed together by shield number. REVEAL and SUMMARY walk
	/// indices 0 to 2, so each array needs at least three entries.
	/// </summary>
	public RectTransform[]	shields;
	public GameObject[]		selected;
	/// <summary>
	/// Three prize objects are created fresh on every spin and destroyed in EXIT. The array is null
	/// until the first spin, so REVEAL, SUMMARY and EXIT depend on SPINNING having run.
	/// </summary>
	GameObject[]			prizes;
	
	public GameObject		bottomObj;

	public Button			watchAdButton;
	public Image			watchAdImage;
	public UnityEngine.UI.Text[]	watchAdText;
	public GameObject		watchAdLockedObj;
	public UnityEngine.UI.Text[]	watchAdLockedText;
	public GameObject		watchAdLockedDescObj;
	public UnityEngine.UI.Text		watchAdLockedDescText;
	
	public GameObject		redeemCodeObj;
	public UnityEngine.UI.Text		redeemCodeFormText;
	/// <summary>
	/// Code typed on the on-screen keypad. It is set to empty whenever the form opens and is capped
	/// at 12 characters.
	/// </summary>
	string					redeemCodeString;
	public GameObject		redeemCodeInvalidObj;
	public GameObject		redeemCodeUsedObj;
	public GameObject		redeemCodeExpiredObj;
	public GameObject		redeemCodeAreaLockedObj;
	public Button			redeemCodeButton;
	public Image			redeemCodeImage;
	public UnityEngine.UI.Text[]	redeemCodeText;
	public GameObject		redeemCodeLockedObj;
	/// <summary>
	/// Index into webCom.WebRewards of the last accepted code, or -1 when there is none.
	/// uiButtonCloseRedeemCode and CODESUMMARY both branch on it.
	/// </summary>
	int						redeemCodeRewardIndex = -1;
	
	public Button			payGemsButton;
	public Image			payGemsImage;
	public UnityEngine.UI.Text[]	payGemsText;
	public Image			payGemsIcon1;
	public Image			payGemsIcon2;
	public GameObject		payGemsLockedObj;

	public UnityEngine.UI.Text[]	gemsText;
	public UnityEngine.UI.Text[]	goldText;

	/// <summary>
	/// Spell UI object shown as the current prize. SUMMARY sets it when a spell is won, and EXIT
	/// and CODEEXIT clear it.
	/// </summary>
	GameObject				prizeUiObj			= null;
	
	/// <summary>
	/// The Time.time at which REVEAL, SUMMARY or CODESUMMARY hands over to the next state. It is
	/// set on entering each of those states.
	/// </summary>
	float					transitionTime		= 0f;
	
	/// <summary>
	/// The spinner starts at shieldsDropPos and moves down at 14 units a second until it is below
	/// shieldsSpinPos. From 24.0 to -2.5 that is 26.5 units, about 1.9 seconds of movement.
	/// </summary>
	float					shieldsSpinPos		= -2.5f;
	float					shieldsDropPos		= 24.0f;

	//-------------------------------------------------------------------------
	
	CGame					game;
	CWebCom					webCom;
	/// <summary>
	/// Shield picked by the player through uiButtonSelectShield. It indexes prizes, selected and
	/// shields.
	/// </summary>
	int						selectedIndex;
	
	//-------------------------------------------------------------------------
	
	public void Initialize(CGame _game)
	{
		game	= _game;
		// The CWebCom component is looked up on the game's own GameObject. It supplies the reward
		// list and the expiry check used for codes.
		webCom	= game.gameObject.GetComponent<CWebCom>();
	}
	
	//-------------------------------------------------------------------------
	
	public void uiButtonWatchAd()
	{
		game.SoundManager.PlaySound(game.SoundManager.soundEventButton);
		// This call only requests the ad. The spin starts from adWatched(true), not from here.
		game.ServMan.ShowRewardAd();
	}
	
	//-------------------------------------------------------------------------
	
	public void adWatched(bool success)
	{
		// A false result leaves the state unchanged, so the IDLE screen stays up.
		if (success)
		{
			SetSpellGetState(eLottoState.SPINNING);
		}
	}
	
	//-------------------------------------------------------------------------
	
	public void uiButtonOpenRedeemCode()
	{
		game.SoundManager.PlaySound(game.SoundManager.soundEventButton);
		
		// Opening the form clears any earlier entry and reward index, so closing it cannot pay out
		// a previous code a second time.
		redeemCodeString = string.Empty;
		redeemCodeFormText.text = redeemCodeString;
		
		redeemCodeRewardIndex = -1;
		
		webCom.Reload();

		// All four error banners are hidden so the form opens without a stale message.
		redeemCodeInvalidObj.SetActive(false);
		redeemCodeUsedObj.SetActive(false);
		redeemCodeExpiredObj.SetActive(false);
		redeemCodeAreaLockedObj.SetActive(false);

		redeemCodeObj.SetActive(true);
	}

	//-------------------------------------------------------------------------
	
	public void uiButtonRedeemCodeCharacter(string character)
	{
		// Keys past the 12th character are ignored, and no sound plays for them.
		if (redeemCodeString.Length < 12)
		{
			game.SoundManager.PlaySound(game.SoundManager.soundEventButton);
			redeemCodeString += character;
			redeemCodeFormText.text = redeemCodeString;
			
			// Any edit hides the error banner left by the last attempt.
			redeemCodeInvalidObj.SetActive(false);
			redeemCodeUsedObj.SetActive(false);
			redeemCodeExpiredObj.SetActive(false);
			redeemCodeAreaLockedObj.SetActive(false);
		}
	}

	//-------------------------------------------------------------------------
	
	public void uiButtonRedeemCodeBackspace()
	{
		// Backspace on an empty entry does nothing.
		if (redeemCodeString.Length > 0)
		{
			game.SoundManager.PlaySound(game.SoundManager.soundEventButton);
			redeemCodeString = redeemCodeString.Remove(redeemCodeString.Length - 1);
			Debug.Log(redeemCodeString);
			redeemCodeFormText.text = redeemCodeString;
			
			redeemCodeInvalidObj.SetActive(false);
			redeemCodeUsedObj.SetActive(false);
			redeemCodeExpiredObj.SetActive(false);
			redeemCodeAreaLockedObj.SetActive(false);
		}
	}

	//-------------------------------------------------------------------------
	
	public void uiButtonDoRedeemCode()
	{
		// Checks run in a fixed order: used, then expired, then lookup. The first that hits
		// decides the banner, so a code that is both used and expired shows as used.
		bool	isUsed			= false;
		bool	isExpired		= false;
		bool	isAreaLocked	= false;

		redeemCodeRewardIndex = -1;
		
		// is code already used
		if (game.gameSave.HasUsedCode(redeemCodeString))
		{
			isUsed = true;
		}
		// is code expired
		else if (webCom.HasCodeExpired(redeemCodeString))
		{
			isExpired = true;
		}
		// code is new or still valid
		else
		{
			// find code
			for (int i = 0; i < webCom.WebRewards.Count; i++)
			{
				// Only the first reward whose id equals the typed string is considered. The loop
				// breaks on that match even when the reward is refused.
				if (webCom.WebRewards[i].id == redeemCodeString)
				{
					// unlock rooms reward
					if (webCom.WebRewards[i].type == "ur")
					{
						// An "ur" reward is refused while its area is locked. The code is not
						// marked used in that case, so it can still be redeemed once the area
						// opens.
						if (!game.gameSave.AreaStats[webCom.WebRewards[i].area].Unlocked)
						{
							isAreaLocked = true;
						}
						else
						{
							// The code is marked used before CODESUMMARY applies the reward, so
							// entering it again fails the used check.
							game.gameSave.UsedCode(redeemCodeString);
							redeemCodeRewardIndex = i;
						}
					}
					// anything else
					else
					{
						game.gameSave.UsedCode(redeemCodeString);
						redeemCodeRewardIndex = i;
					}
					break;
				}
			}
		}
		
		// code used
		if (isUsed)
		{
			game.SoundManager.PlaySound(game.SoundManager.soundEffectGongHard);
			redeemCodeUsedObj.SetActive(true);
		}
		// code expired
		else if (isExpired)
		{
			game.SoundManager.PlaySound(game.SoundManager.soundEffectGongHard);
			redeemCodeExpiredObj.SetActive(true);
		}
		// code area is locked
		else if (isAreaLocked)
		{
			game.SoundManager.PlaySound(game.SoundManager.soundEffectGongHard);
			redeemCodeAreaLockedObj.SetActive(true);
		}
		// code is invalid
		else if (redeemCodeRewardIndex < 0)
		{
			// Reaching this point with no index set means no reward id matched the typed code.
			game.SoundManager.PlaySound(game.SoundManager.soundEffectGongHard);
			redeemCodeInvalidObj.SetActive(true);
		}
		// code is valid
		else
		{
			// A valid code closes the form. Because the index is now set, the close path goes on
			// to start CODESUMMARY.
			uiButtonCloseRedeemCode();
		}
	}
	
	//-------------------------------------------------------------------------
	
	public void uiButtonCloseRedeemCode()
	{
		redeemCodeString = string.Empty;
		redeemCodeInvalidObj.SetActive(false);
		redeemCodeUsedObj.SetActive(false);
		redeemCodeExpiredObj.SetActive(false);
		redeemCodeAreaLockedObj.SetActive(false);
		
		redeemCodeObj.SetActive(false);
		
		// The close button and a successful redeem share this path. Only a set reward index leads
		// to a payout; otherwise just the button sound plays.
		if (redeemCodeRewardIndex < 0)
		{			
			game.SoundManager.PlaySound(game.SoundManager.soundEventButton);
		}
		else
		{			
			game.SoundManager.PlayCoins();
			
			SetSpellGetState(eLottoState.CODESUMMARY);
		}
	}

	//-------------------------------------------------------------------------
	
	public void uiButtonPayGems()
	{
		// The cost of 5 matches the Gems >= 5 test that enables this button in IDLE.
		game.gameSave.Gems -= 5;
		SetSpellGetState(eLottoState.SPINNING);
	}
	
	//-------------------------------------------------------------------------
	
	public void uiButtonSelectShield(int index)
	{
		// Taps outside SELECTION are ignored, so shields cannot be picked while spinning or
		// revealing.
		if (lottoState == eLottoState.SELECTION)
		{
			selectedIndex = index;
			SetSpellGetState(eLottoState.REVEAL);
		}
	}

	//-------------------------------------------------------------------------
	
	public void OnEnterSpellGet()
	{
		// Entering the screen always resets it to IDLE, which rebuilds the button states from the
		// current gems, network and ad status.
		SetSpellGetState(eLottoState.IDLE);
	}

	//-------------------------------------------------------------------------
	
	public void SetSpellGetState(eLottoState state)
	{
		lottoState = state;
		
		if (lottoState == eLottoState.IDLE)
		{
			game.setUiText(descText, "Try For Chance of Prize");
			
			// The spinner is parked at shieldsDropPos and hidden, ready to drop in on the next
			// spin.
			spinner.anchoredPosition3D	= new Vector3(spinner.anchoredPosition3D.x, shieldsDropPos, spinner.anchoredPosition3D.z);
			spinner.gameObject.SetActive(false);

			summaryPrizeSpellsObj.SetActive(false);
			summaryPrizeGemsObj.SetActive(false);
			summaryPrizeGoldObj.SetActive(false);
			
			redeemCodeObj.SetActive(false);
			
			// The ad button is enabled only when ads are allowed, the network is verified and an
			// ad is available. Otherwise the locked text names a reason: the limit message when
			// ads are not allowed, and the connection message for the other failures.
			if (game.ServMan.RewardAdAllowed() && InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified && game.ServMan.RewardAdAvailable() == true)
			{
				watchAdButton.enabled = true;
				watchAdImage.color = Color.white;
				// Each button has three text entries. Only their alpha changes, 1 when the button
				// is usable and 0.5 when it is locked, so their colours are kept.
				for (int i = 0; i < 3; i++)
				{
					watchAdText[i].color = new Color(watchAdText[i].color.r, watchAdText[i].color.g, watchAdText[i].color.b, 1f);
				}
				
				watchAdLockedObj.SetActive(false);
				watchAdLockedDescObj.SetActive(false);
			}
			else
			{
				watchAdButton.enabled = false;
				watchAdImage.color = new Color(0.5f, 0.5f, 0.5f, 1f);
				for (int i = 0; i < 3; i++)
				{
					watchAdText[i].color = new Color(watchAdText[i].color.r, watchAdText[i].color.g, watchAdText[i].color.b, 0.5f);
				}

				if (!game.ServMan.RewardAdAllowed())
				{
					watchAdLockedDescText.text = "Play game to\nunlock more\nfree spins";
					game.setUiText(watchAdLockedText, "Exceeded Limit");
				}
				else if(InternetReachabilityVerifier.Instance.status != InternetReachabilityVerifier.Status.NetVerified || game.ServMan.RewardAdAvailable() == false)
				{
					watchAdLockedDescText.text = "No Connection\nto advertising\nserver";
					game.setUiText(watchAdLockedText, "No Access");
				}

				watchAdLockedObj.SetActive(true);
				watchAdLockedDescObj.SetActive(true);
			}
			
			// Redeeming a code needs only a verified network; ad status does not matter.
			if (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified)
			{
				redeemCodeButton.enabled = true;
				redeemCodeImage.color = Color.white;
				for (int i = 0; i < 3; i++)
				{
					redeemCodeText[i].color = new Color(redeemCodeText[i].color.r, redeemCodeText[i].color.g, redeemCodeText[i].color.b, 1f);
				}
				
				redeemCodeLockedObj.SetActive(false);
			}
			else
			{
				redeemCodeButton.enabled = false;
				redeemCodeImage.color = new Color(0.5f, 0.5f, 0.5f, 1f);
				for (int i = 0; i < 3; i++)
				{
					redeemCodeText[i].color = new Color(redeemCodeText[i].color.r, redeemCodeText[i].color.g, redeemCodeText[i].color.b, 0.5f);
				}
				
				redeemCodeLockedObj.SetActive(true);
			}
			
			if (game.gameSave.Gems >= 5)
			{
				payGemsButton.enabled = true;
				payGemsImage.color = Color.white;
				for (int i = 0; i < 3; i++)
				{
					payGemsText[i].color = new Color(payGemsText[i].color.r, payGemsText[i].color.g, payGemsText[i].color.b, 1f);
				}
				payGemsIcon1.color = new Color(payGemsIcon1.color.r, payGemsIcon1.color.g, payGemsIcon1.color.b, 1f);
				payGemsIcon2.color = new Color(payGemsIcon2.color.r, payGemsIcon2.color.g, payGemsIcon2.color.b, 1f);
				
				payGemsLockedObj.SetActive(false);
			}
			else
			{
				payGemsButton.enabled = false;
				payGemsImage.color = new Color(0.5f, 0.5f, 0.5f, 1f);
				for (int i = 0; i < 3; i++)
				{
					payGemsText[i].color = new Color(payGemsText[i].color.r, payGemsText[i].color.g, payGemsText[i].color.b, 0.5f);
				}
				payGemsIcon1.color = new Color(payGemsIcon1.color.r, payGemsIcon1.color.g, payGemsIcon1.color.b, 0.5f);
				payGemsIcon2.color = new Color(payGemsIcon2.color.r, payGemsIcon2.color.g, payGemsIcon2.color.b, 0.5f);
				
				payGemsLockedObj.SetActive(true);
			}

			game.setUiText(gemsText, game.gameSave.Gems.ToString());
			// "#,#" adds thousands separators but prints nothing for zero, so a gold total of zero
			// is written as "0" directly.
			game.setUiText(goldText, game.gameSave.Gold == 0 ? "0" : game.gameSave.Gold.ToString("#,#"));

			bottomObj.SetActive(true);
		}
		else if (lottoState == eLottoState.SPINNING)
		{
			game.setUiText(descText, "Randomizing...");
			
			bottomObj.SetActive(false);
		
			// The prizes are rolled here but kept inactive until REVEAL, so the result is fixed
			// before the player picks a shield.
			prizes = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				float rand = UnityEngine.Random.value;
				
				// rand runs from 0 to 1. A spell takes below 0.3 while fewer than 100 spells are
				// held, gems take below 0.6 while the player has under 350 gems, and gold takes
				// the rest. A capped kind falls through: rand 0.2 with 100 spells gives gems, or
				// gold if gems are capped too.
				if (rand < 0.3f && game.RogueMode.SpellSelect.spells.Count < 100)
				{
					prizes[i] = Instantiate(pfbPrizeSpell) as GameObject;
					prizes[i].name = "spell";
				}
				else if (rand < 0.6f && game.gameSave.Gems < 350)
				{
					prizes[i] = Instantiate(pfbPrizeGems) as GameObject;
					prizes[i].name = "gems";
				}
				else
				{
					prizes[i] = Instantiate(pfbPrizeGold) as GameObject;
					prizes[i].name = "gold";
				}
				
				prizes[i].SetActive(false);
			}
			
			for (int i = 0; i < selected.Length; i++)
			{
				selected[i].SetActive(false);
			}
			
			for (int i = 0; i < shields.Length; i++)
			{
				// All shields share one vertical offset, sin(Time.time * 6) * 136, so the three
				// bob together between -136 and 136.
				shields[i].anchoredPosition3D		= new Vector3(0, Mathf.Sin(Time.time * 6f) * 136f, 0);
				shields[i].gameObject.SetActive(true);
			}
			
			spinner.gameObject.SetActive(true);
			
			game.SoundManager.PlaySound(game.SoundManager.soundEffectWhooshQuick);
			// The tally sound is started with the true flag and stopped explicitly on entering
			// SELECTION.
			game.SoundManager.PlaySound(game.SoundManager.soundEffectTally, true);
		}
		else if (lottoState == eLottoState.SELECTION)
		{
			game.setUiText(descText, "Pick a Shield");
			
			game.SoundManager.StopSound(game.SoundManager.soundEffectTally);
			game.SoundManager.PlaySound(game.SoundManager.soundEffectGongHard);
		}
		else if (lottoState == eLottoState.REVEAL)
		{
			game.setUiText(descText, "Let's See!");
			
			for (int i = 0; i < shields.Length; i++)
			{
				shields[i].gameObject.SetActive(false);
			}
			
			for (int i = 0; i < 3; i++)
			{
				if (i == selectedIndex)
				{
					// The highlight is placed at the picked shield's world position before the
					// shields are hidden.
					selected[i].transform.position 		= shields[i].gameObject.transform.position;
					selected[i].transform.rotation 		= Quaternion.Euler(90f, 0f, 0f);
					selected[i].SetActive(true);
				}
				else
				{
					selected[i].SetActive(false);
				}
			}
			
			for (int i = 0; i < prizes.Length; i++)
			{
				// Each prize is parented to its shield only to pick up its position, then
				// reparented to this object. Setting parent keeps the world position, so the prize
				// stays on that spot after the shields are hidden.
				prizes[i].transform.parent = shields[i].gameObject.transform;
				prizes[i].transform.localPosition	= Vector3.zero;
				prizes[i].transform.rotation		= Quaternion.Euler(90f, 0f, 0f);
				prizes[i].transform.parent			= transform.gameObject.transform;

				prizes[i].SetActive(true);
			}

			// Gold gibs are the default; the name set in SPINNING chooses the matching prefab.
			GameObject pfbPrizeGib = pfbPrizeGoldGib;
			if (prizes[selectedIndex].name == "spell")
			{
				pfbPrizeGib = pfbPrizeSpellGib;
			}
			else if (prizes[selectedIndex].name == "gems")
			{
				pfbPrizeGib = pfbPrizeGemsGib;
			}
			else if (prizes[selectedIndex].name == "gold")
			{
				pfbPrizeGib = pfbPrizeGoldGib;
			}
				
			// i runs from 1 to 12, which gives twelve gibs with yaw from 30 to 360 degrees: a full
			// ring in 30-degree steps.
			for (int i = 1; i < 13; i++)
			{
				GameObject gibObj = Instantiate(pfbPrizeGib) as GameObject;
				gibObj.transform.parent = shields[selectedIndex].gameObject.transform;
				gibObj.transform.localPosition	= Vector3.zero;
				gibObj.transform.rotation		= Quaternion.Euler(90f, i * 30f, 0f);
				gibObj.transform.parent			= transform.gameObject.transform;
				CUiGib uiGib = gibObj.GetComponent<CUiGib>();
				uiGib.Init(2.8f);
			}
			
			game.SoundManager.PlaySound(game.SoundManager.sfxPickupHealth);
			game.SoundManager.PlaySound(game.SoundManager.soundEffectCashRegister);

			// REVEAL lasts one second before UpdateSpellGet moves on to SUMMARY.
			transitionTime = Time.time + 1f;
		}
		else if (lottoState == eLottoState.SUMMARY)
		{
			GameObject pfbPrizeGib = pfbPrizeGoldGib;

			if (prizes[selectedIndex].name == "spell")
			{
				pfbPrizeGib = pfbPrizeSpellGib;

				// The prize UI is read from the last entry of spells right after GenerateSpell, so
				// this depends on that call adding the new spell at the end of the list.
				game.RogueMode.SpellSelect.GenerateSpell();
				
				prizeUiObj = game.RogueMode.SpellSelect.spells[game.RogueMode.SpellSelect.spells.Count - 1].gameObject;
				RectTransform prizeRect				= prizeUiObj.GetComponent<RectTransform>();
				prizeRect.SetParent(summaryXform);
				prizeRect.anchoredPosition3D		= Vector3.zero;
				prizeRect.localRotation				= Quaternion.identity;
				
				game.SoundManager.PlaySound(game.SoundManager.sfxApplauseAllStars);
				game.SoundManager.PlaySound(game.SoundManager.soundEventAchievementAllStars);
				game.setUiText(descText, "You got a Spell!");
			}
			else if (prizes[selectedIndex].name == "gems")
			{
				pfbPrizeGib = pfbPrizeGemsGib;

				int gems;
				// Two separate draws choose the tier. The first gives 60% small (2 to 3, since
				// Range's int maximum is exclusive). The second gives 95% of the remaining 40%
				// medium (4 to 6, 38% overall), and the last 2% is large (8 to 15).
				if (UnityEngine.Random.value < 0.6f)
				{
					gems = UnityEngine.Random.Range(2, 4);
				}
				else if (UnityEngine.Random.value < 0.95f)
				{
					gems = UnityEngine.Random.Range(4, 7);
				}
				else
				{
					gems = UnityEngine.Random.Range(8, 16);
				}
					
				game.setUiText(summaryPrizeGemsText, "+" + gems + "!");
				game.gameSave.Gems				+= gems;
				
				summaryPrizeGemsObj.SetActive(true);
				
				game.SoundManager.PlaySound(game.SoundManager.sfxApplauseSecondStar);
				game.SoundManager.PlaySound(game.SoundManager.soundEventAchievementSecondStar);
				if (gems > 1)
					game.setUiText(descText, "You got Gems!");
				else
					game.setUiText(descText, "You got a Gem!");
			}
			else if (prizes[selectedIndex].name == "gold")
			{
				pfbPrizeGib = pfbPrizeGoldGib;
				
				int gold;
				// Gold uses the same tiers as gems: 60% for 300 to 649, 38% for 800 to 1499 and 2%
				// for 3000 to 4999.
				if (UnityEngine.Random.value < 0.6f)
				{
					gold = UnityEngine.Random.Range(300, 650);
				}
				else if (UnityEngine.Random.value < 0.95f)
				{
					gold = UnityEngine.Random.Range(800, 1500);
				}
				else
				{
					gold = UnityEngine.Random.Range(3000, 5000);
				}
				
				game.setUiText(summaryPrizeGoldText, "+" + gold + "!");
				game.gameSave.Gold					+= gold;
				
				summaryPrizeGoldObj.SetActive(true);
				
				game.SoundManager.PlaySound(game.SoundManager.sfxApplauseFirstStar);
				game.SoundManager.PlaySound(game.SoundManager.soundEventAchievementFirstStar);
				game.setUiText(descText, "You got Gold!");
			}
			
			// The prizes are hidden here, not destroyed; EXIT destroys them.
			spinner.gameObject.SetActive(false);
			
			for (int i = 0; i < 3; i++)
			{
				prizes[i].SetActive(false);
			}
				
			for (int i = 1; i < 13; i++)
			{
				GameObject gibObj = Instantiate(pfbPrizeGib) as GameObject;
				// These gibs burst from the spinner's position rather than from the picked shield.
				gibObj.transform.parent = spinner.gameObject.transform;
				gibObj.transform.localPosition	= Vector3.zero;
				gibObj.transform.rotation		= Quaternion.Euler(90f, i * 30f, 0f);
				gibObj.transform.parent			= transform.gameObject.transform;
				CUiGib uiGib = gibObj.GetComponent<CUiGib>();
				uiGib.Init(6f);
			}
			
			// SUMMARY stays on screen for two seconds before EXIT.
			transitionTime = Time.time + 2f;
		}
		else if (lottoState == eLottoState.CODESUMMARY)
		{
			GameObject pfbPrizeGib = pfbPrizeGoldGib;
			// Gold gibs and the gold panel are the defaults for a type that none of the branches
			// below matches.
			GameObject prizeObj = summaryPrizeGoldObj;

			// redeemCodeRewardIndex was set by uiButtonDoRedeemCode, and the reward's type string
			// chooses the payout.
			if (webCom.WebRewards[redeemCodeRewardIndex].type == "spl")
			{
				pfbPrizeGib = pfbPrizeSpellGib;
				
				int numNewSpells = webCom.WebRewards[redeemCodeRewardIndex].spells.Count;
				game.setUiText(summaryPrizeSpellsText, "+" + numNewSpells + "!");
				
				// Each spell in the reward is generated first; the list is then sorted and saved
				// once, after the loop.
				for (int b = 0; b < webCom.WebRewards[redeemCodeRewardIndex].spells.Count; b++)
				{
					game.RogueMode.SpellSelect.GenerateSpellFromReward(webCom.WebRewards[redeemCodeRewardIndex].spells[b]);
				}
				
				// sort spells
				game.RogueMode.SpellSelect.sortSpellObjects();	
				
				// save spells data
				game.gameSave.SaveSpells(true);
				
				summaryPrizeSpellsObj.SetActive(true);
				prizeObj = summaryPrizeSpellsObj;
				
				game.SoundManager.PlaySound(game.SoundManager.sfxApplauseAllStars);
				game.SoundManager.PlaySound(game.SoundManager.soundEventAchievementAllStars);
				
				game.setUiText(descText, "You got a Spell Pack!");
			}
			else if (webCom.WebRewards[redeemCodeRewardIndex].type == "gms")
			{
				pfbPrizeGib = pfbPrizeGemsGib;
				
				int amount = webCom.WebRewards[redeemCodeRewardIndex].amount;
				// "#,#" formats 1500 as 1,500 in a culture whose group separator is a comma.
				game.setUiText(summaryPrizeGemsText, "+" + amount.ToString("#,#") + "!");
				game.gameSave.Gems				+= amount;
				
				summaryPrizeGemsObj.SetActive(true);
				prizeObj = summaryPrizeGemsObj;
				
				game.SoundManager.PlaySound(game.SoundManager.sfxApplauseAllStars);
				game.SoundManager.PlaySound(game.SoundManager.soundEventAchievementAllStars);
				game.setUiText(descText, "You got Gems!");
			}
			else if (webCom.WebRewards[redeemCodeRewardIndex].type == "gld")
			{
				pfbPrizeGib = pfbPrizeGoldGib;
				
				int amount = webCom.WebRewards[redeemCodeRewardIndex].amount;
				game.setUiText(summaryPrizeGoldText, "+" + amount.ToString("#,#") + "!");
				game.gameSave.Gold				+= amount;
				
				summaryPrizeGoldObj.SetActive(true);
				prizeObj = summaryPrizeGoldObj;
				
				game.SoundManager.PlaySound(game.SoundManager.sfxApplauseAllStars);
				game.SoundManager.PlaySound(game.SoundManager.soundEventAchievementAllStars);
				game.setUiText(descText, "You got Gold!");
			}
			else if (webCom.WebRewards[redeemCodeRewardIndex].type == "adv")
			{
				// This type sets no gib prefab, so the gib loop below is skipped.
				pfbPrizeGib = null;

				game.gameSave.RemoveAds();
				
				game.SoundManager.PlaySound(game.SoundManager.soundEffectGongHard);
				game.setUiText(descText, "Interstitial Ads Removed");
			}
			else if (webCom.WebRewards[redeemCodeRewardIndex].type == "ur")
			{
				pfbPrizeGib = null;

				// start is 1-based and becomes a 0-based room index, while amount is the 1-based
				// last room and serves as the exclusive end. For example, start 3 and amount 5 set
				// rooms 2, 3 and 4, which display as rooms 3 to 5.
				int start	= webCom.WebRewards[redeemCodeRewardIndex].start - 1;
				int end		= webCom.WebRewards[redeemCodeRewardIndex].amount;
				
				for (int r = start; r < end; r++)
				{
					game.gameSave.RoomStats[webCom.WebRewards[redeemCodeRewardIndex].area, r].Beaten = true;
					game.gameSave.RoomStats[webCom.WebRewards[redeemCodeRewardIndex].area, r].Unlocked = true;
				}
				
				// The save runs once, after every room in the range has been flagged beaten and
				// unlocked.
				game.gameSave.Save();
				game.SoundManager.PlaySound(game.SoundManager.soundEffectGongHard);
				
				// Area 0, and any area index outside 1 to 3, displays as Molten.
				string areaStr = "Molten";
				if (webCom.WebRewards[redeemCodeRewardIndex].area == 1)
				{
					areaStr = "Frozen";
				}
				else if (webCom.WebRewards[redeemCodeRewardIndex].area == 2)
				{
					areaStr = "Gadget";
				}
				else if (webCom.WebRewards[redeemCodeRewardIndex].area == 3)
				{
					areaStr = "Magic";
				}
				// start goes back to 1-based so the message shows the range the reward holds, for
				// example "Rooms: 3-5".
				start += 1;
				
				game.setUiText(descText, "Unlocked " + areaStr + "\nRooms: " + start + "-" + end);
			}
			
			bottomObj.SetActive(false);
				
			if (pfbPrizeGib != null)
			{
				for (int i = 1; i < 13; i++)
				{
					GameObject gibObj = Instantiate(pfbPrizeGib) as GameObject;
					gibObj.transform.parent = prizeObj.transform;
					// Gibs start 3 units below the panel's origin, in the panel's local space.
					gibObj.transform.localPosition	= new Vector3(0f, -3f, 0f);
					gibObj.transform.rotation		= Quaternion.Euler(90f, i * 30f, 0f);
					gibObj.transform.parent			= transform.gameObject.transform;
					CUiGib uiGib = gibObj.GetComponent<CUiGib>();
					uiGib.Init(6f);
				}
			}
			
			transitionTime = Time.time + 2f;
		}
		else if (lottoState == eLottoState.EXIT)
		{
			// A won spell's UI object moves from the summary parent into the spell list and is
			// kept, and the list is re-sorted. For any other prize, prizeUiObj is destroyed
			// instead.
			if (prizes[selectedIndex].name == "spell")
			{
				RectTransform prizeRect				= prizeUiObj.GetComponent<RectTransform>();
				prizeRect.SetParent(game.RogueMode.SpellSelect.spellsXform.gameObject.transform);
				prizeRect.anchoredPosition3D		= Vector3.zero;
				prizeRect.localRotation				= Quaternion.identity;
				
				game.RogueMode.SpellSelect.sortSpellObjects();
				
				prizeUiObj = null;
			}
			else
			{
				Destroy(prizeUiObj);
				
				prizeUiObj = null;
			}
			
			// All three prize objects from this spin are destroyed; the next spin creates a new
			// set.
			for (int i = 0; i < 3; i++)
			{
				Destroy(prizes[i]);
			}
			
			game.SoundManager.PlaySound(game.SoundManager.soundEffectWhooshQuick);
			
			// EXIT and CODEEXIT do their cleanup and switch to IDLE within the same call, so
			// neither state lasts across an update.
			SetSpellGetState(eLottoState.IDLE);
		}
		else if (lottoState == eLottoState.CODEEXIT)
		{
			Destroy(prizeUiObj);
			prizeUiObj = null;
			
			game.SoundManager.PlaySound(game.SoundManager.soundEffectWhooshQuick);
			
			SetSpellGetState(eLottoState.IDLE);
		}
	}
	
	//-------------------------------------------------------------------------
	
	public void UpdateSpellGet()
	{
		if (lottoState == eLottoState.IDLE)
		{
		}
		else if (lottoState == eLottoState.SPINNING)
		{
			// Movement is scaled by Time.fixedDeltaTime, so the speeds hold only when this runs
			// once per fixed step. The rotation is 180 degrees per second, a half turn.
			if (spinner.anchoredPosition3D.y > shieldsSpinPos)
			{
				spinner.anchoredPosition3D = new Vector3(spinner.anchoredPosition3D.x, spinner.anchoredPosition3D.y - 14 * Time.fixedDeltaTime, spinner.anchoredPosition3D.z);
			}
			spinner.Rotate(0, 0, 180 * Time.fixedDeltaTime);

			for (int i = 0; i < shields.Length; i++)
			{
				shields[i].anchoredPosition3D		= new Vector3(0, Mathf.Sin(Time.time * 6f) * 136f, 0);
			}
			
			// SELECTION starts only after the drop ends and while the shields are near a peak,
			// beyond ±120 of their ±136 swing. For example, sin 0.9 gives 122.4, which passes.
			if (spinner.anchoredPosition3D.y < shieldsSpinPos)
			{
				if (shields[0].anchoredPosition3D.y > 120f || shields[0].anchoredPosition3D.y < -120f)
				{
					SetSpellGetState(eLottoState.SELECTION);
				}
			}
		}
		else if (lottoState == eLottoState.SELECTION)
		{
		}
		else if (lottoState == eLottoState.REVEAL)
		{
			// The three timed states each wait for transitionTime and then step on: REVEAL to
			// SUMMARY, SUMMARY to EXIT, and CODESUMMARY to CODEEXIT.
			if (Time.time > transitionTime)
			{
				SetSpellGetState(eLottoState.SUMMARY);
			}
		}
		else if (lottoState == eLottoState.SUMMARY)
		{
			if (Time.time > transitionTime)
			{
				SetSpellGetState(eLottoState.EXIT);
			}
		}
		else if (lottoState == eLottoState.CODESUMMARY)
		{
			if (Time.time > transitionTime)
			{
				SetSpellGetState(eLottoState.CODEEXIT);
			}
		}
	}

	//-------------------------------------------------------------------------
}
