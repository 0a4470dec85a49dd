using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of the editor's 5x9 grid, on each grid renderer. Holds the cell's details; a click
/// paints the current brush in EDIT and selects the cell in EDIT or DETAIL.
/// </summary>
public class CTile : MonoBehaviour
{
    public CEditor editor;

    [HideInInspector]
    public Dictionary<string, string> props = new Dictionary<string, string>();

    [HideInInspector]
    public bool allowRandomSpawn;
    [HideInInspector]
    public bool isSwitchable;
    [HideInInspector]
    public bool isRogueRandom;
    [HideInInspector]
    public bool isRogueEntrance;
    [HideInInspector]
    public bool isRogueExit;
    [HideInInspector]
    public bool enemyTeleports;
    [HideInInspector]
    public bool playerWarpDirUp;
    [HideInInspector]
    public bool playerWarpDirDown;
    [HideInInspector]
    public bool playerWarpDirLeft;
    [HideInInspector]
    public bool playerWarpDirRight;

    /// <summary>
    /// Every prop key "false" and every flag cleared, as for a tile the file gives no details.
    /// </summary>
    public void ResetDetails()
    {
        for (int i = 1; i <= 16; i++)
        {
            props["detailProp" + i.ToString("00")] = "false";
        }
        props["detailPropTop"] = "false";
        props["detailPropBottom"] = "false";
        props["detailPropLeft"] = "false";
        props["detailPropRight"] = "false";

        allowRandomSpawn = false;
        isSwitchable = false;
        isRogueRandom = false;
        isRogueEntrance = false;
        isRogueExit = false;
        enemyTeleports = false;
        playerWarpDirUp = false;
        playerWarpDirDown = false;
        playerWarpDirLeft = false;
        playerWarpDirRight = false;
    }

    void OnMouseDown()
    {
        if (editor.EditorMode == CEditor.eEditorMode.EDIT)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = editor.CurrentButton;
        }
        if (editor.EditorMode == CEditor.eEditorMode.EDIT || editor.EditorMode == CEditor.eEditorMode.DETAIL)
        {
            editor.CurrentTile = this;
            editor.tileHighlight.position = gameObject.transform.position + (Vector3.forward * 0.1f);
            editor.UpdateDetails();
        }
    }
}
