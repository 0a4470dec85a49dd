/// <summary>
/// Checkbox in the detail panel for the selected tile's rogue maze entrance flag, or exit flag when isEntrance is off.
/// </summary>
public class CRogueDoor : CDetailCheckbox
{
    public bool isEntrance;

    public void SetRogueDoor(bool _isOn)
    {
        SetCheck(_isOn);
    }

    protected override void WriteTile(CTile tile)
    {
        if (isEntrance)
        {
            tile.isRogueEntrance = isOn;
        }
        else
        {
            tile.isRogueExit = isOn;
        }
    }
}
