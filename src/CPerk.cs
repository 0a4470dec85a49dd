/*
 * Holds one perk's integer value and shows it in the UI. Initialize stores the settings, resets
 * val to the default and refreshes the UI. Increment adds one step. The two description methods
 * format either the current value or the value after one more step. Initialize must run first,
 * since it fetches the Image and sets the game that UpdateCurrentPerkUi uses.
 */
using UnityEngine;
using UnityEngine.UI;

public class CPerk : MonoBehaviour
{
	public CRogueRankUp.ePerkType type;
	public Sprite perkSprite;
	public Text[] currentPerkUiText;
	Image currentPerkUiImage;

	[HideInInspector]public int val;
	[HideInInspector]public int valDefault;
	[HideInInspector]public int valIncrement;
	[HideInInspector]public bool isFraction;

	bool isNegative = false;

	[HideInInspector]public string baseText;

	CGame game;

	public void Initialize (CRogueRankUp.ePerkType _type, int _valDefault, int _valIncrement, bool _isFraction, string _baseText, CGame _game)
	{
		type = _type;
		valDefault = _valDefault;
		valIncrement = _valIncrement;
		isFraction = _isFraction;
		baseText = _baseText;
		game = _game;

		// Initialise current perk ui element 
		currentPerkUiImage = gameObject.GetComponent<Image>();
		this.Reset ();
		this.UpdateCurrentPerkUi (false);
	}

	public void Reset ()
	{
		val = valDefault;
	}

	public void Increment ()
	{
		val += valIncrement;
	}

	public void UpdateCurrentPerkUi (bool forceGray)
	{
		game.setUiText (currentPerkUiText, this.GetCurrentDesc ());
		// Update sprite colour
		if (!forceGray && val > valDefault) {
			currentPerkUiImage.color = Color.white;
		} else {
			currentPerkUiImage.color = new Color (0.65f,0.65f,0.65f,0.5f);
		}
	}

	public string GetNewDesc ()
	{
		// Previews one step ahead; for example, val 10 with increment 5 shows +15, plus % when
		// isFraction is set.
		string str = baseText + "\n+" + (val + valIncrement);
		if (isFraction) {
			str += "%";
		}

		return str;
	}

	public string GetCurrentDesc ()
	{
		string str = "+" + val;
		if (isFraction) {
			str += "%";
		}

		return str;
	}
}
