using UnityEngine;

/// <summary>
/// World button of the editor: in LOAD mode loads that world's first room, in the game mode the
/// editor is set to. Index 4 is the rogue mazes: in puzzle mode it does nothing.
/// </summary>
public class CWorldSelect : MonoBehaviour
{
    public CEditor editor;
    public CGameModeSelect gameModeSelect;
    public int worldIndex;

    void OnMouseDown()
    {
        if (editor.EditorMode == CEditor.eEditorMode.LOAD && (worldIndex < 4 || editor.EditorGameMode == CEditor.eEditorGameMode.ROGUE))
        {
            if (editor.EditorGameMode == CEditor.eEditorGameMode.PUZZLE)
            {
                SelectPuzzleArea();
            }
            else
            {
                SelectRogueArea();
            }
        }
    }

    public void SelectPuzzleArea()
    {
        editor.worldHighlight.position = gameObject.transform.position + (Vector3.forward * 0.1f);
        editor.LoadWorld(worldIndex);
    }

    public void SelectRogueArea()
    {
        editor.worldHighlight.position = gameObject.transform.position + (Vector3.forward * 0.1f);
        editor.LoadRogueWorld(worldIndex);
        gameModeSelect.ShowRogueArea();
    }
}
