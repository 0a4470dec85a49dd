/// <summary>
/// Checkbox in the detail panel for the selected tile's random spawn flag.
/// </summary>
public class CRandomSpawn : CDetailCheckbox
{
    public void SetAllowRandom(bool _isOn)
    {
        SetCheck(_isOn);
    }

    protected override void WriteTile(CTile tile)
    {
        tile.allowRandomSpawn = isOn;
    }
}
