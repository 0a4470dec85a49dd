using UnityEngine;

/// <summary>
/// Scroll button of the editor's level list: in LOAD mode moves the shown list (levelsRoot) by
/// step.
/// </summary>
public class CControl : MonoBehaviour
{
    public CEditor editor;
    public Vector3 step;

    public Transform levelsRoot;

    void OnMouseDown()
    {
        if (editor.EditorMode == CEditor.eEditorMode.LOAD)
        {
            levelsRoot.position = levelsRoot.position + step;
        }
    }
}
