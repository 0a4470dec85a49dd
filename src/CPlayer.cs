using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player: all room play runs through it. Declared with the members its callers use; the
/// behaviour is written with the player issue.
/// </summary>
public class CPlayer : MonoBehaviour
{
	public CGame game;

	public Transform statusXform;
	public Image stickPos;
	public Image stickTarget;
	public GameObject pfbFlash;
	public GameObject pfbWarpFx;

	[HideInInspector]
	public int health;
	[HideInInspector]
	public int maxHealth;
	[HideInInspector]
	public int coins;

	public void OnRogueLoading() {}
	public void OnEntering() {}
	public void OnDying() {}
	public void setPosition(Vector3 pos) {}
	public void SetVecToExit(Vector3 pos) {}
	public void resetHealth() {}
	public void updateMovement() {}
	public bool updateRotation() { return false; }
	public bool fleeFlight() { return false; }
	public void updateFight() {}
	public bool fleeContainer() { return false; }
	public void updateContainer() {}
	public void updatePickup() {}
	public void enterCold() {}
	public void updateCold() {}
	public void clearWarps() {}
	public void addWarp(CPickup warp) {}
	public void enterFight(CEnemy enemy) {}
	public void enterContainer(CBreakable breakable, CChest chest) {}
	public bool enterPickup(CPickup pickup) { return false; }
	public bool enterPit() { return false; }
	public bool enterIcePit() { return false; }
	public void enterHazard() {}
	public void enterProjectile() {}
	public void bump(CWall wall) {}
	public void enterSliding(CIceSlick slick) {}
	public void exitSliding(CIceSlick slick) {}
}
