using UnityEngine;

/// <summary>
/// Trigger inside each door: ends ENTERING once the player is in the room.
/// </summary>
public class triggerEnter : MonoBehaviour
{
	public CGame game;
}
