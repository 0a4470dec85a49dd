/*
 * Plays three looping music tracks (menu, in-game, interlude) on AudioSources it creates itself,
 * and mutes or unmutes them from the MusicOn flag on a sibling CGameSave component. Awake builds
 * the sources and fetches the save component, so Initialize and every Play, Stop and Toggle method
 * must run after it. gameMusic has no clip until SetArea assigns one. Muting sets volume to 0
 * rather than stopping playback, so turning music back on continues the track from wherever it is.
 * The Play methods only start a source that isn't already playing, so repeated calls just refresh
 * its volume.
 */
using UnityEngine;

public class CSimpleMusicManager : MonoBehaviour
{
    public AudioClip menuLoop;
    public AudioClip[] gameLoops;
    public AudioClip interludeLoop;

    /// <summary>
    /// Each source is created in Awake on its own new root GameObject, not as a child of this
    /// object.
    /// </summary>
    private AudioSource menuMusic;
    private AudioSource gameMusic;
    private AudioSource interludeMusic;
    private CGameSave gameSave;
    /// <summary>
    /// The single "on" volume shared by all three tracks; the duck level in DuckGameMusic is an
    /// absolute 0.4, not a fraction of this.
    /// </summary>
    private float maxVolume = 1f;

    //===================================================================================

    void Awake()
    {
        menuMusic = new GameObject("Menu Music", typeof(AudioSource)).GetComponent<AudioSource>();
        // Menu and interlude clips are fixed here once; changing menuLoop or interludeLoop later
        // has no effect on these sources.
        menuMusic.clip = menuLoop;

        gameMusic = new GameObject("Game Music", typeof(AudioSource)).GetComponent<AudioSource>();
        interludeMusic = new GameObject("Interlude Music", typeof(AudioSource)).GetComponent<AudioSource>();
        interludeMusic.clip = interludeLoop;

        // Every MusicOn check depends on this; without a CGameSave on the same GameObject those
        // later calls throw.
        gameSave = gameObject.GetComponent<CGameSave>();
    }

    //===================================================================================

    public void Initialize()
    {
        // MusicOn is read as 1 = on; any other value mutes all three sources without stopping
        // them.
        if (gameSave.MusicOn == 1)
        {
            menuMusic.volume = maxVolume;
            gameMusic.volume = maxVolume;
            interludeMusic.volume = maxVolume;
        }
        else
        {
            menuMusic.volume = 0f;
            gameMusic.volume = 0f;
            interludeMusic.volume = 0f;
        }
    }

    //===================================================================================

    public void SetArea(int area)
    {
        // Indexes gameLoops directly, so area must be in 0..gameLoops.Length-1 or this throws.
        gameMusic.clip = gameLoops[area];
    }

    //===================================================================================

    public void ToggleMusic()
    {
        if (gameSave.MusicOn == 1)
        {
            // Flips the flag held on CGameSave and applies the matching volume to all three
            // sources in the same call.
            gameSave.MusicOn = 0;
            menuMusic.volume = 0f;
            gameMusic.volume = 0f;
            interludeMusic.volume = 0f;
        }
        else
        {
            gameSave.MusicOn = 1;
            menuMusic.volume = maxVolume;
            gameMusic.volume = maxVolume;
            interludeMusic.volume = maxVolume;
        }
    }

    //===================================================================================

    public void ToggleMusicForAd(bool on)
    {
        // Only menu and interlude music are affected; gameMusic keeps its volume. Restoring still
        // honours MusicOn, so on=true with music switched off stays silent.
        if (on && gameSave.MusicOn == 1)
        {
            menuMusic.volume = maxVolume;
            interludeMusic.volume = maxVolume;
        }
        else
        {
            menuMusic.volume = 0f;
            interludeMusic.volume = 0f;
        }
    }

    //===================================================================================

    public void PlayMenuMusic()
    {
        if (gameSave.MusicOn == 1)
        {
            // Volume is reapplied on every call so a track started earlier at 0 picks up a later
            // MusicOn change.
            menuMusic.volume = maxVolume;
        }
        else
        {
            menuMusic.volume = 0f;
        }

        // Starts playback only once; a repeated call while playing doesn't restart the track.
        if (menuMusic.isPlaying == false)
        {
            menuMusic.loop = true;
            menuMusic.Play();
        }
    }

    //===================================================================================

    public void StopMenuMusic()
    {
        menuMusic.Stop();
    }

    //==================================================================================

    public void PlayInterlude()
    {
        if (gameSave.MusicOn == 1)
        {
            interludeMusic.volume = maxVolume;
        }
        else
        {
            interludeMusic.volume = 0f;
        }

        if (interludeMusic.isPlaying == false)
        {
            interludeMusic.loop = true;
            interludeMusic.Play();
        }
    }

    //===================================================================================

    public void StopInterludeMusic()
    {
        interludeMusic.Stop();
    }

    //===================================================================================

    public void PlayGameMusic()
    {
        if (gameSave.MusicOn == 1)
        {
            gameMusic.volume = maxVolume;
        }
        else
        {
            gameMusic.volume = 0f;
        }

        if (gameMusic.isPlaying == false)
        {
            gameMusic.loop = true;
            gameMusic.Play();
        }
    }

    //===================================================================================

    public void StopGameMusic()
    {
        gameMusic.Stop();
    }

    //===================================================================================

    public void DropGameMusic()
    {
        // Pauses instead of stopping, and the volume of 0 set here is overwritten from MusicOn the
        // next time PlayGameMusic runs.
        gameMusic.Pause();
        gameMusic.volume = 0f;
    }

    //===================================================================================

    public void DuckGameMusic()
    {
        // Lowers gameMusic to a fixed 0.4 only when music is on; with music off the volume is left
        // as it was.
        if (gameSave.MusicOn == 1)
        {
            gameMusic.volume = 0.4f;
        }

        if (gameMusic.isPlaying == false)
        {
            // Resumes a paused or stopped track, but unlike PlayGameMusic this doesn't set loop or
            // touch volume when music is off.
            gameMusic.Play();
        }
    }
}
