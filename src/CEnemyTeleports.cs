/*
 * Checkbox widget for the selected tile's enemy-teleports flag, shown as an on or off sprite.
 */
using UnityEngine;

public class CEnemyTeleports : MonoBehaviour
{
    public CEditor editor;

    public Sprite checkOn;
    public Sprite checkOff;

    [HideInInspector]
    public bool enemyTeleports;
      
    public void SetTeleports(bool _enemyTeleports)
    {
        enemyTeleports = _enemyTeleports;
        if (enemyTeleports)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = checkOn;
        }
        else
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = checkOff;
        }
    }

    /// <summary>
    /// Clicks are ignored outside EDIT and DETAIL. A click flips the checkbox and writes the new
    /// value back to the editor's current tile.
    /// </summary>
    void OnMouseDown()
    {
        if (editor.EditorMode == CEditor.eEditorMode.EDIT || editor.EditorMode == CEditor.eEditorMode.DETAIL)
        {
            SetTeleports(!enemyTeleports);
            editor.CurrentTile.enemyTeleports = enemyTeleports;
        }
    }
}
