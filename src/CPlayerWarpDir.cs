/*
 * A checkbox for one warp direction of the editor's current tile. Clicking it in EDIT or DETAIL
 * mode flips dirOn, swaps the sprite through SetDir and writes the new value to the tile field
 * picked by the direction flags.
 */
using UnityEngine;

public class CPlayerWarpDir : MonoBehaviour {
    public CEditor editor;
    public Sprite checkOn;
    public Sprite checkOff;
    public bool dirUp;
    public bool dirDown;
    public bool dirLeft;
    public bool dirRight;
    [HideInInspector]
    public bool dirOn;

    /// <summary>
    /// Changes only the box's state and sprite, not the tile.
    /// </summary>
    public void SetDir(bool _dirOn)
    {
        dirOn = _dirOn;
        if (dirOn)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = checkOn;
        }
        else
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = checkOff;
        }
    }

    void OnMouseDown()
    {
        if (editor.EditorMode == CEditor.eEditorMode.EDIT || editor.EditorMode == CEditor.eEditorMode.DETAIL)
        {
            SetDir(!dirOn);
            // Flags are checked in the order up, down, left, right, and only the first true one is
            // written; with none set, a click changes only the box.
            if (dirUp)
            {
                editor.CurrentTile.playerWarpDirUp = dirOn;
            }
            else if (dirDown)
            {
                editor.CurrentTile.playerWarpDirDown = dirOn;
            }
            else if (dirLeft)
            {
                editor.CurrentTile.playerWarpDirLeft = dirOn;
            }
            else if (dirRight)
            {
                editor.CurrentTile.playerWarpDirRight = dirOn;
            }

        }
    }
}
