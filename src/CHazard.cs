/*
 * Shows lava in world 0 and plasma in world 3, and leaves both unchanged in other worlds; any
 * player entering its trigger is sent into hazard handling.
 */
using UnityEngine;

public class CHazard : MonoBehaviour
{
	public GameObject lava;
	public GameObject plasma;

	public GameObject[] corners;

	public void Initialize(CGame game)
	{		
		if (game.CurrentWorld == 0)
		{
			lava.SetActive(true);
			plasma.SetActive(false);
		}
		else if (game.CurrentWorld == 3)
		{
			lava.SetActive(false);
			plasma.SetActive(true);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		CPlayer player = other.gameObject.GetComponent<CPlayer>();
		if (player != null)
		{
			player.enterHazard();
		}
	}
}
