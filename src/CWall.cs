/*
 * Reports any player entering this wall's trigger to CPlayer.bump, passing the wall itself.
 */
using UnityEngine;

public class CWall : MonoBehaviour
{
    public GameObject geo;
    public GameObject ground;
    public GameObject triggerEnter;
    public GameObject triggerExit;
    public GameObject exitUI;
    public Transform spawn;
    public bool createFloorOnSwitchOff;
    [HideInInspector]
    public bool allowRandomSpawnOnSwitch;
    [HideInInspector]
    public int column;
    [HideInInspector]
    public int row;

    //=================================================================

    void OnTriggerEnter(Collider other)
    {
        // A wall whose geo is hidden ignores contacts; with no geo assigned it always reacts.
        if (geo != null && geo.activeSelf == false)
        {
            return;
        }

        // Only colliders whose own GameObject carries CPlayer count; everything else is ignored.
        CPlayer player = other.gameObject.GetComponent<CPlayer>();
        if (player != null)
        {
            player.bump(this);
        }
    }
}
