/*
 * One room button on the level map. InitializeMapRoom stores the game and room number, then draws
 * the button from the saved stats for that world and room. UpdateMapRoomUI can redraw it later,
 * and SelectRoom passes a click to the game with the room number.
 */
using UnityEngine;
using UnityEngine.UI;

public class CMapRoom : MonoBehaviour {

	public int roomNumber;
	public GameObject specialObj;
	public GameObject special2Obj;
	public GameObject bgObject;
	public GameObject lockedDoorObj;
	public GameObject unlockedDoorObj;
	public GameObject gem1Obj;
	public GameObject gem2Obj;
	public GameObject gem3Obj;
	public Text numberText;

	private CGame game;
	private CGameSave gameSave;
	private Image selectedImage;

	public void InitializeMapRoom(CGame _game, int _roomNumber){
		game = _game;
		roomNumber = _roomNumber;
		gameSave = game.gameObject.GetComponent<CGameSave> ();
		selectedImage = bgObject.GetComponent<Image> ();
		UpdateMapRoomUI ();
	}

	public void UpdateMapRoomUI(){
		// Room numbers start at 1, so room 1 reads index 0 of the current world's stats.
		CGameSave.CRoomStats stats = gameSave.RoomStats[game.CurrentWorld,roomNumber-1];
		// Every fifth room shows a marker until star one is earned, and every tenth room also
		// shows the second marker; for example, room 10 shows both and room 15 shows only the
		// first.
		if (roomNumber % 5 == 0 && ! stats.GotStar1) {
			specialObj.SetActive(true);
		} else {
			specialObj.SetActive(false);
		}
		if (roomNumber % 10 == 0 && ! stats.GotStar1) {
			special2Obj.SetActive(true);
		} else {
			special2Obj.SetActive(false);
		}
		lockedDoorObj.SetActive (! stats.Unlocked);
		unlockedDoorObj.SetActive (stats.Unlocked);
		// Gems show only on unlocked rooms, one for each star earned.
		gem1Obj.SetActive (stats.Unlocked && stats.GotStar1);
		gem2Obj.SetActive (stats.Unlocked && stats.GotStar2);
		gem3Obj.SetActive (stats.Unlocked && stats.GotStar3);
		numberText.text = roomNumber.ToString ();
		selectedImage.color = game.RoomAssetManager.mapSelectedColors [game.CurrentWorld];
	}

	public void SelectRoom(){
		game.uiButtonMapRoom (roomNumber);
	}
}
