/*
 * Plays one-shot and looping sound effects through a fixed pool of twelve AudioSources, gated by
 * the SfxOn flag on a sibling CGameSave. Every public Play helper ends in PlaySound, which returns
 * the index of the pool slot it used, or -1 when nothing played, so callers can override that
 * slot's volume afterwards. Existing playback is found by comparing clip names across the pool;
 * this is how StopSound, PlaySoundIfNotPlaying and the repeat damping in PlaySound locate copies.
 * Looping whack and combat clips are remembered in whackSound and combatSound so the next call can
 * stop the previous loop first.
 */
using UnityEngine;

public class CSoundManager : MonoBehaviour
{
    public AudioClip sfxNewRoom;
    public AudioClip sfxVisitedRoom;
    public AudioClip soundEventRogueSummaryHeading;
    public AudioClip soundEventRogueSummaryReveal;
    public AudioClip[] dialogPlayerFails;
    public AudioClip[] sfxGrunts;
    public AudioClip sfxWhoopie;
    public AudioClip[] sfxBoing;
    public AudioClip soundEventRun;
    public AudioClip soundEventSlide;
    public AudioClip soundEventCracking;
    public AudioClip soundEventCrack;
    public AudioClip soundEventSplash;
    public AudioClip soundEventSlicing;
    public AudioClip soundEventSwitch;
    public AudioClip soundEventAxePickup;
    public AudioClip soundEventAxeThrow;
    public AudioClip soundEventAxeHit;
    public AudioClip soundEventRocketLaunch;
    public AudioClip soundEventRocketFly;
    public AudioClip soundEventMagicPulsePickup;
    public AudioClip soundEventMagicEnemyWarp;
    public AudioClip soundEventMagicPlayerWarp;
    public AudioClip soundEventMagicPulse;
    public AudioClip soundEventLoadingAdventure;
    public AudioClip soundEventLoadingGauntlet;
    public AudioClip soundEventDying;
    public AudioClip soundEventDead;
    public AudioClip soundEventExiting;
    public AudioClip soundEventRoomSummary;
    public AudioClip soundEventButton;

    public AudioClip soundEffectTally;
    public AudioClip soundEffectTallyGold;
    public AudioClip soundEffectCashRegister;
    public AudioClip soundEffectWhooshQuick;
    public AudioClip soundEffectGongHard;

    public AudioClip soundEventAchievementTime;
    public AudioClip soundEventAchievementScore;
    public AudioClip soundEventAchievementFirstStar;
    public AudioClip soundEventAchievementSecondStar;
    public AudioClip soundEventAchievementThirdStar;
    public AudioClip soundEventAchievementAllStars;
    public AudioClip soundEventAchievementAllStars2;

    public AudioClip sfxApplauseExiting;
    public AudioClip sfxApplauseTime;
    public AudioClip sfxApplauseScore;
    public AudioClip sfxApplauseFirstStar;
    public AudioClip sfxApplauseSecondStar;
    public AudioClip sfxApplauseThirdStar;
    public AudioClip sfxApplauseAllStars;

    public AudioClip[] sfxEnemyRattles;
    public AudioClip[] sfxEnemyDeaths;
    public AudioClip soundEventEnemyHit;

    public AudioClip[] sfxCrateWhacks;
    public AudioClip sfxCrateSmash;
    public AudioClip[] sfxMetalWhacks;
    public AudioClip sfxMetalSmash;

    public AudioClip[] sfxPickupCoins;
    public AudioClip sfxPickupHealth;
    public AudioClip sfxItemDrop;

    public AudioClip[] sfxCombat;
    public AudioClip sfxZap;

    private AudioSource[] audioSources;
    private CGameSave saveManager;
    /// <summary>
    /// Default volume for every newly started clip; callers either scale it (0.5 * 0.35 = 0.175 for
    /// a new room) or replace it with absolute values such as 0.65.
    /// </summary>
    private float maxVolume = 0.5f;

    /// <summary>
    /// Clip of the whack loop currently running, or null; StopWhack and StopCombat rely on these
    /// two fields to know what to stop.
    /// </summary>
    private AudioClip whackSound;
    private AudioClip combatSound;

    //=================================================================================

    void Awake()
    {
        saveManager = gameObject.GetComponent<CGameSave>();

        // Pool size is fixed; when all twelve slots are busy, PlaySound takes over an existing
        // slot instead of adding one.
        audioSources = new AudioSource[12];
        for (int i = 0; i < audioSources.Length; i++)
        {
            // Each source is a separate root object named "Audio Source 1" to "Audio Source 12";
            // loop is set again per clip by PlaySound.
            audioSources[i] = new GameObject("Audio Source " + (i + 1), typeof(AudioSource)).GetComponent<AudioSource>();
            audioSources[i].loop = false;
        }
    }

    //=================================================================================

    public void PlayBoing()
    {
        // Integer Random.Range excludes the upper bound, so any element can be chosen; an empty
        // array throws on the index.
        PlaySound(sfxBoing[Random.Range(0, sfxBoing.Length)], false);
    }

    //=================================================================================

    public void PlayRogueRoom(bool isNew)
    {
        if (isNew == true)
        {
            // Applause plays at the default volume while the new-room sting started in another
            // slot is lowered to 0.175.
            PlaySound(sfxApplauseExiting, false);
            int volIndex = PlaySound(sfxNewRoom, false);
            // -1 means SFX are off or the clip was null, so there is no slot to adjust.
            if (volIndex > -1) audioSources[volIndex].volume = maxVolume * 0.35f;
        }
        else
        {
            int volIndex = PlaySound(sfxVisitedRoom, false);
            if (volIndex > -1) audioSources[volIndex].volume = maxVolume * 0.2f;
        }
    }

    //=================================================================================

    public void PlayWarp(bool isPlayer)
    {
        int volIndex;
        if (isPlayer == true)
        {
            volIndex = PlaySound(soundEventMagicPlayerWarp, false);
            // Player warps play at 0.25 and enemy warps at 0.15, both scaled from maxVolume.
            if (volIndex > -1) audioSources[volIndex].volume = maxVolume * 0.5f;
        }
        else
        {
            volIndex = PlaySound(soundEventMagicEnemyWarp, false);
            if (volIndex > -1) audioSources[volIndex].volume = maxVolume * 0.3f;
        }
    }

    //=================================================================================

    public void PlayRogueSummaryHeading()
    {
        int volIndex = PlaySound(soundEventRogueSummaryHeading, false);
        if (volIndex > -1) audioSources[volIndex].volume = maxVolume * 0.3f;
    }

    //=================================================================================

    public void PlayPlayerFail()
    {
        int volIndex = PlaySound(dialogPlayerFails[Random.Range(0, dialogPlayerFails.Length)], false);
        // Absolute volume, not scaled by maxVolume, so voice lines play at 0.45 even though the
        // default is 0.5.
        if (volIndex > -1) audioSources[volIndex].volume = 0.45f;
    }

    //=================================================================================

    public void PlayGrunt()
    {
        int volIndex = PlaySound(sfxGrunts[Random.Range(0, sfxGrunts.Length)], false);
        if (volIndex > -1) audioSources[volIndex].volume = 0.65f;
    }

    //=================================================================================

    public void PlayCoins()
    {
        PlaySound(sfxPickupCoins[Random.Range(0, sfxPickupCoins.Length)], false);
    }

    //=================================================================================

    public void PlayMetalWhack()
    {
        // Stops the previous whack loop first, so only one whack sound runs at a time even though
        // each one loops.
        StopWhack();
        whackSound = sfxMetalWhacks[Random.Range(0, sfxMetalWhacks.Length)];
        // Started as a loop; it keeps sounding until StopWhack or the next whack call stops it.
        int volIndex = PlaySound(whackSound, true);
        if (volIndex > -1) audioSources[volIndex].volume = 0.65f;
    }

    //=================================================================================

    public void PlayCrateWhack()
    {
        StopWhack();
        whackSound = sfxCrateWhacks[Random.Range(0, sfxCrateWhacks.Length)];
        int volIndex = PlaySound(whackSound, true);
        if (volIndex > -1) audioSources[volIndex].volume = 0.65f;
    }

    //=================================================================================

    public void StopWhack()
    {
        if (whackSound != null)
        {
            // StopSound stops only the first playing slot with this clip's name; clearing the
            // field afterwards makes a second call a no-op.
            StopSound(whackSound);
            whackSound = null;
        }
    }

    //=================================================================================

    public void PlayCombat()
    {
        // Same single-loop pattern as the whacks, at an absolute volume of 0.575.
        StopCombat();
        combatSound = sfxCombat[Random.Range(0, sfxCombat.Length)];
        int volIndex = PlaySound(combatSound, true);
        if (volIndex > -1) audioSources[volIndex].volume = 0.575f;
    }

    //=================================================================================

    public void StopCombat()
    {
        if (combatSound != null)
        {
            StopSound(combatSound);
            combatSound = null;
        }
    }

    //=================================================================================

    public void PlayRun()
    {
        // The run loop starts only if no slot is already playing a clip with the same name, so
        // calling this every tick keeps just one running loop.
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (audioSources[i].isPlaying == true && audioSources[i].clip.name == soundEventRun.name)
            {
                return;
            }
        }
        int volIndex = PlaySound(soundEventRun, true);
        if (volIndex > -1) audioSources[volIndex].volume = 0.3f;
    }

    //=================================================================================

    public void PlayCracking()
    {
        // StopSound halts the first playing match, which is always the slot this loop just reached
        // because earlier matches are already stopped, so every copy ends before a fresh one
        // starts from the beginning.
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (audioSources[i].isPlaying == true && audioSources[i].clip.name == soundEventCracking.name)
            {
                StopSound(soundEventCracking);
            }
        }
        PlaySound(soundEventCracking, false);
    }

    //=================================================================================

    public int PlaySoundIfNotPlaying(AudioClip clip, bool loop)
    {
        // Returns -1 both when a copy is already playing and when PlaySound declines, so callers
        // can't tell those cases apart from the result.
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (audioSources[i].isPlaying == true && audioSources[i].clip.name == clip.name)
            {
                return -1;
            }
        }

        return PlaySound(clip, loop);
    }

    //=================================================================================

    public void StopSound(AudioClip clip)
    {
        // Stops at the first match, leaving any further copies of the same clip playing.
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (audioSources[i].isPlaying == true && audioSources[i].clip.name == clip.name)
            {
                audioSources[i].Stop();
                break;
            }
        }
    }

    //=================================================================================

    public int PlaySound(AudioClip clip, bool loop = false)
    {
        int sourceIndex = -1;

        // SfxOn of 0 silences everything, loops included; any other value allows playback.
        if (saveManager.SfxOn == 0)
        {
            return sourceIndex;
        }

        if (clip == null)
        {
            Debug.Log("PlaySound() was passed an empty clip");
            return sourceIndex;
        }

        for (int i = 0; i < audioSources.Length; i++)
        {
            // reduce the volume on already playing clips
            if (audioSources[i].isPlaying == true && audioSources[i].clip.name == clip.name)
            {
                // Each new request for a clip lowers every copy already playing by 0.15, so rapid
                // repeats fade out: a copy at 0.5 goes to 0.35, 0.2, 0.05, then stops on the
                // fourth repeat.
                audioSources[i].volume -= 0.15f;
                if (audioSources[i].volume <= 0f)
                {
                    audioSources[i].Stop();
                }
            }

            // find the first free audio source
            if (sourceIndex < 0 && audioSources[i].isPlaying == false)
            {
                // Only the first free slot is taken, yet the loop keeps running so damping still
                // reaches matching slots after it; the new copy is never damped itself because it
                // wasn't playing when its own slot was checked.
                audioSources[i].clip = clip;
                // Resetting timeSamples to 0 starts the clip from its beginning even if the slot
                // last held the same clip.
                audioSources[i].timeSamples = 0;
                audioSources[i].loop = loop;
                audioSources[i].volume = maxVolume;
                audioSources[i].Play();
                sourceIndex = i;
            }
        }

        if (sourceIndex > -1)
        {
            return sourceIndex;
        }

        // no free audio sources found; 
        int leastPlayedIndex = 0;
        // Picks the slot with the largest timeSamples, the one furthest into its clip, falling
        // back to slot 0 when every slot is at sample 0; timeSamples counts samples, so clips with
        // different sample rates aren't compared in seconds.
        int leastPlayed = 0;
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (audioSources[i].timeSamples > leastPlayed)
            {
                leastPlayed = audioSources[i].timeSamples;
                leastPlayedIndex = i;
            }
        }

        // The chosen slot's current clip is cut off and its clip, loop flag and volume are
        // replaced.
        audioSources[leastPlayedIndex].clip = clip;
        audioSources[leastPlayedIndex].timeSamples = 0;
        audioSources[leastPlayedIndex].loop = loop;
        audioSources[leastPlayedIndex].volume = maxVolume;
        audioSources[leastPlayedIndex].Play();

        return leastPlayedIndex;
    }
}
