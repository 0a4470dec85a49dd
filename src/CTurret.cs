/*
 * Fires a projectile from a fixed muzzle point every fireDelay seconds and shows a randomised,
 * fading three-sprite muzzle flash on each shot. Initialize must run first: it caches the muzzle
 * position, the default flash scale and the current world's flash sprite from CGame. FixedUpdate
 * fades the flash every tick, then skips firing in non-play states, and after a pause pushes the
 * next fire time back by the paused duration. Each spawned CProjectile is initialised and added to
 * game.projectiles.
 */
using UnityEngine;

public class CTurret : MonoBehaviour
{
    public GameObject flashObj;
    public SpriteRenderer flash01;
    public SpriteRenderer flash02;
    public SpriteRenderer flash03;

    public GameObject pfbProjectile;
    public GameObject pfbArrow;

    [HideInInspector]
    public int column;
    [HideInInspector]
    public int row;

    private bool paused = false;
    private float pauseTime = 0f;

    private float flashFade = 2.1f;
    /// <summary>
    /// Computed once in Initialize as 2 units ahead along forward; moving the turret later doesn't
    /// update it, though shots still use the current rotation.
    /// </summary>
    private Vector3 muzzle = Vector3.zero;
    private float fireTime;
    private float fireDelay;
    private Vector3 flashScaleDefault;

    private CGame game;


    //=====================================================================

    public void Initialize(CGame _game)
    {
        game = _game;

        paused = false;
        pauseTime = 0f;

        fireDelay = 1.5f;
        // A fireTime of 0 makes the first shot go off on the first tick that reaches the firing
        // check.
        fireTime = 0f;

        muzzle = gameObject.transform.position + (gameObject.transform.forward * 2f);

        flashScaleDefault = flash01.gameObject.transform.localScale;

        flash01.sprite = game.RoomAssetManager.muzzleFlashSprites[game.CurrentWorld];
        flash02.sprite = game.RoomAssetManager.muzzleFlashSprites[game.CurrentWorld];
        flash03.sprite = game.RoomAssetManager.muzzleFlashSprites[game.CurrentWorld];
    }

    //=====================================================================

    void FixedUpdate()
    {
        if (flashObj.activeSelf == true)
        {
            // Only flash01's alpha decides when the flash hides; the other two fade at the same
            // rate. With flashFade 2.1 and a 0.02 s step, alpha drops 0.042 per tick, so a flash
            // lasts about 24 ticks.
            flash01.color = new Color(flash01.color.r, flash01.color.g, flash01.color.b, flash01.color.a - (flashFade * Time.fixedDeltaTime));
            if (flash01.color.a < 0.01f)
            {
                flashObj.SetActive(false);
            }
            else
            {
                flash02.color = new Color(flash02.color.r, flash02.color.g, flash02.color.b, flash02.color.a - (flashFade * Time.fixedDeltaTime));
                flash03.color = new Color(flash03.color.r, flash03.color.g, flash03.color.b, flash03.color.a - (flashFade * Time.fixedDeltaTime));
            }
        }

        // The flash keeps fading in these states; only firing is skipped, and unlike PAUSED no
        // time is added to fireTime, so a shot that fell due meanwhile fires on return.
        if (game.GameState == CGame.eGameState.DEAD || game.GameState == CGame.eGameState.ROOMSUMMARY || game.GameState == CGame.eGameState.SHOP || game.GameState == CGame.eGameState.IAP || game.GameState == CGame.eGameState.SETTINGS)
        {
            return;
        }

        if (paused == false && game.GameState == CGame.eGameState.PAUSED)
        {
            paused = true;
            pauseTime = Time.time;
            return;
        }
        else if (paused == true && game.GameState == CGame.eGameState.PAUSED)
        {
            return;
        }
        else if (paused == true && game.GameState != CGame.eGameState.PAUSED)
        {
            paused = false;
            // Example: pause detected at t=10 with fireTime 11, resumed at t=14, so fireTime
            // becomes 15, keeping the 1 s that was left.
            fireTime = fireTime + (Time.time - pauseTime);
        }

        if (Time.time > fireTime)
        {
            // Rotation, per-sprite scale (±15%) and fade rate are randomised on every shot so
            // consecutive flashes differ.
            flashObj.transform.Rotate(0f, 0f, Random.Range(0f, 360f));
            flash01.color = new Color(flash01.color.r, flash01.color.g, flash01.color.b, 1f);
            flash01.gameObject.transform.localScale = flashScaleDefault * Random.Range(0.85f, 1.15f);
            flash02.color = new Color(flash02.color.r, flash02.color.g, flash02.color.b, 1f);
            flash02.gameObject.transform.localScale = flashScaleDefault * Random.Range(0.85f, 1.15f);
            flash03.color = new Color(flash03.color.r, flash03.color.g, flash03.color.b, 1f);
            flash03.gameObject.transform.localScale = flashScaleDefault * Random.Range(0.85f, 1.15f);
            flashFade = 2.1f * Random.Range(0.85f, 1.15f);
            flashObj.SetActive(true);
            // The next shot is scheduled from the current time rather than the old fireTime, so a
            // late tick never produces a burst of catch-up shots.
            fireTime = Time.time + fireDelay;
            GameObject gob;

            // World 2 fires pfbArrow and every other world fires pfbProjectile; both prefabs need
            // a CProjectile component.
            if (game.CurrentWorld == 2)
            {
                gob = (GameObject)Instantiate(pfbArrow, muzzle, gameObject.transform.rotation);
            }
            else
            {
                gob = (GameObject)Instantiate(pfbProjectile, muzzle, gameObject.transform.rotation);
            }

            CProjectile proj = gob.GetComponent<CProjectile>();
            proj.Initialize(game);
            game.projectiles.Add(gob.GetComponent<CProjectile>());
        }
    }
}
