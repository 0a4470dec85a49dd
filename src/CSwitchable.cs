/// <summary>
/// Checkbox in the detail panel for the selected tile's switchable flag.
/// </summary>
public class CSwitchable : CDetailCheckbox
{
    public void SetSwitchable(bool _isOn)
    {
        SetCheck(_isOn);
    }

    protected override void WriteTile(CTile tile)
    {
        tile.isSwitchable = isOn;
    }
}
