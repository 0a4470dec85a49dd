/*
 * Downloads an XML rewards feed on Start, and again on Reload, and parses it into WebRewards plus
 * a list of expired codes. Both lists are cleared once the download finishes and then rebuilt, so
 * an empty response leaves them empty. An rd element creates a reward, spl elements attach spell
 * perks to the most recently added reward, and exp elements record ids that HasCodeExpired looks
 * up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;
using System.IO;

/// <summary>
/// One spell entry: three perk ids with their matching values, read from the pk1 to pk3 and vl1 to
/// vl3 attributes.
/// </summary>
public class CWebRewardSpell
{
    public int perk1;
    public int val1;
    public int perk2;
    public int val2;
    public int perk3;
    public int val3;
}

public class CWebCom : MonoBehaviour
{
    [HideInInspector]
    public List<CWebReward> WebRewards = new List<CWebReward>();
    private WWW webObj;
    private List<string> ExpiredCodes = new List<string>();
    private string url = "http://www.rewards.example/feed/rewards.xml";
    public static string FeedUrl;   // when set, the feed is fetched from here instead of url

    //=====================================================================

    IEnumerator Start()
    {
        // FeedUrl is read each time the coroutine starts, so setting it before Reload redirects
        // the next fetch.
        webObj = new WWW(FeedUrl ?? url);
        yield return webObj;

        // Cleared only after the download completes, so lookups during the wait still see the
        // previous data.
        WebRewards.Clear();
        ExpiredCodes.Clear();

        if (webObj.bytes.Length == 0)
        {
            yield break;
        }

        MemoryStream assetStream = new MemoryStream(webObj.bytes);
        CWebReward reward;
        CWebRewardSpell spell;
        using (XmlReader reader = XmlReader.Create(assetStream))
        {
            while(reader.Read())
            {
                if(reader.IsStartElement())
                {
                    switch(reader.Name)
                    {
                        case "rd":
                            reward = new CWebReward();
                            reward.id = reader["id"];
                            reward.type = reader["tp"];
                            // spl rewards carry no amount and ur rewards also read ar and st; a
                            // missing attribute converts to 0, while a non-numeric one throws and
                            // ends parsing with the lists partly filled.
                            if (reward.type != "spl")
                            {
                                reward.amount = Convert.ToInt32(reader["vl"]);
                            }
                            
                            if (reward.type == "ur")
                            {
                                reward.area = Convert.ToInt32(reader["ar"]);
                                reward.start = Convert.ToInt32(reader["st"]);
                            }

                            WebRewards.Add(reward);
                            break;

                        case "spl":
                            spell = new CWebRewardSpell();
                            spell.perk1 = Convert.ToInt32(reader["pk1"]);
                            spell.val1 = Convert.ToInt32(reader["vl1"]);
                            spell.perk2 = Convert.ToInt32(reader["pk2"]);
                            spell.val2 = Convert.ToInt32(reader["vl2"]);
                            spell.perk3 = Convert.ToInt32(reader["pk3"]);
                            spell.val3 = Convert.ToInt32(reader["vl3"]);
                            // Attaches to the last reward added, so each spl element must follow
                            // its rd; one that comes before any rd throws.
                            WebRewards[WebRewards.Count - 1].spells.Add(spell);
                            break;

                        case "exp":
                            ExpiredCodes.Add(reader["id"]);
                            break;
                    }
                }
            }
        }
    }

    //==========================================================================================================

    public void Reload()
    {
        // Restarts the Start coroutine by name, fetching and parsing the feed again.
        StartCoroutine("Start");
    }

    //==========================================================================================================

    public bool HasCodeExpired(string code)
    {
        // Exact, case-sensitive comparison against the ids from exp elements; returns false until
        // a feed has been parsed.
        for (int i = 0; i < ExpiredCodes.Count; i++ )
        {
            if (code == ExpiredCodes[i])
            {
                return true;
            }
        }

        return false;
    }
}
