using UnityEngine;

/// <summary>
/// Mode button of the editor (edit, detail, load, save): switches the editor to its mode.
/// </summary>
public class CModeButton : MonoBehaviour
{
    public CEditor editor;
    public CEditor.eEditorMode mode;

    void OnMouseDown()
    {
        editor.actionHighlight.position = gameObject.transform.position + (Vector3.forward * 0.1f);
        editor.SetState(mode);
    }
}
