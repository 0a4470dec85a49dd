/*
 * Short-lived warp effect that, for 0.75 s from Awake, spins three sprites on different axes and
 * fades them together with a floor sprite, then destroys its GameObject.
 */
using UnityEngine;

public class CWarpFX : MonoBehaviour
{
    public Transform spriteFloorXform;
    public Transform sprite1Xform;
    public Transform sprite2Xform;
    public Transform sprite3Xform;

    private SpriteRenderer spriteFloor;
    private SpriteRenderer sprite1;
    private SpriteRenderer sprite2;
    private SpriteRenderer sprite3;
    private float expireTime;

    //======================================================

    void Awake()
    {
        // Floor sprite is laid flat with a random spin so repeated warps don't look identical.
        spriteFloorXform.eulerAngles = new Vector3(90f, Random.value * 360f, 0f);
        spriteFloor = spriteFloorXform.gameObject.GetComponent<SpriteRenderer>();
        sprite1 = sprite1Xform.gameObject.GetComponent<SpriteRenderer>();
        sprite2 = sprite2Xform.gameObject.GetComponent<SpriteRenderer>();
        sprite3 = sprite3Xform.gameObject.GetComponent<SpriteRenderer>();
        expireTime = Time.time + 0.75f;
    }

    //======================================================

    void FixedUpdate()
    {
        if (Time.time > expireTime)
        {
            Destroy(gameObject);
            return;
        }

        // 600 degrees per second on each rotated axis.
        float rot = 600f * Time.fixedDeltaTime;
        sprite1Xform.Rotate(rot, 0f, rot);
        sprite2Xform.Rotate(0f, rot, 0f);
        sprite3Xform.Rotate(-rot, 0f, -rot);

        // All four sprites take sprite1's alpha minus 1.2 per second so they stay in step;
        // starting from alpha 1 they are at about 0.1, not 0, when the 0.75 s expiry destroys
        // them.
        float fade = sprite1.color.a - (1.2f * Time.fixedDeltaTime);
        spriteFloor.color = new Color(spriteFloor.color.r, spriteFloor.color.g, spriteFloor.color.b, fade);
        sprite1.color = new Color(sprite1.color.r, sprite1.color.g, sprite1.color.b, fade);
        sprite2.color = new Color(sprite2.color.r, sprite2.color.g, sprite2.color.b, fade);
        sprite3.color = new Color(sprite3.color.r, sprite3.color.g, sprite3.color.b, fade);
    }
}
