/*
 * Launches every child debris piece of one burst and then removes the emitter. Initialize turns
 * the burst to a random yaw and registers each piece's object with the game. It hands each piece
 * the shared ranges, speed, gravity and type, plus a sprite picked by current world index for
 * projectile bursts.
 */
using UnityEngine;

public class CGibTosser : MonoBehaviour
{
    public enum eGibType
    {
        WOOD = 0,
        METAL = 1,
        BONE = 2,
        PROJECTILE = 3,
        ICE = 4,
        CHEST = 5,
        GIFT = 6
    };

    public eGibType gibType;

    public Vector2 WidthRange;
    public Vector2 HeightRange;
    public float velocity;
    public float gravity;

    float removeTime;

    public void Initialize(CGame game)
    {
        removeTime = Time.time + 0.2f;

        // Rotating before the pieces detach varies their starting world layout, which they keep
        // once unparented.
        gameObject.transform.Rotate(0, (Random.value * 360.0f), 0);

        CGib[] gibs = gameObject.GetComponentsInChildren<CGib>();

        Sprite gibSprite = null;

        if (gibType == eGibType.PROJECTILE)
        {
            gibSprite = game.RoomAssetManager.projectileSprites[game.CurrentWorld];
        }

        for (int i = 0; i < gibs.Length; ++i)
        {
            game.objects.Add(gibs[i].gameObject);
            gibs[i].Initialize(WidthRange, HeightRange, velocity, gravity, gibSprite, gibType);
        }
    }

    void FixedUpdate()
    {
        if (Time.time > removeTime)
        {
            Destroy(gameObject);
        }
    }
}
