/*
 * Ice pit that captures the first player whose enterIcePit call returns true. On capture it spawns
 * gibs and hides its surface. While the game is in the DYING state, it then moves that player
 * toward the target on each physics step.
 */
using UnityEngine;

public class CIcePit : MonoBehaviour {
	private CGame game;
	public GameObject surface;
	public GameObject pfbIceGibs;
	public Transform target;
	private bool gotPlayer;
	private Transform playerXform;
	/// <summary>
	/// The direction is fixed at capture, so the player moves in a straight line at 8 units per
	/// second and is not steered toward the target again.
	/// </summary>
	private Vector3 vecToTarget;
	public GameObject[] corners;

	public void Initialize (CGame _game){
		game = _game;
	}

	void FixedUpdate () {
		if (gotPlayer && game.GameState == CGame.eGameState.DYING) {
			playerXform.position += vecToTarget * 8 * Time.fixedDeltaTime;
		}
	}

	void OnTriggerEnter(Collider other) {
		if (!gotPlayer) {
			CPlayer player = other.gameObject.GetComponent<CPlayer>();
			if (player != null && player.enterIcePit()) {
				GameObject gibsObj = (GameObject) Instantiate (pfbIceGibs, gameObject.transform.position, Quaternion.identity);
				CGibTosser gibs = gibsObj.GetComponent<CGibTosser>();
				gibs.Initialize(game);
				surface.SetActive(false);
				gotPlayer = true;
				playerXform = player.gameObject.transform;
				vecToTarget = Vector3.Normalize(target.position - playerXform.position);
			}
		}
	}

}
