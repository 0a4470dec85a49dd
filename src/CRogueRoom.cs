/*
 * Holds one rogue-map room: its grid position, numbering, entrance, exit and visited flags, four
 * door flags, and a tile grid that stays null for the "editorBlank" room type.
 */
using UnityEngine;


public class CRogueRoom {
	public string roomType;
	public int column;
	public int row;
	public int worldIndex;
	public int roomNumber;
	public bool isEntrance;
	public bool isExit;
	public bool visited;

	public bool[] doors = new bool[4];
	public CRogueTile[,] tiles;

	public CRogueRoom( string _roomType, int _column, int _row ) {
		roomType = _roomType;
		column = _column;
		row = _row;

		if( roomType == "editorBlank" ) {
			tiles = null;
		} else {
			// Indexed [column, row]: 5 columns by 9 rows, as CGame.tiles.
			tiles = new CRogueTile[5,9];
			for( int j = 0; j < 5; j++ ) {
				for( int i = 0; i < 9; i++ ) {
					tiles[j,i] = new CRogueTile();
				}
			}
		}
	}
}
