using UnityEngine;

/// <summary>
/// Trigger inside each door: ends ENTERING once the player is in the room.
/// </summary>
public class triggerEnter : MonoBehaviour
{
	public CGame game;

	void OnTriggerEnter(Collider other)
	{
		if (game.GameState == CGame.eGameState.ENTERING && other.gameObject.GetComponent<CPlayer>() != null)
		{
			game.setState(CGame.eGameState.RUNNING);
		}
	}
}
