using UnityEngine;

/// <summary>
/// Checkbox in the editor's detail panel for one flag of the selected tile, in the pattern of
/// CEnemyTeleports: setting it changes only the flag and the sprite; a click in EDIT or DETAIL
/// flips it and writes it to the selected tile.
/// </summary>
public abstract class CDetailCheckbox : MonoBehaviour
{
    public CEditor editor;

    public Sprite checkOn;
    public Sprite checkOff;

    [HideInInspector]
    public bool isOn;

    protected void SetCheck(bool _isOn)
    {
        isOn = _isOn;
        gameObject.GetComponent<SpriteRenderer>().sprite = isOn ? checkOn : checkOff;
    }

    /// <summary>
    /// Stores the flag on the selected tile.
    /// </summary>
    protected abstract void WriteTile(CTile tile);

    void OnMouseDown()
    {
        if (editor.EditorMode == CEditor.eEditorMode.EDIT || editor.EditorMode == CEditor.eEditorMode.DETAIL)
        {
            SetCheck(!isOn);
            WriteTile(editor.CurrentTile);
        }
    }
}
