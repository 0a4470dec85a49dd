/*
 * Connects the game to outside services: Heyzap video and rewarded ads, Google Play billing for a
 * remove-ads purchase, Google Play leaderboards and achievements, screenshot sharing and a rate
 * prompt. It runs on the same GameObject as CGame and CGameSave, which Start fetches, and it reads
 * live game state (current world, current room, free-run area combo) to pick which leaderboard or
 * achievement a call targets. Enum values double as indexes into parallel id arrays, so each enum
 * and its arrays must keep the same order and length. Purchasing is event driven: EnablePurchasing
 * connects billing, the callbacks chain on to product retrieval, and RemoveAds starts a purchase
 * only once that chain has succeeded.
 */
using UnityEngine;
using System.Collections;
using Heyzap;

public class CServMan : MonoBehaviour {

	//game center
	bool gameCenterEnabled;

	//google play
	bool googlePlayEnabled, googlePlayPurchaseEnabled;
	
	/// <summary>
	/// Set in Start and used by nearly every method here to read state, switch screens and reach
	/// the music and rogue-mode objects, so no method that touches it may run before Start.
	/// </summary>
	private CGame game;
	
    private CGameSave gameSave;

	/// <summary>
	/// Absolute Time.time deadline, set by RemoveAds to 30 seconds after a purchase starts and
	/// checked by FixedUpdate.
	/// </summary>
	private float timeout;
    
    /// <summary>
    /// Number of rewarded ads shown since the last InitAds call; RewardAdAllowed caps it.
    /// </summary>
    private int rewardAdCount;
    
    /// <summary>
    /// The setter clamps at zero, so assigning -3 stores 0 and the count can never go negative.
    /// </summary>
    public int RewardAdCount
    {
        get
        {
            return this.rewardAdCount;
        }
        set
        {
            this.rewardAdCount = Mathf.Max( 0, value );
        }
    }

	//read only arrays of identifiers
	#region IDENTIFIERS
	private string[] iosAMLeaderboardIds = new string[]
	{
		"BraneLia.SwipeyRogue.AdventureModeTotalScore",
		"BraneLia.SwipeyRogue.AdventureModeTotalTime",
		"BraneLia.SwipeyRogue.MoltenAreaTotalScore",
		"BraneLia.SwipeyRogue.MoltenAreaTotalTime",	
		"BraneLia.SwipeyRogue.FrozenAreaTotalScore",
		"BraneLia.SwipeyRogue.FrozenAreaTotalTime",
		"BraneLia.SwipeyRogue.GadgetAreaTotalScore",
		"BraneLia.SwipeyRogue.GadgetAreaTotalTime",
		"BraneLia.SwipeyRogue.MagicAreaTotalScore",
		"BraneLia.SwipeyRogue.MagicAreaTotalTime",
		"BraneLia.SwipeyRogue.MoltenAreaSpecialRoomScore",
		"BraneLia.SwipeyRogue.FrozenAreaSpecialRoomScore",
		"BraneLia.SwipeyRogue.GadgetAreaSpecialRoomScore",
		"BraneLia.SwipeyRogue.MagicAreaSpecialRoomScore",
	};

	/// <summary>
	/// Each value's ordinal is its index into androidAMLeaderboardIds and iosAMLeaderboardIds. For
	/// example, LB_AM_FROZENTOTALTIME is 5, which selects "leaderboard_frozen_challenge_time".
	/// Reordering or inserting a value shifts every lookup after it.
	/// </summary>
	public enum eAMLBI
	{
		LB_AM_TOTALSCORE, LB_AM_TOTALTIME, LB_AM_MOLTENTOTALSCORE, LB_AM_MOLTENTOTALTIME,
		LB_AM_FROZENTOTALSCORE, LB_AM_FROZENTOTALTIME, LB_AM_GADGETTOTALSCORE, LB_AM_GADGETTOTALTIME,
		LB_AM_MAGICTOTALSCORE, LB_AM_MAGICTOTALTIME,
		LB_AM_MOLTENSPECIALSCORE,
		LB_AM_FROZENSPECIALSCORE,
		LB_AM_GADGETSPECIALSCORE,
		LB_AM_MAGICSPECIALSCORE
	}
	
	/// <summary>
	/// Must stay in eAMLBI order with the same 14 entries, because code indexes it with (int) of an
	/// eAMLBI value.
	/// </summary>
	private string[] androidAMLeaderboardIds = new string[]
	{
		"leaderboard_challenge_total_score",
        "leaderboard_challenge_total_time",
        "leaderboard_molten_challenge_score",
        "leaderboard_molten_challenge_time",
        "leaderboard_frozen_challenge_score",
        "leaderboard_frozen_challenge_time",
        "leaderboard_gadget_challenge_score",
        "leaderboard_gadget_challenge_time",
        "leaderboard_magic_challenge_score",
        "leaderboard_magic_challenge_time",
        "leaderboard_molten_special_room_score",
        "leaderboard_frozen_special_room_score",
        "leaderboard_gadget_special_room_score",
        "leaderboard_magic_special_room_score"
	};
	
	private string[] iosFRLeaderboardIds = new string[]
	{
		"BraneLia.SwipeyRogue.FreeRunMoltenScore",
		"BraneLia.SwipeyRogue.FreeRunGadgetScore",
		"BraneLia.SwipeyRogue.FreeRunFrozenScore",
		"BraneLia.SwipeyRogue.FreeRunMagicScore",
		"BraneLia.SwipeyRogue.FreeRunMoltenGadget",
		"BraneLia.SwipeyRogue.FreeRunMoltenFrozen",
		"BraneLia.SwipeyRogue.FreeRunMoltenMagic",
		"BraneLia.SwipeyRogue.FreeRunGadgetFrozen",
		"BraneLia.SwipeyRogue.FreeRunGadgetMagic",
		"BraneLia.SwipeyRogue.FreeRunFrozenMagic",
		"BraneLia.SwipeyRogue.FreeRunMoltenGadgetFrozen",
		"BraneLia.SwipeyRogue.FreeRunMoltenGadgetMagic",
		"BraneLia.SwipeyRogue.FreeRunMoltenFrozenMagic",
		"BraneLia.SwipeyRogue.FreeRunGadgetFrozenMagic",
		"BraneLia.SwipeyRogue.FreeRunMoltenGadgetFrozenMagic"
	};

	/// <summary>
	/// Ordered as four single areas, then six pairs, then four triples, then all four.
	/// GetFreeRunAreaComboIndex's result is used directly as an index into the free-run arrays, so
	/// it must fall in 0–14.
	/// </summary>
	public enum eFRLBI
	{
		LB_FR_MOLTEN, LB_FR_GADGET, LB_FR_FROZEN, LB_FR_MAGIC, LB_FR_MOLTENGADGET, LB_FR_MOLTENFROZEN,
		LB_FR_MOLTENMAGIC, LB_FR_GADGETFROZEN, LB_FR_GADGETMAGIC, LB_FR_FROZENMAGIC, LB_FR_MOLTENGADGETFROZEN,
		LB_FR_MOLTENGADGETMAGIC, LB_FR_MOLTENFROZENMAGIC, LB_FR_GADGETFROZENMAGIC, LB_FR_MOLTENGADGETFROZENMAGIC
	}
	
	/// <summary>
	/// Must stay in eFRLBI order with the same 15 entries.
	/// </summary>
	private string[] androidFRLeaderboardIds = new string[]
	{
		"leaderboard_molten_freerun_score",
		"leaderboard_gadget_freerun_score",
		"leaderboard_frozen_freerun_score",
		"leaderboard_magic_freerun_score",
		"leaderboard_moltengadget_freerun_score",
		"leaderboard_moltenfrozen_freerun_score",
		"leaderboard_moltenmagic_freerun_score",
		"leaderboard_gadgetfrozen_freerun_score",
		"leaderboard_gadgetmagic_freerun_score",
		"leaderboard_frozenmagic_freerun_score",
		"leaderboard_moltengadgetfrozen_freerun_score",
		"leaderboard_moltengadgetmagic_freerun_score",
		"leaderboard_moltenfrozenmagic_freerun_score",
		"leaderboard_gadgetfrozenmagic_freerun_score",
		"leaderboard_moltengadgetfrozenmagic_freerun_score"
	};
	
	private string[] iosAchievementIds = new string[]
	{
		"BraneLia.SwipeyRogue.MoltenAreaEscaped",
		"BraneLia.SwipeyRogue.MoltenAreaDefeat",
		"BraneLia.SwipeyRogue.MoltenAreaSpeedrun",
		"BraneLia.SwipeyRogue.FrozenAreaUnlock",
		"BraneLia.SwipeyRogue.FrozenAreaEscaped",
		"BraneLia.SwipeyRogue.FrozenAreaDefeat",
		"BraneLia.SwipeyRogue.FrozenAreaSpeedrun",
		"BraneLia.SwipeyRogue.GadgetAreaUnlock",
		"BraneLia.SwipeyRogue.GadgetAreaEscaped",
		"BraneLia.SwipeyRogue.GadgetAreaDefeat",
		"BraneLia.SwipeyRogue.GadgetAreaSpeedrun",
		"BraneLia.SwipeyRogue.MagicAreaUnlock",
		"BraneLia.SwipeyRogue.MagicAreaEscaped",
		"BraneLia.SwipeyRogue.MagicAreaDefeat",
		"BraneLia.SwipeyRogue.MagicAreaSpeedrun",
		"BraneLia.SwipeyRogue.AdventureDie1000",
		"BraneLia.SwipeyRogue.MoltenAreaSpecialRoom",
		"BraneLia.SwipeyRogue.FrozenAreaSpecialRoom",
		"BraneLia.SwipeyRogue.GadgetAreaSpecialRoom",
		"BraneLia.SwipeyRogue.MagicAreaSpecialRoom",
	};

	/// <summary>
	/// Each ordinal indexes androidAchievementIds and iosAchievementIds. Molten has no unlock
	/// entry, so the four areas do not have equal spacing in this list.
	/// </summary>
	public enum eAI
	{
		A_AM_MOLTENESCAPE, A_AM_MOLTENDEFEAT, A_AM_MOLTENSPEEDRUN,
		A_AM_FROZENUNLOCKED, A_AM_FROZENESCAPE, A_AM_FROZENDEFEAT, A_AM_FROZENSPEEDRUN,
		A_AM_GADGETUNLOCKED, A_AM_GADGETESCAPE, A_AM_GADGETDEFEAT, A_AM_GADGETSPEEDRUN,
		A_AM_MAGICUNLOCKED, A_AM_MAGICESCAPE, A_AM_MAGICDEFEAT, A_AM_MAGICSPEEDRUN, A_AM_DIE1000,
		A_AM_MOLTENSPECIAL,
		A_AM_FROZENSPECIAL,
		A_AM_GADGETSPECIAL,
		A_AM_MAGICSPECIAL
	}
	
	/// <summary>
	/// Must stay in eAI order with the same 20 entries.
	/// </summary>
	private string[] androidAchievementIds = new string[]
	{
		"achievement_escape_from_50_molten_rooms",
		"achievement_defeat_enemies_in_50_molten_rooms",
		"achievement_beat_speedrun_in_50_molten_rooms",
		"achievement_unlock_frozen_area",
		"achievement_escape_from_50_frozen_rooms",
		"achievement_defeat_enemies_in_50_frozen_rooms",
		"achievement_beat_speedrun_in_50_frozen_rooms",
		"achievement_unlock_gadget_area",
		"achievement_escape_from_50_gadget_rooms",
		"achievement_defeat_enemies_in_50_gadget_rooms",
		"achievement_beat_speedrun_in_50_gadget_rooms",
		"achievement_unlock_magic_area",
		"achievement_escape_from_50_magic_rooms",
		"achievement_defeat_enemies_in_50_magic_rooms",
		"achievement_beat_speedrun_in_50_magic_rooms",
		"achievement_get_defeated_1000_times_in_adventure",
		"achievement_completed_molten_area_special_room_challenges",
		"achievement_completed_frozen_area_special_room_challenges",
		"achievement_completed_gadget_area_special_room_challenges",
		"achievement_completed_magic_area_special_room_challenges"
	};
	#endregion

	//These convert int refs into their corresponding enums and vice versa
	#region CONVERTERS
	public eAMLBI AreaChallengeLeaderboardEnum( int areaIndex )
	{
		// Area index 0–3 maps to that area's total-score board. Any index other than 0, 1 or 2,
		// including negative or out-of-range values, falls through to magic.
		if( areaIndex == 0 )
		{
			return eAMLBI.LB_AM_MOLTENTOTALSCORE;
		}
		else if( areaIndex == 1 )
		{
			return eAMLBI.LB_AM_FROZENTOTALSCORE;
		}
		else if( areaIndex == 2 )
		{
			return eAMLBI.LB_AM_GADGETTOTALSCORE;
		}
		else
		{
			return eAMLBI.LB_AM_MAGICTOTALSCORE;
		}
	}

	/// <summary>
	/// The first area has no unlock achievement. Every index except 1 and 2 falls through to the
	/// magic unlock.
	/// </summary>
	public eAI AreaUnlockEnum( int areaIndex )
	{
		if( areaIndex == 1 )
		{
			return eAI.A_AM_FROZENUNLOCKED;
		}
		else if( areaIndex == 2 )
		{
			return eAI.A_AM_GADGETUNLOCKED;
		}
		else
		{
			return eAI.A_AM_MAGICUNLOCKED;
		}
	}

	/// <summary>
	/// Same 0–3 area mapping as the other converters, with every other index falling through to
	/// magic.
	/// </summary>
	public eAI AreaEscapeEnum( int areaIndex )
	{
		if( areaIndex == 0 )
		{
			return eAI.A_AM_MOLTENESCAPE;
		}
		else if( areaIndex == 1 )
		{
			return eAI.A_AM_FROZENESCAPE;
		}
		else if( areaIndex == 2 )
		{
			return eAI.A_AM_GADGETESCAPE;
		}
		else
		{
			return eAI.A_AM_MAGICESCAPE;
		}
	}

	public eAI AreaDefeatEnum( int areaIndex )
	{
		if( areaIndex == 0 )
		{
			return eAI.A_AM_MOLTENDEFEAT;
		}
		else if( areaIndex == 1 )
		{
			return eAI.A_AM_FROZENDEFEAT;
		}
		else if( areaIndex == 2 )
		{
			return eAI.A_AM_GADGETDEFEAT;
		}
		else
		{
			return eAI.A_AM_MAGICDEFEAT;
		}
	}

	public eAI AreaSpeedrunEnum( int areaIndex )
	{
		if( areaIndex == 0 )
		{
			return eAI.A_AM_MOLTENSPEEDRUN;
		}
		else if( areaIndex == 1 )
		{
			return eAI.A_AM_FROZENSPEEDRUN;
		}
		else if( areaIndex == 2 )
		{
			return eAI.A_AM_GADGETSPEEDRUN;
		}
		else
		{
			return eAI.A_AM_MAGICSPEEDRUN;
		}
	}
	
	/// <summary>
	/// Feeds UpdateSpecialAchievement or UpdateAchievement; both unlock special achievements
	/// outright rather than incrementing them.
	/// </summary>
	public eAI AreaSpecialEnum( int areaIndex )
	{
		if( areaIndex == 0 )
		{
			return eAI.A_AM_MOLTENSPECIAL;
		}
		else if( areaIndex == 1 )
		{
			return eAI.A_AM_FROZENSPECIAL;
		}
		else if( areaIndex == 2 )
		{
			return eAI.A_AM_GADGETSPECIAL;
		}
		else
		{
			return eAI.A_AM_MAGICSPECIAL;
		}
	}
	#endregion
	
	/// <summary>
	/// All service flags start false; only the connection and billing callbacks set them true.
	/// </summary>
	void Awake()
	{
		gameCenterEnabled = false;
		googlePlayEnabled = false;
		googlePlayPurchaseEnabled = false;
	}

	void Start () 
	{
		// Both components must be on this GameObject and fetched before InitAds and
		// EnablePurchasing run, since those read gameSave and register listeners that use game.
		game = gameObject.GetComponent<CGame>();

        gameSave = gameObject.GetComponent<CGameSave>();

		//Init Ads
		InitAds();
		EnablePurchasing();
	}
	
	/// <summary>
	/// Fallback for a store that never answers. If the IAP screen still shows its contacting
	/// overlay after the deadline set in RemoveAds, the game returns to the main state.
	/// </summary>
	void FixedUpdate ()
	{
		if( game.GameState == CGame.eGameState.IAP &&
			game.uiIapContactingObj.activeSelf &&
		   	Time.time > timeout )
		{
			game.setState( CGame.eGameState.MAIN );
		}
	}

	public void InitAds()
	{
        // The SDK is started before any listener is registered or any ad is fetched.
        HeyzapAds.start( "YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS );
        
        // Music is paused while an ad plays audio and resumed when that audio ends, keyed on the
        // state strings the SDK reports.
        HZVideoAd.setDisplayListener( delegate( string adState, string adTag )
        {
            if( adState.Equals( "audio_starting" ) )
            {
                game.MusicManager.ToggleMusicForAd( false );
            }
            if( adState.Equals( "audio_finished" ) )
            {
                game.MusicManager.ToggleMusicForAd( true );
            }
        });

        HZIncentivizedAd.setDisplayListener( delegate( string adState, string adTag )
        {
            // Only the completed-result state grants the reward, by telling SpellGet an ad was
            // watched. Other states only toggle music.
            if( adState.Equals( "incentivized_result_complete" ) )
            {
                game.RogueMode.SpellGet.adWatched( true );
            }
            if( adState.Equals( "audio_starting" ) )
            {
                game.MusicManager.ToggleMusicForAd( false );
            }
            if( adState.Equals( "audio_finished" ) )
            {
                game.MusicManager.ToggleMusicForAd( true );
            }
        });

		// The rewarded-ad cap is reset each time ads are initialised.
		RewardAdCount = 0;
	}

    /// <summary>
    /// Returns true when ads are off, whatever the network state. While ads are on, it returns true
    /// only when the reachability verifier reports a verified connection.
    /// </summary>
    public bool AdCheck()
    {
        if( gameSave.AdsOn == false )
        {
            return true;
        }
        else
        {
            if( InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified )
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Fetches an interstitial only while ads are still enabled, so after RemoveAds nothing new is
    /// fetched.
    /// </summary>
    public void PrepareAd()
    {
        if( gameSave.AdsOn )
        {
            HZVideoAd.fetch( "default" );
        }
    }

	public void ShowAd()
	{
        if( HZVideoAd.isAvailable( "default" ) )
        {
            HZVideoAd.show( "default" );
            // Fetches the next ad right after showing one, so a later ShowAd finds one ready. If
            // none was available, nothing is shown and nothing is fetched.
            PrepareAd();
        }
	}
    
    public void PrepareRewardAd()
    {
        HZIncentivizedAd.fetch( "default" );
    }

    /// <summary>
    /// Counts 0 through 5 pass, so at most six rewarded ads are shown between InitAds calls.
    /// </summary>
    public bool RewardAdAllowed()
    {
        return this.RewardAdCount < 6;
    }

    public bool RewardAdAvailable()
    {
        return HZIncentivizedAd.isAvailable( "default" );
    }

    public void ShowRewardAd()
    {
        if( HZIncentivizedAd.isAvailable( "default" ) )
        {
            // The count rises only when an ad is actually shown, and the next ad is fetched right
            // away.
            RewardAdCount++;
            HZIncentivizedAd.show( "default" );
			PrepareRewardAd();
        }
    }

	/// <summary>
	/// Billing is hooked up only while ads are on. Once ads are removed, this does nothing.
	/// </summary>
	public void EnablePurchasing()
	{
		if( gameSave.AdsOn )
		{
			AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
			AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
			SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore();
			Debug.Log( "CALLED LOAD STORE ON ANDROID" );
		}
	}

	/// <summary>
	/// One-shot StoreKit init handler. It unsubscribes itself first, then only logs the outcome.
	/// </summary>
	void OnStoreKitInitComplete(ISN_Result result)
	{
		ISN_Singleton<IOSInAppPurchaseManager>.Instance.OnStoreKitInitComplete -= OnStoreKitInitComplete;
			
		if(result.IsSucceeded) 
		{
			Debug.Log("Inited successfully, Avaliable products count: " + ISN_Singleton<IOSInAppPurchaseManager>.Instance.products.Count);
		}
		else 
		{
			Debug.Log("StoreKit Init Failed.  Error code: " + result.error.code + "\n"+ "Error description:" + result.error.description);
		}

	}

	/// <summary>
	/// One-shot handler that unsubscribes itself. On failure, googlePlayPurchaseEnabled stays
	/// false, so the next RemoveAds call retries EnablePurchasing instead of purchasing.
	/// </summary>
	private void OnBillingConnected(BillingResult responce)
	{
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
		
		if(responce.isSuccess) 
		{
			// Requests product details, then listens for their completion.
			SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;
		}
		
		Debug.Log("Connection Responce: " + responce.response.ToString() + " " + responce.message);
	}

	private void OnRetriveProductsFinised(BillingResult responce)
	{
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetriveProductsFinised;
		
		if(responce.isSuccess) 
		{
			// Opens the gate that RemoveAds checks before starting a purchase.
			googlePlayPurchaseEnabled = true;

            // Restore path: if any of the five remove-ads tiers is already owned while ads are
            // still on, ads are removed and the player is told.
            if( gameSave.AdsOn && (
               	SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased( "com.branelia.swipeyrogue.removeads01" ) ||
               		SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased( "com.branelia.swipeyrogue.removeads02" ) ||
               		SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased( "com.branelia.swipeyrogue.removeads03" ) ||
               		SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased( "com.branelia.swipeyrogue.removeads04" ) ||
               		SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased( "com.branelia.swipeyrogue.removeads05" ) ) )
            {
                gameSave.RemoveAds();
                AndroidMessage.Create( "Restored Purchase", "Remove ads previously purchased, disabling" );
                Debug.Log( "Remove ads previously purchased, disabling" );
            }
		} 
		
		Debug.Log("Connection Responce: " + responce.response.ToString() + " " + responce.message);
	}
	
	/// <summary>
	/// costTier is appended as a digit, so costTier 3 buys "com.branelia.swipeyrogue.removeads03";
	/// tiers 1–5 match the ids the restore check looks for. If billing is not ready yet, it only
	/// reconnects, and the player must tap again once product retrieval succeeds.
	/// </summary>
	public void RemoveAds( int costTier )
	{
		if( gameSave.AdsOn )
		{
			if( googlePlayPurchaseEnabled )
			{
				// Arms the FixedUpdate fallback before showing the overlay and starting the
				// purchase.
				timeout = Time.time + 30f;
				game.uiIapContactingObj.SetActive( true );
				SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase( "com.branelia.swipeyrogue.removeads0" + costTier );
			}
			else
			{
				EnablePurchasing();
			}
		}
	}
	
	/// <summary>
	/// Handles StoreKit outcomes. Only Purchased and Restored remove ads, while Deferred and Failed
	/// just inform the player.
	/// </summary>
	void OnTransactionComplete (IOSStoreKitResponse responce)
	{
		Debug.Log("OnTransactionComplete: " + responce.productIdentifier);
		Debug.Log("OnTransactionComplete: state: " + responce.state);
		
		switch(responce.state) 
		{
		case InAppPurchaseState.Purchased:	
			gameSave.RemoveAds();
			break;
		case InAppPurchaseState.Restored:
			gameSave.RemoveAds();
			IOSNativePopUpManager.showMessage("Purchase Restored", "Ads have been removed.");
			break;
		case InAppPurchaseState.Deferred:
			Debug.Log("Transaction deferred");
			IOSNativePopUpManager.showMessage("Transaction Deferred", "Transaction has been deferred, please wait for it to be approved.");
			break;
		case InAppPurchaseState.Failed:
			Debug.Log("Transaction failed with error, code: " + responce.error.code);
			Debug.Log("Transaction failed with error, description: " + responce.error.description);
			IOSNativePopUpManager.showMessage("Transaction Failed", responce.error.description);
			break;
		}
		
		// Every outcome leaves the IAP screen, which also stops the FixedUpdate fallback from
		// firing.
		if( game.GameState == CGame.eGameState.IAP )
		{
			game.setState( CGame.eGameState.MAIN );
		}
	}

	/// <summary>
	/// Android purchase callback, registered in EnablePurchasing. Success removes ads and failure
	/// shows the billing response.
	/// </summary>
	void OnProductPurchased( BillingResult responce )
	{
		if( responce.isSuccess )
		{
			gameSave.RemoveAds();
		}
		else
		{
			AndroidMessage.Create( "Product Purchase Failed", responce.response.ToString() + " " + responce.message );
		}

		Debug.Log("Purchased Responce: " + responce.response.ToString() + " " + responce.message);

		// Leaves the IAP screen whether or not the purchase succeeded.
		if( game.GameState == CGame.eGameState.IAP )
		{
			game.setState( CGame.eGameState.MAIN );
		}
	}

    public void RestorePurchases()
    {
    }
    
    public void ShowShare()
	{
		StartCoroutine( PostScreenshot() );
	}
	
	/// <summary>
	/// Coroutine started by ShowShare that captures the screen and hands it to the Android share
	/// sheet.
	/// </summary>
	private IEnumerator PostScreenshot()
	{
		// ReadPixels copies the current render target, so the capture waits for the end of the
		// frame, when the frame has been fully drawn.
		yield return new WaitForEndOfFrame();

		// Full-screen RGB24 texture without mipmaps; Apply pushes the read pixels into it.
		Texture2D tex = new Texture2D( Screen.width, Screen.height, TextureFormat.RGB24, false );
		tex.ReadPixels( new Rect( 0, 0, Screen.width, Screen.height ), 0, 0 );
		tex.Apply();
		
		AndroidSocialGate.StartShareIntent( "Share your accomplishment!", "Having some fun with Swipey Rogue.\nGet it on the Play Store: " + gameSave.androidStoreLink, tex, string.Empty );
		// The texture is destroyed right after the share call returns.
		Object.Destroy( tex );
	}
	
	/// <summary>
	/// Returns true when the prompt was shown. Once the player rates or declines, the close handler
	/// stores "blockRateUs", and later calls return false without showing anything.
	/// </summary>
	public bool ShowRateUs()
	{
        if( PlayerPrefs.HasKey( "blockRateUs" ) == false )
        {
            // Store link for the rate prompt, built from the market URL scheme.
            string url = "market://details?id=com.BraneLia.SwipeyRogue.preview";

            AndroidRateUsPopUp ratePopUp = AndroidRateUsPopUp.Create( "Like this game?", "Please rate to support future updates!", url );
            ratePopUp.OnComplete += onAndroidRatePopUpClose;

        	return true;
        }
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Only a rated or declined result stores the block key. Any other result leaves it unset, so
	/// the prompt can appear again.
	/// </summary>
	private void onRatePopUpClose( IOSDialogResult result )
	{
		switch( result )
		{
			case IOSDialogResult.RATED:
			case IOSDialogResult.DECLINED:
	        	PlayerPrefs.SetInt( "blockRateUs", 1 );
				PlayerPrefs.Save();
	            break;
			default:
				//do nothing
				break;
		}
	}

	/// <summary>
	/// Android counterpart of onRatePopUpClose, attached in ShowRateUs, with the same rule: rated
	/// or declined blocks future prompts.
	/// </summary>
	private void onAndroidRatePopUpClose( AndroidDialogResult result )
	{
		switch( result )
		{
			case AndroidDialogResult.RATED:
			case AndroidDialogResult.DECLINED:
				PlayerPrefs.SetInt( "blockRateUs", 1 );
				PlayerPrefs.Save();
				break;
			default:
				//do nothing
				break;
		}
	}

	/// <summary>
	/// The result handler is attached before connect() so a fast result is not missed.
	/// </summary>
	public void InitLeaderboardsAndAchievements()
	{
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		SA_Singleton<GooglePlayConnection>.instance.connect();
	}

	public void OnGameCenterAuthFinished( ISN_Result res )
	{
		if( res.IsSucceeded )
		{
			gameCenterEnabled = true;
		}
		else
		{
			Debug.Log( "CServMan: GameCenter Auth Failed" );
		}
	}

	/// <summary>
	/// Records a successful Google Play connection. The submit and show methods check
	/// GooglePlayConnection.state directly at call time.
	/// </summary>
	void ActionConnectionResultReceived( GooglePlayConnectionResult result )
	{
		if( result.IsSuccess )
		{
			googlePlayEnabled = true;
		}
		else
		{
			Debug.Log( "CServMan: Google Play connect Failed" );
		}
	}

	/// <summary>
	/// The int score is widened to long for the API. The board comes from the current free-run area
	/// combo, which must be 0–14.
	/// </summary>
	public void SubmitFreeRunScore( int score )
	{
		if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED )
		{
			long l = score;
			SA_Singleton<GooglePlayManager>.instance.SubmitScore( androidFRLeaderboardIds[ game.RogueMode.GetFreeRunAreaComboIndex() ], l );
		}
	}
	
	/// <summary>
	/// World 1, 2 or 3 selects frozen, gadget or magic. Any other world value keeps the molten
	/// default.
	/// </summary>
	public void SubmitAreaScore( int score )
	{
		eAMLBI areaLbi = eAMLBI.LB_AM_MOLTENTOTALSCORE;

		if( game.CurrentWorld == 1 )
		{
			areaLbi = eAMLBI.LB_AM_FROZENTOTALSCORE;
		}
		else if( game.CurrentWorld == 2 )
		{
			areaLbi = eAMLBI.LB_AM_GADGETTOTALSCORE;
		}
		else if( game.CurrentWorld == 3 )
		{
			areaLbi = eAMLBI.LB_AM_MAGICTOTALSCORE;
		}

		long l = score;
		
		if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED )
		{
			SA_Singleton<GooglePlayManager>.instance.SubmitScore( androidAMLeaderboardIds[ (int)areaLbi ], l );
			
			// After the area score, submits the saved cumulative TotalScore to the overall
			// challenge board.
			l = gameSave.TotalScore;
			
			SA_Singleton<GooglePlayManager>.instance.SubmitScore( androidAMLeaderboardIds[ (int)eAMLBI.LB_AM_TOTALSCORE ], l );
		}
	}
	
	public void SubmitAreaSpecialScore( int score )
	{
		// Submits only while the player is in the current world's special challenge room, looked
		// up in SpecialChallengeRooms by world index.
		if( game.CurrentRoom == game.gameSave.SpecialChallengeRooms[ game.CurrentWorld ] )
		{
			eAMLBI areaSpecLbi = eAMLBI.LB_AM_MOLTENSPECIALSCORE;
			 
			if( game.CurrentWorld == 1 )
			{
				areaSpecLbi = eAMLBI.LB_AM_FROZENSPECIALSCORE;
			}
			else if( game.CurrentWorld == 2)
			{
				areaSpecLbi = eAMLBI.LB_AM_GADGETSPECIALSCORE;
			}
			else if( game.CurrentWorld == 3 )
			{
				areaSpecLbi = eAMLBI.LB_AM_MAGICSPECIALSCORE;
			}

			long l = score;
			
			if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED )
			{
				SA_Singleton<GooglePlayManager>.instance.SubmitScore( androidAMLeaderboardIds[ (int)areaSpecLbi ], l );
			}
		}
	}
	
	/// <summary>
	/// Picks the area time board the same way SubmitAreaScore picks the score board, defaulting to
	/// molten.
	/// </summary>
	public void SubmitAreaTime( float time )
	{
		eAMLBI areaLbi = eAMLBI.LB_AM_MOLTENTOTALTIME;
		
		if( game.CurrentWorld == 1 )
		{
			areaLbi = eAMLBI.LB_AM_FROZENTOTALTIME;
		}
		else if( game.CurrentWorld == 2 )
		{
			areaLbi = eAMLBI.LB_AM_GADGETTOTALTIME;
		}
		else if( game.CurrentWorld == 3 )
		{
			areaLbi = eAMLBI.LB_AM_MAGICTOTALTIME;
		}
		
		if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED )
		{
			// The cast drops the fractional part, so 83.9 is submitted as 83; the saved TotalTime
			// is truncated the same way for the overall time board.
			long l = (long)time;
			SA_Singleton<GooglePlayManager>.instance.SubmitScore( androidAMLeaderboardIds[ (int)areaLbi ], l );
			
			l = (long)gameSave.TotalTime;
			SA_Singleton<GooglePlayManager>.instance.SubmitScore( androidAMLeaderboardIds[ (int)eAMLBI.LB_AM_TOTALTIME ], l );
		}
	}

	public void ShowLeaderboards()
	{
		Debug.Log( "ShowLeaderboards()" );

		if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED )
		{
			SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoardsUI();
		}		
	}

	/// <summary>
	/// Converts the current world into an eAMLBI ordinal. For example, world 2 gives
	/// LB_AM_GADGETTOTALSCORE, which is 6, and shows "leaderboard_gadget_challenge_score".
	/// </summary>
	public void ShowChallengeSagaAreaLeaderboard()
	{
		ShowLeaderboard( (int)AreaChallengeLeaderboardEnum( game.CurrentWorld ) );
	}
	
	/// <summary>
	/// Picks the current world's special-room board with the same molten-default mapping as
	/// SubmitAreaSpecialScore.
	/// </summary>
	public void ShowSpecialLeaderboard()
	{
		Debug.Log( "ShowSpecialLeaderboard()" );
		
		if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED )
		{
			eAMLBI areaLbi = eAMLBI.LB_AM_MOLTENSPECIALSCORE;
			
			if( game.CurrentWorld == 1 )
			{
				areaLbi = eAMLBI.LB_AM_FROZENSPECIALSCORE;
			}
			else if( game.CurrentWorld == 2 )
			{
				areaLbi = eAMLBI.LB_AM_GADGETSPECIALSCORE;
			}
			else if( game.CurrentWorld == 3 )
			{
				areaLbi = eAMLBI.LB_AM_MAGICSPECIALSCORE;
			}

			SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard( androidAMLeaderboardIds[ (int)areaLbi ] );
		}
	}
	
	/// <summary>
	/// index is an eAMLBI ordinal into the challenge array, not a free-run index.
	/// </summary>
	public void ShowLeaderboard( int index )
	{
		Debug.Log( "ShowLeaderboard()" );

		if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED )
		{
			SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard( androidAMLeaderboardIds[ index ] );
		}
	}

	/// <summary>
	/// Shows the board for the currently selected free-run area combo.
	/// </summary>
	public void ShowRogueLeaderboard()
	{
		Debug.Log( "ShowRogueLeaderboard()" );

		int freeRunArea = game.RogueMode.GetFreeRunAreaComboIndex();

		if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED )
		{
			SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard( androidFRLeaderboardIds[ freeRunArea ] );
		}
	}

	/// <summary>
	/// Always shows the molten-only free-run board, index 0.
	/// </summary>
	public void ShowDefaultRogueLeaderboard()
	{
		Debug.Log( "ShowDefaultRogueLeaderboard()" );
		
		if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED )
		{
			SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoard( androidFRLeaderboardIds[ (int)eFRLBI.LB_FR_MOLTEN ] );
		}
	}

	/// <summary>
	/// Unlocks only when connected and standing in the current world's special challenge room.
	/// </summary>
	public void UpdateSpecialAchievement( eAI achievementIndex )
	{
		if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED &&
			game.CurrentRoom == game.gameSave.SpecialChallengeRooms[ game.CurrentWorld ] )
		{
			SA_Singleton<GooglePlayManager>.instance.UnlockAchievement( androidAchievementIds[ (int)achievementIndex ] );
		}
	}

	//update achievement
	public void UpdateAchievement( float progress, eAI achievementIndex )
	{
		if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED )
		{
			// Area-unlock and special-room achievements are one-shot unlocks. Every other
			// achievement is incremental and gains exactly one step per call.
			if( achievementIndex == eAI.A_AM_FROZENUNLOCKED ||
				achievementIndex == eAI.A_AM_GADGETUNLOCKED ||
				achievementIndex == eAI.A_AM_MAGICUNLOCKED ||
				achievementIndex == eAI.A_AM_MOLTENSPECIAL ||
				achievementIndex == eAI.A_AM_FROZENSPECIAL ||
				achievementIndex == eAI.A_AM_GADGETSPECIAL ||
				achievementIndex == eAI.A_AM_MAGICSPECIAL )
			{
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievement( androidAchievementIds[ (int)achievementIndex ] );
			}
			else
			{
				SA_Singleton<GooglePlayManager>.instance.IncrementAchievement( androidAchievementIds[ (int)achievementIndex ], 1 );
			}
		}
	}
}
