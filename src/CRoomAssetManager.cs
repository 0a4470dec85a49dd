/*
 * Holds no logic: its public colors and sprites are set in the Unity Inspector for HUD bars, map
 * and light tints, attack effects, loading screens and per-area floor tiles, for other code to
 * read.
 */
using UnityEngine;

public class CRoomAssetManager : MonoBehaviour {

	// Hud
	public Color[] enemyUiColors;
	public Color entityUiColor;
	public Color playerUiColor;

	public Sprite hudBarBgPlayer;
	public Sprite hudBarBgEnemy;
	public Sprite hudNumBgPlayer;
	public Sprite hudNumBgBoss;
	public Sprite hudNumBgEnemy;
	public Sprite hudBar;
	public Sprite hudPlayerLight;

	// The Grey
	public Color uiColorsDarkOnLight02;

	// Shared
	public Color[] uiColorsLight;
	public Color[] uiColorsDark;
	public Color[] mapSelectedColors;
	public Color[] mapSubColors;
	public Color[] mapBaseColors;
	public Color[] mapMiddleColors;
	public Color[] mapTopColors;
	public Color[] ambientLightColors;
	public Color[] playerLightColors;

	// Meele attacks
	public Sprite[] flashSprites;

	// Range attacks
	public Sprite[] muzzleFlashSprites;
	public Sprite[] projectileSprites;

	// Loading
	public Color[] loadingBgColors;
	public Color[] loadingSpiralColors;
	public Color[] areaBgColors;
	public Color[] areaTitleColors;

	// Floor tiles
	public Sprite[] lavaAreaFloorTiles;
	public Sprite[] lavaAreaFloorTilesA;
	public Sprite[] lavaAreaFloorTilesB;
	public Color[] lavaAreaFloorColors;

	public Sprite[] iceAreaFloorTiles;
	public Color[] iceAreaFloorColors;

	public Sprite[] metalAreaFloorTiles;
	public Color[] metalAreaFloorColors;

	public Sprite[] magicAreaFloorTiles;
	public Color[] magicAreaFloorColors;
}
