/*
 * Plain data for one tile of a room grid: its type, litter, health, breakable and pickup kinds,
 * warp and teleport data, and prop flags.
 */
using UnityEngine;

public class CRogueTile {

	public enum eLitterType {
		NONE,
		BONES,
		CASE,
		CRATE,
		CHEST,
		GIFT,
	}

	public string type;
	public eLitterType litterType;
	public int health;
	public CBreakable.eBreakableType breakableType;
	public CPickup.ePickupType pickupType;
	public bool isSwitchable;
	public Vector3 warpDir;
	public bool teleports;
	public Vector3 teleportPos;

	public bool[] props = new bool[16];
	public bool[] wallProps = new bool[4];
}
