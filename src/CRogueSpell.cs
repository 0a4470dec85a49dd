/*
 * Builds a spell choice card from saved spell data. Initialize turns each saved perk into a
 * CRogueSpellPerk and fills the single, double or triple layout that matches the perk count; the
 * card's button then hands the card to CRogueSpellSelect. CRogueSpellPerk keeps a perk type and
 * value and reads its sprite from the rank-up's perks array, so RogueMode.RankUp must be set
 * before a sprite is read.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CRogueSpellPerk {

	public CRogueRankUp.ePerkType type;
	public int val;
	public bool isFraction;

	CRogueRankUp rankUp;

	public Sprite perkSprite { get { return rankUp.perks[(int)type].perkSprite; } }


	public void Initialize( CRogueRankUp _rankUp, CRogueRankUp.ePerkType _type, int _val, bool _isFraction ) {
		rankUp = _rankUp;
		type = _type;
		val = _val;
		isFraction = _isFraction;
	}

	/// <summary>
	/// Adds a plus sign, and a percent sign when isFraction is set; val 5 with isFraction gives
	/// "+5%".
	/// </summary>
	public string GetDesc() {
		string desc = "+" + val;
		if( isFraction )
			desc += "%";
		return desc;
	}
}

public class CRogueSpell : MonoBehaviour {

	CGame game;
	CRogueSpellSelect spellSelect;

	public GameObject selectedObj;

	public GameObject singleObj;
	public Image singleImage1;
	public Text[] singleText1;

	public GameObject doubleObj;
	public Image doubleImage1;
	public Text[] doubleText1;
	public Image doubleImage2;
	public Text[] doubleText2;

	public GameObject tripleObj;
	public Image tripleImage1;
	public Text[] tripleText1;
	public Image tripleImage2;
	public Text[] tripleText2;
	public Image tripleImage3;
	public Text[] tripleText3;

	[HideInInspector]
	public List<CRogueSpellPerk> perks;

	public void Initialize( CGame _game, CRogueSpellSelect _spellSelect, CGameSave.CSaveSpell saveSpell ) {
		game = _game;
		spellSelect = _spellSelect;

		// The marker and all three layouts start hidden, so only the layout chosen below is shown.
		selectedObj.SetActive( false );
		singleObj.SetActive( false );
		doubleObj.SetActive( false );
		tripleObj.SetActive( false );

		perks = new List<CRogueSpellPerk>();
		for( int i = 0; i < saveSpell.perks.Count; i++ ) {
			CRogueSpellPerk perk = new CRogueSpellPerk();
			perk.Initialize( _game.RogueMode.RankUp, saveSpell.perks[i].type, saveSpell.perks[i].val, saveSpell.perks[i].isFraction );
			perks.Add( perk );
		}

		// Perk counts other than 1, 2 or 3 leave every layout hidden.
		if( perks.Count == 1 ) {
			singleImage1.sprite = perks[0].perkSprite;
			game.setUiText( singleText1, perks[0].GetDesc() );
			singleObj.SetActive( true );
		} else if( perks.Count == 2 ) {
			doubleImage1.sprite = perks[0].perkSprite;
			game.setUiText( doubleText1, perks[0].GetDesc() );
			doubleImage2.sprite = perks[1].perkSprite;
			game.setUiText( doubleText2, perks[1].GetDesc() );
			doubleObj.SetActive( true );
		} else if( perks.Count == 3 ) {
			tripleImage1.sprite = perks[0].perkSprite;
			game.setUiText( tripleText1, perks[0].GetDesc() );
			tripleImage2.sprite = perks[1].perkSprite;
			game.setUiText( tripleText2, perks[1].GetDesc() );
			tripleImage3.sprite = perks[2].perkSprite;
			game.setUiText( tripleText3, perks[2].GetDesc() );
			tripleObj.SetActive( true );
		}

	}

	/// <summary>
	/// Relies on Initialize having set spellSelect.
	/// </summary>
	public void uiButtonSelectSpell() {
		spellSelect.SelectSpell( this );
	}
}
