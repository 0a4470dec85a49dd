using UnityEngine;

/// <summary>
/// Trigger on each door: the player walking into it leaves the room.
/// </summary>
public class triggerExit : MonoBehaviour
{
	public CGame game;
}
