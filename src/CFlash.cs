/*
 * Shows a short-lived flash sprite: Initialize sets the sprite, turns it 90° about X with a random
 * spin, and varies its grow and fade rates by ±15%. FixedUpdate grows it and fades it, then
 * destroys it once alpha drops below 0.01.
 */
using UnityEngine;


public class CFlash : MonoBehaviour
{
	public float				scaleFactor;
	public float				fadeDecriment;

	private Transform			xForm;
	private SpriteRenderer		spriteRenderer;

	public void Initialize( Sprite _sprite )
	{
		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = _sprite;

		xForm = gameObject.transform;
		xForm.Rotate(90.0f, 0.0f, Random.Range(0.0f, 360.0f));

		scaleFactor *= Random.Range(0.85f, 1.15f);
		fadeDecriment *= Random.Range(0.85f, 1.15f);
	}

	private void FixedUpdate()
	{
		xForm.localScale += Vector3.one * scaleFactor * Time.fixedDeltaTime;

		spriteRenderer.color = new Color(spriteRenderer.color.r,
										 spriteRenderer.color.g,
										 spriteRenderer.color.b,
										 spriteRenderer.color.a - fadeDecriment * Time.fixedDeltaTime);
		// At a fade rate of 2 per second from alpha 1, this takes about 0.5 s.
		if( spriteRenderer.color.a < 0.01f )
		{
			Destroy(gameObject);
		}
	}
}
