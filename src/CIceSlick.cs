/*
 * Slippery ice tile that tells a player to start sliding on entering its trigger and to stop on
 * leaving it, passing itself to both calls.
 */
using UnityEngine;

public class CIceSlick : MonoBehaviour {


	public GameObject[] corners;
	[HideInInspector]
	public GameObject randomSpawn;

	void OnTriggerEnter(Collider other)
	{
		CPlayer player = other.gameObject.GetComponent<CPlayer>();
		if (player != null)
		{
			player.enterSliding(this);
		}
	}

	void OnTriggerExit(Collider other){
		CPlayer player = other.gameObject.GetComponent<CPlayer>();
		if (player != null)
		{
			player.exitSliding(this);
		}
	}
}
