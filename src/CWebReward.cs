using System.Collections.Generic;

/// <summary>
/// One reward of the web feed (CWebCom): id is its code, type one of spl, gms, gld, adv, ur.
/// </summary>
public class CWebReward
{
    public string id;
    public string type;
    public int amount;
    public int area;
    public int start;
    public List<CWebRewardSpell> spells = new List<CWebRewardSpell>();
}
