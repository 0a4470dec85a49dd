using UnityEngine;

/// <summary>
/// Brush button of the editor's palette: its sprite becomes the one a tile click paints.
/// </summary>
public class CBrushButton : MonoBehaviour
{
    public CEditor editor;

    void OnMouseDown()
    {
        editor.CurrentButton = gameObject.GetComponent<SpriteRenderer>().sprite;
        editor.buttonHighlight.position = gameObject.transform.position + (Vector3.forward * 0.1f);
    }
}
