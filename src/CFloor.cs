/*
 * Chooses the floor sprite and tint for the current room from the RoomAssetManager arrays of the
 * current world: 0 lava, 1 ice, 2 metal, 3 magic. Rooms count from 1, so room N uses index N-1,
 * and the index wraps with modulo once N exceeds the array length. For any other world value, the
 * switch matches no case and the renderer is left unchanged.
 */
using UnityEngine;


public class CFloor : MonoBehaviour
{
	[HideInInspector] public GameObject		randomSpawn;

	public void Initialize(CGame game)
	{
		// These defaults are replaced in every case below, and only the cases assign to the
		// renderer.
		Sprite sprite = game.RoomAssetManager.lavaAreaFloorTiles[0];
		Color color = game.RoomAssetManager.lavaAreaFloorColors[0];

		switch(game.CurrentWorld)
		{
			case 0:
				// Both branches give the same index while the room is within range. With 5 tiles,
				// room 5 uses index 4 and room 7 uses 6 % 5 = 1. CurrentRoom must be at least 1,
				// or the index is -1.
				if( game.CurrentRoom <= game.RoomAssetManager.lavaAreaFloorTiles.Length )
				{
					sprite = game.RoomAssetManager.lavaAreaFloorTiles[game.CurrentRoom - 1];
				}
				else
				{
					sprite = game.RoomAssetManager.lavaAreaFloorTiles[(game.CurrentRoom - 1) % game.RoomAssetManager.lavaAreaFloorTiles.Length];
				}

				gameObject.GetComponent<SpriteRenderer>().sprite = sprite;

				// Sprites and colors wrap separately, so arrays of different lengths pair up
				// differently. With 4 tiles and 3 colors, room 4 gets tile 3 with color 0.
				if( game.CurrentRoom <= game.RoomAssetManager.lavaAreaFloorColors.Length )
				{
					color = game.RoomAssetManager.lavaAreaFloorColors[game.CurrentRoom - 1];
				}
				else
				{
					color = game.RoomAssetManager.lavaAreaFloorColors[(game.CurrentRoom - 1) % game.RoomAssetManager.lavaAreaFloorColors.Length];
				}

				gameObject.GetComponent<SpriteRenderer>().color = color;
				break;
			// The ice, metal and magic cases repeat the same lookup on their own arrays.
			case 1:
				if( game.CurrentRoom <= game.RoomAssetManager.iceAreaFloorTiles.Length )
				{
					sprite = game.RoomAssetManager.iceAreaFloorTiles[game.CurrentRoom - 1];
				}
				else
				{
					sprite = game.RoomAssetManager.iceAreaFloorTiles[(game.CurrentRoom - 1) % game.RoomAssetManager.iceAreaFloorTiles.Length];
				}

				gameObject.GetComponent<SpriteRenderer>().sprite = sprite;

				if( game.CurrentRoom <= game.RoomAssetManager.iceAreaFloorColors.Length )
				{
					color = game.RoomAssetManager.iceAreaFloorColors[game.CurrentRoom - 1];
				}
				else
				{
					color = game.RoomAssetManager.iceAreaFloorColors[(game.CurrentRoom - 1) % game.RoomAssetManager.iceAreaFloorColors.Length];
				}

				gameObject.GetComponent<SpriteRenderer>().color = color;
				break;
			case 2:
				if( game.CurrentRoom <= game.RoomAssetManager.metalAreaFloorTiles.Length )
				{
					sprite = game.RoomAssetManager.metalAreaFloorTiles[game.CurrentRoom - 1];
				}
				else
				{
					sprite = game.RoomAssetManager.metalAreaFloorTiles[(game.CurrentRoom - 1) % game.RoomAssetManager.metalAreaFloorTiles.Length];
				}

				gameObject.GetComponent<SpriteRenderer>().sprite = sprite;

				if( game.CurrentRoom <= game.RoomAssetManager.metalAreaFloorColors.Length )
				{
					color = game.RoomAssetManager.metalAreaFloorColors[game.CurrentRoom - 1];
				}
				else
				{
					color = game.RoomAssetManager.metalAreaFloorColors[(game.CurrentRoom - 1) % game.RoomAssetManager.metalAreaFloorColors.Length];
				}

				gameObject.GetComponent<SpriteRenderer>().color = color;
				break;
			case 3:
				if( game.CurrentRoom <= game.RoomAssetManager.magicAreaFloorTiles.Length )
				{
					sprite = game.RoomAssetManager.magicAreaFloorTiles[game.CurrentRoom - 1];
				}
				else
				{
					sprite = game.RoomAssetManager.magicAreaFloorTiles[(game.CurrentRoom - 1) % game.RoomAssetManager.magicAreaFloorTiles.Length];
				}

				gameObject.GetComponent<SpriteRenderer>().sprite = sprite;

				if( game.CurrentRoom <= game.RoomAssetManager.magicAreaFloorColors.Length )
				{
					color = game.RoomAssetManager.magicAreaFloorColors[game.CurrentRoom - 1];
				}
				else
				{
					color = game.RoomAssetManager.magicAreaFloorColors[(game.CurrentRoom - 1) % game.RoomAssetManager.magicAreaFloorColors.Length];
				}

				gameObject.GetComponent<SpriteRenderer>().color = color;
				break;
		}
	}
}
