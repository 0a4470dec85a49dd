/*
 * Drifts a snow object diagonally at a fixed speed and, once it leaves the area, sends it back to
 * where it started with a fresh random spin. Initialize must run before Reset or FixedUpdate,
 * since both use the cached transform and the game reference.
 */
using UnityEngine;

public class CSnow : MonoBehaviour
{
    private Vector3 dir = new Vector3(1f, 0f, -0.8f);

    private float speed = 5f;
    private float startDelay;

    private Transform xForm;
    private Vector3 startPos;

    private CGame game;

    //=================================================================

    public void Initialize(CGame _game)
    {
        game = _game;
        xForm = gameObject.transform;
        // Captured once here and reused by every Reset(true).
        startPos = xForm.localPosition;
    }

    //=================================================================

    public void Reset(bool activate)
    {
        if (activate == true)
        {
            xForm.localPosition = startPos;
            xForm.rotation = Quaternion.Euler(90f, 0f, Random.value * 360f);
        }

        gameObject.SetActive(activate);
    }

    //=================================================================

    void FixedUpdate()
    {
        // Motion freezes in these non-play states without moving anything, so drifting resumes
        // where it stopped.
        if (game.GameState == CGame.eGameState.DEAD ||
            game.GameState == CGame.eGameState.ROOMSUMMARY ||
            game.GameState == CGame.eGameState.SHOP ||
            game.GameState == CGame.eGameState.IAP ||
            game.GameState == CGame.eGameState.SETTINGS ||
            game.GameState == CGame.eGameState.PAUSED)
        {
            return;
        }

        xForm.localPosition += dir * speed * Time.fixedDeltaTime;

        // dir * speed moves (5, 0, -4) units per second; crossing either limit, x past 38 or z
        // past -25, wraps the flake back to startPos.
        if (xForm.localPosition.x > 38f || xForm.localPosition.z < -25f)
        {
            Reset(true);
        }
    }
}
