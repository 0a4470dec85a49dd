/*
 * Drives one floating HUD text or number message from setup to removal. InitializeHudMsg picks,
 * per message type, a lifetime, a fade rate, a size and whether the two texts or the number image
 * show. FixedUpdate flies gold, XP, gem and score messages toward a HUD target and, on arrival,
 * flashes the matching counter through the rogue mode. The other types drift upward while losing
 * alpha. Every message is destroyed once Time.time passes endTime, whether or not it arrived.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Xml.Serialization;

public class CHudMsg : MonoBehaviour
{
    public enum eUiHudMsgType
    {
        DAMAGE_PLAYER = 0,
        DAMAGE_ENTITY = 1,
        HEALTH,
        GOLD,
        GET_XP,
        COMBAT_EVENT,
        GEM,
        SCORE
    }

    /// <summary>
    /// Absolute time, not a duration: InitializeHudMsg overwrites it with Time.time plus 1.2 or 1.5
    /// seconds, depending on type.
    /// </summary>
    float endTime = 1.0f;
    /// <summary>
    /// Units per second along the anchored position: 10 for upward drift, raised to 40 for messages
    /// that fly to a HUD target.
    /// </summary>
    float speed = 10.0f;
    /// <summary>
    /// Alpha lost per second; e.g. 0.3 over a 1.2 second damage message removes 0.36 alpha, and 0.5
    /// over 1.5 seconds removes 0.75.
    /// </summary>
    float fade = 0.5f;
    RectTransform rectXForm;

    public Text msgText01;
    public Text msgText02;

    public Image msgNumber;
    public Color playerDamageColor1;
    public Color playerDamageColor2;
    public Color entityDamageColor1;
    public Color entityDamageColor2;

    /// <summary>
    /// Digit sprites indexed by value. Only values below Length - 1 use them; e.g. with 10 sprites,
    /// values 0 to 8 show an image and 9 or more fall back to text.
    /// </summary>
    public Sprite[] numbers;

    Vector3 hudTarget;
    Vector3 targetDir;

    eUiHudMsgType msgType;
    CRogueMode rogueMode;

    void Awake()
    {
        rectXForm = gameObject.GetComponent<RectTransform>();
    }

    public void InitializeHudMsg(eUiHudMsgType _msgType, string text, Vector3 _hudTarget, CRogueMode _rogueMode, int value)
    {
        // Negative values are flipped so they can index numbers; e.g. -5 shows sprite 5.
        if (value < 0)
        {
            value *= -1;
        }

        msgType = _msgType;
        rogueMode = _rogueMode;

        msgText01.text = text;
        msgText02.text = text;

        if (msgType == eUiHudMsgType.DAMAGE_PLAYER)
        {
            endTime = Time.time + 1.2f;
            fade = 0.3f;

            // A random sideways offset of up to 1 unit, a tilt of up to 10 degrees and 0 to 20
            // percent extra scale vary each hit's placement.
            Vector3 rightLeftMove = new Vector3(Random.Range(-1.0f, 1.0f), 0, 0);
            rectXForm.anchoredPosition3D = rectXForm.anchoredPosition3D + rightLeftMove;
            rectXForm.rotation = Quaternion.Euler(new Vector3(rectXForm.rotation.eulerAngles.x, rectXForm.rotation.eulerAngles.y, Random.Range(-10.0f, 10.0f)));
            rectXForm.localScale = rectXForm.localScale * Random.Range(1.0f, 1.2f);

            // Small values show a single sprite in damage colour 2 and hide both texts. Larger
            // values show the text pair in colours 1 and 2.
            if (value < numbers.Length - 1)
            {
                msgText01.gameObject.SetActive(false);
                msgText02.gameObject.SetActive(false);

                msgNumber.sprite = numbers[value];
                msgNumber.color = playerDamageColor2;
                msgNumber.gameObject.SetActive(true);
            }
            else
            {
                msgNumber.gameObject.SetActive(false);

                msgText01.color = playerDamageColor1;
                msgText02.color = playerDamageColor2;
                msgText01.gameObject.SetActive(true);
                msgText02.gameObject.SetActive(true);
            }
        }
        else if (msgType == eUiHudMsgType.DAMAGE_ENTITY)
        {
            endTime = Time.time + 1.2f;
            fade = 0.3f;

            Vector3 rightLeftMove = new Vector3(Random.Range(-1.0f, 1.0f), 0, 0);
            rectXForm.anchoredPosition3D = rectXForm.anchoredPosition3D + rightLeftMove;
            rectXForm.rotation = Quaternion.Euler(new Vector3(rectXForm.rotation.eulerAngles.x, rectXForm.rotation.eulerAngles.y, Random.Range(-10.0f, 10.0f)));
            rectXForm.localScale = rectXForm.localScale * Random.Range(1.0f, 1.2f);
            // Same rule as for player damage, using the entity damage colours.
            if (value < numbers.Length - 1)
            {
                msgText01.gameObject.SetActive(false);
                msgText02.gameObject.SetActive(false);

                msgNumber.sprite = numbers[value];
                msgNumber.color = entityDamageColor2;
                msgNumber.gameObject.SetActive(true);
            }
            else
            {
                msgNumber.gameObject.SetActive(false);

                msgText01.color = entityDamageColor1;
                msgText02.color = entityDamageColor2;
                msgText01.gameObject.SetActive(true);
                msgText02.gameObject.SetActive(true);
            }
        }
        else if ((msgType == eUiHudMsgType.HEALTH) || (msgType == eUiHudMsgType.COMBAT_EVENT))
        {
            endTime = Time.time + 1.5f;
            fade = 0.5f;

            // Adds to the current scale rather than multiplying it, so the growth is 0.007
            // whatever the base scale.
            rectXForm.localScale = rectXForm.localScale + new Vector3(0.007f, 0.007f, 0.007f);

            msgText01.gameObject.SetActive(true);
            msgText02.gameObject.SetActive(true);
            msgText01.color = Color.black;
            msgText02.color = Color.white;

            msgNumber.gameObject.SetActive(false);

            if (msgType == eUiHudMsgType.COMBAT_EVENT)
            {
                // Combat events get a wider sideways jitter of up to 2 units plus the same tilt,
                // but no extra scale.
                Vector3 rightLeftMove = new Vector3(Random.Range(-2.0f, 2.0f), 0, 0);
                rectXForm.anchoredPosition3D = rectXForm.anchoredPosition3D + rightLeftMove;
                rectXForm.rotation = Quaternion.Euler(new Vector3(rectXForm.rotation.eulerAngles.x, rectXForm.rotation.eulerAngles.y, Random.Range(-10.0f, 10.0f)));
            }
        }
        else if (msgType == eUiHudMsgType.SCORE)
        {
            endTime = Time.time + 1.5f;
            fade = 0.5f;

            rectXForm.localScale = rectXForm.localScale + new Vector3(0.09f, 0.09f, 0.09f);

            msgText01.gameObject.SetActive(true);
            msgText02.gameObject.SetActive(true);
            msgText01.color = Color.black;
            msgText02.color = Color.white;

            msgNumber.gameObject.SetActive(false);


            hudTarget = _hudTarget;
            // The direction is fixed here, so the message travels in a straight line and does not
            // re-aim if the target moves. If the target equals the start, Vector3.Normalize yields
            // zero and the message sits still until endTime.
            targetDir = Vector3.Normalize(hudTarget - rectXForm.anchoredPosition3D);
            speed = 40.0f;
        }
        else if (msgType == eUiHudMsgType.GOLD)
        {
            endTime = Time.time + 1.5f;
            fade = 0.5f;

            rectXForm.localScale = rectXForm.localScale + new Vector3(0.09f, 0.09f, 0.09f);

            msgText01.gameObject.SetActive(true);
            msgText02.gameObject.SetActive(true);
            msgText01.color = Color.black;
            msgText02.color = Color.yellow;

            msgNumber.gameObject.SetActive(false);

            hudTarget = _hudTarget;
            targetDir = Vector3.Normalize(hudTarget - rectXForm.anchoredPosition3D);
            speed = 40.0f;
        }
        else if (msgType == eUiHudMsgType.GET_XP)
        {
            endTime = Time.time + 1.5f;
            fade = 0.5f;

            rectXForm.localScale = rectXForm.localScale + new Vector3(0.09f, 0.09f, 0.09f);

            msgText01.gameObject.SetActive(true);
            msgText02.gameObject.SetActive(true);
            msgText01.color = Color.black;
            msgText02.color = Color.white;

            msgNumber.gameObject.SetActive(false);

            hudTarget = _hudTarget;
            targetDir = Vector3.Normalize(hudTarget - rectXForm.anchoredPosition3D);
            speed = 40.0f;
        }
        else if (msgType == eUiHudMsgType.GEM)
        {
            endTime = Time.time + 1.5f;
            fade = 0.5f;

            rectXForm.localScale = rectXForm.localScale + new Vector3(0.09f, 0.09f, 0.09f);

            msgText01.gameObject.SetActive(true);
            msgText02.gameObject.SetActive(true);
            msgText01.color = Color.black;
            msgText02.color = Color.cyan;

            msgNumber.gameObject.SetActive(false);

            hudTarget = _hudTarget;
            targetDir = Vector3.Normalize(hudTarget - rectXForm.anchoredPosition3D);
            speed = 40.0f;
        }
    }

    void FixedUpdate()
    {
        if (Time.time > endTime)
        {
            Destroy(gameObject);
        }
        else
        {
            // At speed 40 and 1.5 seconds of life, a flying message covers at most 60 units. A
            // target farther away is never reached, and no flash fires.
            if ((msgType == eUiHudMsgType.GOLD) || (msgType == eUiHudMsgType.GET_XP) || (msgType == eUiHudMsgType.GEM) || (msgType == eUiHudMsgType.SCORE))
            {
                Vector3 nextPos = rectXForm.anchoredPosition3D + targetDir * speed * Time.fixedDeltaTime;

                // Arrival test: if this tick's step is longer than the remaining distance, the
                // message would overshoot, so it counts as arrived. E.g. a step of 0.8 (40 × 0.02)
                // against 0.5 remaining triggers the flash.
                if (Vector3.Distance(rectXForm.anchoredPosition3D, nextPos) > Vector3.Distance(rectXForm.anchoredPosition3D, hudTarget))
                {
                    if (msgType == eUiHudMsgType.GET_XP)
                    {
                        rogueMode.FlashXpUi();
                    }
                    else if (msgType == eUiHudMsgType.GOLD)
                    {
                        rogueMode.FlashGoldUi();
                    }
                    else if (msgType == eUiHudMsgType.GEM)
                    {
                        rogueMode.FlashGemsUi();
                    }
                    else
                    {
                        rogueMode.FlashScoreUi();
                    }

                    Destroy(gameObject);
                }
                else
                {
                    rectXForm.anchoredPosition3D = nextPos;
                }
            }
            else
            {
                // Drifting types rise at the default 10 units per second, since none of their
                // setup branches changes speed.
                rectXForm.anchoredPosition3D = new Vector3(rectXForm.anchoredPosition3D.x, rectXForm.anchoredPosition3D.y + speed * Time.fixedDeltaTime, rectXForm.anchoredPosition3D.z);

                // Health and combat events fade their texts. Damage messages fade only the number
                // image, so a damage value shown as text keeps its alpha until destroyed.
                if ((msgType == eUiHudMsgType.HEALTH) || (msgType == eUiHudMsgType.COMBAT_EVENT))
                {
                    msgText01.color = new Color(msgText01.color.r, msgText01.color.g, msgText01.color.b, msgText01.color.a - (fade * Time.fixedDeltaTime));
                    msgText02.color = new Color(msgText02.color.r, msgText02.color.g, msgText02.color.b, msgText02.color.a - (fade * Time.fixedDeltaTime));
                }
                else
                {
                    msgNumber.color = new Color(msgNumber.color.r, msgNumber.color.g, msgNumber.color.b, msgNumber.color.a - (fade * Time.fixedDeltaTime));
                }
            }
        }
    }
}
