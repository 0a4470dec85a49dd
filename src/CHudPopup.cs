/*
 * Shows one pickup or event popup with a caption and a single matching icon, floats it upward
 * while fading for one second, then removes it. InitializeHudPopup hides every icon, enables the
 * one for the given type and remembers it in popupImage. FixedUpdate then moves the popup and
 * lowers the alpha of both backgrounds, the caption and that icon each physics tick.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Xml.Serialization;

public class CHudPopup : MonoBehaviour
{
    public enum eUiHudPopupType
    {
        COINS = 0,
        HEALTH,
        CRYSTALS,
        AXE,
        ROCKETS,
        SWITCH,
        RUBIES,
        PULSE,
        WARP,
        WARNING,
        GET_XP,
        REVIVE,
        GEM,
        LOOT_HELM,
        LOOT_STAFF,
        LOOT_SHIELDLOW,
        LOOT_SHIELDMEDIUM,
        LOOT_SHIELDHIGH,
        LOOT_SWORDLOW,
        LOOT_SWORDMEDIUM,
        LOOT_SWORDHIGH,
        LOOT_BOOK
    }

    /// <summary>
    /// The icon that fades along with the popup. It stays null only if the type matches none of the
    /// branches, and FixedUpdate checks for that.
    /// </summary>
    private Image popupImage;
    private RectTransform rectXForm;
    /// <summary>
    /// Absolute removal time, overwritten with Time.time + 1.0 in InitializeHudPopup.
    /// </summary>
    float endTime = 1.0f;
    /// <summary>
    /// Upward drift in anchored units per second; over the one second life the popup rises about 4
    /// units.
    /// </summary>
    float speed = 4.0f;
    /// <summary>
    /// Alpha lost per second; e.g. elements starting at full alpha end near 0.4 when the popup is
    /// destroyed after one second.
    /// </summary>
    float fade = 0.6f;

    public Image bg1;
    public Image bg2;
    public Text popupText;
    public Image coinsImage;
    public Image healthImage;
    public Image crystalsImage;
    public Image axeImage;
    public Image rocketsImage;
    public Image switchImage;
    public Image rubiesImage;
    public Image warpImage;
    public Image pulseImage;
    public Image warningImage;
    public Image getXpImage;
    public Image reviveImage;
    public Image gemImage;
    public Image lootHelmImage;
    public Image lootStaffImage;
    public Image lootShieldLowImage;
    public Image lootShieldMediumImage;
    public Image lootShieldHighImage;
    public Image lootSwordLowImage;
    public Image lootSwordMediumImage;
    public Image lootSwordHighImage;
    public Image lootBookImage;

    void Awake()
    {
        rectXForm = gameObject.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Resetting endTime here starts the one second life from this call. The field's 1.0 default is
    /// an absolute time, not a duration.
    /// </summary>
    public void InitializeHudPopup(eUiHudPopupType popupType, string text)
    {
        // The caption is set before the icon choice and is shown for every type.
        popupText.text = text;
        endTime = Time.time + 1.0f;

        // Every icon is hidden first so that exactly one remains visible after the branch below,
        // whatever state the prefab was saved in.
        coinsImage.gameObject.SetActive(false);
        healthImage.gameObject.SetActive(false);
        crystalsImage.gameObject.SetActive(false);
        axeImage.gameObject.SetActive(false);
        rocketsImage.gameObject.SetActive(false);
        switchImage.gameObject.SetActive(false);
        rubiesImage.gameObject.SetActive(false);
        warpImage.gameObject.SetActive(false);
        pulseImage.gameObject.SetActive(false);
        warningImage.gameObject.SetActive(false);
        getXpImage.gameObject.SetActive(false);
        reviveImage.gameObject.SetActive(false);
        gemImage.gameObject.SetActive(false);
        lootHelmImage.gameObject.SetActive(false);
        lootStaffImage.gameObject.SetActive(false);
        lootShieldLowImage.gameObject.SetActive(false);
        lootShieldMediumImage.gameObject.SetActive(false);
        lootShieldHighImage.gameObject.SetActive(false);
        lootSwordLowImage.gameObject.SetActive(false);
        lootSwordMediumImage.gameObject.SetActive(false);
        lootSwordHighImage.gameObject.SetActive(false);
        lootBookImage.gameObject.SetActive(false);
        // Cleared so that a type with no branch leaves no icon to fade.
        popupImage = null;

        // Each of the 22 enum members has its own branch, so only an out-of-range cast value ends
        // with the caption alone.
        if (popupType == eUiHudPopupType.COINS)
        {
            popupImage = coinsImage;
            coinsImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.HEALTH)
        {
            popupImage = healthImage;
            healthImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.CRYSTALS)
        {
            popupImage = crystalsImage;
            crystalsImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.AXE)
        {
            popupImage = axeImage;
            axeImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.ROCKETS)
        {
            popupImage = rocketsImage;
            rocketsImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.SWITCH)
        {
            popupImage = switchImage;
            switchImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.RUBIES)
        {
            popupImage = rubiesImage;
            rubiesImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.PULSE)
        {
            popupImage = pulseImage;
            pulseImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.WARP)
        {
            popupImage = warpImage;
            warpImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.WARNING)
        {
            popupImage = warningImage;
            warningImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.GET_XP)
        {
            // The font size is added to the caption's current size, so XP captions grow by 60
            // points and revive and gem captions by 20. A second call on the same popup would add
            // again.
            popupText.fontSize += 60;

            popupImage = getXpImage;
            getXpImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.REVIVE)
        {
            popupText.fontSize += 20;

            popupImage = reviveImage;
            reviveImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.GEM)
        {
            popupText.fontSize += 20;

            popupImage = gemImage;
            gemImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.LOOT_HELM)
        {
            popupImage = lootHelmImage;
            lootHelmImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.LOOT_STAFF)
        {
            popupImage = lootStaffImage;
            lootStaffImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.LOOT_SHIELDLOW)
        {
            popupImage = lootShieldLowImage;
            lootShieldLowImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.LOOT_SHIELDMEDIUM)
        {
            popupImage = lootShieldMediumImage;
            lootShieldMediumImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.LOOT_SHIELDHIGH)
        {
            popupImage = lootShieldHighImage;
            lootShieldHighImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.LOOT_SWORDLOW)
        {
            popupImage = lootSwordLowImage;
            lootSwordLowImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.LOOT_SWORDMEDIUM)
        {
            popupImage = lootSwordMediumImage;
            lootSwordMediumImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.LOOT_SWORDHIGH)
        {
            popupImage = lootSwordHighImage;
            lootSwordHighImage.gameObject.SetActive(true);
        }
        else if (popupType == eUiHudPopupType.LOOT_BOOK)
        {
            popupImage = lootBookImage;
            lootBookImage.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each tick subtracts fade × fixedDeltaTime from every alpha; e.g. at 0.02 seconds per tick,
    /// each alpha drops by 0.012.
    /// </summary>
    void FixedUpdate()
    {
        // Lifetime is checked against Time.time while motion uses fixedDeltaTime, so the number of
        // fade steps follows the physics tick rate.
        if (Time.time > endTime)
        {
            Destroy(gameObject);
        }
        else
        {
            rectXForm.anchoredPosition3D = new Vector3(rectXForm.anchoredPosition3D.x, rectXForm.anchoredPosition3D.y + speed * Time.fixedDeltaTime, rectXForm.anchoredPosition3D.z);
            // Both backgrounds, the caption and the icon lose alpha at the same rate, so they keep
            // their starting alpha differences throughout.
            bg1.color = new Color(bg1.color.r, bg1.color.g, bg1.color.b, bg1.color.a - (fade * Time.fixedDeltaTime));
            bg2.color = new Color(bg2.color.r, bg2.color.g, bg2.color.b, bg2.color.a - (fade * Time.fixedDeltaTime));
            popupText.color = new Color(popupText.color.r, popupText.color.g, popupText.color.b, popupText.color.a - (fade * Time.fixedDeltaTime));
            // Guard for the null case left by an unmatched popup type.
            if (popupImage != null)
            {
                popupImage.color = new Color(popupImage.color.r, popupImage.color.g, popupImage.color.b, popupImage.color.a - (fade * Time.fixedDeltaTime));
            }

        }
    }
}
