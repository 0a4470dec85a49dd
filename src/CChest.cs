/*
 * Holds a single pickup prefab. After Initialize sets the game and lock state, an unlocked chest
 * offers itself to a touching player outside the exiting and dying states. Open spawns the pickup
 * at the chest, registers it with the game and destroys the chest.
 */
using UnityEngine;

public class CChest : MonoBehaviour
{
    public GameObject pfbPickup;
    CGame game;
    bool locked;
    CPickup pickup;

    public void Initialize(CGame _game, bool _locked)
    {
        game = _game;
        locked = _locked;
    }

    public void Open()
    {
        GameObject newPickup = (GameObject)Instantiate(pfbPickup, gameObject.transform.position, Quaternion.identity);
        game.objects.Add(newPickup);
        Uninitialize();
    }

    public void Uninitialize()
    {
        Destroy(gameObject);
    }

    void OnTriggerEnter(Collider other)
    {
        CPlayer player = (CPlayer)other.gameObject.GetComponent("CPlayer");
        if (player != null && !locked && game.GameState != CGame.eGameState.EXITING && game.GameState != CGame.eGameState.DYING)
            player.enterContainer(null, this);
    }
}
