/// <summary>
/// Checkbox in the detail panel for the selected tile's rogue random flag.
/// </summary>
public class CRogueRandom : CDetailCheckbox
{
    public void SetRogueRandom(bool _isOn)
    {
        SetCheck(_isOn);
    }

    protected override void WriteTile(CTile tile)
    {
        tile.isRogueRandom = isOn;
    }
}
