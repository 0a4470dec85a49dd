/*
 * Flies one debris piece from its launch setup until it reaches height zero, then either removes
 * it or leaves it lying flat. Initialize picks a random normalized launch direction and a random
 * spin, then detaches the piece. FixedUpdate steps position and rotation each physics tick until
 * landing, and does nothing after that.
 */
using UnityEngine;

public class CGib : MonoBehaviour
{
    Vector3 dir;
    Transform xForm;
    Vector3 rot;
    float velocity;
    float gravity;
    CGibTosser.eGibType gibType;
    /// <summary>
    /// Set once the next position would reach y &lt;= 0. After that FixedUpdate skips all work, so
    /// a resting piece never moves again.
    /// </summary>
    bool settled = false;

    public void Initialize(Vector2 widthRange, Vector2 heightRange, float _velocity, float _gravity, Sprite gibSprite, CGibTosser.eGibType _gibType)
    {
        xForm = gameObject.transform;
        velocity = _velocity;
        gravity = _gravity;
        gibType = _gibType;

        SpriteRenderer s = gameObject.GetComponent<SpriteRenderer>();

        if (gibSprite != null)
        {
            s.sprite = gibSprite;
        }

        float dirx = Random.Range(widthRange.x, widthRange.y);
        if (Random.value > 0.5f)
        {
            dirx *= -1;
        }
        float dirz = Random.Range(widthRange.x, widthRange.y);
        if (Random.value > 0.5f)
        {
            dirz *= -1;
        }
        dir = new Vector3(dirx, Random.Range(heightRange.x, heightRange.y), dirz);
        // Normalizing means the ranges set only the direction's proportions, while velocity alone
        // sets launch speed; e.g. (0.3, 1.5, -0.4) becomes about (0.19, 0.95, -0.25).
        dir.Normalize();

        rot = new Vector3(Random.Range(100.0f, 500.0f), Random.Range(100.0f, 500.0f), Random.Range(100.0f, 500.0f));
        if (Random.value > 0.5f)
        {
            rot.x *= -1;
        }

        if (Random.value > 0.5f)
        {
            rot.y *= -1;
        }

        if (Random.value > 0.5f)
        {
            rot.z *= -1;
        }

        // Clearing the parent keeps the world pose and lets the piece outlive the tosser, which
        // destroys itself 0.2 seconds after its own Initialize.
        xForm.parent = null;
        gameObject.SetActive(true);
    }

    void FixedUpdate()
    {
        if (!settled)
        {
            // The direction sinks by 1.5 per second, which bends the arc on top of the constant
            // gravity term subtracted below.
            dir += new Vector3(0, -1.5f * Time.deltaTime, 0);
            Vector3 nextPos = xForm.position + (dir * velocity * Time.fixedDeltaTime) - Vector3.up * gravity * Time.fixedDeltaTime;
            if (nextPos.y > 0.0f)
            {
                xForm.position = nextPos;
                xForm.Rotate(rot * Time.deltaTime);
            }
            else
            {
                settled = true;

                if ((gibType == CGibTosser.eGibType.PROJECTILE) || (gibType == CGibTosser.eGibType.ICE))
                {
                    Destroy(gameObject);
                }
                else
                {
                    xForm.position = new Vector3(xForm.position.x, 0.0f, xForm.position.z);
                    xForm.eulerAngles = new Vector3(90.0f, (Random.value * 360.0f), 0.0f);
                }
            }
        }
    }
}
