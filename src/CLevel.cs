using UnityEngine;

public class CLevel : MonoBehaviour {
    public int index;
    public CEditor editor;
    public TextAsset levelFile;

    /// <summary>
    /// LOAD loads the level named after this object from its parent; EDIT only makes it the
    /// current room.
    /// </summary>
    void OnMouseDown()
    {
        if (editor.EditorMode == CEditor.eEditorMode.LOAD)
        {
            editor.levelHighlight.position = gameObject.transform.position + (Vector3.forward * 0.1f); 
            editor.Load(gameObject.name, gameObject.transform.parent);
        }
        else if( editor.EditorMode == CEditor.eEditorMode.EDIT)
        {
            editor.levelHighlight.position = gameObject.transform.position + (Vector3.forward * 0.1f);
            editor.CurrentRoom = gameObject.name;
        }
    }
}
