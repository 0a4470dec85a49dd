using UnityEngine;

/// <summary>
/// Trigger on each door: the player walking into it leaves the room.
/// </summary>
public class triggerExit : MonoBehaviour
{
	public CGame game;

	void OnTriggerEnter(Collider other)
	{
		if ((game.GameState != CGame.eGameState.RUNNING && game.GameState != CGame.eGameState.SLIDING) || other.gameObject.GetComponent<CPlayer>() == null)
		{
			return;
		}
		if (game.isRogue)
		{
			// The rogue doors, as CRogueMode numbers them: 0 top, 1 right, 2 bottom, 3 left.
			CWall[] doors = new CWall[] { game.wallTop[2], game.wallRight[4], game.wallBottom[2], game.wallLeft[4] };
			for (int i = 0; i < doors.Length; i++)
			{
				if (doors[i].triggerExit == gameObject)
				{
					game.RogueMode.ExitingDoorIndex = i;
				}
			}
		}
		game.setState(CGame.eGameState.EXITING);
	}
}
