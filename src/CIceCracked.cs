/*
 * Cracked ice tile that plays a cracking sound when a player steps on it and breaks when the
 * player steps off. On breaking it removes any spawned pickup, plays a sound, a flash and gibs,
 * and replaces itself with an ice pit that copies its corner visibility. In rogue mode it also
 * updates this tile's stored record.
 */
using UnityEngine;

public class CIceCracked :MonoBehaviour {

	private CGame game;

	public GameObject pfbIceHole;
	public GameObject pfbFlash;
	public GameObject pfbIceGibs;
	public GameObject[] corners;

	[HideInInspector]
	public int column;
	[HideInInspector]
	public int row;
	[HideInInspector]
	public GameObject randomSpawn;

	public void Initialize (CGame _game){
		game = _game;
	}

	
	void OnTriggerEnter(Collider other)
	{
		CPlayer player = other.gameObject.GetComponent<CPlayer>();
		if (player != null)
		{
			game.SoundManager.PlayCracking();
		}
	}

	void OnTriggerExit(Collider other){
		CPlayer player = other.gameObject.GetComponent<CPlayer>();
		if (player != null)
		{
			// A pickup on the tile is destroyed with the ice, and in rogue mode the tile's pickup
			// record is cleared as well.
			if(randomSpawn != null){
				if (game.isRogue){
					game.RogueMode.currentRogueRoom.tiles[column, row].pickupType = CPickup.ePickupType.NONE;
				}
				Destroy (randomSpawn);
			}
			game.SoundManager.PlaySound (game.SoundManager.soundEventCrack, false);

			GameObject flashObj = (GameObject) Instantiate (pfbFlash, gameObject.transform.position, Quaternion.identity);
			CFlash flash = flashObj.GetComponent<CFlash> ();
			flash.Initialize (game.RoomAssetManager.flashSprites [game.CurrentWorld]);

			GameObject gibsObj = (GameObject) Instantiate (pfbIceGibs, gameObject.transform.position, Quaternion.identity);
			CGibTosser gibs = gibsObj.GetComponent<CGibTosser>();
			gibs.Initialize(game);

			GameObject iceHoleObj = (GameObject) Instantiate (pfbIceHole, gameObject.transform.position, Quaternion.identity);
			CIcePit icePit = iceHoleObj.GetComponent<CIcePit>();
			icePit.Initialize(game);
			// Copies the visibility of the four corner pieces to the new pit, so both corners
			// arrays need at least four entries or the indexing throws.
			for(int i = 0; i < 4; i++){
				icePit.corners[i].SetActive(corners[i].activeSelf);
			}
			game.SetCornerColors(icePit.corners);
			game.objects.Add(iceHoleObj);
			if (game.isRogue){
				// In rogue mode the stored tile type becomes the ice hole, so the room data
				// matches the pit now in place.
				game.RogueMode.currentRogueRoom.tiles[column, row].type = "editorIceHole";
			}
			Destroy (gameObject);
		}
	}

}
