/*
 * A clickable switch between the puzzle and rogue level lists in the editor's load screen.
 * Clicking it in LOAD mode stores its game mode on the editor, moves the highlight onto itself and
 * asks the current world's select button to show the matching area. ShowRogueArea activates only
 * the rogue level group whose index equals the editor's current world and points every control at
 * that group.
 */
using UnityEngine;

public class CGameModeSelect : MonoBehaviour {
    public CEditor levelEditor;
    public CEditor.eEditorGameMode gameMode;
    public CWorldSelect[] worldSelectButtons;
    public CControl[] controls;
    public GameObject rogueLevelsRoot;
    public GameObject[] rogueLevels;
    public Transform highlight;

	// Use this for initialization
	void Start () {
        rogueLevelsRoot.SetActive(false);
	}

    void OnMouseDown()
    {
        if(levelEditor.EditorMode == CEditor.eEditorMode.LOAD)
        {
            levelEditor.EditorGameMode = gameMode;
            // The highlight takes this object's position, shifted 0.1 along z.
            highlight.position = gameObject.transform.position + (Vector3.forward * 0.1f);
            if(gameMode == CEditor.eEditorGameMode.PUZZLE)
            {
                setPuzzleMode();
            } 
            else
            {
                setRogueMode();
             }
        }
    } 

    void setPuzzleMode()
    {
        rogueLevelsRoot.SetActive(false);
        // A current world of 4 is reset to 0 before it indexes worldSelectButtons; any other value
        // is used unchanged.
        if (levelEditor.CurrentWorld == 4)
        {
            levelEditor.CurrentWorld = 0;
        }
        worldSelectButtons[levelEditor.CurrentWorld].SelectPuzzleArea();
    }

    void setRogueMode()
    {
        rogueLevelsRoot.SetActive(true);
        worldSelectButtons[levelEditor.CurrentWorld].SelectRogueArea();
    }

    public void ShowRogueArea()
    {
        // Falls back to the first rogue group when no index matches the current world, in which
        // case every group ends up inactive.
        Transform newLevelsRoot = rogueLevels[0].transform;
        for (int i = 0; i < rogueLevels.Length; i++) 
        {
            if (i == levelEditor.CurrentWorld)
            {
                rogueLevels[i].transform.position = new Vector3(5.71f, -1.48f, 0.3f);
                rogueLevels[i].SetActive(true);
                newLevelsRoot = rogueLevels[i].transform;
            }
            else
            {
                rogueLevels[i].SetActive(false);
            }
        }

        for (int i = 0; i < controls.Length; i++)
        {
            controls[i].levelsRoot = newLevelsRoot;
        }
    }

}
