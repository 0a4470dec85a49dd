/// <summary>
/// Checkbox in the detail panel for the selected tile's prop flag named by propName (detailProp01..16, detailPropTop/Bottom/Left/Right).
/// </summary>
public class CProp : CDetailCheckbox
{
    public string propName;

    public void SetProp(bool _isOn)
    {
        SetCheck(_isOn);
    }

    protected override void WriteTile(CTile tile)
    {
        tile.props[propName] = isOn ? "true" : "false";
    }
}
